/*
 * Small drawing helpers shared by the game's IMGUI code. DrawContentWithStroke draws a label with an
 * outline: the content in the stroke colour offset by one pixel in each of the eight directions,
 * then in the main colour on top. The style's text colour is put back afterwards.
 */
using UnityEngine;

public static class MasterThiefUtility {

	private static readonly Vector2[] strokeOffsets = new Vector2[] {
		new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1),
		new Vector2(-1,  0),                     new Vector2(1,  0),
		new Vector2(-1,  1), new Vector2(0,  1), new Vector2(1,  1)
	};

	public static void DrawContentWithStroke(GUIContent content, Rect rect, GUIStyle style, Color color, Color strokeColor) {
		Color previousTextColor = style.normal.textColor;

		style.normal.textColor = strokeColor;
		for (int i = 0; i < strokeOffsets.Length; i++) {
			Rect offsetRect = new Rect(rect.x + strokeOffsets[i].x, rect.y + strokeOffsets[i].y, rect.width, rect.height);
			GUI.Label(offsetRect, content, style);
		}

		style.normal.textColor = color;
		GUI.Label(rect, content, style);

		style.normal.textColor = previousTextColor;
	}
}
