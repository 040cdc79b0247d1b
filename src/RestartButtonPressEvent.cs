/*
 * On click fires RestartLevel, then ResumeLevel, then fades out the MOTDDisplay panel, in that
 * order.
 */
using UnityEngine;

public class RestartButtonPressEvent : MonoBehaviour {
	
	public void OnClick() {
		GameManager.Instance.FireEventWithName("RestartLevel");
		GameManager.Instance.FireEventWithName("ResumeLevel");
		GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "MOTDDisplay");
	}
	
}
