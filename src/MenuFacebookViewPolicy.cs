/*
 * A click opens the privacy policy web page.
 */
using UnityEngine;

public class MenuFacebookViewPolicy : MonoBehaviour 
{
	private void OnClick()
	{
		Application.OpenURL("http://developer.example/masterthief/mt-privacypolicy.html");
	}
}
