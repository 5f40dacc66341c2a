// Stand-in for Unity's built-in components and GUI: renderers, materials, cameras, plain physics, animation, audio, particles.
// They keep their state and draw nothing; GUI calls are recorded in Host.gui.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Color[] pixels;
		Texture2D() { }
		public Texture2D(int width, int height) { pixels = new Color[width * height]; }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public void Apply() { }
	}

	/// <summary>Holds what was drawn into it while active, until a camera that targets it renders again.</summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		internal List<string> drawn = new List<string>();
		public int width, height, depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Material() { }
		public Material(string name) { this.name = name; }
		public Material(Material source) : this(source.name)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			colors = new Dictionary<string, Color>(source.colors);
		}
		/// <summary>
		/// Named colours are kept apart from color, so SetColor("_Color", c) leaves color
		/// unchanged; in Unity, color is the "_Color" property itself.
		/// </summary>
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : color; }
		public void SetColor(string property, Color c) { colors[property] = c; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public Color32[] colors32 = new Color32[0];
		public Vector2[] uv = new Vector2[0];
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material shared;
		Material instance;
		public Material sharedMaterial { get { return instance ?? shared; } set { shared = value; instance = null; } }
		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material { get { return instance ?? (instance = shared == null ? new Material("Default") : new Material(shared)); } set { instance = value; } }
		/// <summary>
		/// The box of the transform's position and local scale, with no mesh; Unity's bounds
		/// enclose the rendered mesh in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class ParticleSystemRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, orthographicSize = 5;
		public bool isOrthoGraphic;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public static Camera main
		{
			get { return Host.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}
		float focal { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		/// <summary>A pinhole projection: pixels from the bottom left, z the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			// Always a perspective projection over the whole screen: isOrthoGraphic and
			// orthographicSize are ignored, unlike Unity's cameras.
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(Screen.width / 2f + l.x * focal / l.z, Screen.height / 2f + l.y * focal / l.z, l.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			var d = new Vector3((s.x - Screen.width / 2f) / focal, (s.y - Screen.height / 2f) / focal, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	/// <summary>An axis-aligned box of size (scaled by the transform) around the transform's position plus center.</summary>
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center, size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.localScale)); } }
	}

	public class SphereCollider : Collider { }

	public class CharacterController : Collider
	{
		/// <summary>
		/// Kept only as values: the controller collides as a box, not as Unity's capsule, and
		/// SphereCollider is a box too, not a sphere.
		/// </summary>
		public float height, radius;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	/// <summary>Plain physics: velocities move bodies, overlapping boxes send trigger and collision messages, rays hit boxes.</summary>
	public static class Physics
	{
		static List<Collider> Colliders()
		{
			return Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && c).ToList();
		}

		internal static void Step()
		{
			foreach (var body in Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null))
				body.transform.position += body.velocity * Time.deltaTime;
			var all = Colliders();
			var now = new HashSet<string>();
			var moving = all.Where(c => c.GetComponent<Rigidbody>() != null).ToList();
			foreach (var a in moving)
				foreach (var b in all)
					if (a.gameObject != b.gameObject && !(moving.Contains(b) && moving.IndexOf(b) < moving.IndexOf(a)) && a.bounds.Intersects(b.bounds))
						Host.Touch(a, b, a.isTrigger || b.isTrigger, now);
			Host.EndTouches(now);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		/// <summary>The nearest box along the ray; boxes that hold the ray's origin are not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float best = maxDistance;
			bool hit = false;
			foreach (var c in Colliders())
			{
				Bounds b = c.bounds;
				float d = b.Cast(ray);
				if (b.Contains(ray.origin) || d < 0 || d > best) continue;
				best = d;
				hit = true;
				hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = c };
			}
			return hit;
		}
	}

	[Serializable]
	public class AnimationState
	{
		public string name;
		public float length = 1, speed = 1, time;
		public int layer;
		public bool enabled;
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
	}

	public class AnimationCurve { }

	public class Animation : Behaviour
	{
		[SerializeField] List<AnimationState> states = new List<AnimationState>();

		/// <summary>Host side: a clip of that name and length.</summary>
		public AnimationState AddClip(string name, float length)
		{
			var s = new AnimationState { name = name, length = length };
			states.Add(s);
			return s;
		}
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
		/// <summary>Stops the other clips of its layer; a clip already playing goes on from where it is.</summary>
		public bool Play(string name)
		{
			var s = this[name];
			if (s == null) return false;
			foreach (var o in states) if (o != s && o.layer == s.layer) o.enabled = false;
			s.enabled = true;
			return true;
		}
		/// <summary>
		/// Switches at once, without the blend over fadeLength that Unity makes.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0; }
		public void Rewind() { foreach (var s in states) s.time = 0; }
		/// <summary>Playing clips advance at their speed and stop at their end, or at their start when playing backwards.</summary>
		internal void Advance(float dt)
		{
			foreach (var s in states.Where(s => s.enabled))
			{
				s.time += dt * s.speed;
				if (s.time >= s.length || s.time < 0) { s.enabled = false; s.time = 0; }
			}
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = new GradientColorKey[0];
		/// <summary>The colour at time t, blended between the keys around it; white without keys.</summary>
		public Color Evaluate(float t)
		{
			if (colorKeys.Length == 0) return Color.white;
			var keys = colorKeys.OrderBy(k => k.time).ToArray();
			if (t <= keys[0].time) return keys[0].color;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time)
				{
					Color a = keys[i - 1].color, b = keys[i].color;
					float f = (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
					return new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
				}
			return keys[keys.Length - 1].color;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, isPlaying;
		public float delay;
		/// <summary>
		/// isPlaying stays true however short the clip; Unity's turns false when a clip that does
		/// not loop ends.
		/// </summary>
		public void PlayDelayed(float delay) { this.delay = delay; isPlaying = clip != null; }
	}

	public class ParticleEmitter : Component
	{
		public int particleCount;
		public void Emit() { particleCount++; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum EventType { Repaint }

	public class Event
	{
		public EventType type { get; private set; }
		/// <summary>
		/// Each read gives a new Repaint event, so OnGUI never sees the Layout or input events
		/// Unity sends.
		/// </summary>
		public static Event current { get { return new Event { type = EventType.Repaint }; } }
	}

	public static class GUI
	{
		public static void Box(Rect position, string text) { Host.gui.Add("Box " + position + " " + text); }
		public static void Label(Rect position, string text) { Host.gui.Add("Label " + position + " " + text); }
		/// <summary>True when the host's click lies inside it.</summary>
		public static bool Button(Rect position, string text)
		{
			Host.gui.Add("Button " + position + " " + text);
			return Host.click.HasValue && position.Contains(Host.click.Value);
		}
		/// <summary>A render texture's drawing follows it.</summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			Host.gui.Add("Texture " + position + " " + image.name);
			if (image is RenderTexture) Host.gui.AddRange(((RenderTexture)image).drawn);
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Ignores the texture, source rect and borders; it only records a block of the colour.
		/// </summary>
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int left, int right, int top, int bottom, Color color)
		{
			(RenderTexture.active != null ? RenderTexture.active.drawn : Host.gui).Add("Block " + screenRect + " " + color);
		}
	}

	public static class GL
	{
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}
}
