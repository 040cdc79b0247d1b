// The security parts of "LevelPlayer_Promo": the lose panel that slides in when the thief is
// caught and restarts the level, and the HUD padlocks, one for each door key.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The lose panel, the HUD padlocks and other security parts of "LevelPlayer_Promo".</summary>
	static void PromoSecurityUI(Transform anchor)
	{
		// PanelFader fades it under its name; LosePanel slides it from above the screen to the
		// centre and on down, then fires RestartLevel. The slide clears the screen by the height
		// (the scale) of the caught sprite.
		GameObject lose = FadedPanel(anchor, "LosePanel", true);
		lose.AddComponent<LosePanel>();
		UISprite caught = Sprite(lose.transform, "Sprite (losercaught)", "losercaught");
		caught.transform.localScale = new Vector3(512f, 256f, 1f);

		// LockWidgetDisplay stacks a copy of the widget prefab for each key as the key starts.
		GameObject locks = Make("LockWidgetDisplay", anchor);
		locks.transform.localPosition = new Vector3(-440f, 330f, 0f);
		locks.AddComponent<LockWidgetDisplay>().lockWidgetPrefab = (GameObject)Resources.Load("Prefabs/GUI/LockWidget");
	}
}
