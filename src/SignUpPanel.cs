/*
 * Slides the panel in from the left on SignUpPanel_In and off to the right on SignUpPanel_Out.
 * Each time it replaces its TweenPosition with a fresh one-shot tween whose end points come from
 * the panel's width and the screen width. On platforms other than iPhone and Android it also moves
 * keyboard selection to the submit button or back to the sign-up button.
 */
using UnityEngine;

public class SignUpPanel : MonoBehaviour, IGMEventListener {
	
	// Use this for initialization
	void Awake () {
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	void OnDestroy() {
		GameManager.DeregisterIGMEventListener(this);
	}
	
	public void EventFired( GMEvent e ) {
		if ( e.EventType == "SignUpPanel_In" ) {

			TweenPosition tweener = DestroyOldTweenerAddNew( this.gameObject );
			SetFromTo( false, tweener );
			
			// Set selection to submit.
			if ( Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android ) {
				UICamera.selectedObject = GameObject.Find( "Button (Submit)" );
			}
			
		}
		else if ( e.EventType == "SignUpPanel_Out" ) {
			
			TweenPosition tweener = DestroyOldTweenerAddNew( this.gameObject );
			SetFromTo( true, tweener );
			
			if ( Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android ) {
				UICamera.selectedObject = GameObject.Find( "Button (Sign Up!)" );
			}
		}
	}
	
	private void SetFromTo( bool onScreen, TweenPosition tweener ) {
		
		// Example: a panel 400 wide on an 800-pixel screen moves between 0 and 400 + 800 / 2 =
		// 800, with the sign flipped for the entry side.
		float panelWidth = tweener.transform.localScale.x;
		float screenWidth = Screen.width;
		
		if (onScreen) {
			tweener.from = Vector3.zero;
			tweener.to = new Vector3( panelWidth + (screenWidth / 2.0f), 0, 0 );
			tweener.method = UITweener.Method.EaseIn;
		}
		else {
			tweener.from = new Vector3( -(panelWidth + (screenWidth / 2.0f)), 0, 0 );
			tweener.to = Vector3.zero;
			tweener.method = UITweener.Method.EaseOut;
		}
	}
	
	private TweenPosition DestroyOldTweenerAddNew( GameObject tweeningObject ) {
		TweenPosition tweener = tweeningObject.GetComponent<TweenPosition>();
		if ( tweener != null ) {
			// Removing the previous tween first means only the new one drives the position, even
			// if the opposite slide has not finished.
			Destroy( tweener );
		}
		
		tweener = tweeningObject.AddComponent<TweenPosition>();
		tweener.style = UITweener.Style.Once;
		tweener.eventReceiver = this.gameObject;
		tweener.steeperCurves = true;
		return tweener;
	}
}
