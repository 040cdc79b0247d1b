/*
 * Opens the configured url through the platform when clicked.
 */
using UnityEngine;

public class WebLinkButtonPressEvent : MonoBehaviour {

	public string url;

	public void OnClick() {
		Application.OpenURL(url);
	}

}
