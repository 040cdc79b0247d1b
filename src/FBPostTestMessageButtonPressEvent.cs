/*
 * A click only sets a flag. The next OnGUI call posts a fixed test message through UCFacebook and
 * clears the flag, so each click posts once.
 */
using UnityEngine;

public class FBPostTestMessageButtonPressEvent : MonoBehaviour
{
    bool postMessage = false;
    public void OnClick()
    {
        postMessage = true;
    }
    
    public void OnGUI()
    {
        if (postMessage)
        {
            UCFacebook.Instance.PostMessage("More testing for Master Thieves...");
            postMessage = false;
        }
    }
}
