/*
 * A Facebook status panel that slides on and off screen, with a privacy prompt panel that slides
 * the same way. EventFired updates the name, the button text and the frame sprite for the login
 * state. It also sets the mainWidgetOpen and privacyOpen flags. Update eases each panel's x
 * position between closedX and openX from those flags, using real time so the slide is not
 * affected by Time.timeScale. When privacyPolicyDateGrabber holds a request, Update polls it to
 * finish the prompt text.
 */
using UnityEngine;

public class MenuFacebookWidget : MonoBehaviour, IGMEventListener 
{
	private float prevRealTimeSinceStartup;

	public UISprite box;
	public UILabel nameLabel;
	public UILabel buttonLabel;
	public bool mainWidgetOpen = true;

	public string loggedOutSpriteName = "windowframe_red";
	public string loggedInSpriteName = "windowframe_green";

	//privacy prompt vars
	private bool privacyOpen = false;
	public GameObject privacyGroup;
	public UILabel privacyPromptText;
	private WWW privacyPolicyDateGrabber;

	private float openX;
	private float closedX;
	private float mainWidgetOpenLerp;
	private float privacyOpenLerp;

	private void Start()
	{
		GameManager.Instance.RegisterIGMEventListener(this);
		if (!UCFacebook.Instance.LoggedIn)
		{
			nameLabel.text = "[Not logged in]";
			buttonLabel.text = "Log in";
			box.spriteName = loggedOutSpriteName;
		}
		else
		{
			nameLabel.text = UCFacebook.Instance.Name;
			buttonLabel.text = "Log out";
			box.spriteName = loggedInSpriteName;
		}

		openX = 0.0f;
		closedX = -440.0f;
		// Each lerp starts at the end that matches its initial flag, so no slide plays on the
		// first frame.
		mainWidgetOpenLerp = (mainWidgetOpen) ? 1.0f : 0.0f;
		privacyOpenLerp = (privacyOpen) ? 1.0f : 0.0f ;
	}

	private void OnDestroy()
	{
		GameManager.DeregisterIGMEventListener(this);
	}

	private void OnEnable()
	{
		// Resetting the timestamp on enable stops the first Update after re-enabling from treating
		// the whole disabled span as one frame.
		prevRealTimeSinceStartup = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		float deltaTime = Time.realtimeSinceStartup - prevRealTimeSinceStartup;
		prevRealTimeSinceStartup = Time.realtimeSinceStartup;

		// A rate of 3 per second makes a full slide take about a third of a second. SmoothStep
		// eases the motion, so a lerp of 0.5 gives x = -220.
		mainWidgetOpenLerp += deltaTime * (mainWidgetOpen ? 3 : -3);
		mainWidgetOpenLerp = Mathf.Clamp01(mainWidgetOpenLerp);
		Vector3 newPos = transform.localPosition;
		newPos.x = Mathf.SmoothStep(closedX, openX, mainWidgetOpenLerp);
		transform.localPosition = newPos;

		privacyOpenLerp += deltaTime * (privacyOpen ? 3 : -3);
		privacyOpenLerp = Mathf.Clamp01(privacyOpenLerp);
		Vector3 privacyPos = privacyGroup.transform.localPosition;
		privacyPos.x = Mathf.SmoothStep(closedX, openX, privacyOpenLerp);
		privacyGroup.transform.localPosition = privacyPos;

		if (privacyPolicyDateGrabber != null)
		{
			HandlePrivacyPolicyDate();
		}
	}

	private void HandlePrivacyPolicyDate()
	{
		if (privacyPolicyDateGrabber.error != null)
		{
			// If the request fails, "today." is appended to the current prompt text, and the
			// request is dropped so polling stops.
			privacyPromptText.text += "today.";
			privacyPolicyDateGrabber = null;
		}
		else if (privacyPolicyDateGrabber.isDone)
		{
			privacyPromptText.text = "By logging in to Facebook though Master Thief you are agreeing to the privacy policy, last updated " + privacyPolicyDateGrabber.text + ".";
			privacyPolicyDateGrabber = null;
		}
	}

	public void EventFired(GMEvent e)
	{
		if (e.EventType == "FacebookLoggedIn")
		{
			box.spriteName = loggedInSpriteName;
			nameLabel.text = "[Logged in...]";
			buttonLabel.text = "Log out";
		}
		else if (e.EventType == "FacebookLoggedOut")
		{
			box.spriteName = loggedOutSpriteName;
			nameLabel.text = "[Not logged in]";
			buttonLabel.text = "Log in";
		}
		else if (e.EventType == "FacebookFriendsListUpdated")
		{
		}
		else if (e.EventType == "FacebookIdUpdated")
		{
			nameLabel.text = UCFacebook.Instance.Name;
		}
		else if (e.EventType == "ResumeLevel")
		{
			mainWidgetOpen = false;
		}
		else if (e.EventType == "RestartLevel")
		{
			mainWidgetOpen = false;
		}
		else if (e.EventType == "PauseLevel")
		{
			mainWidgetOpen = true;
			// If the pause closes an open privacy prompt, the button text goes back from Cancel to
			// Log in.
			if (privacyOpen) buttonLabel.text = "Log in";
			privacyOpen = false;
		}
		else if (e.EventType == "LevelWon")
		{
			mainWidgetOpen = true;
		}
		else if (e.EventType == "FacebookWidgetClose")
		{
			mainWidgetOpen = false;
			if (privacyOpen) buttonLabel.text = "Log in";
			privacyOpen = false;
		}
		else if (e.EventType == "MenuBoxOpened")
		{
			if ((e.EventArgs[0] as MenuBox).gameObject.name == "TopLevelBox")
			{
				mainWidgetOpen = true;
			}
		}
		else if (e.EventType == "PrivacyPolicyToggle")
		{
			// The same event both opens and closes the prompt, and the button reads Cancel while
			// the prompt is open.
			privacyOpen = !privacyOpen;
			buttonLabel.text = privacyOpen ? "Cancel" : "Log in";
		}
		else if (e.EventType == "PrivacyPolicyAgreed")
		{
			privacyOpen = false;
			buttonLabel.text = "...";
		}
		else if (e.EventType == "LevelBoxPlayButtonPressed")
		{
			if (privacyOpen) buttonLabel.text = "Log in";
			privacyOpen = false;
			mainWidgetOpen = false;
		}
	}
}
