/*
 * Serializable settings record holding a name, a gradient, paired x and y curves, scale settings,
 * a flag and a length, with no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class Floater
{
	public string name;
	public Gradient gradient = null;
	public AnimationCurve xCurve1 = null;
	public AnimationCurve xCurve2 = null;
	public AnimationCurve yCurve1 = null;
	public AnimationCurve yCurve2 = null;
	public AnimationCurve scaleCurve = null;
	public bool scaleAsCurve = false;
	public bool menuFloater = false;
	public float scale = 1.0f;
	public float length = 1.0f;
}
