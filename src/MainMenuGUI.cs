/*
 * Runs the main menu as a state machine of screens: it plays two timed logo splashes and an
 * animated facade, then shows login or registration and the menu windows that lead to the level
 * editor or player. Each screen change goes through TransitionToScreen or TransitionBack, which
 * only set a pending target. OnGUI then fades the current screen out, calls InitialiseScreen as
 * the new screen becomes current, and fades that screen in. A stack of past screens drives the
 * Back button. Level lists arrive as XML from Downloader components and are parsed in EventFired.
 * Choosing a level writes PlayerPrefs keys and fades to black before loading the editor or player
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using UnityEngine;

/// <summary>
/// Controls the main menu screen.
/// Splash -> Facade -> Login -> Menu -> Create/Play
/// </summary>
public class MainMenuGUI : MonoBehaviour, IGMEventListener {
	/// <summary>
	/// Menu screens. The splash, facade and CreateUser screens, and None, are never pushed onto the
	/// history stack, so Back cannot return to them.
	/// </summary>
	private enum MainMenuScreen {
		SplashUC,
		SplashMT,
		FacadeFadeIn,
		Login,
		CreateUser,
		Menu,
		Create,
		Create_Size,
		Create_Tileset,
		Create_Name,
		Play_Campaign,
		Play_Community,
		None	// Special case for "cant transition back"
	}

	// Current screen
	private MainMenuScreen currentScreen = MainMenuScreen.None;
	/// <summary>
	/// Target of the fade in progress. None means no transition is running and the current screen
	/// is shown at full opacity.
	/// </summary>
	private MainMenuScreen transitionScreen = MainMenuScreen.None;
	private string transitionLevelName = string.Empty;
	/// <summary>
	/// Seconds the current screen has been fully shown. It is reset to 0 on each transition and
	/// advances only on Repaint events while no transition runs, so the splash and facade timings
	/// start once the fade-in ends.
	/// </summary>
	private float screenTimer;
	/// <summary>
	/// Each half of a screen fade lasts 1 / transitionSpeedScale seconds. At 3 that is about 0.33 s
	/// out and 0.33 s in, and the same rate drives the fade to black before a level loads.
	/// </summary>
	public float transitionSpeedScale = 3.0f;
	/// <summary>
	/// Runs from 0 to 2 during a transition. Values 0 to 1 fade the old screen out and values 1 to
	/// 2 fade the new one in.
	/// </summary>
	private float transitionTime;
	/// <summary>
	/// Opacity of the black overlay while leaving for another scene. The scene loads once it
	/// reaches 1.
	/// </summary>
	private float transitionLevelFade;
	/// <summary>
	/// Non-generic stack of boxed MainMenuScreen values, so entries are cast back on Pop and Peek.
	/// </summary>
	private Stack screenHistoryStack;
	
	// GUI
	public GUISkin skin;
	public GUIStyle labelCentered;
	public GUIStyle labelSmall;
	public GUIStyle labelHeading;
	
	// Textures
	private Texture2D black;
	private Texture2D watch;
	private Texture2D imgGuards;
	private Texture2D imgThief;
	private Texture2D logoDalvoTra;
	private Texture2D logoMasterTheif;
	
	// Facade screen
	private float facadeAlpha;
	/// <summary>
	/// The facade alphas are zeroed by InitialiseScreen and rise by Time.deltaTime per repaint once
	/// their start times pass, giving a one-second fade each.
	/// </summary>
	private float guardsAlpha;
	private float thiefAlpha;

	// Login
	private string textu = string.Empty;
	private string textp = string.Empty;
	
	// Create user
	private string create_username = string.Empty;
	private string create_displayName = string.Empty;
	private string create_password = string.Empty;
	private string create_passwordConfirm = string.Empty;
	private string create_email = string.Empty;
	private string create_emailConfirm = string.Empty;
	
	// Create
	private Downloader editableLevelListDownloader;
	private List<string> editableLevelNames;
	private List<int> editableLevelIDs;
	/// <summary>
	/// Picks which tab of the Create screen is listed: true for local levels, false for online
	/// levels.
	/// </summary>
	private bool editableLevelSelectedLocal = false;
	/// <summary>
	/// -1 means nothing is selected. On the local tab this holds a list index, and on the online
	/// tab it holds the server's level id.
	/// </summary>
	private int editableLevelIDSelected = -1;
	
	// Create new
	private Downloader tilesetListDownloader;
	/// <summary>
	/// Filled in step with onlineTilesetURLs, so the same index refers to the same tileset in both
	/// lists.
	/// </summary>
	private List<string> onlineTilesetNames;
	private List<string> onlineTilesetURLs;
	
	private string createNew_name = string.Empty;
	/// <summary>
	/// Side length of the new level in tiles. It is one of 16, 32 or 64, as picked on the size
	/// screen.
	/// </summary>
	private int createNew_size = 16;
	private string createNew_tileset = string.Empty;

	// Play community
	private Downloader communityLevelListDownloader;
	/// <summary>
	/// Kept parallel to communityLevelIDs: the name at index i belongs to the id at index i.
	/// </summary>
	private List<string> communityLevelNames;
	private List<int> communityLevelIDs;
	
	// Play campaign
	private int campaignLevelIDSelected = -1;
	
	// Play community
	private int communityLevelIDSelected = -1;

	/// <summary>
	/// Loads the menu textures from Resources, creates the empty history stack and level lists, and
	/// starts the menu music.
	/// </summary>
	void Awake () {
		// Get resources
		black = Resources.Load("black") as Texture2D;
		logoDalvoTra = Resources.Load("MainMenu/DalvoTraLogo_clean") as Texture2D;
		logoMasterTheif = Resources.Load("MainMenu/MasterThiefLogo_trans") as Texture2D;
		watch = Resources.Load("MainMenu/mm_watch") as Texture2D;
		imgGuards = Resources.Load("MainMenu/imgGuards") as Texture2D;
		imgThief = Resources.Load("MainMenu/imgThief") as Texture2D;
		
		screenHistoryStack = new Stack();
		screenTimer = 0;
		
		onlineTilesetNames = new List<string>();
		onlineTilesetURLs = new List<string>();
		
		editableLevelIDs = new List<int>();
		editableLevelNames = new List<string>();
		
		communityLevelIDs = new List<int>();
		communityLevelNames = new List<string>();
		
		// Start music
		MusicManager.Instance.FadeToMusic("Impact Moderato", 1.0f);

		// Time.deltaTime is scaled by timeScale, so resetting it to 1 keeps the deltaTime-driven
		// fades and timers moving when this scene is entered from one that paused time.
		Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// Unauthenticated players start at the splash sequence. Players who are already logged in skip
	/// straight to the menu.
	/// </summary>
	void Start () {
		if (LoginManager.Instance.LoginAccessLevel == LoginManager.AccessLevel.Unauthenticated) {
			TransitionToScreen(MainMenuScreen.SplashUC);
		} else {
			// Login is seeded as the history so Back from the menu returns to the login screen.
			// InitialiseScreen logs the player out there.
			screenHistoryStack.Push(MainMenuScreen.Login);
			TransitionToScreen(MainMenuScreen.Menu);
		}
	}
	
	/// <summary>
	/// Registration lets EventFired receive the Downloader completion events. OnDisable undoes it.
	/// </summary>
	void OnEnable () {
		// Register with GameManager for events
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	void OnDisable () {
		// Deregister from GameManager
		GameManager.DeregisterIGMEventListener(this);
	}

	#region Functions Screen_Transitions
	/// <summary>
	/// Requests a fade to newScreen and records the screen being left so Back can return to it. The
	/// switch itself happens later in OnGUI.
	/// </summary>
	private void TransitionToScreen(MainMenuScreen newScreen) {
		// Screens that poll a condition every frame, such as Login waiting for authentication,
		// call this repeatedly while the old screen fades out. This guard stops the target being
		// pushed onto the history again on each of those calls.
		if (transitionScreen == newScreen) {
			return;
		}

		// Only real menu screens go into the history. The splash and facade screens are one-way,
		// and None has nothing to return to.
		if (currentScreen != MainMenuScreen.SplashUC && currentScreen != MainMenuScreen.SplashMT && currentScreen != MainMenuScreen.FacadeFadeIn &&
			currentScreen != MainMenuScreen.CreateUser && currentScreen != MainMenuScreen.None) {
			screenHistoryStack.Push(currentScreen);
		}
		
		// Special case for create user, as it is accessed from Login
		if (currentScreen == MainMenuScreen.CreateUser) {
			// Leaving registration records Login instead, so Back from the menu after registering
			// lands on the login form.
			screenHistoryStack.Push(MainMenuScreen.Login);
		}
		
		// Zeroing both timers starts the fade-out from full opacity and restarts the new screen's
		// clock.
		transitionScreen = newScreen;
		transitionTime = 0.0f;
		screenTimer = 0;
	}

	/// <summary>
	/// Pops the previous screen and fades to it without pushing the current one. The caller must
	/// ensure the stack is non-empty, which MenuWindow_Begin checks before showing the button.
	/// </summary>
	private void TransitionBack() {
		MainMenuScreen goBackToScreen = (MainMenuScreen) screenHistoryStack.Pop();
		
		transitionScreen = goBackToScreen;
		transitionTime = 0.0f;
		screenTimer = 0;
	}

	/// <summary>
	/// A non-empty name starts the fade to black in OnGUI, which loads that scene when the fade
	/// completes.
	/// </summary>
	private void TransitionToLevel(string levelName) {
		transitionLevelName = levelName;
	}
		
	/// <summary>
	/// Runs once as currentScreen switches to the new screen in the middle of a fade, and prepares
	/// that screen's state.
	/// </summary>
	private void InitialiseScreen() {
		switch (currentScreen) {
		case MainMenuScreen.FacadeFadeIn:
			facadeAlpha = 0.0f;
			guardsAlpha = 0.0f;
			thiefAlpha = 0.0f;
			break;
			
		case MainMenuScreen.Login:
			// Pre-fills the form with the stored credentials only when the player chose to
			// remember them.
			if (LoginManager.Instance.rememberDetails) {
				textu = LoginManager.Instance.Username;
				textp = LoginManager.Instance.Password;
			}
			
			// Reaching Login while authenticated, for example through Back from the menu, ends the
			// session.
			if (LoginManager.Instance.LoginAccessLevel != LoginManager.AccessLevel.Unauthenticated) {
				LoginManager.Instance.LogOut();
			}
			break;
			
		// Refreshes the local tileset and level lists. It also clears createNew_tileset to null so
		// the tileset step's Next stays disabled until a tileset is picked.
		case MainMenuScreen.Create: {
			// Populate tileset list
			LocalResourceManager.Instance.PopulateTilesetList();
			
			// Create new
			createNew_tileset = null;
			
			// Destroy past downloader
			if (editableLevelListDownloader != null) {
				// Removes the previous Downloader component so a late reply from it cannot be
				// mistaken for the new request in EventFired.
				Destroy(editableLevelListDownloader);
			}
			editableLevelListDownloader = null;
			
			editableLevelIDs.Clear();
			editableLevelNames.Clear();
			
			// Populate local level list
			LocalResourceManager.Instance.PopulateLevelList();
			
			// Set level list parser & downloader
			editableLevelListDownloader = gameObject.AddComponent<Downloader>();
			// The reply arrives asynchronously through EventFired, which appends to the lists
			// cleared above.
			editableLevelListDownloader.StartDownload("https://www.gamestudio.example/masterthief/webservices/editable_level_list.php");
			
			// Clears the selection because the old id may not exist in the new list.
			editableLevelIDSelected = -1;
			} break;
			
		case MainMenuScreen.Play_Campaign:
			LocalResourceManager.Instance.PopulateLevelList();
			break;
			
		// Same refresh pattern as Create: drop the old downloader, clear the lists, and request a
		// fresh level list.
		case MainMenuScreen.Play_Community: {
			// Destroy past downloader
			if (communityLevelListDownloader != null) {
				Destroy(communityLevelListDownloader);
			}
			communityLevelListDownloader = null;

			communityLevelIDs.Clear();
			communityLevelNames.Clear();
			
			// Set level list parser & downloader
			communityLevelListDownloader = gameObject.AddComponent<Downloader>();
			communityLevelListDownloader.StartDownload("https://www.gamestudio.example/masterthief/webservices/level_list.php");
			} break;
		}
	}
	#endregion

	/// <summary>
	/// Handles download completions. The first event argument is compared with each downloader
	/// field to decide which list its XML fills.
	/// </summary>
	public void EventFired(GMEvent e) {
		try {
			if (e.EventType == "xmlDownloadComplete") {
				// A match means this reply belongs to the current request. Replies from destroyed
				// downloaders match none of the fields and are ignored.
				if (e.EventArgs[0] == tilesetListDownloader) {
					XmlDocument tilesetListXML = new XmlDocument();
					// A null resolver stops the parser from fetching external DTDs or entities
					// named in the downloaded XML.
					tilesetListXML.XmlResolver = null;
					tilesetListXML.LoadXml(tilesetListDownloader.text);
					
					// The document's first child node is treated as the root, and its children are
					// scanned for tileset elements.
					XmlNode root = tilesetListXML.ChildNodes[0];
					foreach (XmlNode node in root) {
						if (node.Name == "tileset") {
							// A tileset needs title, author and url attributes. Only the title and
							// url are stored, each appended to its own list.
							if (node.Attributes["title"] != null && node.Attributes["author"] != null && node.Attributes["url"] != null) {
								onlineTilesetNames.Add(node.Attributes["title"].Value);
								onlineTilesetURLs.Add(node.Attributes["url"].Value);
							} else {
								print("Warning: Invalid tileset node found in XML, attributes missing.");
							}
						}
					}
				}
				
				else if (e.EventArgs[0] == editableLevelListDownloader) {
					XmlDocument levelListXML = new XmlDocument();
					levelListXML.XmlResolver = null;
					levelListXML.LoadXml(editableLevelListDownloader.text);
					
					XmlNode root = levelListXML.ChildNodes[0];
					foreach (XmlNode node in root) {
						if (node.Name == "level") {
							if (node.Attributes["id"] != null && node.Attributes["title"] != null) {
								editableLevelNames.Add(node.Attributes["title"].Value);
								// int.Parse throws on a non-numeric id. The outer catch logs it,
								// which ends processing of the rest of that list.
								editableLevelIDs.Add(int.Parse(node.Attributes["id"].Value));
							} else {
								print("Warning: Invalid tileset node found in XML, attributes missing.");
							}
						}
					}
				}
				
				else if (e.EventArgs[0] == communityLevelListDownloader) {
					XmlDocument levelListXML = new XmlDocument();
					levelListXML.XmlResolver = null;
					
					print(communityLevelListDownloader.text);
					
					levelListXML.LoadXml(communityLevelListDownloader.text);
					
					XmlNode root = levelListXML.ChildNodes[0];
					foreach (XmlNode node in root) {
						if (node.Name == "level") {
							if (node.Attributes["id"] != null && node.Attributes["title"] != null) {
								communityLevelNames.Add(node.Attributes["title"].Value);
								communityLevelIDs.Add(int.Parse(node.Attributes["id"].Value));
							} else {
								print("Warning: Invalid tileset node found in XML, attributes missing.");
							}
						}
					}
				}
			}
		} catch (System.Exception exception) {
			// Any parsing failure is logged with the event type instead of being thrown into the
			// event dispatcher.
			Debug.Log("MainMenuGUI: EventFired exception: " + exception.Message + " from event " + e.EventType);
		}
	}

	/// <summary>
	/// Called for every GUI event. Timers and fades advance only on Repaint, so they move once per
	/// rendered frame however many layout or input events arrive.
	/// </summary>
	void OnGUI () {
		GUIRectTracker.Instance.NewFrameStarted();
		GUI.skin = skin;
		
		// Level transition
		if (transitionLevelName.Length > 0) {
			// Once a level is chosen, the black overlay covers the menu. At transitionSpeedScale 3
			// it reaches full opacity in about a third of a second.
			if (Event.current.type == EventType.Repaint) {
				transitionLevelFade += Time.deltaTime * transitionSpeedScale;
			}
		
			// Drawn before the screens, the overlay keeps fading in while the menu still handles
			// its events.
			GUI.color = new Color(1.0f, 1.0f, 1.0f, transitionLevelFade);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black);
			GUI.color = Color.white;
			
			// The condition stays true on later GUI calls until the scene changes.
			if (transitionLevelFade >= 1.0f) {
				// Transition to level
			
				Application.LoadLevel(transitionLevelName);
			}
		}
		
		// Draw screens
		if (transitionScreen == MainMenuScreen.None) {
			// The screen clock advances only while no transition runs.
			if (Event.current.type == EventType.Repaint) {
				screenTimer += Time.deltaTime;
			}

			// Draw don't cares transition
			DrawScreen(currentScreen);
		} else {
			if (Event.current.type == EventType.Repaint) {
				// transitionTime drives both halves: 1 - t for the fade-out and t - 1 for the
				// fade-in.
				transitionTime += Time.deltaTime * transitionSpeedScale;
			}

			if (currentScreen != transitionScreen) {
				// Fade out current screen
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 1 - transitionTime);
				DrawScreen(currentScreen);

				// With t at or above 1 the alpha has reached 0. The new screen becomes current and
				// is initialised, and later frames take the fade-in branch because currentScreen
				// now equals transitionScreen.
				if (GUI.color.a <= 0) {
					currentScreen = transitionScreen;
					// Initialisation happens while the screen is invisible, so lists are cleared
					// and downloads restarted before it fades in.
					InitialiseScreen();
				}
			} else {
				// Fade in transition screen
				GUI.color = new Color(1.0f, 1.0f, 1.0f, transitionTime - 1);
				// For example, t = 1.5 draws the new screen at alpha 0.5. At t of 2 or more the
				// transition ends.
				DrawScreen(currentScreen);

				if (GUI.color.a >= 1) {
					// Stop transition
					transitionScreen = MainMenuScreen.None;
				}
			}
		}
	}
	
	/// <summary>
	/// Screens from Login onward draw their window and then the facade images, which DrawFacade
	/// keeps at full opacity through fades.
	/// </summary>
	private void DrawScreen(MainMenuScreen screen) {
		// Screen
		switch (currentScreen) {
		case MainMenuScreen.SplashUC:
			Draw_SplashUC();
			break;
			
		case MainMenuScreen.SplashMT:
			Draw_SplashMT();
			break;
			
		case MainMenuScreen.FacadeFadeIn:
			Draw_FacadeFadeIn();
			break;
			
		case MainMenuScreen.Login:
			Draw_Login();
			DrawFacade();
			break;
			
		case MainMenuScreen.CreateUser:
			Draw_CreateUser();
			DrawFacade();
			break;
			
		case MainMenuScreen.Menu:
			Draw_Menu();
			DrawFacade();
			break;
			
		case MainMenuScreen.Create:
			Draw_Create();
			DrawFacade();
			break;
			
		case MainMenuScreen.Create_Size:
			Draw_Create_Size();
			DrawFacade();
			break;
			
		case MainMenuScreen.Create_Tileset:
			Draw_Create_Tileset();
			DrawFacade();
			break;
			
		case MainMenuScreen.Create_Name:
			Draw_Create_Name();
			DrawFacade();
			break;
			
		case MainMenuScreen.Play_Campaign:
			Draw_Play_Campaign();
			DrawFacade();
			break;
			
		case MainMenuScreen.Play_Community:
			Draw_Play_Community();
			DrawFacade();
			break;
		}
	}
	
	#region Functions Draw
	/// <summary>
	/// Shows the first logo for 4 seconds of screenTimer, then moves to the second splash.
	/// </summary>
	void Draw_SplashUC () {
		Rect logoRect = GUIRectTracker.Instance.CreateRect(Screen.width / 2 - 512, Screen.height / 2 - 242, 1024, 484);
		GUI.DrawTexture(logoRect, logoDalvoTra);
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Escape sets the clock to the 4-second limit. The next repaint pushes it past the
			// strict > test and the splash ends.
			screenTimer = 4.0f;
		}
		
		if (screenTimer > 4.0f) {
			TransitionToScreen(MainMenuScreen.SplashMT);
		}
	}
	
	void Draw_SplashMT () {
		Rect logoRect = GUIRectTracker.Instance.CreateRect(Screen.width / 2 - 512, Screen.height / 2 - 144, 1024, 288);
		GUI.DrawTexture(logoRect, logoMasterTheif);
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			screenTimer = 4.0f;
		}
		
		if (screenTimer > 4.0f) {
			TransitionToScreen(MainMenuScreen.FacadeFadeIn);
		}
	}
	
	/// <summary>
	/// Fades in the thief image after 0.5 s and the guards after 2 s. Both slide outward between 4
	/// s and 5 s, the watch fades in from 5 s, and the screen moves to Login after 6.5 s.
	/// </summary>
	void Draw_FacadeFadeIn () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Skipping jumps to the end time. This only starts the exit, and the images keep
			// whatever alpha they had reached.
			screenTimer = 6.5f;
		}
		
		// Alpha values are added on Repaint only, so they rise by exactly one second's worth per
		// second.
		if (Event.current.type != EventType.Repaint) {
			return;
		}
		
		// Store color
		Color oldColor = GUI.color;
		
		// Thief fade in
		if (screenTimer > 0.5f) {
			thiefAlpha += Time.deltaTime;
		}
		
		GUI.color = new Color(1.0f, 1.0f, 1.0f, thiefAlpha);
		
		float thiefFrom = Screen.width / 2;
		float thiefTo = Screen.width - imgThief.width;
		// Mathf.SmoothStep clamps its fraction to 0..1, so the slide runs over screenTimer 4 to 5.
		// At 4.5 the thief sits halfway between screen centre and the right edge. While fading out
		// to Login the fraction is pinned to 1, matching DrawFacade's positions.
		float thiefMove = transitionScreen != MainMenuScreen.Login ? screenTimer - 4 : 1;
		float thiefX = Mathf.SmoothStep(thiefFrom, thiefTo, thiefMove);
		
		Rect thiefRect = new Rect(thiefX, Screen.height / 2 - imgThief.height / 2, imgThief.width, imgThief.height);
		GUI.DrawTexture(thiefRect, imgThief);
		
		// Guards fade in
		if (screenTimer > 2) {
			guardsAlpha += Time.deltaTime;
		}

		GUI.color = new Color(1.0f, 1.0f, 1.0f, guardsAlpha);
		
		float guardsFrom = Screen.width / 2 - imgGuards.width;
		float guardsTo = 0;
		float guardsMove = transitionScreen != MainMenuScreen.Login ? screenTimer - 4 : 1;
		float guardsX = Mathf.SmoothStep(guardsFrom, guardsTo, guardsMove);
		
		Rect guardsRect = new Rect(guardsX, Screen.height / 2 - imgGuards.height / 2, imgGuards.width, imgGuards.height);
		GUI.DrawTexture(guardsRect, imgGuards);
		
		// Facade fade in
		if (screenTimer > 5) {
			// The watch starts fading at 5 s and reaches full opacity around 6 s, just before the
			// 6.5 s exit.
			facadeAlpha += Time.deltaTime;
		}
		
		GUI.color = new Color(1.0f, 1.0f, 1.0f, facadeAlpha);
		
		Rect watchRect = new Rect(Screen.width / 2 - 250, 0, 500, 768);
		GUI.DrawTexture(watchRect, watch);
		
		// Reset color
		GUI.color = oldColor;
		
		// End
		if (screenTimer > 6.5f) {
			// Login is the first screen recorded in history. Coming from the facade does not push
			// anything.
			TransitionToScreen(MainMenuScreen.Login);
		}
	}
	
	/// <summary>
	/// Sends the entered credentials to LoginManager and polls it each frame for progress, errors
	/// and success.
	/// </summary>
	void Draw_Login () {
		MenuWindow_Begin("LANNOLIA LOGIN");
		
			// Textfields
			GUI.enabled = !LoginManager.Instance.IsLoggingIn;
			
			GUI.Label(new Rect(5, 130, 110, 40), "Username: ");
			textu = GUI.TextField(new Rect(110, 130, 277, 30), textu);
			
			GUI.Label(new Rect(5, 200, 110, 40), "Password: ");
			textp = GUI.PasswordField(new Rect(110, 200, 277, 30), textp, '#');
			
			GUI.enabled = true;
			
			// Remember login
			LoginManager.Instance.rememberDetails = GUI.Toggle(new Rect(115, 280, 20, 20), LoginManager.Instance.rememberDetails, string.Empty);
			GUI.Label(new Rect(140, 280, 175, 30), "Remember login?");
			
			// Buttons
			GUI.enabled = (textu.Length > 0 && textp.Length > 0 && !LoginManager.Instance.IsLoggingIn);
			
			// Enabled only with both fields non-empty and no login already running.
			if (GUI.Button(new Rect(295, 365, 100, 30), "Login")) {
				LoginManager.Instance.BeginLogin(textu, textp);
				
				// The fields are cleared after submitting. Remembered details are restored only
				// when InitialiseScreen runs for Login.
				textu = string.Empty;
				textp = string.Empty;
			}
			
			GUI.enabled = !LoginManager.Instance.IsLoggingIn;
			
			if (GUI.Button(new Rect(5, 365, 100, 30), "Register")) {
				textu = string.Empty;
				textp = string.Empty;
				
				TransitionToScreen(MainMenuScreen.CreateUser);
			}
			
			GUI.enabled = true;
			
			// Login status
			if (LoginManager.Instance.IsLoggingIn) {
				GUI.Label(new Rect(100, 330, 200, 40), "Logging in...", labelCentered);
			} else if (LoginManager.Instance.Error != null) {
				GUI.Label(new Rect(100, 330, 200, 40), LoginManager.Instance.Error, labelCentered);
			}
			
			// Return
			if (LoginManager.Instance.LoginAccessLevel != LoginManager.AccessLevel.Unauthenticated) {
				// Success is detected by polling the access level. The guard in TransitionToScreen
				// absorbs the repeated calls while Login fades out.
				TransitionToScreen(MainMenuScreen.Menu);
			}
		
		MenuWindow_End();
	}
	
	/// <summary>
	/// Collects registration details and passes them to LoginManager.BeginCreateUser, polling its
	/// status and access level like the login screen does.
	/// </summary>
	void Draw_CreateUser () {
		MenuWindow_Begin("LANNOLIA REGISTER");
		
			// Textfields
			GUI.enabled = !LoginManager.Instance.IsCreatingUser;
			
			// Username
			GUI.Label(new Rect(5, 55, 125, 30), "Username: ");
			create_username = GUI.TextField(new Rect(130, 55, 257, 30), create_username);
			
			// Alias
			GUI.Label(new Rect(5, 90, 125, 30), "Display name: ");
			create_displayName = GUI.TextField(new Rect(130, 90, 257, 30), create_displayName);
			
			// Password
			GUI.Label(new Rect(5, 135, 125, 30), "Password: ");
			create_password = GUI.TextField(new Rect(130, 135, 257, 30), create_password, GUI.skin.customStyles[0]);
			
			// Password confirm
			GUI.Label(new Rect(5, 170, 125, 30), "Password confirm: ");
			create_passwordConfirm = GUI.TextField(new Rect(130, 170, 257, 30), create_passwordConfirm, GUI.skin.customStyles[0]);
			
			// Email
			GUI.Label(new Rect(5, 215, 125, 30), "Email: ");
			create_email = GUI.TextField(new Rect(130, 215, 257, 30), create_email);
			
			// Email confirm
			GUI.Label(new Rect(5, 250, 125, 30), "Email confirm: ");
			create_emailConfirm = GUI.TextField(new Rect(130, 250, 257, 30), create_emailConfirm);
			
			GUI.enabled = true;
			
			// Remember login
			LoginManager.Instance.rememberDetails = GUI.Toggle(new Rect(5, 365, 20, 20), LoginManager.Instance.rememberDetails, string.Empty);
			GUI.Label(new Rect(30, 355, 175, 40), "Remember login?");
			
			// Buttons
			GUI.enabled = (create_username.Length > 0 && create_displayName.Length > 0 && create_password.Length > 0 && create_email.Length > 0 && !LoginManager.Instance.IsCreatingUser);
			
			if (GUI.Button(new Rect(295, 365, 100, 30), "Create")) {
				// Only username, display name, password and email must be non-empty to enable this
				// button. The confirmation fields are passed on as entered.
				LoginManager.Instance.BeginCreateUser(create_username, create_displayName, create_password, create_passwordConfirm, create_email, create_emailConfirm);
			}
			
			GUI.enabled = true;
			
			// Login status
			if (LoginManager.Instance.IsCreatingUser) {
				GUI.Label(new Rect(125, 340, 150, 30), "Registering...", labelCentered);
			} else if (LoginManager.Instance.Error != null) {
				GUI.Label(new Rect(5, 340, 390, 30), LoginManager.Instance.Error, labelCentered);
			}
			
			// Return
			if (LoginManager.Instance.LoginAccessLevel != LoginManager.AccessLevel.Unauthenticated) {
				// A successful registration leaves the player authenticated, and moving to the
				// menu records Login as the screen to go back to.
				TransitionToScreen(MainMenuScreen.Menu);
			}
		
		MenuWindow_End();
	}
	
	/// <summary>
	/// Each button opens one branch: story levels, community levels, or the editor's Create screen.
	/// </summary>
	void Draw_Menu () {
		MenuWindow_Begin("MAIN MENU");
			if (GUI.Button(new Rect(5, 100, 390, 50), "Story Mode")) {
				TransitionToScreen(MainMenuScreen.Play_Campaign);
			}
			
			if (GUI.Button(new Rect(5, 160, 390, 50), "Community Levels")) {
				TransitionToScreen(MainMenuScreen.Play_Community);
			}
			
			if (GUI.Button(new Rect(5, 220, 390, 50), "Create and Share")) {
				TransitionToScreen(MainMenuScreen.Create);
			}
		MenuWindow_End();
	}
	
	/// <summary>
	/// Lists local or online editable levels in 33-pixel rows (30-pixel buttons plus a 3-pixel
	/// gap). It can load the selected one into the editor or start the new-level steps.
	/// </summary>
	void Draw_Create () {
		MenuWindow_Begin("CREATE AND SHARE");
			// Ghost buttons
			GUI.enabled = editableLevelSelectedLocal;
			// Each tab button is disabled while its tab is showing. Switching tabs clears the
			// selection because indices and ids are not interchangeable.
			if (GUI.Button(new Rect(5, 50, 195, 30), "Online Levels")) {
				editableLevelSelectedLocal = false;
				editableLevelIDSelected = -1;
			}
			
			GUI.enabled = !editableLevelSelectedLocal;
			if (GUI.Button(new Rect(200, 50, 195, 30), "Local Levels")) {
				editableLevelSelectedLocal = true;
				editableLevelIDSelected = -1;
			}
			
			GUI.enabled = true;
			
			// List
			GUI.Box(new Rect(5, 80, 380, 240), string.Empty);
			
			// Rows begin 5 pixels inside the list box's top at y 80.
			int yPos = 0;
			if (editableLevelSelectedLocal) {
				for (int i = 0, numLevels = LocalResourceManager.Instance.LevelCount; i < numLevels; i++) {
					if (GUI.Button(new Rect(10, 85 + yPos, 380, 30), LocalResourceManager.Instance.GetLevelName(i))) {
						// Local levels are identified by their position in LocalResourceManager's
						// list.
						editableLevelIDSelected = i;
					}
					
					yPos += 33;
				}
			} else {
				for (int i = 0; i < editableLevelNames.Count; i++) {
					if (GUI.Button(new Rect(10, 85 + yPos, 380, 30), editableLevelNames[i])) {
						// Online levels are identified by the server id parsed alongside the name.
						editableLevelIDSelected = editableLevelIDs[i];
					}
					
					yPos += 33;
				}
			}
			
			// Buttons
			GUI.enabled = editableLevelIDSelected > -1;
			if (GUI.Button(new Rect(100, 320, 200, 30), "Load")) {
				// These PlayerPrefs keys are the startup instructions for the LevelEditor scene:
				// which list the id belongs to and that an existing level is loaded.
				PlayerPrefs.SetString("loadexisting_leveltype", editableLevelSelectedLocal ? "local" : "online");
				PlayerPrefs.SetString("editorstartuptype", "loadexisting");
				PlayerPrefs.SetInt("loadexisting_levelid", editableLevelIDSelected);
				
				TransitionToLevel("LevelEditor");
			}
			
			GUI.enabled = true;
			
			if (GUI.Button(new Rect(100, 360, 200, 30), "Create New")) {
				TransitionToScreen(MainMenuScreen.Create_Size);
			}
		MenuWindow_End();
	}
	
	/// <summary>
	/// The three toggles act as radio buttons. Each is drawn on only when createNew_size equals its
	/// value, and clicking one sets that value.
	/// </summary>
	void Draw_Create_Size () {
		MenuWindow_Begin("NEW LEVEL SIZE\n(1/3)");
			// Toggles
			if (GUI.Toggle(new Rect(25, 100, 30, 20), createNew_size == 16, string.Empty)) {
				createNew_size = 16;
			}
			GUI.Label (new Rect(55, 85, 96, 50), "Small \n(16x16)", labelCentered);
			
			if (GUI.Toggle(new Rect(25, 200, 30, 20), createNew_size == 32, string.Empty)) {
				createNew_size = 32;
			}
			GUI.Label (new Rect(55, 185, 96, 50), "Medium \n(32x32)", labelCentered);
			
			if (GUI.Toggle(new Rect(25, 300, 30, 20), createNew_size == 64, string.Empty)) {
				createNew_size = 64;
			}
			GUI.Label (new Rect(55, 285, 96, 50), "Large \n(64x64)", labelCentered);
			
			// Next
			if (GUI.Button(new Rect(100, 365, 200, 30), "Next")) {
				TransitionToScreen(MainMenuScreen.Create_Tileset);
			}
		MenuWindow_End();
	}
	
	/// <summary>
	/// Lists the local tilesets in 50-pixel rows from y 100 and stores the location of the one
	/// picked.
	/// </summary>
	void Draw_Create_Tileset () {
		MenuWindow_Begin("NEW LEVEL TILESET\n(2/3)");
		
			// Tileset loop
			int numTilesets = LocalResourceManager.Instance.TilesetCount;
			
			int yPos = 100;
			for (int i = 0; i < numTilesets; i++) {
				if (GUI.Button(new Rect(25, yPos, 350, 40), LocalResourceManager.Instance.GetTilesetName(i))) {
					// The stored value is the tileset's location, not its display name. It is
					// passed to the editor as createlevel_tileset.
					createNew_tileset = LocalResourceManager.Instance.GetTilesetLocation(i);
				}
				
				yPos += 50;
			}
			
			// Next
			GUI.enabled = (createNew_tileset != null);
			if (GUI.Button(new Rect(100, 365, 200, 30), "Next")) {
				TransitionToScreen(MainMenuScreen.Create_Name);
			}
			
			GUI.enabled = true;
			
		MenuWindow_End();
	}

	/// <summary>
	/// The final step writes the new-level settings to PlayerPrefs and fades into the editor. The
	/// name is passed as typed, even if empty.
	/// </summary>
	void Draw_Create_Name () {
		MenuWindow_Begin("NEW LEVEL NAME\n(3/3)");
			// Name
			createNew_name = GUI.TextField(new Rect(25, 100, 350, 40), createNew_name);
			
			// Create
			if (GUI.Button(new Rect(100, 365, 200, 30), "Create")) {
				PlayerPrefs.SetString("editorstartuptype", "createnew");
				PlayerPrefs.SetString("createlevel_name", createNew_name);
				PlayerPrefs.SetInt("createlevel_size", createNew_size);
				// The height key receives the same value as the size key, so new levels are always
				// square, for example 32 by 32.
				PlayerPrefs.SetInt("createlevel_height", createNew_size);
				PlayerPrefs.SetString("createlevel_tileset", createNew_tileset);
				TransitionToLevel("LevelEditor");
			}
			
			GUI.enabled = true;
		
		MenuWindow_End();
	}
	
	/// <summary>
	/// Lists the local levels and plays the selected one by its index.
	/// </summary>
	void Draw_Play_Campaign () {
		MenuWindow_Begin("STORY LEVELS");
			// List
			int numLevels = LocalResourceManager.Instance.LevelCount;
			
			GUI.Box(new Rect(5, 50, 390, 330), string.Empty);
			
			int yPos = 0;
			for (int i = 0; i < numLevels; i++) {
				if (GUI.Button(new Rect(10, 55 + yPos, 380, 30), LocalResourceManager.Instance.GetLevelName(i))) {
					// Stays -1, with Play disabled, until a level is clicked.
					campaignLevelIDSelected = i;
				}
				
				yPos += 33;
			}
			
			// Buttons
			GUI.enabled = campaignLevelIDSelected > -1;
			if (GUI.Button(new Rect(100, 365, 200, 30), "Play")) {
				PlayerPrefs.SetString("play_leveltype", "local");
				PlayerPrefs.SetInt("play_levelid", campaignLevelIDSelected);
				
				TransitionToLevel("LevelPlayer");
			}
			
			GUI.enabled = true;
		
		MenuWindow_End();
	}
	
	/// <summary>
	/// Lists the downloaded community levels and plays the selected one by server id, marked as
	/// online.
	/// </summary>
	void Draw_Play_Community () {
		MenuWindow_Begin("COMMUNITY LEVELS");
			// List
			GUI.Box(new Rect(5, 50, 390, 330), string.Empty);
			
			int yPos = 0;
			for (int i = 0; i < communityLevelNames.Count; i++) {
				if (GUI.Button(new Rect(10, 55 + yPos, 380, 30), communityLevelNames[i])) {
					// Selection stores the server id, which the player scene reads from
					// play_levelid.
					communityLevelIDSelected = communityLevelIDs[i];
				}
				
				yPos += 33;
			}
			
			// Buttons
			GUI.enabled = communityLevelIDSelected > -1;
			if (GUI.Button(new Rect(100, 365, 200, 30), "Play")) {
				PlayerPrefs.SetString("play_leveltype", "online");
				PlayerPrefs.SetInt("play_levelid", communityLevelIDSelected);
				
				TransitionToLevel("LevelPlayer");
			}
			
			GUI.enabled = true;
		
		MenuWindow_End();
	}
	
	/// <summary>
	/// Opens a centred 400 by 400 window and begins a GUI group, so the calling screen's rectangles
	/// are relative to the window's corner. MenuWindow_End must close the group afterwards.
	/// </summary>
	void MenuWindow_Begin (string title) {
		Rect windowRect= GUIRectTracker.Instance.CreateRect(Screen.width / 2 - 200, Screen.height / 2 - 200, 400, 400);
		GUI.Box(windowRect, title);
		// The group must be closed by MenuWindow_End, or Unity's GUI group nesting stays
		// unbalanced.
		GUI.BeginGroup(windowRect);
		
		// History back button
		if (screenHistoryStack.Count > 0 && ((MainMenuScreen) screenHistoryStack.Peek()) != currentScreen) {
			// Hidden when the top of the history equals the current screen. For example, after
			// Login to CreateUser to Menu and then Back, the stack top is another Login entry, so
			// the login form shows no Back button.
			if (GUI.Button (new Rect(5, 5, 80, 30), "< Back")) {
				TransitionBack();
			}
		}
	}
	
	void MenuWindow_End () {
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Draws the watch, guards and thief at the final positions of the facade animation, so menu
	/// screens match where that animation ended.
	/// </summary>
	private void DrawFacade () {
		// Store color
		Color oldColor = GUI.color;
		// Forcing alpha to 1 keeps the facade fully visible while the menu windows fade in and
		// out.
		GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		// Facade decals
		GUI.DrawTexture(new Rect(Screen.width / 2 - 250, 0, 500, 768), watch);
		GUI.DrawTexture(new Rect(0, Screen.height / 2 - imgGuards.height / 2, imgGuards.width, imgGuards.height), imgGuards);
		GUI.DrawTexture(new Rect(Screen.width - imgThief.width, Screen.height / 2 - imgThief.height / 2, imgThief.width, imgThief.height), imgThief);
		
		// Reset color
		GUI.color = oldColor;
	}
	#endregion
}
