/*
 * Holds the session's login state as a persistent singleton. It checks credentials or creates
 * accounts through Downloader components on its own object and learns the outcome through game
 * events. BeginLogin and BeginCreateUser store the credentials, reset the access level, cancel any
 * request in flight and start a new one. EventFired matches the finished Downloader by reference,
 * parses its XML reply, and either sets the access level or calls LoginFailed. Callers poll
 * IsLoggingIn, IsCreatingUser, LoginAccessLevel and Error, and other uploads read Username and
 * Password from here.
 */
using UnityEngine;
using System;
using System.Xml;

public sealed class LoginManager : MonoBehaviour, IGMEventListener {
	private static LoginManager instance = null;
	private AccessLevel accessLevel;
	private bool isLoggingIn;
	private bool isCreatingUser;
	private string error;
	
	public bool rememberDetails;
	private string username;
	private string password;
	
	private Downloader loginRequest;
	private Downloader createUserRequest;
	
	public enum AccessLevel { Unauthenticated, Player, Moderator, Admin }
	
	// Properties
	public AccessLevel LoginAccessLevel { get { return accessLevel; } }
	public bool IsLoggingIn { get { return isLoggingIn; } }
	public bool IsCreatingUser { get { return isCreatingUser; } }
	public string Error { get { return error; } }
	
	public string Username { get { return username; } }
	public string Password { get { return password; } }
	
