/*
 * On click fades out the win and MOTD panels, closes the sharing widget, then loads MenuExperiment
 * after one real-time second so the fades can run first.
 */
using UnityEngine;

public class WinButtonPressEvent : MonoBehaviour {
	
	public void OnClick() {
		GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "WinPanel");
		GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "MOTDDisplay");
		GameManager.Instance.FireEvent(new GMEvent("FacebookWidgetClose"));
		RealTimeActionTimer.AttachActionTimerWithAction("_Managers", 1.0f, () => {
		    Application.LoadLevel("MenuExperiment");
		});
	}
	
}
