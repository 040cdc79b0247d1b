/*
 * Lets the player capture and post a screenshot to the social network session. A click either
 * requests publish permission or, once it is held, plays a sound, asks ScreenshotManager for an
 * end-of-frame capture and freezes time; the screenshot event that follows starts the upload,
 * restores time and re-enables the button. Login, logout, permission and post-failure events set
 * the button's enabled state and sprite alpha, where 0.25 marks it unavailable and 0.5 ready.
 */
using UnityEngine;

public class ScreenshotButton : MonoBehaviour, IGMEventListener {
	
	/// <summary>
	/// True only between this button's capture request and the next screenshot event, so screenshot
	/// events from elsewhere are ignored here.
	/// </summary>
	private bool waitingForScreenshot = false;
	
	public UIButton button;
	public UISprite sprite;
	private bool waitingForPermissions;

	public AudioClip audioStart;
	public AudioClip audioPostSuccess;
	public AudioClip audioPostFailed;
	private AudioSource audioSourceStart;
	private AudioSource audioSourceSuccessFail;
	
	// Use this for initialization
	void Awake () {
		GameManager.Instance.RegisterIGMEventListener(this);
		
		audioSourceStart = gameObject.AddComponent<AudioSource>();
		audioSourceStart.clip = audioStart;
		audioSourceStart.volume = 1.0f;
		audioSourceStart.pan = 0.0f;
		audioSourceStart.loop = false;
		
		audioSourceSuccessFail = gameObject.AddComponent<AudioSource>();
		audioSourceSuccessFail.clip = audioPostSuccess;
		audioSourceSuccessFail.volume = 1.0f;
		audioSourceSuccessFail.pan = 0.0f;
		audioSourceSuccessFail.loop = false;
	}

	void OnEnable() {
		if ( !UCFacebook.Instance.IsSessionValid() ) {
			button.isEnabled = false;
			sprite.alpha = 0.25f;
		}
		else {
			sprite.alpha = 0.5f;
		}
	}
	
	void OnDestroy() {
		GameManager.DeregisterIGMEventListener(this);
	}
	
	void OnClick() {
		if ( UCFacebook.Instance.HasPublishPermissions() ) {
			if ( ScreenshotManager.Instance != null ) {
				
				audioSourceStart.Play();
				
				ScreenshotManager.Instance.TakeScreenshotAtEndOfFrame();
				waitingForScreenshot = true;
				button.isEnabled = false;
				sprite.alpha = 0.25f;
				// Stops scaled game time until the screenshot event arrives, where it is set back
				// to 1.
				Time.timeScale = 0;
			}
		}
		else {
			UCFacebook.Instance.RequestPublishPermissions();
			button.isEnabled = false;
			sprite.alpha = 0.25f;
			waitingForPermissions = true;
		}
	}
	
	public void EventFired( GMEvent e ) {
		if ( waitingForScreenshot && e.EventType == ScreenshotManager.SCREENSHOT_TAKEN_EVENT_NAME ) {
			if ( ScreenshotManager.Instance != null ) {
				ScreenshotManager.Instance.UploadLastTakenScreenshot( ScreenshotManager.GenerateCaption() );
			}
			waitingForScreenshot = false;
			button.isEnabled = true;
			sprite.alpha = 0.5f;
			Time.timeScale = 1;
			
			audioSourceSuccessFail.Play();
		}
		
		if ( e.EventType == "FacebookLoggedIn" ) {
			button.isEnabled = true;
			sprite.alpha = 0.5f;
		}
		else if ( e.EventType == "FacebookLoggedOut" ) {
			button.isEnabled = false;
			sprite.alpha = 0.25f;
		}
		else if ( e.EventType == "FacebookPublishPermissionsGranted" && waitingForPermissions ) {
			// Repeats the click now that permission is held, starting the capture that the first
			// click could not.
			OnClick();
			button.isEnabled = true;
			sprite.alpha = 0.5f;
			waitingForPermissions = false;
		}
		else if ( e.EventType == "FacebookPublishPermissionsRevoked" ) {
			button.isEnabled = true;
			sprite.alpha = 0.5f;
			waitingForPermissions = false;
		}
		else if ( e.EventType == ScreenshotManager.SCREENSHOT_POST_FAIL_EVENT_NAME ) {
			button.isEnabled = true;
			sprite.alpha = 0.5f;
		}
	}
}
