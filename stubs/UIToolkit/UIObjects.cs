// Stand-in for the UIToolkit UI library: UI objects, sprites, buttons, joystick and progress bar (no drawing).
using System.Collections.Generic;
using UnityEngine;

public class UIObject
{
	public string name, group;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one, originalScale = Vector3.one;
	List<UIObject> children = new List<UIObject>();
	UIObject parent;
	Vector3 offset;
	bool _hidden;

	public bool hidden
	{
		get { return _hidden; }
		set { _hidden = value; foreach (var c in children) c.hidden = value; }
	}

	public Vector3 position
	{
		get { return parent == null ? offset : parent.position + offset; }
		set { offset = parent == null ? value : value - parent.position; }
	}

	public void ParentTo(UIObject newParent)
	{
		var p = position;
		parent = newParent;
		newParent.children.Add(this);
		position = p;
	}
}

public class UISprite : UIObject
{
	internal UIToolkit manager;
	public int depth;
	public Rect uvRect;
	public bool autoRefreshPositionOnScaling = true;
	float width, height;

	public UISprite(Rect frame, int depth, Rect uvRect)
	{
		position = new Vector3(frame.x, -frame.y, depth);
		width = frame.width;
		height = frame.height;
		this.depth = depth;
		this.uvRect = uvRect;
	}

	public virtual Rect frame
	{
		get { return new Rect(position.x, -position.y, width * scale.x, height * scale.y); }
	}

	public void setSpriteImage(string filename)
	{
		var info = manager.textureInfoForFilename(filename);
		width = info.frame.width;
		height = info.frame.height;
		uvRect = info.uvRect;
	}

	internal virtual void touch(Vector2 point, bool down) {}
}

public class UIButton : UISprite
{
	public AudioClip touchDownSound, touchUpSound;
	public string filename;
	protected string highlightedFilename;
	public bool highlighted;

	protected UIButton(Rect frame, int depth, Rect uvRect) : base(frame, depth, uvRect) {}

	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, int depth)
	{
		var info = manager.textureInfoForFilename(filename);
		var button = new UIButton(new Rect(xPos, yPos, info.frame.width, info.frame.height), depth, info.uvRect) { filename = filename, highlightedFilename = highlightedFilename };
		manager.addSprite(button);
		return button;
	}

	internal override void touch(Vector2 point, bool down)
	{
		bool h = down && frame.Contains(point);
		if (h == highlighted)
			return;
		highlighted = h;
		setSpriteImage(h ? highlightedFilename : filename);
	}
}

public class UIStateButton : UIButton
{
	public int state;
	string[] filenames, highlightedFilenames;

	UIStateButton(Rect frame, Rect uvRect) : base(frame, 0, uvRect) {}

	public static UIStateButton create(UIToolkit manager, string[] filenames, string[] highlightedFilenames, int xPos, int yPos)
	{
		var info = manager.textureInfoForFilename(filenames[0]);
		var button = new UIStateButton(new Rect(xPos, yPos, info.frame.width, info.frame.height), info.uvRect) { filenames = filenames, highlightedFilenames = highlightedFilenames, filename = filenames[0], highlightedFilename = highlightedFilenames[0] };
		manager.addSprite(button);
		return button;
	}

	internal override void touch(Vector2 point, bool down)
	{
		if (down && !highlighted && frame.Contains(point))
		{
			state = (state + 1) % filenames.Length;
			filename = filenames[state];
			highlightedFilename = highlightedFilenames[state];
		}
		base.touch(point, down);
	}
}

public class UIJoystick : UISprite
{
	public bool normalize;
	public Vector2 joystickPosition;
	Vector2 centre;
	bool held;

	UIJoystick(Rect hitArea, Rect uvRect) : base(hitArea, 0, uvRect) {}

	public static UIJoystick create(UIToolkit manager, string filename, Rect hitArea, float xPos, float yPos)
	{
		var joystick = new UIJoystick(hitArea, manager.textureInfoForFilename(filename).uvRect) { centre = new Vector2(xPos, yPos) };
		manager.addSprite(joystick);
		return joystick;
	}

	public void addBackgroundSprite(string filename)
	{
		var info = manager.textureInfoForFilename(filename);
		float w = info.frame.width, h = info.frame.height;
		var sprite = new UISprite(new Rect(position.x + centre.x - w / 2, -position.y - centre.y - h / 2, w, h), depth + 1, info.uvRect);
		manager.addSprite(sprite);
		sprite.ParentTo(this);
	}

	internal override void touch(Vector2 point, bool down)
	{
		var f = frame;
		held = down && (held || f.Contains(point));
		if (!held)
		{
			joystickPosition = Vector2.zero;
			return;
		}
		var d = new Vector2(Mathf.Clamp((point.x - position.x - centre.x) / (f.width / 2), -1, 1), Mathf.Clamp((-point.y - position.y - centre.y) / (f.height / 2), -1, 1));
		joystickPosition = normalize && d.sqrMagnitude > 1 ? d.normalized : d;
	}
}

public class UIProgressBar : UISprite
{
	float _value = 1;
	int offsetX, offsetY;
	bool rightToLeft;

	UIProgressBar(Rect frame, Rect uvRect) : base(frame, 0, uvRect) {}

	public static UIProgressBar create(UIToolkit manager, string barFilename, string borderFilename, int offsetX, int offsetY, int xPos, int yPos, bool rightToLeft)
	{
		var info = manager.textureInfoForFilename(barFilename);
		var bar = new UIProgressBar(new Rect(xPos, yPos, info.frame.width, info.frame.height), info.uvRect) { offsetX = offsetX, offsetY = offsetY, rightToLeft = rightToLeft };
		manager.addSprite(bar);
		info = manager.textureInfoForFilename(borderFilename);
		var border = new UISprite(new Rect(xPos, yPos, info.frame.width, info.frame.height), 1, info.uvRect);
		manager.addSprite(border);
		border.ParentTo(bar);
		return bar;
	}

	public float value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}

	public override Rect frame
	{
		get
		{
			var f = base.frame;
			float w = f.width * _value;
			return new Rect(f.x + offsetX + (rightToLeft ? f.width - w : 0), f.y + offsetY, w, f.height);
		}
	}
}
