/*
 * A click logs out of Facebook if the player is logged in. Otherwise it fires PrivacyPolicyToggle,
 * which opens the privacy prompt.
 */
using UnityEngine;

public class MenuFacebookLoginButton : MonoBehaviour 
{
	private void OnClick()
	{
		if (UCFacebook.Instance.LoggedIn)
		{
			UCFacebook.Instance.Logout();
		}
		else
		{
			GameManager.Instance.FireEvent(new GMEvent("PrivacyPolicyToggle"));
		}
	}
}
