// The level player with NGUI panels: LevelPlayer_Promo on "_Managers" loads the level the menu
// chose (PlayerPrefs "selected_level_data_path") into "LevelRoot"; the thief is followed by the
// PlayerCamera on "_MainCamera". Each panel is faded by PanelFader under its own name: "Loading"
// (with its progress bar) while the tiles load, then "PlayPanel" (treasure count, clock, pause
// button, dash button with its cooldown, direction arrow, the editor preview's way back, the touch
// joystick), "PausePanel", "WinPanel" and "BlackPanel", black until play begins.
using UnityEngine;

public static partial class Scenes
{
	static void LevelPlayerPromo()
	{
		Transform anchor = UIRootWithAnchor();

		// Built before "_Managers", so that the bar hears the tile count when the level starts loading.
		GameObject loading = FadedPanel(anchor, "Loading", true);
		Label(loading.transform, "Label (Loading)", "Loading...");
		GameObject bar = Make("Slider (Progress)", loading.transform);
		bar.transform.localPosition = new Vector3(-200f, -60f, 0f);
		UISlider slider = bar.AddComponent<UISlider>();
		slider.foreground = Sprite(bar.transform, "Sprite (Bar)", "progressbar").transform;
		slider.foreground.localScale = new Vector3(400f, 20f, 1f);
		bar.AddComponent<LevelLoadProgress>();

		GameObject play = FadedPanel(anchor, "PlayPanel", true);
		Label(play.transform, "Label (Treasure)", "0").gameObject.AddComponent<TreasureCounter>().transform.localPosition = new Vector3(-440f, 340f, 0f);
		Label(play.transform, "Label (Clock)", "00:00.00").gameObject.AddComponent<ClockCounter>().transform.localPosition = new Vector3(0f, 340f, 0f);
		Button(play.transform, "Button (Pause)", "Pause", typeof(PauseButtonPressEvent)).transform.localPosition = new Vector3(440f, 340f, 0f);
		GameObject dash = Button(play.transform, "Button (Dash)", "Dash", typeof(ButtonPressEvent));
		dash.transform.localPosition = new Vector3(400f, -300f, 0f);
		dash.GetComponent<ButtonPressEvent>().eventString = "Dash";
		DashButtonScript dashScript = dash.AddComponent<DashButtonScript>();
		dashScript.dashSlider = Sprite(dash.transform, "Sprite (DashSlider)", "dashslider");
		dashScript.dashSlider.transform.localScale = new Vector3(dashScript.dashSliderFull, 16f, 1f);
		dashScript.dashGlow = Sprite(dash.transform, "Sprite (DashGlow)", "dashglow").gameObject;
		// The arrow is placed in the world by DirectionArrow, above the thief, facing its target.
		GameObject arrow = Make("DirectionArrow", play.transform, typeof(DirectionArrow));
		Make("Pointer", arrow.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(DirectionArrowPointer));
		// Only when the level editor's Test plays its preview; it removes itself otherwise.
		Button(play.transform, "Button (BackToEditor)", "Back to editor", typeof(BackToEditorButton)).transform.localPosition = new Vector3(440f, 280f, 0f);

		GameObject pause = FadedPanel(anchor, "PausePanel", true);
		Label(pause.transform, "Label (Paused)", "Paused").transform.localPosition = new Vector3(0f, 150f, 0f);
		Button(pause.transform, "Button (Resume)", "Resume", typeof(ButtonPressEvent)).GetComponent<ButtonPressEvent>().eventString = "ResumeLevel";
		Button(pause.transform, "Button (Restart)", "Restart", typeof(RestartButtonPressEvent)).transform.localPosition = new Vector3(0f, -60f, 0f);
		GameObject menu = Button(pause.transform, "Button (MainMenu)", "Main menu", typeof(MainMenuButton));
		menu.transform.localPosition = new Vector3(0f, -120f, 0f);
		menu.GetComponent<MainMenuButton>().closeBoxes = new MenuBox[0];

		GameObject win = FadedPanel(anchor, "WinPanel", true);
		win.AddComponent<WinPanel>();
		Label(win.transform, "Label (WinHeading)", "Level won!").gameObject.AddComponent<WinHeadingScript>().transform.localPosition = new Vector3(0f, 200f, 0f);
		WinScreenTextUpdate time = Make("Label (WinTime)", win.transform, typeof(UILabel)).AddComponent<WinScreenTextUpdate>();
		time.label = time.GetComponent<UILabel>();
		time.text = "Your time: %time%";
		time.transform.localPosition = new Vector3(0f, 150f, 0f);
		Button(win.transform, "Button (NextLevel)", "Next level", typeof(NextLevelButton)).transform.localPosition = new Vector3(150f, -200f, 0f);
		Button(win.transform, "Button (Menu)", "Menu", typeof(WinButtonPressEvent)).transform.localPosition = new Vector3(-150f, -200f, 0f);

		GameObject black = FadedPanel(anchor, "BlackPanel", false);
		Sprite(black.transform, "Sprite (Black)", "black");

		GameObject cam = Make("_MainCamera", null, typeof(Camera), typeof(PlayerCamera));
		cam.tag = "MainCamera";
		Make("_Managers", null, typeof(LevelPlayer_Promo));
		AddPromoTouchAndThumbnail(play.transform, cam);

		PromoSecurityUI(anchor);
		PromoSocial(anchor);
	}
}
