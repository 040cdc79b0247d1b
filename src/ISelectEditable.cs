/*
 * Contract for objects that draw editing GUI for a LevelEditor, track whether they are selected,
 * and accept a selection-change callback.
 */
using UnityEngine;
using System;

public interface ISelectEditable
{
	void DrawEditableGUI(LevelEditor levelEditor);
	void SetSelected(bool isSelected);
	void SetChangeSelectedDelegate(Action<ISelectEditable> del);
}
