/*
 * Abstract base for the game UI. It keeps a static instance that is set on awake and routes
 * joystick and action-button queries through a switch that subclasses implement. Messages,
 * floaters, text, images and fades are left to subclasses. An optional UIParser sets uiParsed
 * through a callback, and SetVisible and PositionGroup look up named groups of UI objects through
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class UIBase : ExtensibleBehaviour {
	
	/// <summary>
	/// Set in OnAwake, so the most recently awakened UI wins.
	/// </summary>
	private static UIBase _instance;
	
	public abstract void UpdatePlayerHitpoints();
	
	private bool controlsEnabled;
	
	protected UIParser parser;
	
	public float floaterHeightOffset = 0.5f;
	
	public float damageFloaterDuration = 1.0f;
	public float coinFloaterDuration = 1.0f;
	public float healFloaterDuration = 1.0f;
	public float blockFloaterDuration = 1.0f;
	
	public Gradient floaterColor;
	public Gradient healColor;
	
	public abstract bool anyKey {
		get;
	}
	
	public abstract bool acceptInput {
		get;
		set;
	}
	
	public static UIBase instance {
		get { return _instance; }
	}
	
	protected abstract Vector2 OnGetJoystick();
	/// <summary>
	/// Returns zero when controls are disabled.
	/// </summary>
	public Vector2 GetJoystick() {
		if (controlsEnabled) {
			return OnGetJoystick();
		}
		return Vector2.zero;
	}
	
	public abstract void ShowAchievementsUI();
	
	protected abstract bool OnGetActionButton();
	public bool GetActionButton() {
		if (controlsEnabled) {
			return OnGetActionButton();
		}
		return false;
	}
	
	/// <summary>
	/// Only clears the static reference. The component itself is left in place.
	/// </summary>
	public static void Destroy() {
		_instance = null;
	}
	
	public abstract void SetTarget(GameCharacter target);
	
	public abstract void ShowMessage(string message);
	public abstract void ShowFloater(string message, Vector2 position, string floaterName);
	public abstract void ShowString(Vector2 position, string message);
	
	/// <summary>
	/// Projects the actor's cached position, raised by floaterHeightOffset, to screen space.
	/// Nothing is shown when there is no main camera.
	/// </summary>
	public void ShowFloater(string message, GameCharacter actor, string floaterName) {
		if (Camera.main != null) {
			Vector2 pos = Camera.main.WorldToScreenPoint(actor.cachedPosition + Vector3.up * floaterHeightOffset);
			
			ShowFloater(message, pos, floaterName);
		}
	}

	public abstract void SetText(string textId, string text);
	public abstract void SetProgressBar(string barId, float progress);
	public abstract void SetImage(string spriteId, string image);
	public abstract IEnumerator Fade(Color targetColor, float fadeTime);
	public abstract IEnumerator Fade(Color startColor, Color targetColor, float fadeTime);
	
	private bool _uiParsed;
	
	/// <summary>
	/// The parser is optional here, but SetVisible and PositionGroup call it without a null check.
	/// </summary>
	protected override void OnAwake() {
		_instance = this;
		
		parser = GetComponent<UIParser>();
		controlsEnabled = true;
		
		if (parser != null) {
			parser.SetParsedDelegate(UIParsed);
		}
	}
	
	protected bool uiParsed {
		get { return _uiParsed; }
	}
	
	protected virtual void UIParsed() {
		_uiParsed = true;
	}
	
	public void SetControlsEnabled(bool b) {
		controlsEnabled = b;
	}
	
	protected abstract void OnUpdate();
	/// <summary>
	/// Forwards each frame's update to the subclass.
	/// </summary>
	private void Update() {
		OnUpdate();
	}
	
	public abstract bool IsMessageShowing();
	
	public abstract void SetActor(string actor);
	
	public void SetVisible(string group, bool visible) {
		var myGroup = parser.GetGroup<UIObject>(group);
		
		foreach (var obj in myGroup) {
			obj.hidden = !visible;
		}
	}
	
	/// <summary>
	/// Each object is placed at the group position plus its own parsed position: (100,50) + (10,-5)
	/// gives (110,45), with z set to 0.
	/// </summary>
	protected void PositionGroup(string group, Vector2 position) {
		var myGroup = parser.GetGroup<UIObject>(group);
		
		foreach (var obj in myGroup) {
			var newPosition = position + parser.GetPosition(obj.name);
			obj.position = new Vector3(newPosition.x, newPosition.y, 0);
		}
	}
	
	public abstract void ShowAchievement(string text, string icon, string points);
}
