// Intro and connection check, Facebook, friends' times, screenshots, message of the day,
// level packs for sale, credits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
	/// <summary>
	/// Collects every game event fired while it is registered, so a test can wait for one by its
	/// text instead of by timing.
	/// </summary>
	class Recorder : IGMEventListener
	{
		public readonly List<string> Seen = new List<string>();
		/// <summary>
		/// Each entry is the event type alone, or the type, a space and the first argument, e.g.
		/// "InAppPurchaseCancelled levelpack.vault"; tests match these with Contains or StartsWith.
		/// </summary>
		public void EventFired(GMEvent e) { Seen.Add(e.EventType + (e.EventArgs != null && e.EventArgs.Length > 0 ? " " + e.EventArgs[0] : "")); }
	}

	/// <summary>
	/// Null until a level scene has made its player, which is why the waits below test Player !=
	/// null before reading its state.
	/// </summary>
	static LevelPlayer Player { get { return GameManager.Instance.ActiveLevelPlayer; } }

	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>
	/// GameObject.Find only returns active objects, so an inactive or missing object gives false;
	/// the activeInHierarchy check adds the case of an active object under an inactive parent.
	/// </summary>
	static bool Shown(string name) { GameObject go = GameObject.Find(name); return go != null && go.activeInHierarchy; }

	/// <summary>
	/// Keeps the labels' order, so a display's rows can be compared top to bottom with
	/// SequenceEqual.
	/// </summary>
	static string[] Texts(UILabel[] labels) { return labels.Select(l => l.text).ToArray(); }

	static void SignIn()
	{
		UCFacebook.Instance.OpenLoginPrompt();
		// Waits with StepUntil's default limit; the account that signs in follows the
		// GAME_FACEBOOK_USER environment variable, as the test that switches it shows.
		Assert.True(StepUntil(() => UCFacebook.Instance.IsSessionValid()));
	}

	static void OpenMenu()
	{
		Load("MenuExperiment");
		// Five frames let the menu's cards and widgets set themselves up before a test looks for
		// or clicks them.
		Engine.Step(5);
	}

	/// <summary>From the menu, plays the centred card's level (the first level of pack 0).</summary>
	static void PlayFromMenu()
	{
		// Only loads the menu when another scene is showing, so a test that signed in on the menu
		// keeps that menu and its session.
		if (Engine.LoadedScene != "MenuExperiment") OpenMenu();
		Console("click Button (Play)");
		// The scene name changes before the level player exists and starts playing, so all three
		// conditions are awaited.
		Assert.True(StepUntil(() => Engine.LoadedScene == "LevelPlayer_Promo" && Player != null && Player.CurrentLevelState == LevelState.Playing));
	}

	static void Win()
	{
		// Two seconds of play first, so every win time is at least about 2 s; the tests that rank
		// a 1.5 s friend ahead of the own time rely on this.
		Engine.RunFor(2f);
		Console("key P");
		// Both the Won state and an active WinPanel are awaited, since the panel's widgets are
		// read right after.
		Assert.True(StepUntil(() => Player.CurrentLevelState == LevelState.Won && Shown("WinPanel")));
	}

	/// <summary>A best time on the server, as another player's game would have sent it.</summary>
	static void SendTime(string player, string hash, string seconds)
	{
		// Posts the three form fields to send_level_time.php on GAME_SERVER and blocks on Result;
		// the time goes as the string given, e.g. "1.5", so its decimal mark is a point whatever
		// the culture.
		using (HttpClient http = new HttpClient())
		{
			FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "form_facebookId", player }, { "form_levelId", hash }, { "form_levelTime", seconds } });
			Assert.True(http.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER") + "/send_level_time.php", form).Result.IsSuccessStatusCode);
		}
	}

	[Fact]
	public void IntroPlaysBothLogosWithMusicThenLoadsTheMenu()
	{
		// Without a running server the connection check fails and the intro stays, as the next
		// test shows.
		StartServer();
		Load("Intro");
		StingController sting = Find<StingController>();
		// One frame so the intro's music source has started before it is looked for.
		Engine.Step();
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>(),
			a => a.isPlaying && a.clip != null && a.clip.name == "Impact Moderato");
		bool syriTia = false, masterThief = false;
		// Returns true as soon as another scene loads; until then it notes, frame by frame,
		// whether each logo came within 1 unit of x = 0, the centre. Both logos must have passed
		// the centre before the menu, within 20 s.
		Assert.True(StepUntil(() =>
		{
			if (Engine.LoadedScene != "Intro") return true;
			syriTia |= Mathf.Abs(sting.logoSyriTia.transform.localPosition.x) < 1f;
			masterThief |= Mathf.Abs(sting.logoMasterThief.transform.localPosition.x) < 1f;
			return false;
		}, 20f));
		Assert.True(syriTia && masterThief);
		Assert.Equal("MenuExperiment", Engine.LoadedScene);
	}

	[Fact]
	public void NoConnectionPanelStaysUntilATryAgainPasses()
	{
		Load("Intro");
		WWWTester tester = Find<WWWTester>();
		// A negative Passed() means the check failed; no server was started in this test.
		Assert.True(StepUntil(() => tester.Passed() < 0));
		// Sixteen seconds later the intro is still up with its panel shown, so nothing retries on
		// its own.
		Engine.RunFor(16f);
		Assert.Equal("Intro", Engine.LoadedScene);
		Assert.True(Shown("NoConnectionPanel"));

		StartServer();
		Console("click NoConnectionPanelTryAgainButton");
		// With the server up, only the Try Again click re-runs the check, which must pass within 2
		// s and then hand on to the menu.
		Assert.True(StepUntil(() => tester.Passed() > 0, 2f));
		Assert.True(StepUntil(() => Engine.LoadedScene == "MenuExperiment", 15f));
	}

	[Fact]
	public void MenuWidgetSignsInThroughThePrivacyPromptAndOut()
	{
		OpenMenu();
		MenuFacebookWidget widget = Find<MenuFacebookWidget>();
		Console("click MenuFacebookLoginButton");
		// The privacy prompt is shown by sliding its group to x = 0.
		Assert.True(StepUntil(() => widget.privacyGroup.transform.localPosition.x == 0f, 2f));
		// Cleared so Single sees just the URL the policy button opens.
		Application.OpenedUrls.Clear();
		Console("click MenuFacebookViewPolicy");
		Assert.Contains("mt-privacypolicy", Application.OpenedUrls.Single());

		Console("click MenuFacebookPolicyAgree");
		// Agreeing to the policy is what signs in; the name label then holds the account's name
		// and the frame turns green.
		Assert.True(StepUntil(() => widget.nameLabel.text == "Robin Marsh"));
		Assert.Equal("windowframe_green", widget.box.spriteName);
		Assert.Equal("Log out", widget.buttonLabel.text);
		Assert.Equal(3, UCFacebook.Instance.FriendCount);

		// The same button logs out once signed in, turning the frame red again.
		Console("click MenuFacebookLoginButton");
		Assert.False(UCFacebook.Instance.LoggedIn);
		Assert.Equal("[Not logged in]", widget.nameLabel.text);
		Assert.Equal("windowframe_red", widget.box.spriteName);

		// A second pair of buttons signs in and out the same way as the widget's own button.
		Console("click FBLoginButton");
		Assert.True(StepUntil(() => widget.nameLabel.text == "Robin Marsh"));
		Console("click FBLogoutButton");
		Assert.False(UCFacebook.Instance.LoggedIn);
		Assert.Equal("[Not logged in]", widget.nameLabel.text);
	}

	[Fact]
	public void FriendsTimesShowOnTheCardAndAfterAWin()
	{
		StartServer();
		Load("MenuExperiment");
		// A second of menu time before signing in, so the menu is settled when the session starts.
		Engine.RunFor(1f);
		SignIn();
		LevelBoxGroup group = Find<LevelBoxGroup>();
		Assert.True(StepUntil(() => group.CenteredLevelBox != null));
		LevelBox card = group.CenteredLevelBox;
		string hash = card.LevelHash;
		// Two friends' times: 1.5 s, fast, and 999 s, slow.
		SendTime("100002", hash, "1.5");
		SendTime("100003", hash, "999");

		Console("click Button (ModeSwitch)");
		MainMenuHighScoreList list = card.highScoresGroup.GetComponent<MainMenuHighScoreList>();
		// The card's list has only the friends' two times, fastest first; the own time is not on
		// the server yet.
		Assert.True(StepUntil(() => Texts(list.nameLabels).Take(2).SequenceEqual(new[] { "Kit Calloway", "Sam Okafor" })));
		Assert.True(card.ShowingHighScores);
		Console("click Button (ModeSwitch)");
		Assert.False(card.ShowingHighScores);

		// The level's own hash, which the time is uploaded under, is the card's.
		Console("click Button (Play)");
		Assert.True(StepUntil(() => Player != null && Player.CurrentLevelState == LevelState.Playing));
		// The hash the win time is stored under is the card's hash.
		Assert.Equal(hash, Player.TiledLevel.LevelHash);
		Win();
		HighScoreDisplay display = Find<HighScoreDisplay>();
		// After the win the own time, at least about 2 s, lands between 1.5 and 999; with three
		// entries the fourth row stays blank.
		Assert.True(StepUntil(() => Texts(display.nameLabels).Take(4).SequenceEqual(new[] { "Kit Calloway", "Robin Marsh", "Sam Okafor", "" })));
		// "#####.##" drops leading zeros and rounds to two places, e.g. 12.345 gives "12.35".
		Assert.Equal(Player.WinTime.ToString("#####.##"), display.timeLabels[1].text);

		// The level's info beside them, from the igr_levels resources, and its mode switch.
		LevelInfoGUI info = Find<LevelInfoGUI>();
		Assert.Equal("Lobby", info.levelTitleLabel.text);
		Assert.Equal("Two bags of loot and the way out. Mind the walls.", info.levelDescriptionLabel.text);
		Assert.NotNull(info.levelUITexture.mainTexture);
		// The card's hash is the text of the level's hash resource in igr_levels.
		Assert.Equal(hash, ((TextAsset)Resources.Load("igr_levels/TalvoLia0_hash")).text);
		// The switch swaps the info group out for the high score display.
		Console("click LevelInfoGUIModeSwitchButton");
		Assert.False(Shown("InfoGroup"));
		Assert.True(Shown("HighScoreDisplay"));
	}

	[Fact]
	public void DownloadedTimesTakeTheOwnTimeWhenBetterOrMissingAndAreSorted()
	{
		StartServer();
		PlayFromMenu();
		string hash = Player.TiledLevel.LevelHash;
		// The signed-in account's own server time is 500, worse than any win that ends shortly
		// after the 2 s wait; the friends hold 1 and 999.
		SendTime("100001", hash, "500");
		SendTime("100002", hash, "1");
		SendTime("100003", hash, "999");
		Win();
		HighScoreDisplay display = Find<HighScoreDisplay>();
		string own = Player.WinTime.ToString("#####.##");

		SignIn();	// after the win: nothing was uploaded, the server still holds 500 for Robin
		Assert.True(StepUntil(() => Texts(display.nameLabels).Take(3).SequenceEqual(new[] { "Kit Calloway", "Robin Marsh", "Sam Okafor" })));
		// The better own win time replaces the stored 500 in the own row, and the rows are sorted
		// by time: 1, own, 999.
		Assert.Equal(new[] { "1", own, "999" }, Texts(display.timeLabels).Take(3));

		UCFacebook.Instance.Logout();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", "100004");	// Jo, with no time, friend of Robin
		// This account has no server time, so it takes the own win time, while the friend who
		// signed in before keeps the server's 500.
		SignIn();
		Assert.True(StepUntil(() => Texts(display.nameLabels).Take(3).SequenceEqual(new[] { "Jo Lindqvist", "Robin Marsh", "" })));
		Assert.Equal(new[] { own, "500" }, Texts(display.timeLabels).Take(2));
	}

	[Fact]
	public void FriendsTimesAreRankedAlikeWhereTheDecimalMarkIsAComma()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE uses a comma as decimal mark and a point as thousands separator, so "1.5" read
		// with the current culture would become 15.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			StartServer();
			PlayFromMenu();
			SendTime("100002", Player.TiledLevel.LevelHash, "1.5");
			Win();
			SignIn();
			HighScoreDisplay display = Find<HighScoreDisplay>();
			// The friend's 1.5 must rank ahead of the own win time of about 2 s; read as 15 it
			// would come second. The finally block restores the culture for the other tests.
			Assert.True(StepUntil(() => Texts(display.nameLabels).Take(2).SequenceEqual(new[] { "Kit Calloway", "Robin Marsh" })));
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void ScreenshotsAndTheWinArePostedAndAFailedPostIsReported()
	{
		OpenMenu();
		SignIn();
		PlayFromMenu();

		string posts = System.IO.Path.Combine(DataFolder, "facebook", "posts");
		Func<string, string> post = name => System.IO.Path.Combine(posts, name);
		Console("click ScreenshotButton");	// asks for publish permission, then takes and posts the shot
		// Posts are numbered from 1 in the posts folder, a text file with caption or message
		// beside each picture.
		Assert.True(StepUntil(() => File.Exists(post("1.txt"))));
		Assert.Contains("caption: Robin Marsh is playing Lobby in Master Thief.", File.ReadAllText(post("1.txt")));
		// Checks the picture file's first two bytes.
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(post("1.jpg")).Take(2));
		// The screenshot widget shows the shot that was taken.
		Assert.NotNull(Find<ScreenieWidget>().screenieTex.mainTexture);
		Assert.Single(Directory.GetFiles(posts, "*.jpg"));	// the hidden Share button did not post too

		Recorder recorder = new Recorder();
		GameManager.Instance.RegisterIGMEventListener(recorder);
		Directory.Delete(posts, true);
		File.WriteAllText(posts, "");	// the posts folder cannot be made
		// The first post must have re-enabled the button before it can be clicked again.
		Assert.True(StepUntil(() => Find<ScreenshotButton>().button.isEnabled));
		Console("click ScreenshotButton");
		Assert.True(StepUntil(() => recorder.Seen.Any(s => s.StartsWith("ScreenshotPostFailed"))));
		// After a failed post the button is enabled again.
		Assert.True(StepUntil(() => Find<ScreenshotButton>().button.isEnabled));
		// Removing the blocking file lets the next post make the folder, so numbering starts at 1
		// again.
		File.Delete(posts);

		Win();
		Console("click FBPostScreenshotButton");
		Assert.True(StepUntil(() => File.Exists(post("1.jpg"))));
		Assert.Contains("caption: Robin Marsh has won Lobby in Master Thief.", File.ReadAllText(post("1.txt")));
		Console("click FBPostTestMessageButton");
		Assert.True(StepUntil(() => File.Exists(post("2.txt"))));
		Assert.Contains("message: More testing for Master Thieves...", File.ReadAllText(post("2.txt")));
	}

	[Fact]
	public void WidgetInPlayOpensOnPauseAndWinAndSignsInThereForFriendsTimes()
	{
		StartServer();
		PlayFromMenu();
		Transform widget = Find<MenuFacebookWidget>().transform;
		// During play the widget waits off screen at x = -440; pausing brings it to 0 and resuming
		// sends it back.
		Assert.True(StepUntil(() => widget.localPosition.x == -440f, 1f));
		Console("click Button (Pause)");
		Assert.True(StepUntil(() => widget.localPosition.x == 0f, 2f));
		Console("click Button (Resume)");
		Assert.True(StepUntil(() => widget.localPosition.x == -440f, 2f));

		SendTime("100002", Player.TiledLevel.LevelHash, "1.5");
		Win();
		// A win brings the widget out as a pause does, and signing in there fetches the friends'
		// times for the win panel.
		Assert.True(StepUntil(() => widget.localPosition.x == 0f, 2f));
		Console("click MenuFacebookLoginButton");
		Console("click MenuFacebookPolicyAgree");
		HighScoreDisplay display = Find<HighScoreDisplay>();
		Assert.True(StepUntil(() => Texts(display.nameLabels).Take(2).SequenceEqual(new[] { "Kit Calloway", "Robin Marsh" })));
	}

	[Fact]
	public void ShareAsksForPermissionThenPostsOnceAndReadsShared()
	{
		OpenMenu();
		SignIn();
		PlayFromMenu();
		Win();
		Console("click FBPostScreenshotButton");
		string posts = System.IO.Path.Combine(DataFolder, "facebook", "posts");
		Assert.True(StepUntil(() => File.Exists(System.IO.Path.Combine(posts, "1.jpg"))));
		// A further second shows that the share was posted only once.
		Engine.RunFor(1f);
		Assert.Single(Directory.GetFiles(posts, "*.jpg"));
		Assert.Contains("has won Lobby", File.ReadAllText(System.IO.Path.Combine(posts, "1.txt")));
		GameObject share = GameObject.Find("FBPostScreenshotButton");
		// Once posted, the share button reads "Shared" and stays disabled.
		Assert.Equal("Shared", share.GetComponentInChildren<UILabel>().text);
		Assert.False(share.GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void MessageOfTheDayShowsOnTheWinPanelWithItsLink()
	{
		StartServer();
		PlayFromMenu();
		Win();
		MOTDDisplay motd = Find<MOTDDisplay>();
		Assert.True(StepUntil(() => motd.titleLabel.text == "Message of the day"));
		Assert.Contains("game server stand-in", motd.textLabel.text);
		Application.OpenedUrls.Clear();
		Console("click MOTDLinkButton");
		// The link opens the server's root, with a trailing slash.
		Assert.Equal(Environment.GetEnvironmentVariable("GAME_SERVER") + "/", Application.OpenedUrls.Single());
	}

	[Fact]
	public void MessageOfTheDayIsReadAfterAnXmlDeclaration()
	{
		StartServer();
		string file = System.IO.Path.Combine(DataFolder, "server", "motd.xml");
		// Puts an XML declaration ahead of the served message file; the fetcher must still read
		// exactly one message.
		File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + File.ReadAllText(file));
		Assert.True(StepUntil(() => MOTDFetcher.Instance.GetMessageCount() == 1));
		Assert.Equal("Message of the day", MOTDFetcher.Instance.GetMessage(0).title);
	}

	[Fact]
	public void UnpaidPackStaysForSaleAndRestoreRebuildsTheCarousel()
	{
		OpenMenu();
		// An unbought pack shows a purchase card instead of its level cards.
		GameObject card = GameObject.Find("P1Purchase");
		Assert.NotNull(card);
		int cards = UnityEngine.Object.FindObjectsOfType(typeof(LevelBox)).Length;
		UIButton buy = card.GetComponentInChildren<LevelPackBuyButton>().GetComponent<UIButton>();
		Recorder recorder = new Recorder();
		GameManager.Instance.RegisterIGMEventListener(recorder);
		Console("click Button (Buy)");
		Assert.True(StepUntil(() => recorder.Seen.Contains("InAppPurchaseCancelled levelpack.vault")));
		// A cancelled buy leaves the button usable and adds no level card for the pack.
		Assert.True(buy.isEnabled);
		Assert.Null(GameObject.Find("P1L0"));

		Console("click CheckPurchasesButton");
		// Unity's == treats a destroyed object as null, so this waits for the old card to be
		// destroyed as the carousel is rebuilt.
		Assert.True(StepUntil(() => card == null));	// the cards were made again
		Engine.Step(2);
		Assert.NotNull(GameObject.Find("P1Purchase"));
		Assert.Null(GameObject.Find("P1L0"));
		// Two frames later the rebuilt carousel has the same cards, the purchase card still among
		// them.
		Assert.Equal(cards, UnityEngine.Object.FindObjectsOfType(typeof(LevelBox)).Length);

		try
		{
			// With an empty dictionary here the buy goes through and the pack's level cards
			// replace its purchase card; null is put back afterwards for the other tests.
			Unibiller.testPurchases = new Dictionary<string, int>();
			Console("click Button (Buy)");
			Assert.True(StepUntil(() => GameObject.Find("P1L0") != null));
			Assert.Null(GameObject.Find("P1Purchase"));
		}
		finally { Unibiller.testPurchases = null; }
	}

	[Fact]
	public void CreditsPanelSlidesInWithItsLinkAndOut()
	{
		OpenMenu();
		Transform credits = GameObject.Find("CreditsPanel").transform;
		// The panel waits off screen to the left, slides to x = 0 when opened, and leaves to the
		// right when closed.
		Assert.True(credits.localPosition.x < -500f);
		Console("click Button (Credits)");
		Assert.True(StepUntil(() => credits.localPosition.x == 0f, 2f));
		Application.OpenedUrls.Clear();
		Console("click Button (Website)");
		Assert.Equal("http://www.game-news.example/masterthief/", Application.OpenedUrls.Single());
		Console("click Button (Close Credits)");
		Assert.True(StepUntil(() => credits.localPosition.x > 500f, 2f));
	}
}
