// Part of the NGUI stand-in: what the host console's `screen` command shows of NGUI, one line per
// active label, sprite, texture and button, in scene order.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUIScreen
{
	/// <summary>Lines for the active (shown) NGUI labels, sprites, textures and buttons.</summary>
	public static IEnumerable<string> Describe()
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			UIWidget widget = o as UIWidget;
			if (widget != null && !widget.enabled) continue;
			if (o is UILabel) yield return "label " + widget.name + ": " + ((UILabel)o).text;
			else if (o is UISprite) yield return "sprite " + widget.name + ": " + ((UISprite)o).spriteName;
			else if (o is UITexture) yield return "texture " + widget.name;
			else if (o is UIButton) yield return "button " + ((UIButton)o).name + " enabled=" + ((UIButton)o).isEnabled;
		}
	}
}
