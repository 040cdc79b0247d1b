/*
 * A click opens the Facebook login prompt and announces that the privacy policy was agreed.
 */
using UnityEngine;

public class MenuFacebookPolicyAgree : MonoBehaviour 
{
	private void OnClick()
	{
		UCFacebook.Instance.OpenLoginPrompt();
		GameManager.Instance.FireEvent(new GMEvent("PrivacyPolicyAgreed"));
	}
}
