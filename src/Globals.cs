/*
 * Scene-independent tuning values (camera placement, door fades, hit and death effects, blink
 * timing) and a material list are held in a "Globals" asset loaded lazily from Resources. Every
 * static getter reads through that single instance. OnEnable indexes the materials by name so
 * GetMaterial can look them up.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A global place to store art assets.
/// </summary>
public class Globals : ScriptableObject
{
	public float cameraDamping = 2f;
    public float doorFadeIn = 1f;
    public float doorFadeOut = 1f;
	public Vector3 cameraDistance;
    public Vector3 cameraRotation;
    public Vector3 cameraDistanceInside;
    public Vector3 cameraRotationInside;
    public GameObject hitEffect;
    public Material[] materials;
    public float hitEffectDuration = 1f;
    public float deathEffectDuration = 2f;
    public float blinkDuration = 0.1f;
	
    private Dictionary<string, Material> materialsByName;
	void OnEnable()
	{
		if (materials == null) {
			return;
		}
		// Dictionary.Add throws ArgumentException if two materials share a name.
		materialsByName = new Dictionary<string, Material>();
		foreach (Material m in materials)
		{
			materialsByName.Add(m.name, m);
		}
	}
	
    public static Material GetMaterial(string name)
    {
		// Unknown names return null rather than throwing.
		if (instance.materialsByName.ContainsKey(name)) {
	        return instance.materialsByName[name];
		}
		return null;
    }
	
	public static Vector3 GetCameraDistance(bool inside)
	{
        // inside selects the interior camera offset; the rotation getter below pairs its values
        // the same way.
        return inside ? instance.cameraDistanceInside : instance.cameraDistance;
	}

    public static Vector3 GetCameraRotation(bool inside)
    {
        return inside ? instance.cameraRotationInside : instance.cameraRotation;
    }
	
	public static float GetCameraDamping()
	{
		return instance.cameraDamping;
	}

    public static float GetDoorFade(bool _in)
    {
        if (_in)
        {
            return instance.doorFadeIn;
        }
        return instance.doorFadeOut;
    }
	
    private static Globals instance
    {
        get
        {
            // Loaded once and cached; it stays null if no "Globals" asset exists in Resources.
            if (_instance == null)
                _instance = (Globals)Resources.Load("Globals");
            return _instance;
        }
    }
    private static Globals _instance;

    public static GameObject GetHitEffect()
    {
        return instance.hitEffect;
    }

    public static float GetHitEffectDuration()
    {
        return instance.hitEffectDuration;
    }

    public static float GetDeathEffectDuration()
    {
        return instance.deathEffectDuration;
    }

    public static float GetBlinkDuration()
    {
        return instance.blinkDuration;
    }
}
