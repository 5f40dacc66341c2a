/*
 * Scrolls this object's main texture offset every frame by scrollSpeed. It can start each moving
 * axis at a random point, and it wraps or clamps an axis once that axis reaches 1.
 */
using UnityEngine;

public class AnimateUVs : MonoBehaviour
{
	public Vector2 scrollSpeed;
	public bool loop;
	public bool randomizeStartPosition = false;
	private Material myMaterial;
	private Vector2 currentOffset;

	private void Awake()
	{
		// renderer.material gives this renderer its own material instance, so scrolling does not
		// change other objects that share the material.
		myMaterial = renderer.material;
		if(randomizeStartPosition)
		{
			if(scrollSpeed.x != 0)
			{
				currentOffset.x = Random.value;
			}
			if(scrollSpeed.y != 0)
			{
				currentOffset.y = Random.value;
			}
		}
	}
	private void Update()
	{
		currentOffset += scrollSpeed * Time.deltaTime;
		currentOffset.x = CapOrLoop (currentOffset.x);
		currentOffset.y = CapOrLoop (currentOffset.y);
		myMaterial.mainTextureOffset = currentOffset;
	}
	
	/// <summary>
	/// Only the upper bound is handled. With loop, 1.25 becomes 0.25; without it, the value stays
	/// at 1. Negative values pass through unchanged.
	/// </summary>
	private float CapOrLoop(float f)
	{
		if(f >= 1)
		{
			if(loop)
			{
				f --;
			}
			else
			{
				f = 1;
			}
		}
		return f;
	}
}
