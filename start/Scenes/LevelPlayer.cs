// The older level player: LevelPlayer plays the level that the main menu chose (a file of the
// local level folder or a level downloaded from the server), LevelPlayerGUI draws the IMGUI HUD
// (Pause, Resume, Exit, loot remaining, frame rate), and the NGUI panels fade as LevelPlayer fires
// them: "Loading", "PlayPanel" (with the touch joystick on phones), "BlackPanel", "WinPanel",
// "LosePanel", "PausePanel".
using UnityEngine;

public static partial class Scenes
{
	// Named apart from the script class LevelPlayer, which a method of this name would hide here.
	static void LevelPlayerScene()
	{
		GameObject camera = Make("_MainCamera", null, typeof(Camera), typeof(PlayerCamera));
		camera.tag = "MainCamera";

		Transform anchor = UIRootWithAnchor();

		GameObject black = FadedPanel(anchor, "BlackPanel", false);
		Sprite(black.transform, "Sprite (black)", "black");

		GameObject loading = FadedPanel(anchor, "Loading", true);
		Label(loading.transform, "Label (Loading)", "Loading...");

		AddTouchJoystick(FadedPanel(anchor, "PlayPanel", true).transform);
		GameObject pause = FadedPanel(anchor, "PausePanel", true);
		Sprite(pause.transform, "Sprite (dim)", "black").alpha = 0.5f;

		// Won: the win time and Continue, which fades the panel out; once it has faded out,
		// LevelPlayer loads "MainMenu" (the panel fades in half a second, before the button's own
		// one-second timer on "_Managers" would load the other menu).
		GameObject win = FadedPanel(anchor, "WinPanel", true);
		win.GetComponent<PanelFader>().fadeSpeed = 2f;
		win.AddComponent<WinPanel>();
		Label(win.transform, "Label (Won)", "Level complete!");
		WinScreenTextUpdate time = Make("Label (Time)", win.transform).AddComponent<WinScreenTextUpdate>();
		time.label = time.gameObject.AddComponent<UILabel>();
		time.text = "Your time: %time%";
		Button(win.transform, "Button (Continue)", "Continue", typeof(WinButtonPressEvent));

		// Caught: the "caught" banner drops in from the top and leaves through the bottom.
		GameObject lose = FadedPanel(anchor, "LosePanel", true);
		Sprite(lose.transform, "Sprite (losercaught)", "losercaught").transform.localScale = new Vector3(512f, 128f, 1f);
		lose.AddComponent<LosePanel>();

		GameObject managers = Make("_Managers", null, typeof(LevelPlayer), typeof(LevelPlayerGUI));
		LevelPlayerGUI hud = managers.GetComponent<LevelPlayerGUI>();
		hud.styleLootLabel = new GUIStyle { name = "lootLabel", alignment = TextAnchor.MiddleRight };
		hud.styleLootCounter = new GUIStyle { name = "lootCounter", fontSize = 20 };
	}
}
