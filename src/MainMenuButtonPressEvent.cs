/*
 * On click, fades in the black panel, fades out the play and pause panels, then loads the main
 * menu one second later.
 */
using UnityEngine;

public class MainMenuButtonPressEvent : MonoBehaviour
{
	private void OnClick()
	{
        GameManager.Instance.FireEventWithName("UIPanel_FadeIn", "BlackPanel");
        GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "PlayPanel");
        GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "PausePanel");

        RealTimeActionTimer.AttachActionTimerWithAction(GameManager.Instance.ActiveLevelPlayer.gameObject, 1.0f, 
            () => Application.LoadLevel("MainMenu"));
	}
}
