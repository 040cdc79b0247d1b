/*
 * Captures the full screen into one reusable RGB texture at the end of a frame, then announces the
 * capture through a GameManager event. It can also JPEG-encode the last capture and post it with a
 * caption through UCFacebook. Instance and the texture are both set in Awake, so ScreenshotReady
 * is true from then on, even before any capture. GenerateCaption builds the caption from the
 * player's name, the saved level name and whether the active level is won.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotManager : MonoBehaviour 
{
	public static ScreenshotManager Instance;

	public static string SCREENSHOT_TAKEN_EVENT_NAME = "ScreenshotTaken";

	public static string SCREENSHOT_POST_BEGIN_EVENT_NAME = "ScreenshotPostBegin";

	public static string SCREENSHOT_POST_SUCCESS_EVENT_NAME = "ScreenshotPostSucceeded";

	public static string SCREENSHOT_POST_FAIL_EVENT_NAME = "ScreenshotPostFailed";

	private Texture2D tex;

	public bool ScreenshotReady
	{
		get { return tex != null; }
	}

	private bool screenshotPosted;
	public bool ScreenshotPosted
	{
		get { return screenshotPosted; }
	}

	void Awake()
	{
		Instance = this;
		
		//Create the Texture Object and determine the size
		tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

	}

	void Start()
	{
	}

	public void TakeScreenshotAtEndOfFrame()
	{
		StartCoroutine("_TakeScreenshotAtEndOfFrame");
	}

	IEnumerator _TakeScreenshotAtEndOfFrame()
	{
		// Waiting for the end of the frame lets ReadPixels copy the finished frame. The texture is
		// resized first if the screen size has changed since Awake, so the read rectangle fits.
		yield return new WaitForEndOfFrame();
		//Take/get the screenshot
		if(tex.width != Screen.width || tex.height != Screen.height)
			tex.Resize(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		//Make calculations for the Texture
		tex.Apply(false);

		GameManager.Instance.FireEventWithName(SCREENSHOT_TAKEN_EVENT_NAME, tex);
	}

	public Texture2D GetLastScreenshotAsTex()
	{
		return tex;
	}

	public byte[] GetLastScreenshotAsJpeg()
	{
		if(tex != null)
		{
			// Encode the Texture2D into a JPG
			JPGEncoder encoder = new JPGEncoder(tex, 85.0f);
			// The bytes are read only after doEncoding has run, at quality 85.
			encoder.doEncoding();
			return encoder.GetBytes();
		}
		else
		{
			Debug.LogError("ScreenshotManager: Attempting to convert to JPG when there is no screenshot.");
			return null;
		}
	}

	public void UploadLastTakenScreenshot(string caption)
	{
		byte[] bytes = GetLastScreenshotAsJpeg();
		// Upload to Facebook
		if(bytes != null)
		{
			UCFacebook.Instance.PostScreenshot(caption, bytes);
			// The flag is set as soon as the post call is made, not when any upload result comes
			// back.
			screenshotPosted = true;
		}
		else
		{
			Debug.LogError("ScreenshotManager: Unable to upload screenshot as data is null.");
		}
	}

	public static string GenerateCaption ()
	{
        string name = (UCFacebook.Instance.Name != null && UCFacebook.Instance.Name.Length > 0) ? UCFacebook.Instance.Name : string.Empty;
        string levelName = PlayerPrefs.GetString("gui_level_name", string.Empty);
        string wonOrPlaying;

        // With a name the caption reads name + " has won " or " is playing " + level; with no name
        // it starts "Won " or "Playing ".
        if(name.Length > 0)
        {
            wonOrPlaying = GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Won ?
                " has won " : " is playing ";
        }
        else
        {
            wonOrPlaying =  GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Won ?
                "Won " : "Playing ";
        }
		string caption = name + wonOrPlaying + levelName + " in Master Thief.";

        Debug.Log(caption);

        return caption;
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.RightBracket))
		{
			GenerateCaption();
		}
	}
}
