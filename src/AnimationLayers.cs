/*
 * Maps animation names to layer numbers and to optional suffix variations, read from a
 * ScriptableObject asset in Resources. OnEnable indexes layerData by name. GetName picks a random
 * variation for a base name, and SetLayers assigns layers to the matching clips on an Animation
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationLayers : ScriptableObject {

    private Dictionary<string, AnimationLayer> animations;
    public AnimationLayer[] layerData;

    private static AnimationLayers _instance;

    private static AnimationLayers instance {
        get {
            if (_instance == null) {
                _instance = (AnimationLayers)Resources.Load("AnimationLayers", typeof(AnimationLayers));
            }

            return _instance;
        }
    }

    /// <summary>
    /// Builds the lookup whenever the asset is enabled; a name listed twice in layerData makes
    /// Dictionary.Add throw.
    /// </summary>
    private void OnEnable() {
        animations = new Dictionary<string, AnimationLayer>();
        foreach (AnimationLayer animation in layerData) {
            animations.Add(animation.name, animation);
        }
    }

    /// <summary>
    /// Names that are not listed, or are listed without variations, come back unchanged. Example:
    /// "run" with variations ["1","2"] returns "run1" or "run2".
    /// </summary>
    public static string GetName(string name) {
        if (!instance.animations.ContainsKey(name)) {
            return name;
        }

        if (instance.animations[name].HasVariations()) {
            return instance.animations[name].RandomVariation();
        }
        else {
            return name;
        }
    }
	
	public static void SetLayers(Animation animation)
	{
		if (!animation)
		{
			return;
		}
		
		foreach (var layer in instance.layerData)
		{
			if (layer.HasVariations())
			{
				foreach (var variation in layer.variations)
				{
					// Clip names are the base name plus a suffix, matching what RandomVariation
					// returns; clips missing from the component are skipped.
					if (animation[layer.name + variation] != null)
					{
						animation[layer.name + variation].layer = layer.layer;
					}
				}
			}
			else if (animation[layer.name] != null)
			{
				animation[layer.name].layer = layer.layer;
			}
		}
	}

    [System.Serializable]
    public class AnimationLayer {
		public string name;
		public int layer;
        public string[] variations;

        public bool HasVariations() {
            return variations != null && variations.Length > 0;
        }

        public string RandomVariation() {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1
            // can be picked.
            string variation = variations[Random.Range(0, variations.Length)];
            return name + variation;
        }
    }
}
