// The NGUI menu: level packs carousel, Facebook widget, credits.
using UnityEngine;

public static partial class Scenes
{
	static void MenuExperiment()
	{
		Transform anchor = UIRootWithAnchor();
		Label(anchor, "Label (Title)", "Master Thief");
	}
}
