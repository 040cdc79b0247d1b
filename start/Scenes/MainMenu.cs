// The older main menu: MainMenuGUI draws every screen (splash, facade, login, register, menu,
// story and community levels, create and share) with IMGUI; LoginManager and MusicManager make
// themselves when first asked.
using UnityEngine;

public static partial class Scenes
{
	// Named apart from the script class MainMenu, which a method of this name would hide here.
	static void MainMenuScene()
	{
		MainMenuGUI gui = Make("MainMenuGUI", null).AddComponent<MainMenuGUI>();
		gui.skin = MainMenuSkin();
		gui.labelCentered = new GUIStyle { name = "labelCentered", alignment = TextAnchor.MiddleCenter, wordWrap = true };
		gui.labelSmall = new GUIStyle { name = "labelSmall", fontSize = 10 };
		gui.labelHeading = new GUIStyle { name = "labelHeading", fontSize = 20, alignment = TextAnchor.MiddleCenter };
	}

	/// <summary>The menu's skin: customStyles[0] is the masked text style of the register form's
	/// password fields.</summary>
	static GUISkin MainMenuSkin()
	{
		GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		skin.name = "MainMenuSkin";
		skin.customStyles = new GUIStyle[] { new GUIStyle { name = "passwordField" } };
		return skin;
	}
}
