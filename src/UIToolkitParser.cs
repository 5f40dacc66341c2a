/*
 * Implements UIParser's factory and layout hooks on UIToolkit objects created in the current
 * atlas's UIToolkit instance. Each element is named, tagged with the first active group, and
 * scaled by a '#scale' entry whose key occurs in its name. All text shares one UIText for the
 * current font; it is created on first use and replaced when the font changes. After a full parse
 * every atlas is sorted.
 */
using UnityEngine;

public class UIToolkitParser : UIParser
{
    /// <summary>
    /// Text renderer for the current font. Null until the first text element or the first GetUIText
    /// call creates it through myText.
    /// </summary>
    private UIText _UIText;

    /// <summary>
    /// Set by '#font'; it is used both as the font name and, with ".png", as the texture name.
    /// </summary>
    private string currentFont;

    /// <summary>
    /// Assigned to every button and radio button created.
    /// </summary>
    public AudioClip buttonUpSound;
    public AudioClip buttonDownSound;

    //easy solution for now, as ui atlases are singletons anyway.
    private System.Collections.Generic.Dictionary<string, UIText> uiTextsPerAtlas;
   

    /// <summary>
    /// '#font' uses this to pick its HD or standard argument.
    /// </summary>
    protected override UI.Resolution resolution
    {
        get
        {
            return UI.instance.resolution;
        }
    }

    /// <summary>
    /// Records the new UIText under the atlas current at creation, overwriting any earlier one for
    /// that atlas.
    /// </summary>
    void UITextAdded(UIText uiText)
    {
        if (uiTextsPerAtlas == null)
            uiTextsPerAtlas = new System.Collections.Generic.Dictionary<string, UIText>();

        uiTextsPerAtlas[currentAtlas] = uiText;
    }

    /// <summary>
    /// Created lazily with the current atlas and font. It uses minimum-length wrapping at 80% of
    /// the screen width.
    /// </summary>
    UIText myText
    {
        get
        {
            if (_UIText == null)
            {
                _UIText = new UIText(UIToolkit.instances[currentAtlas], currentFont, currentFont + ".png");
                _UIText.wrapMode = UITextLineWrapMode.MinimumLength;
                _UIText.lineWrapWidth = UnityEngine.Screen.width * 0.8f;
                UITextAdded(_UIText);
            }
            return _UIText;
        }
    }
    public UIText GetUIText()
    {
        return myText;
    }

    /// <summary>
    /// Throws for an atlas that never had a UIText recorded.
    /// </summary>
    public UIText GetUIText(string atlas)
    {
        return uiTextsPerAtlas[atlas];
    }
    
    protected override void OnAtlasChanged()
    {
        
    }
    
    /// <summary>
    /// A null atlas means the current one, and an unknown atlas is logged and gives zero. Example:
    /// a 64 × 32 frame with customScale 1.5 gives 96 × 48.
    /// </summary>
    public override UnityEngine.Vector2 GetSizeFor(string element, string atlas)
    {
        if (atlas == null)
            atlas = currentAtlas;

        if (!UIToolkit.instances.ContainsKey(atlas))
        {
            Debug.LogError("Can't find atlas: " + atlas);
            return Vector2.zero;
        }

        var info = UIToolkit.instances[atlas].textureInfoForFilename(element);

        return new UnityEngine.Vector2(info.frame.width * UI.instance.customScale, info.frame.height * UI.instance.customScale);
    }

    protected override object CreateJoystick(string name, UnityEngine.Vector2 position, UnityEngine.Vector2 deadZone, float size, string baseSprite, string stickSprite)
    {
        // The joystick shows the stick sprite in a square of side size at the given position and
        // gets the base sprite as its background.
        UIJoystick joystick = UIJoystick.create(UIToolkit.instances[currentAtlas], stickSprite, new UnityEngine.Rect(position.x, position.y, size, size), size / 2, -size / 2);
        joystick.normalize = true;
        joystick.addBackgroundSprite(baseSprite);
        
        joystick.name = name;
        if (currentGroups != null)
            joystick.group = currentGroups[0];
        Scale(joystick);
        return joystick;
    }

    protected override object CreateButton(string name, UnityEngine.Vector2 position, string buttonSprite, string hilightedSprite, int depth)
    {
        // Depth is passed to create and assigned again after it.
        UIButton button = UIButton.create(UIToolkit.instances[currentAtlas], buttonSprite, hilightedSprite, (int)position.x, (int)position.y, depth);
        button.name = name;
        button.filename = buttonSprite;
        button.depth = depth;
        button.touchDownSound = buttonDownSound;
        button.touchUpSound = buttonUpSound;
        
        if (currentGroups != null)
            button.group = currentGroups[0];

        Scale(button);
        
        return button;
    }

    protected override object CreateBar(string name, UnityEngine.Vector2 position, string barSprite, string outerSprite, bool rightToLeft, int offsetX, int offsetY)
    {
        UIProgressBar bar = UIProgressBar.create(UIToolkit.instances[currentAtlas], barSprite, outerSprite, offsetX, offsetY, (int)position.x, (int)position.y, rightToLeft);
        bar.name = name;

        if (currentGroups != null)
            bar.group = currentGroups[0];

        Scale(bar);
        return bar;
    }

