// The host's part: the UI object that the engine's editor would hold in each scene: UI settings, layout parser, UIManager and the "hud" atlas.
using UnityEngine;

public static class GameUI
{
	/// <summary>Builds the UI object; call it inside a scene builder, so that its components wake once their fields are set.</summary>
	public static void Build()
	{
		var ui = new GameObject("UI");
		ui.AddComponent<UI>();
		ui.AddComponent<UIToolkitParser>().UILayout = (TextAsset)Resources.Load("UI/layout");
		var manager = ui.AddComponent<UIManager>();
		manager.floaterColor = Fading(new Color(1, 0.2f, 0.2f));
		manager.healColor = Fading(Color.green);
		var hud = new GameObject("hud");
		hud.transform.parent = ui.transform;
		hud.AddComponent<UIToolkit>().texturePackerConfigName = "UI/hud";
	}

	static Gradient Fading(Color color)
	{
		Color clear = color;
		clear.a = 0;
		return new Gradient { colorKeys = new[] { new GradientColorKey(color, 0), new GradientColorKey(clear, 1) } };
	}
}
