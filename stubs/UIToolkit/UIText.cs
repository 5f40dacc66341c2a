// Stand-in for the UIToolkit UI library: text and text instances (no glyphs drawn).
using System.Collections.Generic;
using UnityEngine;

public enum UITextAlignMode { Left, Center, Right }
public enum UITextVerticalAlignMode { Top, Middle, Bottom }
public enum UITextLineWrapMode { None, MinimumLength }

public class UIText
{
	public UITextLineWrapMode wrapMode;
	public float lineWrapWidth;
	public List<UITextInstance> textInstances = new List<UITextInstance>();

	/// <summary>
	/// Both names are ignored in this stub; UIToolkit's UIText loads its font from them.
	/// </summary>
	public UIText(UIToolkit manager, string fontName, string textureName) {}

	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale, int depth, Color color, UITextAlignMode alignMode, UITextVerticalAlignMode verticalAlignMode)
	{
		var instance = new UITextInstance(this) { text = text, textScale = scale, color = color, alignment = alignMode, verticalAlignment = verticalAlignMode, position = new Vector3(xPos, -yPos, depth) };
		textInstances.Add(instance);
		return instance;
	}
}

public class UITextInstance : UIObject
{
	public string text;
	public float textScale;
	public UITextAlignMode alignment;
	public UITextVerticalAlignMode verticalAlignment;
	UIText parentText;

	internal UITextInstance(UIText parentText)
	{
		this.parentText = parentText;
	}

	public void clear()
	{
		parentText.textInstances.Remove(this);
	}
}
