/*
 * Reads a text layout asset line by line and builds UI elements from it. Each line is split into a
 * command and comma-separated arguments. Lines starting with '#' change parser state: platform
 * conditions, atlas, anchoring hooks, groups, arrays, scales, text colours and reference points.
 * Any other line becomes an element through the abstract factory methods that subclasses
 * implement. Coordinates are expressions: ParseCoordinate substitutes placeholders and
 * percentages, then StringToCoordinate evaluates the arithmetic. Each element's name, texture info
 * and final position are recorded, and tab-indented lines are placed relative to the last
 * unindented element and parented to it. RefreshUI re-runs the same pass to move and rescale
 * existing elements instead of creating them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using P31Utility;
using Object = System.Object;

abstract public class UIParser : MonoBehaviour
{
    /// <summary>
    /// Layout source; its text is split on newlines by ParseLayout.
    /// </summary>
    public TextAsset UILayout;
    
    /// <summary>
    /// Created objects by name. Array members carry an "_x_y" suffix. Created in Awake and kept
    /// across refreshes.
    /// </summary>
    private Dictionary<string, object> elements;
    /// <summary>
    /// Group name to the objects created while that group was active. Rebuilt only on a full parse.
    /// </summary>
    private Dictionary<string, List<object>> groups;
    /// <summary>
    /// Atlas name to the objects created while that atlas was current. Each key is added by the
    /// '#atlas' directive.
    /// </summary>
    private Dictionary<string, List<object>> elementsByAtlas;
    /// <summary>
    /// Variable name to the text object whose value UpdateBindings refreshes; filled by text lines
    /// whose text starts with '$'.
    /// </summary>
    private Dictionary<string, object> bindings;
	
	/// <summary>
	/// Filled by '#scale' with a name fragment and a scale factor. Cleared at '#endgroup' and at
	/// the start of every pass.
	/// </summary>
	protected Dictionary<string, float> scales;
	/// <summary>
	/// Filled by '#textcolor' with a name fragment and a colour. It has the same lifetime as
	/// scales.
	/// </summary>
	protected Dictionary<string, Color> textColors;
	
	/// <summary>
	/// Texture info of every parsed element by name; read by '#ref'.
	/// </summary>
	protected Dictionary<string, UITextureInfo> infos;
	/// <summary>
	/// Final screen position of every parsed element by name, after hooks and parent offsets; read
	/// by '#ref' and by element_x/element_y.
	/// </summary>
	protected Dictionary<string, Vector2> positions;
	
    /// <summary>
    /// Invoked once at the end of a full parse, after Parsed; never invoked during a refresh.
    /// </summary>
    private UIParsed uiParsed;
    public delegate void UIParsed();
    
    /// <summary>
    /// Anchor used for unindented lines. x takes "left", "right", "center" or "float", and y takes
    /// "top", "bottom", "center" or "float". Each pass resets them to left/top.
    /// </summary>
    private string xHook, _currentAtlas;
    private string yHook;
    
    /// <summary>
    /// Groups named by the latest '#group'; null outside a group block.
    /// </summary>
    protected string[] currentGroups;
    /// <summary>
    /// Position of the last placed element. Source of "auto", previous_x and previous_y.
    /// </summary>
    private Vector2 previous;
    /// <summary>
    /// Last object created from an unindented line; indented objects are parented to it.
    /// </summary>
    private Object parentElement;
    
    /// <summary>
    /// Texture info of the sprite named on the current line. Supplies the "width" and "height"
    /// placeholders.
    /// </summary>
    protected UITextureInfo currentInfo;
    protected UITextureInfo previousInfo;
    
    /// <summary>
    /// True when the raw line began with a tab character; spaces do not count.
    /// </summary>
    private bool tabbed;
    /// <summary>
    /// Position of the last unindented element, or of an unindented '#ref' target, added to
    /// indented positions.
    /// </summary>
    private Vector2 parent;
    
    /// <summary>
    /// Column (x) and row (y) index of the array member being built. It is kept as a field so
    /// ParseLine can offset and name the member.
    /// </summary>
    private Vector2 currentArrayPosition;
    private UnityEngine.Vector2 arraySpacing;
    private UnityEngine.Vector2 arrayOffset;
    private bool isArray;
    private int arrayWidth, arrayHeight;
    
    private UITextureInfo parentInfo;
    /// <summary>
    /// True only while RefreshUI runs ParseLayout.
    /// </summary>
    private bool onlyRefresh;
    
    /// <summary>
    /// Called by the currentAtlas setter each time '#atlas' assigns it.
    /// </summary>
    protected abstract void OnAtlasChanged();
    
    protected abstract UI.Resolution resolution { get; }
    /// <summary>
    /// Size in pixels of the named sprite in the given atlas; a null atlas is handled by the
    /// override.
    /// </summary>
    public abstract Vector2 GetSizeFor(string element, string atlas);
    
    protected abstract void UpdateValue(object target, string value);
    
    /// <summary>
    /// Each factory returns the created object. A null result is logged as "&lt;command&gt; not
    /// found." and the element is then not registered.
    /// </summary>
    protected abstract object CreateButton(string name, Vector2 position, string buttonSprite, string hilightedSprite, int depth);
    protected     abstract object CreateJoystick(string name, Vector2 position, Vector2 deadZone, float size, string baseSprite, string stickSprite);
    protected     abstract object CreateBar(string name, Vector2 position, string barSprite, string outerSprite, bool rightToLeft, int offsetX, int offsetY);
    protected abstract object CreateSprite(string name, Vector2 position, string sprite, int depth, bool touchable);
    protected abstract object CreateText(string name, Vector2 position, string text, int depth, Color color, string align, string verticalAlign);
    
    protected abstract object CreateRadioButton(string name, Vector2 position, string buttonSprite, string hilightedSprite);
    
    protected abstract void SetFont(string fontName);
    protected abstract void SetWrap(int wrap);
    
    protected abstract void SetAtlas(string atlasName);
    
    /// <summary>
    /// Returns whether a scale entry matched; CreateText uses this to decide whether to reposition
    /// text.
    /// </summary>
    protected abstract bool Scale(string name);
    protected abstract void Parent(Object element, Object parent);
    
    /// <summary>
    /// Setting it notifies the subclass through OnAtlasChanged before SetAtlas is called.
    /// </summary>
    protected string currentAtlas
    {
        get
        {
            return _currentAtlas;
        }
        set
        {
            _currentAtlas = value;
            OnAtlasChanged();
        }
    }
    
    /// <summary>
    /// Only these two maps are created here. The rest are created by the first full ParseLayout,
    /// because a refresh must keep them.
    /// </summary>
    void Awake()
    {
        elements = new Dictionary<string, Object>();
        elementsByAtlas = new Dictionary<string, List<Object>>();
    }

    public void SetParsedDelegate(UIParsed parsedDelegate)
    {
        uiParsed = parsedDelegate;
    }
    
    /// <summary>
    /// Returns default(T) for an unknown name; an object of a different type makes the cast throw.
    /// </summary>
    public T GetElement<T>(string name)
    {
        if (elements.ContainsKey(name))
            return (T)elements[name];
        return default(T);
    }
    
    /// <summary>
    /// Uses the dictionary indexer and Cast&lt;T&gt;, so an unknown group or an element that is not
    /// a T throws.
    /// </summary>
    public T[] GetGroup<T>(string name)
    {
		return groups[name].Cast<T>().ToArray();
    }
    
    /// <summary>
    /// Keeps only the items that are T and silently skips the others. An atlas never named by
    /// '#atlas' throws from the indexer.
    /// </summary>
    public T[] GetAllFromAtlas<T>(string atlas)
    {
        List<T> arr = new List<T>();
        foreach (var item in elementsByAtlas[atlas])
        {
            if (item is T)
                arr.Add((T)item);
        }

        return arr.ToArray();
    }

    /// <summary>
    /// Unity runs Awake before Start, so elements and elementsByAtlas exist when the first parse
    /// begins.
    /// </summary>
    void Start()
    {
        ParseLayout();
    }

    //counld parse hardcoded, elements, variables and numbers
    public float StringToCoordinate(string input)
    {
        return StringToCoordinate(input, false);
    }

    /// <summary>
    /// isMinus carries a leading unary minus into the leftmost operand only. Example: "-3*2" splits
    /// at "-" with an empty left side, so "3*2" is evaluated with isMinus true. That split gives 3
    /// negated times 2, which is -6.
    /// </summary>
    public float StringToCoordinate(string input, bool isMinus)
    {
        // Operators are tried in this order and each split is at the last occurrence, so "+" and
        // "-" bind loosest and everything evaluates left to right. Example: "10-2*3" splits at "-"
        // into 10 and "2*3", giving 4, and "1-2+3" splits at "+" into "1-2" and 3, giving 2.
        string[] opperations = new string[]{"+", "-", "*", "/"};

        // Operands arrive from splits with surrounding spaces, so each recursion trims first.
        input = input.Trim();

        string left;
        string right;

        foreach (var opperation in opperations)
        {
            if (input.Contains(opperation))
            {
                left = input.Substring(0, input.LastIndexOf(opperation));
                right = input.Substring(input.LastIndexOf(opperation) + 1);

                // A "-" needs extra handling because it can be unary, or can follow another
                // operator, rather than always being a subtraction.
                if (opperation == "-")
                {
                    left = left.Trim();

                    // The minus is the first character, as in "-5". The call re-evaluates "5" with
                    // isMinus set and returns -5.
                    if (left == string.Empty)
                        return StringToCoordinate(right, true);

                    // Handles "a--b", "a*-b" and "a/-b" by removing the trailing operator from
                    // left and negating right ("a+-b" splits at "+" first). Example: "6*-2" gives
                    // left "6", right "2" and returns -12.
                    for (int i = 1; i < opperations.Length; i++)
                    {
                        if (left.EndsWith(opperations[i]))
                        {
                            left = left.Substring(0, left.Length - 1);

                            if (opperations[i] == "-")
                                return StringToCoordinate(left) - -StringToCoordinate(right);

                            if (opperations[i] == "*")
                                return StringToCoordinate(left) * -StringToCoordinate(right);

                            if (opperations[i] == "/")
                                return StringToCoordinate(left) / -StringToCoordinate(right);

                            if (opperations[i] == "+")
                                return StringToCoordinate(left) + -StringToCoordinate(right);
                        }
                    }

                }

                // Reached for "+", "*" or "/" at the start of the input. The whole input is then
                // given to float.Parse, so "+5" yields 5, or -5 under isMinus.
                if (left.Trim() == string.Empty)
                    return (float.Parse(input) * (isMinus ? -1 : 1));


                // isMinus goes only to the left side, because that side holds the first operand of
                // the original expression.
                if (opperation == "*")
                    return  StringToCoordinate(left, isMinus) * StringToCoordinate(right);

                if (opperation == "/")
                    return  StringToCoordinate(left, isMinus) / StringToCoordinate(right);

                if (opperation == "+")
                    return  StringToCoordinate(left, isMinus) + StringToCoordinate(right);

                if (opperation == "-")
                    return  StringToCoordinate(left, isMinus) - StringToCoordinate(right);
            }
        }

        float toReturn;
        // No operator remains, so the input is a plain number. A value that does not parse is
        // logged and treated as 0.
        if (float.TryParse(input, out toReturn))
            return toReturn * (isMinus ? -1 : 1);

        Debug.LogError("Could not parse to float: " + input);
        return 0;
    }

    /// <summary>
    /// Splits at the first colon. The command is the text before it, and the rest is split on
    /// commas with each piece trimmed. Example: "sprite: logo, 10, 20, logo.png, 1" gives command
    /// "sprite" and five arguments. Later colons stay inside arguments, and commas cannot appear
    /// inside one. Without a colon the whole line is the command, arguments are null, and toLower
    /// is not applied.
    /// </summary>
    public static void ParseCommand(string line, out string command, out string[] arguments, bool toLower)
    {
        //no arguments
        if (line.IndexOf(":") == -1)
        {
            command = line;
            arguments = null;
            return;
        }

        command = line.Substring(0, line.IndexOf(":"));
        if (toLower)
            command = command.ToLower();

        var args = line.Substring(line.IndexOf(":") + 1);

        arguments = args.Split(","[0]);


        for (int i = 0; i < arguments.Length; i++)
        {
            arguments[i] = arguments[i].Trim();

            if (toLower)
                arguments[i] = arguments[i].ToLower();
        }
    }

    /// <summary>
    /// Runs only in play mode. The full pass creates elements; the refresh pass (onlyRefresh)
    /// reuses the stored infos, positions, groups and bindings and moves existing objects.
    /// </summary>
    public void ParseLayout()
    {
        if (!Application.isPlaying)
            return;
        
        // Lines are split on '\n' only; the Trim below removes any trailing '\r' and the
        // indentation.
        string[] commands = UILayout.text.Split('\n');

        xHook = "left";
        yHook = "top";

        currentGroups = null;

        // A full parse starts with empty maps. A refresh keeps them so that the same names update
        // their entries instead of being reported as duplicates.
        if (!onlyRefresh)
        {
            groups = new Dictionary<string, List<Object>>();
            bindings = new Dictionary<string, Object>();
            textColors = new Dictionary<string, Color>();
			scales = new Dictionary<string, float>();
			infos = new Dictionary<string, UITextureInfo>();
			positions = new Dictionary<string, Vector2>();
        }
        
        // Text colours and scales set outside a group are set again by each pass.
        textColors.Clear();
        scales.Clear();

        // True while inside an '#if' branch for another platform. It suppresses element lines
        // only, so directives inside the branch still take effect.
        bool removeElement = false;

        foreach (var command in commands)
        {
            // The tab test happens before trimming, because trimming removes the indentation that
            // marks a child line.
            if (command.StartsWith("\t"))
                tabbed = true;
            else
                tabbed = false;
            
            string line = command.Trim();

            // Lines starting with ';' are comments.
            if (line.StartsWith(";") || line == string.Empty)
                continue;
            string toUse;
            string[] args;
            
            ParseCommand(line, out toUse, out args, false);

            if (toUse.StartsWith("#"))
            {
                //preProcess
                switch (toUse)
                {
                    // In the editor '#if' and '#else' are skipped, so removeElement stays false
                    // and the elements of every branch are created.
                    case "#if":
                        if (Application.isEditor)
                            break;

                        // Example: "#if: ios, android" on Android sets removal on for ios, then
                        // off for android, and stops there.
                        for (int i = 0; i < args.Length; i++)
                        {
                            if (args[i] == "metro")
                                removeElement = Application.platform != RuntimePlatform.MetroPlayerARM && Application.platform != RuntimePlatform.MetroPlayerX64 && Application.platform != RuntimePlatform.MetroPlayerX86;
                            if (args[i] == "ios")
                                removeElement = Application.platform != RuntimePlatform.IPhonePlayer;
                            if (args[i] == "wp8")
                                removeElement = Application.platform != RuntimePlatform.WP8Player;
                            if (args[i] == "android")
                                removeElement = Application.platform != RuntimePlatform.Android;

                            //if we keep the element, we can skip checking for the others. since this is a or statement.
                            if (!removeElement)
                                break;
                        }

                        break;

                    case "#else":
                        // '#else' only inverts the current state, so nested '#if' blocks are not
                        // supported; '#endif' always turns removal off. The editor ignores it,
                        // as it does '#if'.
                        if (Application.isEditor)
                            break;

                        removeElement = !removeElement;
                        break;

                    case "#endif":
                        removeElement = false;
                        break;

                    // Must come before any element line, since ParseLine adds every object to
                    // elementsByAtlas[currentAtlas].
                    case "#atlas":
                        currentAtlas = args[0];
                        SetAtlas(args[0]);

                        if (!elementsByAtlas.ContainsKey(currentAtlas))
                            elementsByAtlas.Add(currentAtlas, new List<object>());
                        break;

                    // Vertical anchor first, then horizontal, as in "#hook: bottom, right".
                    case "#hook":
                        yHook = args[0].ToLower();
                        xHook = args[1].ToLower();
                        break;

                    // Elements that follow join every listed group; each group's list is created
                    // on first mention.
                    case "#group":
                        currentGroups = args;

                        foreach (var group in currentGroups)
                        {
                            if (!groups.ContainsKey(group)) groups.Add(group, new List<object>());
                        }
                        break;

                    // Clearing scales and colours here scopes '#scale' and '#textcolor' to the
                    // group they appear in.
                    case "#endgroup":
                        currentGroups = null;
                        textColors.Clear();
                        scales.Clear();
                        break;

                    case "#font":
                        // The first argument is used at every resolution except HD, which uses the
                        // second.
                        SetFont(args[resolution == UI.Resolution.HD ? 1 : 0]);
                        break;

                    // Layout "#array: columns, rows, spacingX, spacingY, offsetX, offsetY".
                    // Spacing and offset are coordinate expressions. Each following element line
                    // is built columns × rows times until '#endarray'.
                    case "#array":
                        arrayWidth = int.Parse(args[0]);
                        arrayHeight = int.Parse(args[1]);

                        arraySpacing = ParseVector2(args, 2);
                        arrayOffset = ParseVector2(args, 4);

                        isArray = true;
                        break;

                    case "#endarray":
                        isArray = false;
                        break;

                    case "#scale":
                        // Dictionary.Add throws on a fragment repeated before the next clear.
                        scales.Add(args[0], float.Parse(args[1]));
                        break;

                    case "#textcolor":
                        textColors.Add(args[0], StringTools.ParseColor(args[1]));
                        break;

                    // Makes a named element the reference for "previous" placeholders, and on an
                    // unindented line also the base for indented children. Only positions and
                    // infos change; parentElement, which receives the children, stays the last
                    // created unindented object.
                    case "#ref":
                        UITextureInfo tempInfo = infos[args[0]];
                        Vector2 tempPos = positions[args[0]];
                        
                        previous = tempPos;
                        previousInfo = tempInfo;

                        if (!tabbed)
                        {
                            parentInfo = tempInfo;
                            parent = tempPos;
                        }
                        break;
                        
                    case "#textwrap":
                        // The width is parsed as an x coordinate, so "50%" means half the screen
                        // width.
                        SetWrap(ParseCoordinate(args[0], true));
                        break;
                        
                }
            }
            else if (!removeElement)
            {
                if (isArray)
                {
                    // Columns form the outer loop. A 2 × 3 array therefore creates _0_0, _0_1,
                    // _0_2, _1_0, _1_1, _1_2.
                    for(currentArrayPosition.x = 0; currentArrayPosition.x < arrayWidth; currentArrayPosition.x++)
                    {
                        for (currentArrayPosition.y = 0; currentArrayPosition.y < arrayHeight; currentArrayPosition.y++)
                            ParseLine(toUse, args);
                    }
                }
                else
                    ParseLine(toUse, args);
            }
        }

        // Subclass post-processing and the callback fire only after a full parse, not after a
        // refresh.
        if (!onlyRefresh)
        {
            Parsed();


            if (uiParsed != null)
                uiParsed();
        }
    }

    protected virtual void Parsed()
    { }

    /// <summary>
    /// Argument 0 is the element name, so x and y are arguments 1 and 2.
    /// </summary>
    public Vector2 GetCoordinates(string[] arguments)
    {
        return ParseVector2(arguments, 1);
    }

    /// <summary>
    /// Digits and '.' only, so a minus sign in front of a percentage stays behind as an operator.
    /// </summary>
    private bool IsNumeric(char c)
    {
        if ((c >= '0' && c <= '9') || c == '.')
            return true;
        
        return false;
    }

    /// <summary>
    /// Returns the trimmed name inside "function[name]" and outputs the whole token for
    /// replacement. Example: for "element_x[logo]+10" the token is "element_x[logo]" and the name
    /// is "logo". The token runs from the first occurrence of function to the next ']'.
    /// </summary>
    public string GetElementFrom(string s, string function, out string element)
    {
        string elementString = s.Substring(s.IndexOf(function));
        int rightBracket = elementString.IndexOf("]");
        element = elementString.Substring(0, rightBracket + 1  );
        return element.Replace(function + "[", string.Empty).Replace("]", string.Empty).Trim();
    }
    
    /// <summary>
    /// Turns a coordinate expression into pixels. Placeholders are replaced by numbers, percentages
    /// become pixels, and StringToCoordinate evaluates what remains. The order matters:
    /// "previous_width" and "element_width" are replaced before the bare "width" they contain. A
    /// baseSize of -1 selects the screen width or height by axis.
    /// </summary>
    public int ParseCoordinate(string s, bool isX, int baseSize = -1)
    {
        if (baseSize == -1)
        {
            if (isX)
                baseSize = Screen.width;
            else
                baseSize = Screen.height;
        }
        
        s = s.Trim();
        
        // "auto" places the element just right of the previous one: previous x plus the previous
        // sprite's unscaled frame width.
        if (s.Contains("auto"))
            s = s.Replace("auto", (previous.x + previousInfo.frame.width).ToString());
        
        while (s.Contains("element_x"))
        {
            string element;
            string elementName = GetElementFrom(s, "element_x", out element);
            
            float x = GetPosition(elementName).x;
            s = s.Replace(element, x.ToString());
        }
        
        while (s.Contains("element_y"))
        {
            string element;
            string elementName = GetElementFrom(s, "element_y", out element);
            
            float y = GetPosition(elementName).y;
            s = s.Replace(element, y.ToString());
        }
        
        while (s.Contains("element_width"))
        {
            string element;
            string elementName = GetElementFrom(s, "element_width", out element);
            
                
            float width = GetSizeFor(elementName, null).x;
            s = s.Replace(element, width.ToString());
        }
        
        while (s.Contains("element_height"))
        {
            string element;
            string elementName = GetElementFrom(s, "element_height", out element);
                
            float height = GetSizeFor(elementName, null).y;
            s = s.Replace(element, height.ToString());
        }
        
        // Replaced by the product of UI scale and custom scale; it is the only placeholder not
        // tied to an element.
        while (s.Contains("scale"))
            s = s.Replace("scale", (UI.instance.scale * UI.instance.customScale).ToString());
        
        while (s.Contains("previous_x"))
            s = s.Replace("previous_x", previous.x.ToString());
        
        while (s.Contains("previous_y"))
            s = s.Replace("previous_y", previous.y.ToString());
        
        while (s.Contains("previous_width"))
            s = s.Replace("previous_width", ((previousInfo.frame.width) * UI.instance.customScale).ToString());
        
        while (s.Contains("previous_height"))
            s = s.Replace("previous_height", ((previousInfo.frame.height) * UI.instance.customScale).ToString());
        
        while (s.Contains("width"))
            s = s.Replace("width", ((currentInfo.frame.width) * UI.instance.customScale).ToString());
        
        while (s.Contains("height"))
            s = s.Replace("height", ((currentInfo.frame.height) * UI.instance.customScale).ToString());

        // Each pass converts the leftmost remaining percentage. Example: on an 800-pixel-wide
        // screen, "50%-10" becomes "400-10", which evaluates to 390.
        while (s.Contains("%"))
        {
            int percIndex = s.IndexOf("%");
            int wordStart = percIndex - 1;

            for (; wordStart >= 0 && IsNumeric(s[wordStart]); wordStart--) {}

            // The number starts after the character that stopped the walk, such as an operator.
            wordStart++;

            float amount = float.Parse(s.Substring(wordStart, percIndex - wordStart));

            // On an indented line percentages refer to the parent's scaled frame size instead of
            // the screen.
            if (tabbed)
            {
                if (isX)
                    baseSize = (int)(parentInfo.frame.width * UI.instance.customScale);
                else
                    baseSize = (int)(parentInfo.frame.height * UI.instance.customScale);
            }

            s = s.Substring(0, wordStart) + (baseSize * (amount / 100)) + s.Substring(percIndex + 1);
        }

        // Fractions are truncated toward zero by the int cast.
        return (int)StringToCoordinate(s);
    }

    /// <summary>
    /// The first argument is parsed against the width and the second against the height.
    /// </summary>
    public Vector2 ParseVector2(string[] arguments, int firstIndex)
    {
        return new Vector2(ParseCoordinate(arguments[firstIndex], true), ParseCoordinate(arguments[firstIndex+1], false));
    }

    /// <summary>
    /// Sets the flag around the pass so ParseLine moves and rescales existing objects instead of
    /// creating them. Screen-relative expressions are therefore evaluated again.
    /// </summary>
    void _RefreshUI()
    {
        onlyRefresh = true;
        ParseLayout();
        onlyRefresh = false;
    }

    public void RefreshUI()
    {
        _RefreshUI();
    }
    
    /// <summary>
    /// Final stored position of the element; an unknown name throws.
    /// </summary>
    public Vector2 GetPosition(string element)
    {
        return positions[element];
    }

    /// <summary>
    /// Places and creates one element. Argument 0 is the name, 1 and 2 are x and y, and 3 is the
    /// sprite; for "bar" the size and info come from argument 4. Text takes its size from arguments
    /// 5 and 6. Text lines do not update currentInfo, so "width" on a text line refers to the last
    /// sprite parsed.
    /// </summary>
    private void ParseLine(string command, string[] arguments)
    {
        Vector2 position = Vector2.zero;
        Vector2 size;
		
        if (command != "text")
        {
            if (command == "bar")
                size = GetSizeFor(arguments[4], null);
            else
                size = GetSizeFor(arguments[3], null);
            
            
            // Set before the coordinates are parsed below, so "width" and "height" in this line's
            // x and y mean this sprite's frame.
            currentInfo = UIToolkit.instances[currentAtlas].textureInfoForFilename(arguments[command == "bar" ? 4 : 3]);
        }
        else
            size = ParseVector2(arguments, 5);

        position = GetCoordinates(arguments);
        string name = arguments[0];

        if (isArray)
        {
            // Example: a 64 × 64 sprite with spacing 8, 8 at column 2, row 1 is shifted by (144,
            // 72) plus the array offset.
            position += arrayOffset + new Vector2((size.x + arraySpacing.x) * currentArrayPosition.x, (size.y + arraySpacing.y) * currentArrayPosition.y);
            name += "_" + (int)currentArrayPosition.x + "_" + (int)currentArrayPosition.y;
        }
        
        // On an unindented line "previous" is the position before hooks are applied; on an
        // indented line it is updated again after adding the parent.
        previous = position;

        //transform
        if (tabbed)
        {
            // Indented positions are offsets from the parent; hooks do not apply to them.
            position += parent;
            previous = position;
        }
        else
        {
            // "right" measures x from the screen's right edge to the element's right side.
            // Example: screen 800, width 100, x 10 gives 690.
            if (xHook == "right")
                position.x = Screen.width - size.x - position.x;

            // "center" offsets from the centred position. Example: screen 800, width 100, x 0
            // gives 350.
            if (xHook == "center")
                position.x = Screen.width / 2 - size.x / 2 + position.x;

            if (yHook == "bottom")
                position.y = Screen.height - size.y - position.y;

            if (yHook == "center")
                position.y = Screen.height / 2 - size.y / 2 + position.y;

            // Only unindented elements become the base for following indented lines.
            parent = position;
            parentInfo = currentInfo;
        }

        // On a full parse a repeated name is logged and the whole line is dropped. On a refresh
        // the stored info is replaced.
        if (infos.ContainsKey(name))
        {
            if (!onlyRefresh)
            {
                Debug.LogError("Duplicate ID: " + name);
                return;
            }

            infos[name] = currentInfo;
        }
        else
            infos.Add(name, currentInfo);

        if (positions.ContainsKey(name) && onlyRefresh)
            positions[name] = position;
        else 
            positions.Add(name, position);

        Object obj = null;

        // Refresh of an element that already exists: it is rescaled, then moved. y is negated,
        // matching the sign flip CreateText applies to position.y. A "float" hook keeps the
        // object's current coordinate on that axis.
        if (onlyRefresh && elements.ContainsKey(name))
        {
            var uiObject = (UIObject)elements[name];
            
            Scale(uiObject.name);
            position.y *= -1;

            Vector2 posToLook;

            posToLook = uiObject.position;

            if (xHook != "float")
                posToLook.x = position.x;

            if (yHook != "float")
                posToLook.y = position.y;

            uiObject.position = posToLook;
        }
        else
        {
            switch (command)
            {
                case "joystick":
                    // The joystick size is the frame height of the base sprite (argument 3). The
                    // stick sprite is argument 4, and an optional dead zone is read from arguments
                    // 6 and 7.
                    var uiTextureInfo = UIToolkit.instances[currentAtlas].textureInfoForFilename(arguments[3]);
                    float joystickSize = uiTextureInfo.frame.height;
                    Vector2 dead = Vector2.zero;

                    //no deadzone specified
                    if (arguments.Length > 6)
                        dead = ParseVector2(arguments, 6);

                    obj = CreateJoystick(name, position, dead, joystickSize, arguments[3], arguments[4]);
                    break;

                case "radiobutton":
                    
                    obj = CreateRadioButton(name, position, arguments[3], arguments[4]);
                    break;
            
                case "button":
                    // Argument 5, when present, is the depth; otherwise 0.
                    obj = CreateButton(name, position, arguments[3], arguments[4], arguments.Length > 5 ? int.Parse(arguments[5]) : 0);
                    break;

                case "bar":
                    // Layout: bar sprite 3, outer sprite 4, optional right-to-left flag 5, and
                    // offset 6 and 7, which are always read.
                    int offsetX = 0, offsetY = 0;
                    Vector2 offset = ParseVector2(arguments, 6);
                    offsetX = (int)offset.x;
                    offsetY = (int)offset.y;

                    // Offsets written as plain numbers are divided by 2 at Normal resolution and
                    // by 4 at other non-HD resolutions. Percentage offsets already follow the
                    // screen size. Example: "8" at Normal gives 4.
                    if (UI.instance.resolution != UI.Resolution.HD)
                    {
                        if (!arguments[6].Contains("%"))
                            offsetX /= UI.instance.resolution == UI.Resolution.Normal ? 2 : 4;

                        if (!arguments[7].Contains("%"))
                            offsetY /= UI.instance.resolution == UI.Resolution.Normal ? 2 : 4;                        

                    }
                    
                    obj = CreateBar(name, position, arguments[3], arguments[4], arguments.Length > 5 ? bool.Parse(arguments[5]) : false, offsetX, offsetY);
                    break;

                case "sprite":
                    bool touchable = false;

                    // Argument 4 is the depth; an optional "touchable" in argument 5 is matched
                    // without regard to case.
                    if (arguments.Length > 5 && arguments[5].ToLower() == "touchable")
                        touchable = true;

                    obj = CreateSprite(name, position, arguments[3], int.Parse(arguments[4]), touchable);
                    break;

                case "text":

                    string fillVarible = null;
                    string theText;
                    // "$var=text" binds var and starts with text, and "$var" binds var with empty
                    // text. "@key" looks the text up with Strings.Get; anything else is literal.
                    // Alignment comes from arguments 7 and 8.
                    if (arguments[3].StartsWith("$"))
                    {
                        //this is variable
                        string variableString = arguments[3].Substring(1);

                        if (variableString.Contains("="))
                        {
                            string[] data = variableString.Split('=');
                            fillVarible = data[0].Trim();
                            theText = data[1].Trim();
                        }
                        else
                        {
                            fillVarible = variableString;
                            theText = string.Empty;
                        }
                    }
                    else if(arguments[3].StartsWith("@"))
                    {
                        theText = Strings.Get(arguments[3].Substring(1));
                    }
                    else
                        theText = arguments[3];

                    obj = CreateText(name, position, theText, int.Parse(arguments[4]), Color.white, arguments[7], arguments[8]);

                    // Each variable binds a single object; a second text line using the same
                    // variable makes Dictionary.Add throw.
                    if (fillVarible != null)
                        bindings.Add(fillVarible, obj);

                    break;
                default:
                    // Unknown commands go to the subclass; a null return is reported below.
                    obj = ParseCustomElement(command, name, position, arguments);
                    break;
            }

            // Infos and positions are already stored at this point, so the name stays reserved
            // even though no object exists.
            if (obj == null)
            {
                Debug.LogError(command + " not found.");
                return;
            }

            if (elements.ContainsKey(name))
                Debug.LogError(name + " already exists. Please use unique names.");
            else
                elements.Add(name, obj);

            elementsByAtlas[currentAtlas].Add(obj);

            // Remove-then-add keeps each object once per group.
            if (currentGroups != null)
                foreach (var group in currentGroups)
                {
                    if (groups[group].Contains(obj))
                        groups[group].Remove(obj);

                    groups[group].Add(obj);
                }

            // Indented objects are attached to the last unindented object in the same order they
            // are placed relative to it.
            if (!tabbed)
                parentElement = obj;
            else
                Parent(obj, parentElement);
        }

        // Reached only by lines that were not dropped, so "previous_width" refers to the last
        // element actually handled.
        previousInfo = currentInfo;
    }

    /// <summary>
    /// Override to support extra commands. Return null for a command that is not recognised.
    /// </summary>
    protected virtual object ParseCustomElement(string command, string elementName, Vector2 position, string[] arguments)
    {
        return null;
    }

    /// <summary>
    /// For each bound variable, a known stat is read with GetStat and any other with GetCustomStat.
    /// A null value leaves the text as it is.
    /// </summary>
    public void UpdateBindings(Entity entity)
    {
        foreach (var binding in bindings.Keys)
        {
            string value = null;

            if (!entity.HasStat(binding))
            {
                value = entity.GetCustomStat(binding);
            }
            else
            {
                value = entity.GetStat(binding);
            }

            if (value == null)
                continue;

            UpdateValue(bindings[binding], value);
        }
    }
}
