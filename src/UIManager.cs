// The game's UIBase: messages, floaters, HP bar, fades and achievements through the elements that the UIToolkitParser beside it made.
using UnityEngine;
using System.Collections;

/// <summary>
/// Every element is looked up by its layout id through parser at each call (stick, action, message,
/// fade, hpBar and the rest).
/// </summary>
public class UIManager : UIBase
{
	public float floaterRise = 50.0f;
	public float achievementTime = 3.0f;
	
	private string actor;
	private bool messageShowing;
	private bool wasPressed;
	private float achievementEnd;
	/// <summary>
	/// Starting at int.MinValue means the first update differs from any real value, yet no
	/// hitpoints can be lower, so the first update shows no damage floater.
	/// </summary>
	private int shownHitpoints = int.MinValue;
	
	public override bool anyKey
	{
		get { return Input.anyKey; }
	}
	
	public override bool acceptInput { get; set; } = true;
	
	protected override Vector2 OnGetJoystick()
	{
		return parser.GetElement<UIJoystick>("stick").joystickPosition;
	}
	
	protected override bool OnGetActionButton()
	{
		return parser.GetElement<UIButton>("action").highlighted;
	}
	
	/// <summary>
	/// Runs once the parser has made the elements: the message and both achievement panels start
	/// hidden, and the fade sprite starts fully transparent.
	/// </summary>
	protected override void UIParsed()
	{
		base.UIParsed();
		SetVisible("message", false);
		SetVisible("achievement", false);
		SetVisible("achievements", false);
		parser.GetElement<UISprite>("fade").color = Color.clear;
	}
	
	public override void SetActor(string actor)
	{
		this.actor = actor;
	}
	
	public override void ShowMessage(string message)
	{
		SetVisible("message", true);
		SetText("messageText", message);
		SetText("speaker", actor);
		parser.GetElement<UITextInstance>("speaker").hidden = actor == null;
		messageShowing = true;
		// Setting wasPressed means a key that is already held when the message appears does not
		// close it; OnUpdate closes it only on a fresh press.
		wasPressed = true;
	}
	
	public override bool IsMessageShowing()
	{
		return messageShowing;
	}
	
	public override void ShowFloater(string message, Vector2 position, string floaterName)
	{
		// heal, coin and block each have their own duration, and any other name uses the damage
		// duration; only heal uses healColor, and every other floater uses floaterColor.
		float duration = floaterName == "heal" ? healFloaterDuration : floaterName == "coin" ? coinFloaterDuration : floaterName == "block" ? blockFloaterDuration : damageFloaterDuration;
		StartCoroutine(Float(AddText(message, position), duration, floaterName == "heal" ? healColor : floaterColor));
	}
	
	private IEnumerator Float(UITextInstance text, float duration, Gradient gradient)
	{
		// The text moves along +y by floaterRise in proportion to elapsed time, e.g. a rise of 50
		// over a duration of 1 puts it 25 higher at t 0.5; the loop ends with t just under
		// duration, and then the text is cleared.
		Vector3 start = text.position;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			text.position = start + Vector3.up * (floaterRise * t / duration);
			text.color = gradient.Evaluate(t / duration);
			yield return null;
		}
		text.clear();
	}
	
	public override void ShowString(Vector2 position, string message)
	{
		AddText(message, position);
	}
	
	private UITextInstance AddText(string message, Vector2 position)
	{
		// y is flipped against Screen.height, e.g. 100 on a 600-high screen becomes 500.
		return ((UIToolkitParser)parser).GetUIText().addTextInstance(message, position.x, Screen.height - position.y, 1, 0, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Bottom);
	}
	
	public override void UpdatePlayerHitpoints()
	{
		GameCharacter player = GameData.instance.GetPlayer();
		// Only a drop shows a floater, e.g. shown 10 and now 7 shows "3"; a rise only updates the
		// bar.
		if (player.hitpoints < shownHitpoints)
			ShowFloater((shownHitpoints - player.hitpoints).ToString(), player, "damage");
		shownHitpoints = player.hitpoints;
		// The bar gets the fraction of maximum hitpoints, e.g. 7 of 10 gives 0.7.
		SetProgressBar("hpBar", (float)player.hitpoints / player.maxHitpoints);
	}
	
	public override void SetText(string textId, string text)
	{
		parser.GetElement<UITextInstance>(textId).text = text;
	}
	
	public override void SetProgressBar(string barId, float progress)
	{
		parser.GetElement<UIProgressBar>(barId).value = progress;
	}
	
	public override void SetImage(string spriteId, string image)
	{
		parser.GetElement<UISprite>(spriteId).setSpriteImage(image);
	}
	
	public override IEnumerator Fade(Color targetColor, float fadeTime)
	{
		// Fades from whatever colour the fade sprite has now.
		return Fade(parser.GetElement<UISprite>("fade").color, targetColor, fadeTime);
	}
	
	public override IEnumerator Fade(Color startColor, Color targetColor, float fadeTime)
	{
		UISprite fade = parser.GetElement<UISprite>("fade");
		// Each channel, alpha included, is interpolated linearly; with fadeTime 0 the loop never
		// runs and the colour jumps at once.
		for (float t = 0; t < fadeTime; t += Time.deltaTime)
		{
			float f = t / fadeTime;
			fade.color = new Color(startColor.r + (targetColor.r - startColor.r) * f, startColor.g + (targetColor.g - startColor.g) * f, startColor.b + (targetColor.b - startColor.b) * f, startColor.a + (targetColor.a - startColor.a) * f);
			yield return null;
		}
		// The loop stops short of f 1, so the exact target is set here.
		fade.color = targetColor;
	}
	
	public override void SetTarget(GameCharacter target)
	{
		parser.UpdateBindings(target);
		SetText("targetHp", target.hitpoints.ToString());
	}
	
	public override void ShowAchievement(string text, string icon, string points)
	{
		SetText("achievementText", text);
		SetImage("achievementIcon", icon);
		SetText("achievementPoints", points);
		SetVisible("achievement", true);
		// Showing another achievement restarts the timer; OnUpdate hides the toast once Time.time
		// reaches achievementEnd and resets it to 0, which means no toast is showing.
		achievementEnd = Time.time + achievementTime;
	}
	
	public override void ShowAchievementsUI()
	{
		// One line per achievement, "name progress/target", e.g. "Collector 3/10".
		string list = "";
		foreach (var id in Achievements.GetAchievementIDs())
		{
			list += Achievements.GetName(id) + " " + Achievements.GetProgress(id) + "/" + Achievements.GetTarget(id) + "\n";
		}
		SetText("achievementsList", list);
		SetVisible("achievements", true);
	}
	
	protected override void OnUpdate()
	{
		// The hitpoints setter shows each change; this shows HP that a player got from its stats.
		GameCharacter player = GameData.instance.GetPlayer();
		// uiParsed guards the element lookups, and a null player means there is nothing to show
		// yet.
		if (uiParsed && player != null && player.hitpoints != shownHitpoints)
			UpdatePlayerHitpoints();
		
		// Only the press edge counts, that is a key down now after none last frame; it closes the
		// message and the achievements list and clears the speaker, while the achievement toast
		// keeps its own timer.
		if (anyKey && !wasPressed)
		{
			messageShowing = false;
			actor = null;
			SetVisible("message", false);
			SetVisible("achievements", false);
		}
		wasPressed = anyKey;
		
		if (achievementEnd > 0 && Time.time >= achievementEnd)
		{
			SetVisible("achievement", false);
			achievementEnd = 0;
		}
	}
}
