using System;
using UnityEngine;

public class DefaultSecurityMenu : ISelectEditable
{
	Action<ISelectEditable> changeSelectableCallback;
	
	LevelEditorGUI levelEditorGUI;
	
	public LevelEditorGUI LevelEditorGUI
	{
		get
		{
			return this.levelEditorGUI;
		}
		set
		{
			this.levelEditorGUI = value;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public void DrawEditableGUI(LevelEditor levelEditor)
	{
		GUI.Box(GUIRectTracker.Instance.CreateRect(0f,100f,300, Screen.height - 200), "Add Security");
		
		float buttonYPos = 120f;
		float buttonYGap = 5f;
		float buttonHeight = 40f;
		float xMargin = 5f;
		
		// Add guard
		if(GUI.Button(new Rect(xMargin, buttonYPos, 300 - xMargin * 2, buttonHeight), "Add Guard"))
		{	
			Guard gd = levelEditor.AddGuard();
			changeSelectableCallback(gd);
		}
		
		buttonYPos += buttonHeight + buttonYGap;
		
		// Add security camera
		if(GUI.Button(new Rect(xMargin, buttonYPos, 300 - xMargin * 2, buttonHeight), "Add Security Camera"))
		{	
			SecurityCamera sc = levelEditor.AddSecurityCamera();
			changeSelectableCallback(sc);
		}
		
		buttonYPos += buttonHeight + buttonYGap;
		
		// Add motion sensor
		if(GUI.Button(new Rect(xMargin, buttonYPos, 300 - xMargin * 2, buttonHeight), "Add Motion Sensor"))
		{	
			MotionSensor ms = levelEditor.AddMotionSensor();
			changeSelectableCallback(ms);
		}
		
		buttonYPos += buttonHeight + buttonYGap;
		
		// Add pressure sensor
		if(GUI.Button(new Rect(xMargin, buttonYPos, 300 - xMargin * 2, buttonHeight), "Add Pressure Sensor"))
		{	
			PressureSensor ps = levelEditor.AddPressureSensor();
			changeSelectableCallback(ps);
		}
		
		
		buttonYPos += buttonHeight + buttonYGap;
		
		// Full View button
		if( GUI.Button(new Rect(xMargin, buttonYPos, 300 - xMargin*2, buttonHeight), "Patrol View")) {
			SwitchToFullLevelView();
		}
	}
	
	/// <summary>
	/// Switch to the 2D-select by guard or level view
	/// </summary>
	void SwitchToFullLevelView()
	{
		// Disable the level editor so we don't get key commands that shouldn't be received
		this.levelEditorGUI.enabled = false;
		
		// Create new obj w/ FullLevelViewer component
		GameObject fullLevelViewerGameObj = new GameObject();
		fullLevelViewerGameObj.transform.parent = this.levelEditorGUI.transform.parent;
		
		FullLevelViewer fullLevelViewer = fullLevelViewerGameObj.AddComponent<FullLevelViewer>();
		fullLevelViewer.OnBackButtonPressed+= (flViewer) => {
			this.levelEditorGUI.enabled = true;
			
			// Destroy our flViewer gameobject
			if(fullLevelViewerGameObj != null)
			{
				fullLevelViewerGameObj.SetActiveRecursively(false);
				GameObject.Destroy(fullLevelViewerGameObj);
			}
		};
	}
	
	public void SetSelected (bool isSelected)
	{
		
	}
	
	public void SetChangeSelectedDelegate (System.Action<ISelectEditable> del)
	{
		this.changeSelectableCallback = del;
	}
	
}
