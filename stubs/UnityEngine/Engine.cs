// Stand-in for Unity's static services: Time, Debug, Screen, Application, Input, Resources, Social, and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }
		internal static void Advance(float dt) { deltaTime = dt * timeScale; time += deltaTime; frameCount++; }
		internal static void Reset() { deltaTime = time = 0; timeScale = 1; frameCount = 0; }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		static void Write(string line)
		{
			Host.log.Add(line);
			if (Host.echo) Console.WriteLine(line);
		}
		public static void Log(object message) { Write("" + message); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Host.errors++; Write("Error: " + message); }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, IPhonePlayer, Android, WP8Player, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM }
	public enum ThreadPriority { Low, BelowNormal, Normal, High }

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; }
		/// <summary>
		/// Fixed answers, where Unity reports whether it runs in the editor and is playing.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate;
		public static ThreadPriority backgroundLoadingPriority;
		public static string persistentDataPath { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		/// <summary>The level loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Host.levelToLoad = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Host.levelToLoad = name;
			return Host.levelOperation = new AsyncOperation();
		}
	}

	public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Return, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; internal set; }
		internal static void Set(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }
		internal static void EndFrame() { before = new HashSet<string>(held); }
		internal static void Reset() { held.Clear(); before.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
		static bool Down(string n) { return held.Contains(n) && !before.Contains(n); }
		static bool Up(string n) { return !held.Contains(n) && before.Contains(n); }

		public static bool anyKey { get { return held.Count > 0; } }
		/// <summary>
		/// Returns the host's value as is, without the smoothing Unity applies to key-driven axes.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
		public static bool GetButton(string name) { return held.Contains("button" + name); }
		public static bool GetButtonDown(string name) { return Down("button" + name); }
		public static bool GetButtonUp(string name) { return Up("button" + name); }
		public static bool GetKeyUp(KeyCode key) { return Up("key" + key); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse" + button); }
		public static bool GetMouseButtonUp(int button) { return Up("mouse" + button); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Type[] art = { typeof(Material), typeof(Texture), typeof(AudioClip), typeof(Mesh) };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>A registered prefab, "path.txt" as a TextAsset, "path.json" as a ScriptableObject, or a blank placeholder for missing art.</summary>
		public static Object Load(string path, Type type)
		{
			GameObject prefab;
			if (Host.prefabs.TryGetValue(path, out prefab))
				return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
			Object o;
			if (cache.TryGetValue(path, out o) && o) return o;
			string file = Path.Combine(Host.resourcesPath, path), name = Path.GetFileName(path);
			if (File.Exists(file + ".txt")) o = new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
			else if (File.Exists(file + ".json")) o = Serializer.Asset(File.ReadAllText(file + ".json"), type, name);
			else if (art.Any(a => a.IsAssignableFrom(type))) { o = (Object)Activator.CreateInstance(type, true); o.name = name; }
			else return null;
			return cache[path] = o;
		}
		/// <summary>Forgets loaded assets, so the next Load reads them again.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			cache.Clear();
			return new AsyncOperation { isDone = true };
		}
	}

	/// <summary>Stand-in for the sign-in service: the local user signs in when Host.signIn allows it.</summary>
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
	}

	public class LocalUser
	{
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = Host.signIn;
			callback(authenticated);
		}
	}
}
