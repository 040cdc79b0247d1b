/*
 * Opens the Facebook login prompt through UCFacebook when clicked.
 */
using UnityEngine;

public class FBLoginButtonPressEvent : MonoBehaviour
{
    public void OnClick()
    {
        UCFacebook.Instance.OpenLoginPrompt();   
    }
}
