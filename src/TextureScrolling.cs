/*
 * Scrolls a mesh's main texture sideways by moving the offset on its shared material each frame in
 * the normal state. The starting offset is restored when the component is disabled.
 */
using UnityEngine;

public class TextureScrolling : Scrolling
{
	private const string kTexName = "_MainTex";
	private const float kSpeedCorrection = 20f;
	
	protected Vector3 _extents;
	protected Vector2 _scrollOffset;

	private Vector2 _textureOffset;
	private Material _material; 
	
	private void Start() 
	{
		_material = GetComponent<MeshRenderer>().sharedMaterial;
		_extents = GetComponent<MeshRenderer>().bounds.extents;
		_textureOffset = _material.GetTextureOffset(kTexName);
		_scrollOffset = _textureOffset;
	}

	private void Update() 
	{
		if (ScrollState.eScrollState_Normal == GetScrollState())
		{
			var extents = GetScrollExtents();
			// Speed is divided by 20 and the result wrapped into [0, extents.x): with extents.x of
			// 1, 0.95 + (10 / 20) * 0.2 = 1.05 becomes 0.05.
			var finalXPos = Mathf.Repeat(_scrollOffset.x + (GetScrollSpeed() / kSpeedCorrection) * Time.smoothDeltaTime, extents.x);

			_scrollOffset.Set(finalXPos, _scrollOffset.y);
			_material.SetTextureOffset(kTexName, _scrollOffset);	
		}
	}

	private void OnDisable()
	{
		// The material is shared, so without this the moved offset would remain on every renderer
		// using it.
		_material.SetTextureOffset(kTexName, _textureOffset);
	}
}
