/*
 * Draws a vertical scroll area of stacked, full-width buttons and tints the selected one green. It
 * reports clicks by index through a callback. Two convenience overloads adapt a GUIContent list
 * into the count-plus-lookup form that the core overload draws. Each button's content is fetched
 * on demand by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollingButtonList {
	/// <summary>
	/// Wraps the callback overload. A click is caught in locals and written back through the ref
	/// argument, and the method returns true only if a button was pressed during this call.
	/// </summary>
	public static bool Draw(Rect drawRect, IList<GUIContent> buttonContents, ref int selectedIdx, ref Vector2 scrollPosition, float buttonHeight, float buttonSpacing) {
		bool buttonPressed = false;
		int newSelectedIdx = selectedIdx;
		Draw(	drawRect,
				buttonContents,
				selectedIdx,
				ref scrollPosition,
				buttonHeight,
				buttonSpacing,
				delegate(int idx) { newSelectedIdx = idx; buttonPressed = true; } );
		selectedIdx = newSelectedIdx;
		return buttonPressed;
	}
	
	public static void Draw(Rect drawRect, IList<GUIContent> buttonContents, int selectedIdx, ref Vector2 scrollPosition, float buttonHeight, float buttonSpacing, System.Action<int> onButtonPressed) {
		Draw(	drawRect,
				buttonContents.Count,
				selectedIdx,
				ref scrollPosition,
				buttonHeight,
				buttonSpacing,
				onButtonPressed,
				delegate(int idx) { return buttonContents[idx]; } );
	}
	
	public static void Draw(Rect drawRect, int buttonCount, int selectedIdx, ref Vector2 scrollPosition, float buttonHeight, float buttonSpacing, System.Action<int> onButtonPressed, System.Func<int, GUIContent> getContentForIndex) {
		
		// The content height counts the gaps between buttons only: 5 buttons of 20 with spacing 2
		// give 100 + 4*2 = 108, and 0 buttons give 0.
		float scrollHeight	= buttonHeight * buttonCount + Mathf.Max(0, buttonCount - 1) * buttonSpacing;
		float scrollWidth;
		// When the content is at least as tall as the view, a vertical scrollbar takes space, so
		// the buttons are narrowed by its width plus one pixel.
		if (scrollHeight >= drawRect.height) {
			scrollWidth = drawRect.width - GUI.skin.verticalScrollbar.fixedWidth - 1;
		}
		else {
			scrollWidth = drawRect.width;
		}
		scrollPosition = GUI.BeginScrollView(drawRect, scrollPosition, new Rect(0, 0, scrollWidth, scrollHeight));
			float buttonDepth = 0f;
			Color oldColor = GUI.color;
			for (int i = 0; i < buttonCount; i++) {
				Rect buttonRect = new Rect(0, buttonDepth, scrollWidth, buttonHeight);
				if (i == selectedIdx) {
					GUI.color = Color.green;
				}
				GUIContent content = getContentForIndex(i);
				if (GUI.Button (buttonRect, content)) {
					onButtonPressed(i);
				}
				if (i == selectedIdx) {
					GUI.color = oldColor;
				}
				
				buttonDepth += buttonHeight + buttonSpacing;
			}
		GUI.EndScrollView();
	}
}
