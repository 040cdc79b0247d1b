/*
 * Keeps one lazily created list of screen rectangles covered by GUI so input code can ask whether
 * a point lies over any of them. Callers add rects while drawing and must call NewFrameStarted
 * each frame, or rects from earlier frames keep matching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class GUIRectTracker {

	private GUIRectTracker() {
		rects = new List<Rect>();
	}

	private static GUIRectTracker instance = null;

	public static GUIRectTracker Instance {
		get {
			if (instance == null)
				instance = new GUIRectTracker();
			return instance;
		}
	}

	List<Rect> rects;

	public Rect CreateRect(float left, float top, float width, float height) {
		Rect r = new Rect(left, top, width, height);
		rects.Add(r);
		return r;
	}

	public void AddRect(Rect r) {
		rects.Add(r);
	}

	public void NewFrameStarted() {
		rects.Clear();
	}

	/// <summary>
	/// The Vector3 overload tests only x and y, ignoring z.
	/// </summary>
	public bool IsOverGUI(Vector3 point) {
		for (int i = 0; i < rects.Count; i++) {
			if (rects[i].Contains(point))
				return true;
		}

		return false;
	}

	public bool IsOverGUI(Vector2 point) {

		for (int i = 0; i < rects.Count; i++) {
			if (rects[i].Contains(point))
				return true;
		}

		return false;
	}

	public override string ToString() {
		string s = "";

		foreach (Rect r in rects) {
			s += "(" + r.x + ", " + r.y + ", " + r.width + ", " + r.height + ")\n";
		}

		return s;
	}

}
