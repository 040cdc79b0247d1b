/*
 * Helpers for copying a colour with a new alpha, reading and writing a material's _TintColor, and
 * finding a transform by exact name.
 */
using System;
using UnityEngine;

public static class GameObjectExtensions {
	
	public static Color ColorWithAlpha(this Color c, float newAlpha)
	{
		return new Color(c.r, c.g, c.b, newAlpha);
	}

  	public static Color GetTintColor(this Material m) {
    	return m.GetColor("_TintColor");
  	}

  	public static void SetTintColor(this Material m, Color c) {
    	m.SetColor("_TintColor", c);
  	}
	
	/// <summary>
	/// Depth-first: checks the transform itself, then each child subtree in index order, returning
	/// the first match or null.
	/// </summary>
	public static Transform FindChildRecursive(this Transform t, string name) {
	
		if(t == null)
			return null;
		
		if(t.name.Equals(name))
			return t;
		
		for(int i=0; i<t.childCount; i++) {
			Transform c = FindChildRecursive(t.GetChild(i), name);
			
			if(c != null)
				return c;
		}
		
		return null;
	}
	
}
