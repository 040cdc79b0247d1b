using UnityEngine;

/// <summary>
/// Handling opening the Level Picker when the MainMenuButton is pressed.
/// </summary>
public class MainMenuButton : MonoBehaviour
{
    public MenuBox[] closeBoxes;

	public void OnClick()
	{
        GameManager.Instance.FireEventWithName("UIPanel_FadeIn", "BlackPanel");
        GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "PausePanel");
        GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "PlayPanel");
        GameManager.Instance.FireEvent(new GMEvent("FacebookWidgetClose"));

        // Close up the section we were in.
        foreach (MenuBox m in closeBoxes)
        {
            m.SetBoxState(MenuBox.BoxState.ClosedLeft);
        }

        RealTimeActionTimer.AttachActionTimerWithAction("_Managers", 1.0f, () =>
        {
            Time.timeScale = 1f;
            Application.LoadLevel("MenuExperiment");
        }
        );
	}
}
