// Parts of scenes that belong to other features, each added by the scene that holds it.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The lose panel, the HUD padlocks and other security parts of "LevelPlayer_Promo".</summary>
	static void PromoSecurityUI(Transform anchor) { }

	/// <summary>Facebook, friends' times, screenshots and message-of-the-day parts of "LevelPlayer_Promo".</summary>
	static void PromoSocial(Transform anchor) { }

	/// <summary>Facebook widget, pack purchase and credits parts of "MenuExperiment".</summary>
	static void MenuSocial(Transform anchor) { }
}
