// The intro scene: logos, connection check, no-connection panel.
using UnityEngine;

public static partial class Scenes
{
	// The intro: the two logos slide in and out (StingController, with its music), while WWWTester
	// checks the connection. The no-connection panel is the sting's last group: it slides in after
	// the logos and stays while the check fails. Once a check passes the panel fades out, slowly
	// enough (fadeSpeed 0.1: ten seconds) that the logos play first, and its fade-out loads the menu.
	static void Intro()
	{
		Transform anchor = UIRootWithAnchor();
		GameObject sting = Make("StingController", anchor);
		StingController controller = sting.AddComponent<StingController>();
		controller.levelName = "MenuExperiment";
		controller.logoSyriTia = Make("Logo (SyriTia)", anchor);
		Sprite(controller.logoSyriTia.transform, "Sprite (logo)", "logo_syritia");
		controller.logoSyriTia.transform.localPosition = new Vector3(-2000f, 0f, 0f);
		controller.logoMasterThief = Make("Logo (MasterThief)", anchor);
		Sprite(controller.logoMasterThief.transform, "Sprite (logo)", "logo_masterthief");
		controller.logoMasterThief.transform.localPosition = new Vector3(-2000f, 0f, 0f);

		Make("WWWTester", null, typeof(WWWTester));
		GameObject panel = FadedPanel(anchor, "NoConnectionPanel", false);
		panel.GetComponent<PanelFader>().fadeSpeed = 0.1f;
		panel.AddComponent<NoConnectionPanel>();
		panel.transform.localPosition = new Vector3(-2000f, 0f, 0f);
		controller.menuGroup = panel;
		Sprite(panel.transform, "Sprite (Background)", "windowframe_red");
		Label(panel.transform, "Label (NoConnection)", "No connection to the game server.");
		Button(panel.transform, "NoConnectionPanelTryAgainButton", "Try again", typeof(NoConnectionPanelTryAgainButton));
	}
}
