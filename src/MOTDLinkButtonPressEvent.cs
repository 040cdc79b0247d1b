using UnityEngine;

// Private member asset for MOTDDisplay
public class MOTDLinkButtonPressEvent : MonoBehaviour
{
    public string url = "http://www.facebook.com/ExampleGameStudio";

	public void OnClick()
	{
        Application.OpenURL(url);
	}
}
