// The social parts of "MenuExperiment" and "LevelPlayer_Promo": the Facebook widget and buttons,
// pack restore, credits, friends' best times, screenshots and sharing, the message of the day.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Facebook widget, pack purchase and credits parts of "MenuExperiment".</summary>
	static void MenuSocial(Transform anchor)
	{
		FacebookWidget(anchor);

		// "Restore purchases" beside the level carousel, credits from the top box.
		LevelBoxGroup group = UnityEngine.Object.FindObjectOfType(typeof(LevelBoxGroup)) as LevelBoxGroup;
		MenuBox levelsBox = group != null ? NGUITools.FindInParents<MenuBox>(group.gameObject) : null;
		Button(levelsBox != null ? levelsBox.transform : anchor, "CheckPurchasesButton", "Restore purchases", typeof(CheckPurchasesButtonPressed));

		Transform top = SocialFind(anchor, "TopLevelBox");
		EventButton(top != null ? top : anchor, "Button (Credits)", "Credits", "CreditsPanel_In");
		GameObject credits = Make("CreditsPanel", anchor, typeof(CreditsPanel));
		credits.transform.localPosition = new Vector3(-(1f + Screen.width / 2f), 0f, 0f);	// where CreditsPanel tweens it in from
		Sprite(credits.transform, "Sprite (Background)", "windowframe_green");
		Label(credits.transform, "Label (Credits)", "Master Thief\nDesign, code and art: the Master Thief team\nMusic: Impact series");
		Button(credits.transform, "Button (Website)", "Website", typeof(WebLinkButtonPressEvent))
			.GetComponent<WebLinkButtonPressEvent>().url = "http://www.game-news.example/masterthief/";
		EventButton(credits.transform, "Button (Close Credits)", "Close", "CreditsPanel_Out");
	}

	/// <summary>Facebook, friends' times, screenshots and message-of-the-day parts of "LevelPlayer_Promo".</summary>
	static void PromoSocial(Transform anchor)
	{
		Transform play = SocialFind(anchor, "PlayPanel") ?? anchor;
		Transform win = SocialFind(anchor, "WinPanel") ?? anchor;

		// The Facebook widget, closed while playing: pausing or winning opens it.
		FacebookWidget(anchor).mainWidgetOpen = false;

		// Screenshots while playing: the button, and the widget that shows the last one taken.
		Make("ScreenshotManager", null, typeof(ScreenshotManager));
		GameObject shot = Button(play, "ScreenshotButton", "Screenshot");
		ScreenshotButton shotButton = shot.AddComponent<ScreenshotButton>();
		shotButton.button = shot.GetComponent<UIButton>();
		shotButton.sprite = shot.transform.Find("Background").GetComponent<UISprite>();
		ScreenieWidget screenie = Make("ScreenieWidget", play).AddComponent<ScreenieWidget>();
		screenie.bgSprite = Sprite(screenie.transform, "Sprite (Background)", "windowframe_green");
		screenie.screenieTex = Make("Texture (Screenie)", screenie.transform).AddComponent<UITexture>();
		screenie.screenieTex.transform.localScale = new Vector3(240f, 135f, 1f);

		// The win panel: friends' best times, the level's info, sharing, the message of the day.
		HighScoreDisplay scores = Make("HighScoreDisplay", win).AddComponent<HighScoreDisplay>();
		Transform s = scores.transform;
		scores.background = Sprite(s, "Sprite (Background)", "windowframe_green").gameObject;
		scores.background.transform.localScale = new Vector3(400f, 220f, 1f);
		scores.playerScoreGroup = Make("PlayerScoreGroup", s);
		scores.playerScoreCompactPosition = Make("PlayerScoreCompactPosition", s);
		scores.playerScoreExpandedPosition = Make("PlayerScoreExpandedPosition", s);
		scores.playerScoreExpandedPosition.transform.localPosition = new Vector3(0f, 60f, 0f);
		scores.highScoresGroup = Make("HighScoresGroup", s);
		scores.headingLabel = Label(scores.highScoresGroup.transform, "Label (Heading)", "Friends' best times");
		ScoreRows(scores.highScoresGroup.transform, out scores.numberLabels, out scores.nameLabels, out scores.timeLabels);

		LevelInfoGUI info = Make("LevelInfoGUI", win).AddComponent<LevelInfoGUI>();
		info.transform.localPosition = new Vector3(-300f, 0f, 0f);
		GameObject infoGroup = Make("InfoGroup", info.transform);
		info.levelTitleLabel = Label(infoGroup.transform, "Label (Level Title)", "");
		info.levelDescriptionLabel = Label(infoGroup.transform, "Label (Level Description)", "");
		info.levelUITexture = Make("Texture (Level Image)", infoGroup.transform).AddComponent<UITexture>();
		info.levelCountLabel = Label(infoGroup.transform, "Label (Level Count)", "");
		info.levelScoreLabel = scores.headingLabel;
		info.levelButtons = new GameObject[0];
		GameObject modeSwitch = Button(info.transform, "LevelInfoGUIModeSwitchButton", "");
		LevelInfoGUIModeSwitchButton switcher = modeSwitch.AddComponent<LevelInfoGUIModeSwitchButton>();
		switcher.infoGroup = infoGroup;
		switcher.highScoresGroup = scores.gameObject;
		switcher.sprite = modeSwitch.transform.Find("Background").GetComponent<UISprite>();
		switcher.sprite.spriteName = "worldicon";

		Button(win, "FBPostScreenshotButton", "Share", typeof(FBPostScreenshotButton));
		Button(win, "FBPostTestMessageButton", "Post test message", typeof(FBPostTestMessageButtonPressEvent));

		// The message of the day shows and fades with the win panel. It has no PanelFader of its own:
		// one nested in the win panel would be stuck half-way when told to fade out while the win
		// panel is hidden (a restart from the pause panel), and would then hide itself at the next win.
		GameObject motd = Make("MOTDDisplay", win);
		motd.transform.localPosition = new Vector3(300f, 0f, 0f);
		MOTDDisplay display = motd.AddComponent<MOTDDisplay>();
		display.titleLabel = Label(motd.transform, "Label (MOTD Title)", "");
		display.textLabel = Label(motd.transform, "Label (MOTD Text)", "");
		GameObject link = Button(motd.transform, "MOTDLinkButton", "More", typeof(MOTDLinkButtonPressEvent));
		display.linkButton = link.GetComponent<UIButton>();
		display.linkButtonScript = link.GetComponent<MOTDLinkButtonPressEvent>();
	}

	/// <summary>The Facebook widget: its frame, the player's name, the login button and the privacy prompt.</summary>
	static MenuFacebookWidget FacebookWidget(Transform anchor)
	{
		GameObject widgetObject = Make("MenuFacebookWidget", anchor);
		widgetObject.transform.localPosition = new Vector3(0f, 320f, 0f);
		MenuFacebookWidget widget = widgetObject.AddComponent<MenuFacebookWidget>();
		widget.box = Sprite(widgetObject.transform, "Sprite (Frame)", widget.loggedOutSpriteName);
		widget.nameLabel = Label(widgetObject.transform, "Label (Name)", "[Not logged in]");
		GameObject login = Button(widgetObject.transform, "MenuFacebookLoginButton", "Log in", typeof(MenuFacebookLoginButton));
		widget.buttonLabel = login.transform.Find("Label").GetComponent<UILabel>();
		widget.privacyGroup = Make("PrivacyGroup", anchor);
		widget.privacyGroup.transform.localPosition = new Vector3(-440f, 220f, 0f);
		widget.privacyPromptText = Label(widget.privacyGroup.transform, "Label (Privacy)",
			"By logging in to Facebook though Master Thief you are agreeing to the privacy policy.");
		Button(widget.privacyGroup.transform, "MenuFacebookViewPolicy", "View policy", typeof(MenuFacebookViewPolicy));
		Button(widget.privacyGroup.transform, "MenuFacebookPolicyAgree", "Agree", typeof(MenuFacebookPolicyAgree));
		Button(widgetObject.transform, "FBLoginButton", "Quick log in", typeof(FBLoginButtonPressEvent)).transform.localPosition = new Vector3(150f, 0f, 0f);
		Button(widgetObject.transform, "FBLogoutButton", "Quick log out", typeof(FBLogoutButtonPressEvent)).transform.localPosition = new Vector3(300f, 0f, 0f);
		return widget;
	}

	/// <summary>A button whose ButtonPressEvent fires the given event.</summary>
	static GameObject EventButton(Transform parent, string name, string text, string eventString)
	{
		GameObject go = Button(parent, name, text, typeof(ButtonPressEvent));
		go.GetComponent<ButtonPressEvent>().eventString = eventString;
		return go;
	}

	/// <summary>Five rows of place, name and time labels for a list of best times.</summary>
	static void ScoreRows(Transform parent, out UILabel[] numbers, out UILabel[] names, out UILabel[] times)
	{
		numbers = new UILabel[5];
		names = new UILabel[5];
		times = new UILabel[5];
		for (int i = 0; i < 5; i++)
		{
			numbers[i] = Label(parent, "Label (Number " + (i + 1) + ")", (i + 1) + ".");
			names[i] = Label(parent, "Label (Name " + (i + 1) + ")", "");
			times[i] = Label(parent, "Label (Time " + (i + 1) + ")", "");
			numbers[i].transform.localPosition = new Vector3(-170f, 60f - 30f * i, 0f);
			names[i].transform.localPosition = new Vector3(-40f, 60f - 30f * i, 0f);
			times[i].transform.localPosition = new Vector3(140f, 60f - 30f * i, 0f);
		}
	}

	/// <summary>The first object of that name below root (depth first), or null.</summary>
	static Transform SocialFind(Transform root, string name)
	{
		foreach (Transform child in root)
		{
			if (child.name == name) return child;
			Transform found = SocialFind(child, name);
			if (found != null) return found;
		}
		return null;
	}
}
