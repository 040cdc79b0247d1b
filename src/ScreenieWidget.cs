/*
 * Shows the image carried by a ScreenshotTaken event in a texture widget, copying the background
 * sprite's alpha onto it every frame so both fade together.
 */
using UnityEngine;

public class ScreenieWidget : MonoBehaviour, IGMEventListener {
	
	public UITexture screenieTex;
	public UISprite bgSprite;
	
	// Use this for initialization
	void Start () {
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	void OnDestroy() {
		GameManager.DeregisterIGMEventListener(this);
	}
	
	// Update is called once per frame
	void Update () {
		screenieTex.alpha = bgSprite.alpha;
	}
	
	private void ApplyScreenshot( Texture2D image ) {
		
		screenieTex.mainTexture = image;
		Vector3 scale = screenieTex.transform.localScale;
		// Keeps the current width and sets the height to match the image's aspect ratio, capped at
		// 135; e.g. width 240 with a 1024x768 image gives 768 * 240 / 1024 = 180, clamped to 135.
		float xScaleFactor = ( screenieTex.transform.localScale.x / image.width );
		scale.y = ( image.height * xScaleFactor );
		if ( scale.y > 135 ) {
			scale.y = 135;
		}		
		screenieTex.transform.localScale = scale;
	}
	
	public void EventFired( GMEvent e ) {
		if ( e.EventType == "ScreenshotTaken" ) {
			if ( e.EventArgs[0] is Texture2D ) {
				ApplyScreenshot( e.EventArgs[0] as Texture2D );
			}
			else {
				Debug.LogError("ScreenieWidget: Received ScreenshotTaken event with invalid argument.");
			}
		}
	}
}
