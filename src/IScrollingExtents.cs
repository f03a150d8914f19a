using UnityEngine;

public enum ExtentCriteria
{
	MeshRenderer,
	Mesh,
	SpriteRenderer
}

public interface IScrollingExtents
{
	Vector3 GetScrollingExtents(ExtentCriteria criterion);
}
