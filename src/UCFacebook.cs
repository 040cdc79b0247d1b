/*
 * Lazily created, scene-surviving wrapper around the Facebook session. OpenLoginPrompt asks for a
 * sign-in that completes on the next frame, as the SDK's dialog would; success fires
 * "FacebookLoggedIn", "FacebookIdUpdated" (the id) and "FacebookFriendsListUpdated", failure
 * "FacebookLoggedOut". Logout fires "FacebookLoggedOut". RequestPublishPermissions answers on the
 * next frame with "FacebookPublishPermissionsGranted" or "FacebookPublishPermissionsRevoked".
 * PostScreenshot fires "ScreenshotPostBegin", then "ScreenshotPostSucceeded" (the posted file) and
 * "PostedScoreToFacebook", or "ScreenshotPostFailed" (the reason).
 */
using System;
using System.Collections.Generic;
using FacebookStandIn;
using UnityEngine;

/// <summary>
/// Sign-in and the publish-permission request only set flags that the next Update acts on, so
/// callers learn the outcome through GameManager events, not return values. A successful sign-in
/// copies the service's friends into a local list, which sign-in attempts and Logout empty. Name
/// lookups try the signed-in user, then that list, then the service. The FacebookService is built
/// on first use over the persistent data path, and posting calls it directly, turning its
/// exceptions into log warnings or a failure event.
/// </summary>
public class UCFacebook : MonoBehaviour {

	private static UCFacebook instance = null;

	public static UCFacebook Instance {
		get {
			// Reuses a UCFacebook already in the scene before creating a new one, and the created
			// object survives scene loads.
			if (instance == null) {
				instance = FindObjectOfType(typeof(UCFacebook)) as UCFacebook;
				if (instance == null) {
					GameObject go = new GameObject("_UCFacebook");
					instance = go.AddComponent<UCFacebook>();
					DontDestroyOnLoad(go);
				}
			}
			return instance;
		}
	}

	private FacebookService service;
	private List<FacebookFriend> friends = new List<FacebookFriend>();
	/// <summary>
	/// While set, IsSessionValid reports false even if the service is still signed in.
	/// </summary>
	private bool loginPending = false;
	private bool permissionsPending = false;

	private FacebookService Service {
		get {
			if (service == null)
				service = new FacebookService(Application.persistentDataPath);
			return service;
		}
	}

	public bool LoggedIn { get { return Service.SignedIn; } }
	public string Id { get { return LoggedIn ? Service.CurrentUser.id : null; } }
	public string Name { get { return LoggedIn ? Service.CurrentUser.name : null; } }
	public int FriendCount { get { return friends.Count; } }

	void Awake() {
		if (instance == null)
			instance = this;
	}

	void OnDestroy() {
		if (instance == this)
			instance = null;
	}

	void Update() {
		// Each flag is cleared before its work runs, so a new request made by an event handler
		// during that work stays set for the next frame.
		if (loginPending) {
			loginPending = false;
			FinishLogin();
		}
		if (permissionsPending) {
			permissionsPending = false;
			if (Service.RequestPublishPermission())
				GameManager.Instance.FireEventWithName("FacebookPublishPermissionsGranted");
			else
				GameManager.Instance.FireEventWithName("FacebookPublishPermissionsRevoked");
		}
	}

	// session
	//-------------------------------------------------------------------------

	public void OpenLoginPrompt() {
		loginPending = true;
	}

	public void Logout() {
		// Drops queued requests so a sign-in asked for before Logout does not sign back in on the
		// next frame.
		loginPending = false;
		permissionsPending = false;
		Service.SignOut();
		friends.Clear();
		GameManager.Instance.FireEventWithName("FacebookLoggedOut");
	}

	public bool IsSessionValid() {
		return LoggedIn && !loginPending;
	}

	public bool HasPublishPermissions() {
		return IsSessionValid() && Service.HasPublishPermission;
	}

	public void RequestPublishPermissions() {
		permissionsPending = true;
	}

	private void FinishLogin() {
		string error;
		// Cleared before signing in, so a failed attempt leaves FriendCount at 0.
		friends.Clear();
		if (!Service.SignIn(out error)) {
			Debug.LogWarning("UCFacebook: Login failed: " + error);
			GameManager.Instance.FireEventWithName("FacebookLoggedOut");
			return;
		}

		foreach (FacebookUser user in Service.GetFriends()) {
			FacebookFriend friend = new FacebookFriend();
			friend.fbId = user.id;
			friend.name = user.name;
			friends.Add(friend);
		}

		Debug.Log("UCFacebook: Logged in as " + Name + " (" + Id + ") with " + friends.Count + " friends.");
		GameManager.Instance.FireEventWithName("FacebookLoggedIn");
		GameManager.Instance.FireEventWithName("FacebookIdUpdated", Id);
		GameManager.Instance.FireEventWithName("FacebookFriendsListUpdated");
	}

	// friends
	//-------------------------------------------------------------------------

	public FacebookFriend GetFriend(int index) {
		// No range check: the index must be from 0 to FriendCount - 1, or the list indexer throws
		// ArgumentOutOfRangeException.
		return friends[index];
	}

	public string GetNameFromID(string fbId) {
		if (fbId == null)
			return string.Empty;
		// The null check above matters here: when signed out, Id is null, so only a non-null id
		// can match the signed-in user.
		if (fbId == Id)
			return Name;
		foreach (FacebookFriend friend in friends) {
			if (friend.fbId == fbId)
				return friend.name;
		}
		FacebookUser user = Service.FindUser(fbId);
		// An id known to neither the list nor the service comes back unchanged as its own display
		// name.
		return user != null ? user.name : fbId;
	}

	// posting
	//-------------------------------------------------------------------------

	public void PostMessage(string message) {
		try {
			string path = Service.PostMessage(message);
			Debug.Log("UCFacebook: Posted message to " + path);
		}
		catch (Exception e) {
			// A failed message post is only logged; no event reports it.
			Debug.LogWarning("UCFacebook: Posting the message failed: " + e.Message);
		}
	}

	// Captures the screen as it is now (call at the end of a frame) and posts it.
	public void PostScreenshot(string message) {
		// ReadPixels copies the whole screen from the current render target, which is why this
		// must run at the end of a frame; the JPEG is encoded at quality 85.
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		tex.Apply(false);
		JPGEncoder encoder = new JPGEncoder(tex, 85.0f);
		encoder.doEncoding();
		PostScreenshot(message, encoder.GetBytes());
	}

	public void PostScreenshot(string caption, byte[] jpegBytes) {
		// Begin fires before the attempt, so listeners see it followed by either the failure event
		// or the two success events.
		GameManager.Instance.FireEventWithName(ScreenshotManager.SCREENSHOT_POST_BEGIN_EVENT_NAME);
		string path;
		try {
			path = Service.PostPhoto(jpegBytes, caption);
		}
		catch (Exception e) {
			Debug.LogWarning("UCFacebook: Posting the screenshot failed: " + e.Message);
			GameManager.Instance.FireEventWithName(ScreenshotManager.SCREENSHOT_POST_FAIL_EVENT_NAME, e.Message);
			return;
		}
		Debug.Log("UCFacebook: Posted screenshot to " + path);
		GameManager.Instance.FireEventWithName(ScreenshotManager.SCREENSHOT_POST_SUCCESS_EVENT_NAME, path);
		GameManager.Instance.FireEventWithName("PostedScoreToFacebook");
	}
}
