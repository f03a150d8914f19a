/*
 * Returns the half-size bounds of a reference object, read from the renderer or mesh chosen by the
 * criterion passed in.
 */
using UnityEngine;

public class ScrollingExtents : MonoBehaviour, IScrollingExtents 
{
	[SerializeField] private ExtentCriteria _criteria;
	[SerializeField] private GameObject _referenceGO;
	[SerializeField] private Vector3 _extentMultiplier = new Vector3(1, 1, 1);

	
	public Vector3 GetScrollingExtents(ExtentCriteria criterion)
	{
		var retVal = Vector3.zero;
		var v3ext = Vector3.zero;

		switch (criterion)
		{
		case ExtentCriteria.MeshRenderer:

			return _referenceGO.GetComponent<MeshRenderer>().bounds.extents;

		case ExtentCriteria.Mesh:

			return _referenceGO.GetComponent<MeshFilter>().mesh.bounds.extents;

		case ExtentCriteria.SpriteRenderer:

			v3ext = _referenceGO.GetComponent<SpriteRenderer>().bounds.extents;
			// Only sprite extents are scaled, per axis: (2, 1, 0) with multiplier (1.5, 1, 1)
			// gives (3, 1, 0). The other cases return raw extents or zero.
			retVal.Set(v3ext.x * _extentMultiplier.x, 
					   v3ext.y * _extentMultiplier.y, 
					   v3ext.z * _extentMultiplier.z);

			return retVal;

		default:
			return Vector3.zero;
		}
	}
}
