/*
 * A share button that posts a screenshot with a generated caption to Facebook. When publish
 * permissions are missing, it requests them and repeats the click on
 * "FacebookPublishPermissionsGranted". Login, logout and permission events switch the button on or
 * off. It stays disabled once the active level player has posted its level time. The post itself
 * is run by a coroutine at the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class FBPostScreenshotButton : MonoBehaviour, IGMEventListener
{
    string message;
    bool waitingForPermissions = false;
    
    void Awake()
    {
        GameManager.Instance.RegisterIGMEventListener(this);
    }

    void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    public void OnEnable()
    {
        // The label is reset to "Share" only if nothing has been posted; otherwise it keeps its
        // current text.
        if (!GameManager.Instance.ActiveLevelPlayer.HasPostedLevelTimeToFacebook)
        {
            UILabel label = GetComponentInChildren<UILabel>();
            if (label)
            {
                label.text = "Share";
            }
        }
        // Without a valid session, the button starts disabled until "FacebookLoggedIn" arrives.
        if (!UCFacebook.Instance.IsSessionValid())
        {
            UIButton button = GetComponent<UIButton>();
            if (button)
            {
                button.isEnabled = false;
            }
        }
    }
    
    public void OnClick()
    {
        if (UCFacebook.Instance.HasPublishPermissions())
        {
            bool callbacksOn = !GameManager.Instance.ActiveLevelPlayer.HasPostedLevelTimeToFacebook;
            message = ScreenshotManager.GenerateCaption();
            // Started by name, so PostScreenshot runs only after the current frame has finished
            // rendering.
            StartCoroutine("PostScreenshot");

            SetButtonEnabled(false);
            UILabel label = GetComponentInChildren<UILabel>();
            if (label)
            {
                label.text = "Shared";
            }
        }
        else
        {
            // This flag limits the retry on the granted event to the button that actually asked.
            waitingForPermissions = true;
            UCFacebook.Instance.RequestPublishPermissions();
        }
    }
    
    IEnumerator PostScreenshot()
    {
        // wait until the end of the frame
        yield return new WaitForEndOfFrame();
        UCFacebook.Instance.PostScreenshot(message);
    }
    
    
    public void EventFired(GMEvent e)
    {
        if (e.EventType == "FacebookLoggedIn")
        {
            SetButtonEnabled(true);
        }
        else if (e.EventType == "FacebookLoggedOut")
        {
            SetButtonEnabled(false);
        }
        else if (e.EventType == "FacebookPublishPermissionsGranted" && waitingForPermissions)
        {
            waitingForPermissions = false;
            // Re-runs the click, which checks permissions again and requests them once more if
            // they are still missing.
            OnClick();
        }
        else if (e.EventType == "FacebookPublishPermissionsRevoked")
        {
            SetButtonEnabled(true);
        }
    }


    private void SetButtonEnabled(bool enbld)
    {
        UIButton button = GetComponent<UIButton>();
        if (button)
        {
            // Having posted the level time keeps the button disabled, whatever value enbld has.
            button.isEnabled = enbld && !GameManager.Instance.ActiveLevelPlayer.HasPostedLevelTimeToFacebook;
        }
    }
}
