// Stand-in for the engine's player loop. Host is the host's side (not Unity's API): it advances frames, sets input, registers
// prefabs and scene builders, sets screen, platform and save folder, pauses or quits, and sends a message to an object by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>(), made = new List<GameObject>();
		internal static List<ScriptableObject> assets = new List<ScriptableObject>();
		internal static List<Component> pending = new List<Component>();
		internal static List<Tuple<Object, float>> toDestroy = new List<Tuple<Object, float>>();
		internal static List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static HashSet<string> touching = new HashSet<string>();
		internal static int prefabDepth, building;
		internal static string levelToLoad;
		static string tempSave;
		internal static AsyncOperation levelOperation;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>Every line the game logged, and how many of them were errors.</summary>
		public static List<string> log = new List<string>();
		public static int errors;
		/// <summary>Whether the log is also printed to the console.</summary>
		public static bool echo = true;
		/// <summary>The point that a GUI.Button under it sees clicked in the next frame.</summary>
		public static Vector2? click;
		/// <summary>What OnGUI drew in the last frame, one line a call.</summary>
		public static List<string> gui = new List<string>();
		/// <summary>Whether the sign-in service accepts the local user.</summary>
		public static bool signIn = true;
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Forgets every object, asset, prefab, scene and setting, as a new start of the engine.</summary>
		public static void Reset()
		{
			foreach (var g in made) g.destroyed = true;
			foreach (var a in assets) a.destroyed = true;
			objects.Clear(); made.Clear(); assets.Clear(); pending.Clear(); toDestroy.Clear(); invokes.Clear(); coroutines.Clear();
			prefabs.Clear(); scenes.Clear(); touching.Clear(); Resources.cache.Clear(); log.Clear(); gui.Clear();
			errors = 0; click = null; signIn = true; levelToLoad = null; prefabDepth = building = 0;
			Time.Reset();
			Input.Reset();
			// A fixed seed, so each run after Reset draws the same numbers; Unity seeds
			// differently on each run.
			Random.InitState(1);
			SetScreen(1024, 768);
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.loadedLevelName = "";
			if (Directory.Exists(tempSave)) Directory.Delete(tempSave, true);
			SetSaveFolder(tempSave = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
		}

		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
		public static void SetSaveFolder(string path) { Application.persistentDataPath = Directory.CreateDirectory(path).FullName; }
		public static void SetKey(KeyCode key, bool down) { Input.Set("key" + key, down); }
		public static void SetButton(string button, bool down) { Input.Set("button" + button, down); }
		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
		/// <summary>Mouse or touch: position with its origin at the bottom left, and whether it is down.</summary>
		public static void SetMouse(Vector3 position, bool down) { Input.mousePosition = position; Input.Set("mouse0", down); }

		/// <summary>Objects made inside build are a prefab: kept out of the scene and never woken, until instantiated.</summary>
		public static GameObject RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabDepth++;
			try { return prefabs[path] = build(); }
			finally { prefabDepth--; }
		}
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Ends the scene's objects and builds the named scene, waking its objects once all are made.</summary>
		public static void LoadLevel(string name)
		{
			foreach (var g in SceneObjects().Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			Application.loadedLevelName = name;
			building++;
			try { scenes[name](); }
			finally { EndBuild(); }
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
		public static void Quit() { Broadcast("OnApplicationQuit", null); }
		public static void SendMessage(string objectName, string method, object value)
		{
			GameObject target = GameObject.Find(objectName);
			if (target == null) Debug.LogWarning("SendMessage " + method + ": object " + objectName + " not found");
			else target.SendMessage(method, value);
		}
		static void Broadcast(string message, object value)
		{
			foreach (var c in SceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) Call(c, message, value);
		}

		/// <summary>One frame: Start, FixedUpdate, physics, Update, coroutines, Invoke, animation, LateUpdate, cameras (clearing their target textures), OnGUI, then destruction and level loads.</summary>
		public static void Step(float deltaTime = 1 / 60f)
		{
			if (levelToLoad != null) LoadPending();
			Time.Advance(deltaTime);
			foreach (var b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
			// FixedUpdate and physics run once a frame with the frame's time step, where Unity
			// runs them zero or more times at a fixed step.
			foreach (var b in Live()) Call(b, "FixedUpdate");
			Physics.Step();
			foreach (var b in Live()) Call(b, "Update");
			foreach (var co in coroutines.ToList()) co.Resume();
			coroutines.RemoveAll(c => c.done);
			foreach (var i in invokes.Where(i => i.Item3 <= Time.time).ToList())
			{
				invokes.Remove(i);
				if (i.Item1) Call(i.Item1, i.Item2);
			}
			foreach (var a in Live().OfType<Animation>()) a.Advance(Time.deltaTime);
			foreach (var b in Live()) Call(b, "LateUpdate");
			gui.Clear();
			foreach (var c in Live().OfType<Camera>()) if (c.targetTexture != null) c.targetTexture.drawn.Clear();
			// OnGUI runs once a frame, as for the single Repaint event; Unity calls it once for
			// each GUI event.
			foreach (var b in Live()) Call(b, "OnGUI");
			click = null;
			foreach (var d in toDestroy.Where(d => d.Item2 <= Time.time).ToList())
			{
				toDestroy.Remove(d);
				DestroyNow(d.Item1);
			}
			if (levelToLoad != null) LoadPending();
			Input.EndFrame();
		}

		static void LoadPending()
		{
			string name = levelToLoad;
			levelToLoad = null;
			LoadLevel(name);
			if (levelOperation != null) levelOperation.isDone = true;
			levelOperation = null;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }
		static List<Behaviour> Live()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.enabled && b.awoken && b).ToList();
		}

		internal static void Added(Component c)
		{
			if (!c.gameObject.inScene) return;
			if (building > 0) pending.Add(c);
			else if (c.gameObject.activeInHierarchy) Wake(c);
		}
		internal static void EndBuild()
		{
			if (--building > 0) return;
			var woken = pending.ToList();
			pending.Clear();
			foreach (var c in woken) if (c && c.gameObject.activeInHierarchy) Wake(c);
		}
		static void Wake(Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Serializer.Defaults(b);
			Call(b, "Awake");
			if (b.enabled && b) Call(b, "OnEnable");
		}
		internal static void Activate(GameObject g, bool active)
		{
			foreach (var c in g.components.ToList())
			{
				var b = c as Behaviour;
				if (b == null || !b.enabled) continue;
				if (!active) { if (b.awoken) Call(b, "OnDisable"); }
				else if (!b.awoken) Wake(b);
				else Call(b, "OnEnable");
			}
			foreach (Transform child in g.transform) if (child.gameObject.activeSelf) Activate(child.gameObject, active);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			var g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform) DestroyNow(child.gameObject);
				foreach (var c in g.components.ToList()) DestroyNow(c);
				g.destroyed = true;
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				objects.Remove(g);
				return;
			}
			var b = o as Behaviour;
			if (b != null && b.awoken)
			{
				if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			if (o is ScriptableObject) Call(o, "OnDestroy");
			o.destroyed = true;
		}

		internal static IEnumerable<Type> Lineage(Type t)
		{
			for (; t != null; t = t.BaseType) yield return t;
		}

		/// <summary>The method of that name on the most-derived class that declares one, of any visibility.</summary>
		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				m = Lineage(type).Select(t => t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1)).FirstOrDefault(x => x != null);
				methods[key] = m;
			}
			return m;
		}

		internal static bool Call(Object target, string name, object value = null)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		internal static void Send(GameObject g, string name, object value, bool require)
		{
			bool received = false;
			foreach (var c in g.components.OfType<MonoBehaviour>().ToList()) received |= c && Call(c, name, value);
			if (!received && require) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			co.Next();
			return co;
		}

		internal static void Touch(Collider a, Collider b, bool trigger, HashSet<string> now)
		{
			string key = a.GetHashCode() + ":" + b.GetHashCode();
			now.Add(key);
			bool entered = !touching.Contains(key);
			// Triggers get only OnTriggerEnter, and collisions only Enter then Stay; no
			// OnTriggerStay, OnTriggerExit or OnCollisionExit is sent as Unity would.
			if (trigger && entered)
			{
				Send(a.gameObject, "OnTriggerEnter", b, false);
				Send(b.gameObject, "OnTriggerEnter", a, false);
			}
			else if (!trigger)
			{
				string message = entered ? "OnCollisionEnter" : "OnCollisionStay";
				Send(a.gameObject, message, new Collision { collider = b }, false);
				Send(b.gameObject, message, new Collision { collider = a }, false);
			}
		}
		internal static void EndTouches(HashSet<string> now) { touching = now; }
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object waitingFor;
		int frame;
		float until;

		internal void Next()
		{
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogError(e);
				return;
			}
			waitingFor = routine.Current;
			frame = Time.frameCount;
			var wait = waitingFor as WaitForSeconds;
			until = Time.time + (wait == null ? 0 : wait.seconds);
		}

		internal void Resume()
		{
			if (done) return;
			if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return; }
			var co = waitingFor as Coroutine;
			var op = waitingFor as AsyncOperation;
			bool ready = co != null ? co.done : op != null ? op.isDone : Time.frameCount > frame && Time.time >= until;
			if (ready) Next();
		}
	}
}
