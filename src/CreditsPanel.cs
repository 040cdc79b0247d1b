/*
 * Slides the panel on or off screen in response to the "CreditsPanel_In" and "CreditsPanel_Out"
 * events. Each event replaces any existing TweenPosition with a fresh one. On platforms other than
 * iPhone and Android, UI selection also moves to the close button when the panel comes in, and
 * back to the credits button when it leaves. Listener registration is made in Awake and undone in
 * OnDestroy.
 */
using UnityEngine;

public class CreditsPanel : MonoBehaviour, IGMEventListener
{
	void Awake ()
    {
        GameManager.Instance.RegisterIGMEventListener(this);
	}
    
    void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }
	
    public void EventFired(GMEvent e)
    {
        if (e.EventType == "CreditsPanel_In")
        {
            Debug.Log("Credits Panel In");
            TweenPosition tweener = DestroyOldTweenerAddNew(gameObject);
            SetFromTo(false, tweener);

            
             
           
            // Mobile players get no explicit selection; other platforms select the close button by
            // its scene name.
            if(Application.platform != RuntimePlatform.IPhonePlayer && 
               Application.platform != RuntimePlatform.Android) 
            {
                //get button.
                GameObject button = GameObject.Find("Button (Close Credits)");
                UICamera.selectedObject = button;
            }
        }
        else if (e.EventType == "CreditsPanel_Out")
        {
            TweenPosition tweener = DestroyOldTweenerAddNew(gameObject);
            SetFromTo(true, tweener);

            
            
            if(Application.platform != RuntimePlatform.IPhonePlayer && 
              Application.platform != RuntimePlatform.Android) 
            {
                //get button.
                GameObject button = GameObject.Find("Button (Credits)");
                UICamera.selectedObject = button;
            }
        }
    }
    
    private void SetFromTo(bool onScreen, TweenPosition tweener)
    {
        // The off-screen offset is the panel's x scale plus half the screen width in pixels. For
        // example, 400 + 1024 / 2 = 912.
        float width = transform.localScale.x;
        float screenWidth = Screen.width;
        if (onScreen)
        {
            // Leaving: move from the centre to the right-hand offset, easing in.
            tweener.from = Vector3.zero;
            tweener.to = new Vector3(width + screenWidth / 2, 0.0f, 0.0f);
            tweener.method = UITweener.Method.EaseIn;
        }
        else
        {
            // Arriving: move from the left-hand offset to the centre, easing out.
            tweener.from = new Vector3(-(width + screenWidth / 2), 0.0f, 0.0f);
            tweener.to = Vector3.zero;
            tweener.method = UITweener.Method.EaseOut;
        }
    }

    TweenPosition DestroyOldTweenerAddNew(GameObject tweeningObject)
    {

        // The previous tweener is removed before the new one is added, so a new event restarts the
        // slide from its own start point.
        TweenPosition oldTweener = tweeningObject.GetComponent<TweenPosition>();
        if (oldTweener != null)
        {
            Destroy(oldTweener);
        }
        TweenPosition tweener = tweeningObject.AddComponent<TweenPosition>();
        // Once plays the tween a single time instead of looping; this object receives the
        // tweener's events.
        tweener.style = UITweener.Style.Once;
        tweener.eventReceiver = gameObject;
        tweener.steeperCurves = true;
        
        return tweener;

    }
}
