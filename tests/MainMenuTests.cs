// The older main menu ("MainMenu") and level player ("LevelPlayer"): splash, login,
// register, story and community levels, create and share, and the rules they rest on.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the MainMenu and LevelPlayer scenes through console commands and checks what is drawn,
/// the login manager's results and the local level list. Tests that talk to the server first write
/// its accounts.xml or levels.xml under Store, then go through the splash screens and login.
/// </summary>
public class MainMenuTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this runs before each one. Clearing the
	/// static instance field keeps a level list filled by one test from showing up in the next; the
	/// level list tests that begin by asserting a LevelCount of 0 depend on it.
	/// </summary>
	public MainMenuTests()
	{
		typeof(LocalResourceManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// Path.Combine skips an empty part, so Store("") is the server folder itself, which Accounts
	/// creates.
	/// </summary>
	string Store(string file) { return System.IO.Path.Combine(DataFolder, "server", file); }

	void Accounts(params string[] nameAndAccess)
	{
		StringBuilder xml = new StringBuilder("<accounts>");
		// Steps by two, one pair per account.
		for (int i = 0; i < nameAndAccess.Length; i += 2)
			xml.AppendFormat("<account username=\"{0}\" longname=\"{0}\" password=\"secret\" email=\"{0}@example.org\" access=\"{1}\"/>", nameAndAccess[i], nameAndAccess[i + 1]);
		// The folder must exist before WriteAllText; creating a folder that is already there does
		// nothing.
		Directory.CreateDirectory(Store(""));
		File.WriteAllText(Store("accounts.xml"), xml.Append("</accounts>").ToString());
	}

	// A 6 x 6 room: the thief starts at (1, 1); east of him lie the treasure, then the exit, or a guard.
	static XmlDocument Level(string name, bool guarded)
	{
		// Fills all 36 tiles of the grid, x and y each running from 0 to 5, with floor.
		StringBuilder tiles = new StringBuilder();
		for (int x = 0; x < 6; x++)
			for (int y = 0; y < 6; y++) tiles.AppendFormat("<tile x=\"{0}\" y=\"{1}\" type=\"floor\" ori=\"North\"/>", x, y);
		// Guarded puts the treasure at (4, 4), away from the thief's row, and a guard at (3, 1)
		// patrolling to (3, 2), one second at each waypoint, so walking east runs into him.
		// Unguarded puts the treasure at (3, 1), between the start at (1, 1) and the exit at (4,
		// 1).
		string east = guarded
			? "<treasures><treasure x=\"4\" y=\"4\"/></treasures><securities><security x=\"3\" y=\"1\" type=\"Guard\"><patrol><waypoint x=\"3\" y=\"1\" order=\"0\" timeStandingAtWaypoint=\"1\"/><waypoint x=\"3\" y=\"2\" order=\"1\" timeStandingAtWaypoint=\"1\"/></patrol></security></securities>"
			: "<treasures><treasure x=\"3\" y=\"1\"/></treasures><securities/>";
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<tiledlevel><name string=\"" + name + "\"/><author string=\"author id here\"/><tileset string=\"tilesets/villainsLair\"/><grid width=\"6\" depth=\"6\">" + tiles
			+ "</grid>" + east + "<startzone x=\"1\" y=\"1\"/><endzones><endzone x=\"4\" y=\"1\"/></endzones></tiledlevel>");
		return doc;
	}

	/// <summary>
	/// Needs the whole text of a control to match, which is why the multi-line titles are written
	/// with their "\n".
	/// </summary>
	static bool Shows(string text) { return GUI.Controls.Exists(c => c.Text == text); }

	/// <summary>
	/// Gives null when no such control is drawn. The field index is the one the "field N" console
	/// command fills.
	/// </summary>
	static GUIControl Drawn(string kind, int field)
	{
		return GUI.Controls.Find(c => c.Kind == kind && c.FieldIndex == field);
	}

	/// <summary>
	/// Fails the test, naming the text, if it is not shown within the limit of 30 seconds by
	/// default.
	/// </summary>
	static void Until(string text, float seconds = 30f) { Assert.True(StepUntil(() => Shows(text), seconds), "never shown: " + text); }

	/// <summary>
	/// Each of the three splash images must appear within 2 seconds before Escape skips it, and the
	/// order matters because one Escape moves on one screen.
	/// </summary>
	static void ToLogin()
	{
		Load("MainMenu");
		foreach (string shown in new[] { "DalvoTraLogo_clean", "MasterThiefLogo_trans", "imgThief" })
		{
			Until(shown, 2f);
			Console("key Escape");
		}
		Until("LANNOLIA LOGIN", 2f);
	}

	/// <summary>
	/// Only fills the two login fields and clicks; callers wait for the result themselves.
	/// </summary>
	static void LogIn(string user, string password)
	{
		Console("field 0 " + user);
		Console("field 1 " + password);
		Console("click Login");
	}

	/// <summary>
	/// Ends on the main menu, which is reached once the Story Mode button shows.
	/// </summary>
	void ToMenu()
	{
		StartServer();
		Accounts("alice", "player");
		ToLogin();
		LogIn("alice", "secret");
		Until("Story Mode");
	}

	/// <summary>
	/// The scene must switch within 5 seconds; the level has been built once an object named
	/// "Player" exists.
	/// </summary>
	static void Playing()
	{
		Assert.True(StepUntil(() => Engine.LoadedScene == "LevelPlayer", 5f));
		Assert.True(StepUntil(() => GameObject.Find("Player") != null, 30f), "the level never started");
	}

	/// <summary>Saves the level "Vault" to the local folder, logs in and plays it from Story Mode.</summary>
	void PlayVaultFromStoryMode()
	{
		// Saved before logging in, so the Story Mode list already holds it; this is the unguarded
		// layout.
		LocalResourceManager.Instance.SaveLevel("Vault", Level("Vault", false));
		ToMenu();
		Console("click Story Mode");
		Until("Vault");
		Console("click Vault");
		Console("click Play");
		Playing();
	}

	[Fact]
	public void SplashLogosAndFacadeSkipWithEscapeToTheLoginScreen()
	{
		ToLogin();
		// The login form has the username at field 0 and the masked password at field 1.
		Assert.NotNull(Drawn("TextField", 0));
		Assert.NotNull(Drawn("PasswordField", 1));
		Assert.True(Shows("Register"));
	}

	[Fact]
	public void LoginRejectsAWrongPasswordThenLogsInAndRemembersTheDetails()
	{
		StartServer();
		Accounts("alice", "player");
		ToLogin();
		// A wrong password keeps the login screen and shows the refusal.
		LogIn("alice", "wrong");
		Until("Please double-check your username and password.");
		Console("click");	// the unnamed toggle: "Remember login?"
		LogIn("alice", "secret");
		Until("Story Mode");

		Engine.Reset();	// the next start
		ToLogin();
		// With the remember toggle on, the next start fills in the username and shows only
		// asterisks for the password, and Login alone is enough.
		Assert.Equal("alice", Drawn("TextField", 0).Text);
		Assert.Equal("******", Drawn("PasswordField", 1).Text);
		Console("click Login");
		Until("Story Mode");
	}

	[Fact]
	public void RegisterSendsTheFormShowsTheRefusalThenLogsTheNewPlayerIn()
	{
		StartServer();
		ToLogin();
		Console("click Register");
		Until("LANNOLIA REGISTER");
		// The passwords at fields 2 and 3 differ, so the first Create is refused; setting field 3
		// to pw1 lets the second go through.
		string[] form = { "bob", "Bob", "pw1", "pw2", "bob@example.org", "bob@example.org" };
		for (int i = 0; i < form.Length; i++) Console("field " + i + " " + form[i]);
		Console("click Create");
		// Checked right after the click, before any frame runs, so the status text appears at
		// once.
		Assert.True(Shows("Registering..."));
		Until("The two passwords do not match.");
		Console("field 3 pw1");
		Console("click Create");
		Until("Story Mode");
		// The new account gets Player access, the creating state ends and the account reaches the
		// server's accounts.xml.
		Assert.Equal(LoginManager.AccessLevel.Player, LoginManager.Instance.LoginAccessLevel);
		Assert.False(LoginManager.Instance.IsCreatingUser);
		Assert.Contains("username=\"bob\"", File.ReadAllText(Store("accounts.xml")));
	}

	[Fact]
	public void StoryModePlaysALevelOfTheFolderWithPauseResumeAndExit()
	{
		PlayVaultFromStoryMode();
		Until("Pause");
		// The unguarded level holds one treasure; Shows("1") matches any control whose text is
		// exactly "1".
		Assert.True(Shows("Loot remaining:") && Shows("1"));
		Console("click Pause");
		Until("Paused");
		// Pausing stops game time by setting the time scale to 0.
		Assert.Equal(0f, Time.timeScale);
		Console("click Resume");
		Until("Pause");
		Assert.Equal(LevelState.Playing, GameManager.Instance.ActiveLevelPlayer.CurrentLevelState);
		Console("click Pause");
		// Exit only turns into a confirmation, so the scene stays until the second tap.
		Console("click Exit");
		Assert.Equal("LevelPlayer", Engine.LoadedScene);
		Console("click Are you sure? Tap again.");
		Assert.Equal("MainMenu", Engine.LoadedScene);
		Until("Story Mode");
	}

	[Fact]
	public void OnAPhoneTheJoystickWalksTheThiefToTheTreasureAndTheExit()
	{
		// Makes the game treat this run as an Android phone, so the on-screen joystick is drawn.
		Environment.SetEnvironmentVariable("GAME_PLATFORM", "Android");
		PlayVaultFromStoryMode();
		// The touch starts on the joystick's thumb and moves 100 pixels right, which walks the
		// thief east over the treasure at (3, 1) into the exit at (4, 1).
		Vector3 at = UICamera.eventHandler.camera.WorldToScreenPoint(GameObject.Find("Thumb").transform.position);
		Console(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch 0 {0} {1} Began", at.x, at.y));
		Console(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch 0 {0} {1} Moved", at.x + 100f, at.y));
		Console("wait 2");
		Assert.Equal(LevelState.Won, GameManager.Instance.ActiveLevelPlayer.CurrentLevelState);
	}

	[Fact]
	public void WinningReturnsToTheMenuOnceTheWinPanelLeavesAndBeingCaughtShowsTheLosePanel()
	{
		LocalResourceManager.Instance.SaveLevel("Guarded", Level("Guarded", true));
		LocalResourceManager.Instance.SaveLevel("Vault", Level("Vault", false));
		// The order of the list is not fixed, so play_levelid is set to whichever index holds
		// Vault.
		LocalResourceManager.Instance.PopulateLevelList();
		PlayerPrefs.SetString("play_leveltype", "local");
		PlayerPrefs.SetInt("play_levelid", LocalResourceManager.Instance.GetLevelName(0) == "Vault" ? 0 : 1);
		Load("LevelPlayer");
		Playing();
		// Two seconds east in the unguarded level collect the treasure and reach the exit.
		Console("hold RightArrow 2");
		Assert.Equal(LevelState.Won, GameManager.Instance.ActiveLevelPlayer.CurrentLevelState);
		// The Continue button appears within 2 seconds of the win and leads back to MainMenu.
		Assert.True(StepUntil(() => GameObject.Find("Button (Continue)") != null, 2f));
		Console("click Button (Continue)");
		Assert.True(StepUntil(() => Engine.LoadedScene == "MainMenu", 2f));

		// Flips the index between 0 and 1 to play Guarded, where walking east runs into the guard
		// at (3, 1).
		PlayerPrefs.SetInt("play_levelid", 1 - PlayerPrefs.GetInt("play_levelid"));
		Load("LevelPlayer");
		Playing();
		Console("hold RightArrow 2");
		Assert.Equal(LevelState.Lost, GameManager.Instance.ActiveLevelPlayer.CurrentLevelState);
		Assert.True(StepUntil(() => GameObject.Find("Sprite (losercaught)") != null, 2f));
	}

	[Fact]
	public void CommunityLevelsListThePublishedLevelsAndPlayTheDownloadedOne()
	{
		Directory.CreateDirectory(Store("levels"));
		// Level files are named by their id in levels.xml.
		File.WriteAllText(Store("levels/1.level"), Level("Heist", false).OuterXml);
		// Only published levels are listed, so Draft stays hidden.
		File.WriteAllText(Store("levels.xml"), "<levels><level id=\"1\" title=\"Heist\" owner=\"alice\" published=\"true\"/><level id=\"2\" title=\"Draft\" owner=\"alice\" published=\"false\"/></levels>");
		ToMenu();
		Console("click Community Levels");
		Until("Heist");
		Assert.False(Shows("Draft"));
		Console("click Heist");
		Console("click Play");
		Playing();
		// The played title comes from the downloaded file's name element.
		Assert.Equal("Heist", GameManager.Instance.ActiveLevelPlayer.TiledLevel.title);
	}

	[Fact]
	public void CreateAndShareListsOnlineAndLocalLevelsAndOpensOneInTheEditor()
	{
		LocalResourceManager.Instance.SaveLevel("Vault", Level("Vault", false));
		Directory.CreateDirectory(Store("levels"));
		File.WriteAllText(Store("levels/4.level"), Level("Mine", false).OuterXml);
		// Mine is unpublished but belongs to alice and is listed; Theirs is published but belongs
		// to carol and is not.
		File.WriteAllText(Store("levels.xml"), "<levels><level id=\"4\" title=\"Mine\" owner=\"alice\" published=\"false\"/><level id=\"5\" title=\"Theirs\" owner=\"carol\" published=\"true\"/></levels>");
		ToMenu();
		Console("click Create and Share");
		Until("Mine");
		Assert.False(Shows("Theirs"));
		// A pick in one list is not kept for the other.
		Console("click Mine");
		Console("click Local Levels");
		Until("Vault");
		// With nothing picked in the local list, the last Load control drawn is disabled.
		Assert.False(GUI.Controls.FindLast(c => c.Text == "Load").Enabled);
		Console("click Online Levels");
		Console("click Mine");
		Console("click Load");
		Assert.True(StepUntil(() => Engine.LoadedScene == "LevelEditor", 5f));
		// Loading hands the editor the list's type and the level's id through PlayerPrefs.
		Assert.Equal("online", PlayerPrefs.GetString("loadexisting_leveltype"));
		Assert.Equal(4, PlayerPrefs.GetInt("loadexisting_levelid"));
	}

	[Fact]
	public void CreateNewWalksThroughSizeTilesetAndNameIntoTheEditor()
	{
		ToMenu();
		Console("click Create and Share");
		Until("Create New");
		Console("click Create New");
		// Each step of the wizard shows its number in its title, here 1 of 3.
		Until("NEW LEVEL SIZE\n(1/3)");
		Console("tap 352 374");	// the Medium (32x32) toggle
		Console("click Next");
		Until("Villain's Lair");
		Console("click Villain's Lair");
		Console("click Next");
		Until("NEW LEVEL NAME\n(3/3)");
		Console("field 0 Lair");
		Console("click Create");
		Assert.True(StepUntil(() => Engine.LoadedScene == "LevelEditor", 5f));
		// The wizard passes its choices to the editor through PlayerPrefs; Medium gives a size of
		// 32.
		Assert.Equal("createnew", PlayerPrefs.GetString("editorstartuptype"));
		Assert.Equal(32, PlayerPrefs.GetInt("createlevel_size"));
		Assert.Equal("tilesets/villainsLair", PlayerPrefs.GetString("createlevel_tileset"));
		Assert.Equal("Lair", PlayerPrefs.GetString("createlevel_name"));
	}

	[Fact]
	public void BackReturnsAlongTheScreensHistoryAndLeavingTheMenuLogsOut()
	{
		ToMenu();
		// Clicking forward[i] leads to titles[i + 1].
		string[] forward = { "Create and Share", "Create New", "Next" };
		string[] titles = { "MAIN MENU", "CREATE AND SHARE", "NEW LEVEL SIZE\n(1/3)", "NEW LEVEL TILESET\n(2/3)" };
		for (int i = 0; i < forward.Length; i++)
		{
			Console("click " + forward[i]);
			Until(titles[i + 1]);
		}
		// Starts at titles.Length - 2, which is 2, and walks back through the size screen and
		// Create and Share to MAIN MENU.
		for (int i = titles.Length - 2; i >= 0; i--)
		{
			Console("click < Back");
			Until(titles[i]);
		}
		// One more Back leaves the main menu, logs out and returns to login, where no Back button
		// is drawn.
		Console("click < Back");
		Until("LANNOLIA LOGIN");
		Assert.Equal(LoginManager.AccessLevel.Unauthenticated, LoginManager.Instance.LoginAccessLevel);
		Assert.False(Shows("< Back"));
		Console("click Register");
		Until("LANNOLIA REGISTER");
		Console("click < Back");
		Until("LANNOLIA LOGIN");
	}

	[Fact]
	public void LoginManagerTakesEachAccessLevelAndRefusesWrongOrMalformedAnswers()
	{
		StartServer();
		// Four accounts, one per access value; guest is not accepted as an access level.
		Accounts("pat", "player", "mo", "moderator", "ada", "admin", "gus", "guest");
		string[] users = { "pat", "mo", "ada", "pat", "gus" };
		string[] passwords = { "secret", "secret", "secret", "wrong", "secret" };
		string[] expected = { "Player", "Moderator", "Admin", "Please double-check your username and password.", "Invalid access level specifier." };
		// The fourth case gives pat a wrong password.
		for (int i = 0; i < users.Length; i++) Assert.Equal(expected[i], Answer(users[i], passwords[i]));

		// Answers that are no login document at all, or not even XML, and one after an XML declaration.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		// Binding port 0 lets the system pick a free port, which is released so the HttpListener
		// can take it.
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// A page that is not a login document and plain text are both refused, while a login
		// document after an XML declaration is read as Player.
		string[] answers = { "<html><body>Not found</body></html>", "Not found", "<?xml version=\"1.0\"?><login valid=\"true\"><access level=\"player\"/></login>" };
		string[] results = { "Invalid server response.", "Invalid server response.", "Player" };
		using (HttpListener other = new HttpListener())
		{
			// HttpListener prefixes must end with "/".
			other.Prefixes.Add("http://127.0.0.1:" + port + "/");
			other.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
			for (int i = 0; i < answers.Length; i++)
			{
				string answer = answers[i];
				// Each pass queues one callback that answers exactly one request with that pass's
				// body, the one Answer's login sends; the local copy keeps each callback on its
				// own answer.
				other.BeginGetContext(r =>
				{
					HttpListenerResponse reply = other.EndGetContext(r).Response;
					byte[] body = Encoding.UTF8.GetBytes(answer);
					reply.OutputStream.Write(body, 0, body.Length);
					reply.Close();
				}, null);
				Assert.Equal(results[i], Answer("pat", "secret"));
			}
		}
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");	// no server at all
		Assert.Equal("Could not reach the server.", Answer("pat", "secret"));
	}

	/// <summary>
	/// Returns the error text or the name of the access level, such as "Player". BeginLogin only
	/// starts the login: IsLoggingIn is true right after it and false once a result arrives. The
	/// same LoginManager serves every call, so the wait holds only if BeginLogin clears the
	/// previous result.
	/// </summary>
	static string Answer(string user, string password)
	{
		LoginManager login = LoginManager.Instance;
		login.BeginLogin(user, password);
		Assert.True(login.IsLoggingIn);
		Assert.True(StepUntil(() => login.LoginAccessLevel != LoginManager.AccessLevel.Unauthenticated || login.Error != null, 30f));
		Assert.False(login.IsLoggingIn);
		return login.Error ?? login.LoginAccessLevel.ToString();
	}

	[Fact]
	public void TheLevelListHoldsTheFilesOfTheLevelFolderByNameAndFollowsIt()
	{
		string folder = System.IO.Path.Combine(DataFolder, "levels");
		Assert.Equal(0, LocalResourceManager.Instance.LevelCount);
		// The level folder exists before any file is written to it.
		Assert.True(Directory.Exists(folder));
		File.WriteAllText(System.IO.Path.Combine(folder, "Vault.level"), "<tiledlevel/>");
		File.WriteAllText(System.IO.Path.Combine(folder, "Tower.level"), "<tiledlevel/>");
		// The .meta file is not listed, so the count stays 2.
		File.WriteAllText(System.IO.Path.Combine(folder, "Tower.level.meta"), "");
		LocalResourceManager.Instance.PopulateLevelList();
		Assert.Equal(2, LocalResourceManager.Instance.LevelCount);
		for (int i = 0; i < 2; i++)
			Assert.Equal(System.IO.Path.Combine(folder, LocalResourceManager.Instance.GetLevelName(i) + ".level"), LocalResourceManager.Instance.GetLevelFile(i));
		string[] names = { LocalResourceManager.Instance.GetLevelName(0), LocalResourceManager.Instance.GetLevelName(1) };
		// The list's order is not fixed, so the names are sorted before comparing.
		Array.Sort(names);
		Assert.Equal(new[] { "Tower", "Vault" }, names);
		// An index past the end gives null instead of throwing.
		Assert.Null(LocalResourceManager.Instance.GetLevelName(2));
	}

	[Fact]
	public void TheLevelListSkipsHiddenFilesAndNamesAFileWithoutExtension()
	{
		string folder = System.IO.Path.Combine(DataFolder, "levels");
		Assert.Equal(0, LocalResourceManager.Instance.LevelCount);
		// A file whose name starts with a dot is skipped, while "Tower", which has no extension,
		// is listed under its full name.
		File.WriteAllText(System.IO.Path.Combine(folder, ".Vault.level"), "");
		File.WriteAllText(System.IO.Path.Combine(folder, "Tower"), "<tiledlevel/>");
		LocalResourceManager.Instance.PopulateLevelList();
		Assert.Equal(1, LocalResourceManager.Instance.LevelCount);
		Assert.Equal("Tower", LocalResourceManager.Instance.GetLevelName(0));
	}
}
