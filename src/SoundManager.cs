using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the game's clips by name and plays them on the object's AudioSource.
/// </summary>
public static class SoundManager
{
	private static Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();

	public static void LoadSounds(AudioClip[] clips)
	{
		sounds.Clear();
		if (clips == null)
		{
			return;
		}
		foreach (AudioClip clip in clips)
		{
			sounds[clip.name] = clip;
		}
	}

	/// <summary>
	/// An unknown name logs a warning and plays nothing.
	/// </summary>
	public static void PlaySound(GameObject source, string name, bool loop, float delay)
	{
		if (!sounds.ContainsKey(name))
		{
			Debug.LogWarning("Sound not found: " + name);
			return;
		}
		AudioSource audio = source.GetComponent<AudioSource>();
		if (audio == null)
		{
			audio = source.AddComponent<AudioSource>();
		}
		audio.clip = sounds[name];
		audio.loop = loop;
		audio.PlayDelayed(delay);
	}
}
