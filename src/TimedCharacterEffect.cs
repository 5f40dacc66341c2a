/*
 * Describes one timed effect of an effect sequence and applies it to a character. Create makes a
 * per-run copy, rolling a random time between the limits when randomTime is set. Run acts on the
 * character according to type, and each type reads the shared parameter fields in its own way.
 * Effects sort by time through CompareTo.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chooses which branch of Run handles an effect.
/// </summary>
public enum EntityEffectType
{
	SpawnGameObject,
	RemoveGameObject,
	SetVisible,
	SetEmit,
	PlaySound,
	PlayAnimation,
	CallMethod,
	SetActive,
}

[Serializable]
public class TimedCharacterEffect : IComparable
{
	/// <summary>
	/// Sort key for CompareTo.
	/// </summary>
	public float time;
	public float randomMinimumTime;
	public float randomMaximumTime;
	public bool randomTime;

	public GameObject instantiatedObject;
	public bool active;
	public EntityEffectType type;
	public String stringParam;
	public String stringParam2;
	public String component;
	public String method;
	public String parameter;
	public float floatParam;
	public int intParam;
	public bool boolParam;

	/// <summary>
	/// A random time is rolled for each copy, so limits of 1 and 3 may give 2.4 on one run and 1.1
	/// on the next.
	/// </summary>
	public TimedCharacterEffect Create(EffectSequence sequence)
	{
		TimedCharacterEffect newEffect = new TimedCharacterEffect();
		newEffect.type = type;
		newEffect.instantiatedObject = instantiatedObject;
		newEffect.active = active;
		newEffect.stringParam = stringParam;
		newEffect.stringParam2 = stringParam2;
		newEffect.floatParam = floatParam;
		newEffect.component = component;
		newEffect.method = method;
		newEffect.parameter = parameter;
		newEffect.randomTime = randomTime;
		newEffect.boolParam = boolParam;
		if(randomTime)
		{
			newEffect.time = UnityEngine.Random.Range (randomMinimumTime, randomMaximumTime);
		}
		else
		{
			newEffect.time = time;
		}
		
		return newEffect;
	}

	public void Run(GameCharacter character)
	{
		switch(type)
		{
		case EntityEffectType.SpawnGameObject:
			// Spawns as a child at the character's position and rotation, keeping the prefab's
			// name so that RemoveGameObject's name match can find it.
			GameObject newInstance = (GameObject)UnityEngine.Object.Instantiate (instantiatedObject, character.transform.position, character.transform.rotation);
			newInstance.transform.parent = character.transform;
			newInstance.name = instantiatedObject.name;
			break;
		case EntityEffectType.SetActive:
			character.isActive = active;
			break;
		case EntityEffectType.PlayAnimation:
				// stringParam names the clip, stringParam2 optionally names the child to play it
				// on, and floatParam is the playback speed.
				GameObject animated;
				if(string.IsNullOrEmpty (stringParam2))
				{
					animated = character.gameObject;
				}
				else
				{
					animated = character.transform.FindByName(stringParam2).gameObject;
				}
			if(animated.animation[stringParam] == null)
			{
				Debug.LogError (animated.name + " missing animation " + stringParam);
			}
			else
			{
				if(floatParam < 0)
				{ //use this as a sign to reverse the animation and play it from the start
					animated.animation[stringParam].normalizedTime = 1;
				}
				// A speed of 0 leaves the clip frozen.
				animated.animation[stringParam].speed = floatParam;
				animated.animation.Play(stringParam);
			}
			break;
		case EntityEffectType.CallMethod:
			// Finds the component by type name and sends method to it with parameter as the single
			// argument.
			character.GetComponent (component).SendMessage (method, parameter);
			break;
		case EntityEffectType.RemoveGameObject:
			// Only direct children are matched, by substring, so "Fire" also removes "Fireball".
			List<Transform> removeInstances = new List<Transform>();
			foreach(Transform tr in character.transform)
			{
				if(tr.name.Contains (stringParam))
				{
					removeInstances.Add (tr);
				}
			}
			foreach(Transform tr in removeInstances)
			{
				UnityEngine.Object.Destroy (tr.gameObject);
			}
			break;
		case EntityEffectType.SetVisible:
			// active sets visibility, and boolParam is passed as SetVisible's second argument.
			character.SetVisible(active, boolParam);
			break;
		case EntityEffectType.SetEmit:
			ParticleSystem[] particles;
			// An empty stringParam toggles every particle system found from the character.
			// Otherwise only those under the named child are toggled, and a missing child logs an
			// error and changes nothing.
			if(string.IsNullOrEmpty (stringParam))
			{
				particles = character.transform.FindComponents<ParticleSystem>();
			}
			else
			{
				Transform child = character.transform.FindByName (stringParam);
				if(child == null)
				{
					Debug.LogError ("Transform " + stringParam + " not found.");
					break;
				}
				particles = child.FindComponents<ParticleSystem>();
			}
			foreach(ParticleSystem system in particles)
			{
				system.enableEmission = active;				
			}
			break;
		case EntityEffectType.PlaySound:
			// stringParam is the sound name.
			SoundManager.PlaySound(character.gameObject, stringParam, false, 0);
			break;
		}
	}
	
	/// <summary>
	/// A non-effect object compares as equal, returning 0.
	/// </summary>
	public int CompareTo (object obj)
	{
		if (obj is TimedCharacterEffect) {
			return time.CompareTo(((TimedCharacterEffect)obj).time);
		}
		return 0;
	}
}
