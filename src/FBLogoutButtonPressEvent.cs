/*
 * Logs out of Facebook through UCFacebook when clicked.
 */
using UnityEngine;

public class FBLogoutButtonPressEvent : MonoBehaviour
{
    public void OnClick()
    {
        UCFacebook.Instance.Logout();   
    }
}
