/*
 * Keeps a shadow quad on the ground beneath its parent or another transform. It shrinks the quad
 * and changes its tint alpha according to how far the parent is above or below ground height.
 * AddTo spawns one from a Resources prefab under a given transform. Alpha changes go through the
 * renderer's own material instance and happen only when varyingColor is off.
 */
using UnityEngine;

public class ShadowPlane : MonoBehaviour 
{
	public bool UseAnotherTransformAsPosition = false;

	public Transform anotherTransform;
	private Transform myTransform;
	private Renderer myRenderer;
	private Color _shadowColor;
	public bool varyingColor = false;
	private float originalAlpha;
	private float originalScale;
	private float currentAlpha;
	private float currentScale = 1;

	public bool scaling = true;
	/// <summary>
	/// Loaded once and shared by every AddTo call.
	/// </summary>
	private static Transform prefab;
	public static Transform AddTo(Transform transform)
	{
		if (prefab == null) {
			prefab = (Transform)Resources.Load("Prefabs/Objects/Effect_shadowplane", typeof(Transform));	
		}

		Transform shadow = (Transform)Instantiate(prefab);
		shadow.parent = transform;
		shadow.localPosition = Vector3.zero;
		return shadow;
	}

	public float fadeSpeedDivider = 5;

	void Awake()
	{
		myTransform = transform;
		myRenderer = renderer;
		// Read from the shared material, so the starting alpha is the asset's value.
		_shadowColor = myRenderer.sharedMaterial.GetColor ("_TintColor");	
		originalAlpha = _shadowColor.a;
		currentAlpha = _shadowColor.a;
		// Only x is kept, and it is applied to all three axes.
		originalScale = myTransform.localScale.x;
	}

	/// <summary>
	/// Relative to the scale at Awake: SetScale(2) with an original 0.5 gives 1.
	/// </summary>
	public void SetScale(float scale)
	{
		myTransform.localScale = new Vector3 (scale,scale,scale) * originalScale;
	}

	public void SetAlpha(float alpha)
	{
		if (!varyingColor) {
			_shadowColor.a = alpha;
			renderer.material.SetColor ("_TintColor", _shadowColor);
		}
	}

	private bool firstUpdate = true;

	/// <summary>
	/// The next LateUpdate repeats the first-frame check.
	/// </summary>
	public void Restart()
	{
		firstUpdate = true;
	}

	void LateUpdate()
	{
		Vector3 newPosition;
		if (UseAnotherTransformAsPosition) {
			newPosition = anotherTransform.position;
		} else {
			newPosition = myTransform.parent.position;
		}

		newPosition.y = GameData.instance.groundHeight;
		myTransform.position = newPosition;

			// Height of the parent above the ground, even when another transform supplies the
			// position.
			float difference = myTransform.parent.position.y - newPosition.y;
			if(firstUpdate)
			{
				firstUpdate = false;
				// A parent that starts more than 0.2 up begins invisible and fades in below.
				if(difference > 0.2f)
				{
					SetAlpha (0);
					currentAlpha = 0;
				}
			}
		if(difference > 0)
		{
			if(scaling)
			{
				// Shrinks linearly to half size 5 units up: 2.5 above gives 0.75. Lerp clamps, so
				// 10 above still gives 0.5.
				float checkScale = Mathf.Lerp (1, 0.5f, difference / 5);
				if(checkScale != currentScale)
				{
					myTransform.localScale = new Vector3(checkScale, checkScale, checkScale) * originalScale;
					currentScale = checkScale;
				}
			}
			// Fades back in at one alpha unit per second until the original alpha is reached.
			if(currentAlpha < originalAlpha)
			{
				currentAlpha += Time.deltaTime;
				if(currentAlpha > originalAlpha)
				{
					currentAlpha = originalAlpha;
				}
				SetAlpha (currentAlpha);
			}
		}
		else if(difference < 0)
		{
			// Below ground, alpha drops with depth: 1 unit under with a divider of 5 takes 0.2
			// off. Nothing stops it at 0.
			currentAlpha = originalAlpha - Mathf.Abs (difference / fadeSpeedDivider);
			SetAlpha (currentAlpha);
		}
	}
}