	/// <summary>
	/// Reuses a LoginManager already in the scene; otherwise it creates a "_LoginManager" object
	/// that survives scene loads. AddComponent runs Awake at once, so any remembered credentials
	/// are loaded before this returns.
	/// </summary>
	public static LoginManager Instance
	{
		get
		{
			if(instance == null) {
				LoginManager instFind = FindObjectOfType(typeof(LoginManager)) as LoginManager;
				if(instFind != null) instance = instFind;
				else {
					GameObject gm = new GameObject("_LoginManager");
					instance = gm.AddComponent("LoginManager") as LoginManager;
					
					DontDestroyOnLoad(instance);
				}
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Remembered credentials are restored only when all three keys are present.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(this);
		
		// Check to see if login details have been saved to the settings
		if(PlayerPrefs.HasKey("login_remember") && PlayerPrefs.HasKey("login_username") && PlayerPrefs.HasKey("login_password")) {
			rememberDetails = true;
			username = PlayerPrefs.GetString("login_username");
			password = PlayerPrefs.GetString("login_password");
		}
	}
	
	/// <summary>
	/// The manager listens for game events only while enabled; OnDisable removes the registration.
	/// </summary>
	void OnEnable() {
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	void OnDisable() {
		GameManager.DeregisterIGMEventListener(this);
	}
	
	public void BeginLogin(string _username, string _password)
	{
		username = _username;
		password = _password;
		
		error = null;
		
		// Save login details if requested
		if(rememberDetails) {
			PlayerPrefs.SetString("login_remember", "yes");
			PlayerPrefs.SetString("login_username", username);
			PlayerPrefs.SetString("login_password", password);
			PlayerPrefs.Save();
		}
		// Or remove them if this was failed
		else {
			if(PlayerPrefs.HasKey("login_remember")) PlayerPrefs.DeleteKey("login_remember");
			if(PlayerPrefs.HasKey("login_username")) PlayerPrefs.DeleteKey("login_username");
			if(PlayerPrefs.HasKey("login_password")) PlayerPrefs.DeleteKey("login_password");
			PlayerPrefs.Save();
		}
		
		accessLevel = AccessLevel.Unauthenticated;
		
		// DestroyCurrentRequests resets isLoggingIn to false, so the flag must be set after it or
		// it would be cleared straight away.
		DestroyCurrentRequests();
		isLoggingIn = true;
		
		loginRequest = this.gameObject.AddComponent<Downloader>();
		loginRequest.StartDownload("https://www.dalvotra.com/masterthief/webservices/check_login.php");
	}
	
	public void BeginCreateUser(string _username, string _displayName, string _password, string _passwordConfirm, string _email, string _emailConfirm)
	{
		username = _username;
		password = _password;
		
		error = null;
		
		// Form contents
		WWWForm form = new WWWForm();
		form.AddField("form_username", _username);
		form.AddField("form_longname", _displayName);
		form.AddField("form_password", _password);
		form.AddField("form_confirmPassword", _passwordConfirm);
		form.AddField("form_email", _email);
		form.AddField("form_confirmEmail", _emailConfirm);

		accessLevel = AccessLevel.Unauthenticated;
		
		// As in BeginLogin, isCreatingUser is set only after this reset, which would otherwise
		// clear it.
		DestroyCurrentRequests();
		
		createUserRequest = this.gameObject.AddComponent<Downloader>();
		createUserRequest.SetCustomForm(form);
		createUserRequest.StartDownload("https://www.dalvotra.com/masterthief/webservices/create_user.php");
		
		isCreatingUser = true;
	}
	
	/// <summary>
	/// Stored PlayerPrefs credentials are left untouched here.
	/// </summary>
	public void LogOut()
	{
		DestroyCurrentRequests();
		accessLevel = AccessLevel.Unauthenticated;
		username = null;
		password = null;
	}
	
	public void EventFired(GMEvent e)
	{
		try {
			
			// Login finished
			if(e.EventType == "xmlDownloadComplete") {
				// Replies are matched by Downloader reference, so events from other downloaders
				// are ignored. Requests cancelled by DestroyCurrentRequests no longer match
				// because their fields are nulled.
				if(e.EventArgs[0] == loginRequest) {
		
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					
					
					Debug.Log(loginRequest.text);
					xmlDoc.LoadXml(loginRequest.text);
					XmlNode rootNode = xmlDoc.DocumentElement;
					
					// Verify that this is a reply document
					if(rootNode == null || rootNode.Name != "login") {
						LoginFailed("Invalid server response.");
						return;
					}
					
					// A reply is accepted only as <login valid="true"> whose first child is
					// <access level="...">; a missing valid attribute counts as a failure.
					string valid = string.Empty;
					if(rootNode.Attributes["valid"] != null) valid = rootNode.Attributes["valid"].Value;
					
					// Verify logging in was successful
					if(valid != "true") {
						LoginFailed("Please double-check your username and password.");
						return;
					}
					
					// Get access level
					XmlNode child = rootNode.ChildNodes[0];
					
					// Verify again that this is a reply document
					if(child == null || child.Name != "access") {
						// Only the first child node is examined, and an empty login element yields
						// null here.
						LoginFailed("Missing access level specifier.");
						return;
					}
					
					string level = string.Empty;
					if(child.Attributes["level"] != null) level = child.Attributes["level"].Value;
					
					// Only the three known level strings are accepted; any other value fails the
					// login.
					if(level == "admin") {
						accessLevel = AccessLevel.Admin;
					}
					else if(level == "moderator") {
						accessLevel = AccessLevel.Moderator;
					}
					else if(level == "player") {
						accessLevel = AccessLevel.Player;
					}
					else {
						LoginFailed("Invalid access level specifier.");
						return;
					}
					// Success leaves accessLevel set and clears isLoggingIn, while the request
					// component stays attached.
					isLoggingIn = false;
				}
				else if(e.EventArgs[0] == createUserRequest) {
					// The create-user reply is a createuser element with success="true"; on
					// failure, a "string" attribute carries the message to show.
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(createUserRequest.text);
					XmlNode rootNode = xmlDoc.DocumentElement;
					
					// Verify that this is a reply document
					if(rootNode == null || rootNode.Name != "createuser") {
						LoginFailed("Invalid server response.");
						return;
					}
					
					string success = string.Empty;
					if(rootNode.Attributes["success"] != null) success = rootNode.Attributes["success"].Value;
					
					// Verify logging in was successful
					if(success != "true") {
					
						string message = null;
						if(rootNode.Attributes["string"] != null) message = rootNode.Attributes["string"].Value;
					
						LoginFailed(message != null ? message : "Unspecified error.");
						return;
					}
					else {
						// A created account is treated as a logged-in Player without sending a
						// separate login request.
						accessLevel = AccessLevel.Player;
						isCreatingUser = false;
					}
				}
			}
			// The request failed before any reply arrived
			else if(e.EventType == "xmlDownloadError" && (e.EventArgs[0] == loginRequest || e.EventArgs[0] == createUserRequest)) {
				// A transport failure on either active request is reported as a login failure.
				LoginFailed("Could not reach the server.");
			}

		}
		catch(Exception exception) {
			// Malformed XML, a missing root or an empty EventArgs all end up here and are reported
			// as an invalid server response.
			Debug.Log("LoginManager: EventFired exception: " + exception.Message + 
				" from event " + e.EventType);
			LoginFailed("Invalid server response.");
		}
	}
	
	/// <summary>
	/// Clears both progress flags and drops the requests before storing the message. accessLevel is
	/// left as set, which is Unauthenticated from the Begin call.
	/// </summary>
	void LoginFailed(string _error) {
		print("Login attempt was unsuccessful: " + _error);
		isLoggingIn = false;
		isCreatingUser = false;
		
		DestroyCurrentRequests();
		
		// Log error
		error = _error;
	}
	
	/// <summary>
	/// Destroy removes only the Downloader components, not the manager's object.
	/// </summary>
	void DestroyCurrentRequests() {
		if(loginRequest != null) {
			Destroy(loginRequest);
			loginRequest = null;
		}
		isLoggingIn = false;
		
		if(createUserRequest != null) {
			Destroy(createUserRequest);
			createUserRequest = null;
		}
		isCreatingUser = false;
	}
}
