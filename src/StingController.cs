/*
 * Plays an intro sequence in which two logos slide in and out and then a menu group slides in.
 * Each step is chained by a TweenPosition whose callWhenFinished names the next method, with
 * real-time delays between steps. Start sets a 60 fps target, registers for GameManager events and
 * fades in music before the first delay. When the sequence ends, non-mobile platforms get a
 * preselected button. A fade-out completion event for the login or no-connection panel loads the
 * scene named by levelName.
 */
using UnityEngine;

public class StingController : MonoBehaviour, IGMEventListener {
	
	public string levelName;

	public GameObject logoSyriTia;
	public GameObject logoMasterThief;
	public GameObject menuGroup;

	public void Start(){
		Application.targetFrameRate = 60;
		GameManager.Instance.RegisterIGMEventListener(this);
		
		MusicManager.Instance.FadeToMusic("Impact Moderato", 5.0f);
		
		// The full chain runs like this: after 2 s the SyriTia logo slides in, and 2.5 s later it
		// slides out. The Master Thief logo then slides in at once, and 3.5 s later it slides out.
		// After another 0.5 s the menu slides in, and then StingDone runs. The steps are called by
		// their name strings, so renaming any of these methods breaks the chain.
		RealTimeActionTimer.AttachActionTimerWithAction(this, 2.0f, () => {
			TweenPosition tweener = DestroyOldTweenerAddNew(logoSyriTia);
			SetFromTo(false,tweener);
			tweener.callWhenFinished = "SyriTiaLogoOut";
		});
	}
	
	public void SyriTiaLogoOut(){
		RealTimeActionTimer.AttachActionTimerWithAction(this, 2.5f, () => {
			TweenPosition tweener = DestroyOldTweenerAddNew(logoSyriTia);
			SetFromTo(true,tweener);
			tweener.callWhenFinished = "MasterThiefLogoIn";
		});
	}
	
	public void MasterThiefLogoIn(){
		TweenPosition tweener = DestroyOldTweenerAddNew(logoMasterThief);
		SetFromTo(false,tweener);
		tweener.callWhenFinished = "MasterThiefLogoOut";
	}
	
	public void MasterThiefLogoOut(){
		RealTimeActionTimer.AttachActionTimerWithAction(this, 3.5f, () => {
			TweenPosition tweener = DestroyOldTweenerAddNew(logoMasterThief);
			SetFromTo(true,tweener);
			tweener.callWhenFinished = "MenuIn";
		});
	}
	
	public void MenuIn(){
		RealTimeActionTimer.AttachActionTimerWithAction(this, 0.5f, () => {
			TweenPosition tweener = DestroyOldTweenerAddNew(menuGroup);
			SetFromTo(false,tweener);
			tweener.callWhenFinished = "StingDone";
		});
	}
	
	public void StingDone(){
        // Only platforms that are neither iPhone nor Android get a selected button.
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.Android)
        {
            UICamera.selectedObject = GameObject.Find("Button (L1)");
        }
	}
	
	private void SetFromTo(bool onScreen, TweenPosition tweener){
		// The offset is the local scale x plus half the screen width. With scale 1 on an 800-pixel
		// screen the offset is 401, so an entry starts at (-401,0,0) and an exit ends at
		// (401,0,0).
		float thisX = tweener.transform.localScale.x;
		float sceneWidth = Screen.width;
		if(onScreen){
			tweener.from = Vector3.zero;
			tweener.to = new Vector3(thisX+(sceneWidth/2.0f),0,0);
			tweener.method = UITweener.Method.EaseIn;
		}else{
			tweener.from = new Vector3(-(thisX+(sceneWidth/2.0f)),0,0);
			tweener.to = Vector3.zero;
			tweener.method = UITweener.Method.EaseOut;
		}
	}
	
	private TweenPosition DestroyOldTweenerAddNew(GameObject tweeningObject){		// only add one tweener per tweening object, as adding too many causes the objects to jump about...
																					// this deals with the sometimes-not-removed components of TweenPositions
		TweenPosition tweener = tweeningObject.GetComponent<TweenPosition>();
		if(tweener !=null){
			Destroy(tweener);
		}
		tweener = tweeningObject.AddComponent<TweenPosition>();
		tweener.style = UITweener.Style.Once;
		// Pointing eventReceiver back at this object means the callWhenFinished name is looked up
		// on this controller.
		tweener.eventReceiver = this.gameObject;
		tweener.steeperCurves = true;
		return tweener;
	}
	
	public void EventFired(GMEvent e){
        // Both branches need exactly one string argument, and that argument must name the panel.
        if (e.EventType == "UIPanel_FadeOut_Complete" &&
            e.EventArgs.Length == 1 &&
            e.EventArgs[0].GetType() == typeof(string) &&
            ((string)e.EventArgs[0]) == "LoginPanel")
        {
            Application.LoadLevel(levelName);
        }
        else if (e.EventType == "UIPanel_FadeOut_Complete" &&
            e.EventArgs.Length == 1 &&
            e.EventArgs[0].GetType() == typeof(string) &&
            ((string)e.EventArgs[0]) == "NoConnectionPanel")
        {
            Application.LoadLevel(levelName);
        }
	}
}
