// Stand-in for the UIToolkit UI library: the UI settings component, the atlas component and its frame info.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace P31Utility { class Namespace {} }

public class UI : MonoBehaviour
{
	public enum Resolution { Normal, HD, Low }

	public static UI instance;
	public Resolution resolution;
	public float scale = 1, customScale = 1;

	void Awake()
	{
		instance = this;
	}
}

public struct UITextureInfo
{
	public Rect frame;
	public Rect uvRect;
}

public class UIToolkit : MonoBehaviour
{
	public static Dictionary<string, UIToolkit> instances = new Dictionary<string, UIToolkit>();
	public string texturePackerConfigName;
	Dictionary<string, UITextureInfo> frames = new Dictionary<string, UITextureInfo>();
	List<UISprite> sprites = new List<UISprite>();

	void Awake()
	{
		instances[gameObject.name] = this;
		var root = JsonDocument.Parse(((TextAsset)Resources.Load(texturePackerConfigName)).text).RootElement;
		var size = root.GetProperty("meta").GetProperty("size");
		float w = size.GetProperty("w").GetSingle(), h = size.GetProperty("h").GetSingle();
		foreach (var f in root.GetProperty("frames").EnumerateObject())
		{
			var r = f.Value.GetProperty("frame");
			var frame = new Rect(r.GetProperty("x").GetSingle(), r.GetProperty("y").GetSingle(), r.GetProperty("w").GetSingle(), r.GetProperty("h").GetSingle());
			frames[f.Name] = new UITextureInfo { frame = frame, uvRect = new Rect(frame.x / w, 1 - (frame.y + frame.height) / h, frame.width / w, frame.height / h) };
		}
	}

	public UITextureInfo textureInfoForFilename(string filename)
	{
		if (frames.TryGetValue(filename, out var info))
			return info;
		Debug.LogError("Can't find frame " + filename + " in atlas " + name);
		return default(UITextureInfo);
	}

	public void addSprite(UISprite sprite)
	{
		sprite.manager = this;
		sprites.Add(sprite);
	}

	public void sort()
	{
		sprites = sprites.OrderBy(s => s.depth).ToList();
	}

	void Update()
	{
		var m = Input.mousePosition;
		var p = new Vector2(m.x, Screen.height - m.y);
		bool down = Input.GetMouseButton(0);
		foreach (var s in sprites)
			s.touch(p, down && !s.hidden);
	}
}