    protected override object CreateSprite(string name, UnityEngine.Vector2 position, string sprite, int depth, bool touchable)
    {
        // The sprite's rectangle uses the frame size times customScale, and the sprite is added to
        // the current atlas.
        var info = UIToolkit.instances[currentAtlas].textureInfoForFilename(sprite);

        Rect rect = new Rect(position.x, position.y, info.frame.width * UI.instance.customScale, info.frame.height * UI.instance.customScale);

        UISprite uiSprite = new UISprite(rect, depth, info.uvRect);
        UIToolkit.instances[currentAtlas].addSprite(uiSprite);

        uiSprite.name = name;
        uiSprite.autoRefreshPositionOnScaling = false;

        if (currentGroups != null)
            uiSprite.group = currentGroups[0];

        Scale(uiSprite);
        return uiSprite;
    }

    protected override void UpdateValue(object target, string value)
    {
        // Only text instances take values. Equal text is not reassigned, so an unchanged stat
        // leaves the instance untouched.
        if (target is UITextInstance)
        {
            UITextInstance text = (UITextInstance)target;

            if (text.text != value)
            {
                text.text = value;
            }
        }
    }
    
    protected override object CreateText(string name, UnityEngine.Vector2 position, string text, int depth, UnityEngine.Color color, string alignMode, string verticalMode)
    {
        // Alignment names are matched against the enum names without regard to case. An unmatched
        // name falls back to Left or Top.
        UITextAlignMode alignment = UITextAlignMode.Left;

        foreach (var modes in System.Enum.GetValues(typeof(UITextAlignMode)))
        {
            if (modes.ToString().ToLower() == alignMode.ToLower())
            {
                alignment = (UITextAlignMode)modes;
                break;
            }
        }

        UITextVerticalAlignMode vertical = UITextVerticalAlignMode.Top;
        foreach (var modes in System.Enum.GetValues(typeof(UITextVerticalAlignMode)))
        {
            if (modes.ToString().ToLower() == verticalMode.ToLower())
            {
                vertical = (UITextVerticalAlignMode)modes;
            }
        }

        var textInstance = myText.addTextInstance(text, position.x, position.y, 1f, depth, color, alignment, vertical);
        textInstance.name = name;

        if (currentGroups != null)
            textInstance.group = currentGroups[0];

        textInstance.color = color;

        // Any textColors key contained in the name recolours the text. The loop does not stop, so
        // the last matching key enumerated wins.
        foreach (var tColor in textColors.Keys)
        {
            if (name.Contains(tColor))
                textInstance.color = textColors[tColor];
        }

        // When a scale applies, the position is set again with y negated and depth as z.
        if (Scale(textInstance))
            textInstance.position = new Vector3(position.x, -position.y, depth);
        
        return textInstance;
    }

    protected override void Parent(System.Object element, System.Object parent)
    {
        // Both arguments must be UIObjects, or the casts throw.
        UIObject uiParent = (UIObject)parent;
        UIObject uiElement = (UIObject)element;

        uiElement.ParentTo(uiParent);
    }

    protected override bool Scale(string name)
    {
        // Used by the refresh pass, which only has the element's name.
        return Scale(GetElement<UIObject>(name));
    }

    /// <summary>
    /// The first key found that occurs in the object's name wins. Text gets a text scale; other
    /// objects get a uniform scale that is also stored as their original scale.
    /// </summary>
    private bool Scale(UIObject uiObject)
    {
        foreach (var scale in scales.Keys)
        {
            if (uiObject.name.Contains(scale))
            {
                float newScale = scales[scale];

                if (uiObject is UITextInstance)
                {
                    ((UITextInstance)uiObject).textScale = newScale;
                }
                else
                {
                    uiObject.scale = UnityEngine.Vector3.one * newScale;
                    uiObject.originalScale = uiObject.scale;
                }

                return true;
            }
        }

        return false;
    }

    protected override void SetFont(string fontName)
    {
        currentFont = fontName;

        // Without an existing UIText the new font is only remembered; myText uses it when text is
        // first needed.
        if (_UIText != null)
        {
            //update it
            _UIText = new UIText(UIToolkit.instances[currentAtlas], currentFont, currentFont + ".png");
            _UIText.wrapMode = UITextLineWrapMode.MinimumLength;
            UITextAdded(_UIText);
        }
    }

    protected override void SetAtlas(string atlasName)
    {
        //nothing.
    }

    /// <summary>
    /// Sorts every atlas once after all elements exist rather than after each creation.
    /// </summary>
    protected override void Parsed()
    {
        foreach (var atlas in UIToolkit.instances.Values)
        {
            atlas.sort();
        }
    }

    protected override void SetWrap(int wrap)
    {
        // Acts on the current font's UIText, so the width applies to text added to it.
        _UIText.lineWrapWidth = wrap;
        _UIText.wrapMode = UITextLineWrapMode.MinimumLength;
    }
    
    protected override object CreateRadioButton(string name, Vector2 position, string buttonSprite, string hilightedSprite)
    {
        // Builds a two-state button whose normal and highlighted lists are the same sprite pair;
        // no depth is given.
        UIButton button = UIStateButton.create(UIToolkit.instances[currentAtlas], new string[]{buttonSprite, hilightedSprite}, new string[]{buttonSprite, hilightedSprite}, (int)position.x, (int)position.y);
        button.name = name;
        button.filename = buttonSprite;
        button.touchDownSound = buttonDownSound;
        button.touchUpSound = buttonUpSound;
        
        if (currentGroups != null)
            button.group = currentGroups[0];

        Scale(button);
        
        return button;
    }
}
