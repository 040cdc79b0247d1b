/*
 * Draws a centred box with three tabs. Each tab swaps the body between a form for a new level, a
 * list of stored local levels, and an online view that draws nothing. The form and the list read
 * names and counts from LocalResourceManager and show them through ScrollingButtonList. Their
 * action buttons stay disabled until an item is picked. A click writes the choice to PlayerPrefs
 * and then loads the LevelEditor scene, so the values survive the scene change. The component
 * registers with GameManager for events only while it is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serves as a menu to create new or open preexisting levels
/// </summary>
public class DevLevelEditorMenuCreate : MonoBehaviour, IGMEventListener {
	/// <summary>
	/// EventFired compares incoming event types against this name.
	/// </summary>
	public const string XML_DOWNLOADED_EVENT = "xmlDownloadComplete";
	
	// ENUMS //
	///////////
	public enum DevLevelMode {
		CreateNewLevel	 = 0,
		LoadOnlineLevel  = 1,
		LoadLocalLevel	 = 2
	};
	
	// FIELDS //
	////////////
	// Editor Menu Fields
	public float boxWidth = 400;
	public float boxHeight = 300;
	public float widthBetweenElts = 4;
	public float heightBetweenElts = 4;
	public float eltHeight = 20;
	
	/// <summary>
	/// Picks which body OnGUI draws below the tabs, and it can be set in the inspector; tab clicks
	/// change it at runtime.
	/// </summary>
	public DevLevelMode currentLevelMode;
	
	// Create New Level Mode Fields
	private string levelName = "New Level";
	
	private int levelWidth = 16;
	private int levelHeight = 16;
	private NumberTextField txtLevelWidth;
	private NumberTextField txtLevelHeight;
	
	/// <summary>
	/// -1 means no tileset is chosen, which keeps "Create Level" disabled; the list's callback
	/// stores the clicked index here.
	/// </summary>
	private int tilesetSelectedIdx = -1;
	private Vector2 tilesetScroll = Vector2.zero;
	
	// Edit Local Level Mode Fields
	private int localLevelSelectedIdx = -1;
	private Vector2 localLevelScroll = Vector2.zero;
	
	
	// MONOBEHAVIOUR CALLSBACKS //
	//////////////////////////////
	void Start () {
		txtLevelWidth = new NumberTextField();
		txtLevelHeight = new NumberTextField();
	}
	
	void Update () {}
	
	/// <summary>
	/// Pairs with OnDisable so this listener is registered only while the component is active.
	/// </summary>
	void OnEnable() {
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	void OnDisable() {
		GameManager.DeregisterIGMEventListener(this);
	}
	
	void OnGUI () {
		
		// Centres the box on the screen; GUI.BeginGroup then makes every child rect relative to
		// its top-left corner.
		Rect drawRect = new Rect((Screen.width - boxWidth) / 2f, (Screen.height - boxHeight) / 2f, boxWidth, boxHeight);
		GUI.Box(drawRect, string.Empty);
		
		GUI.BeginGroup(drawRect);
		
		// Three equal tabs sit across the top row; the offset argument places each one at offset *
		// width.
		float tabButtonWidth = boxWidth / 3f;
		DrawTopTabButton(DevLevelMode.CreateNewLevel,	0,	tabButtonWidth,	"Create New");
		DrawTopTabButton(DevLevelMode.LoadLocalLevel,	1,	tabButtonWidth,	"Edit Local");
		DrawTopTabButton(DevLevelMode.LoadOnlineLevel,	2,	tabButtonWidth,	"Edit Online");
		
		switch (currentLevelMode) {
		case DevLevelMode.CreateNewLevel:
			OnGUICreateNewLevel(drawRect);
			break;
		case DevLevelMode.LoadLocalLevel:
			OnGUILoadLocalLevel(drawRect);
			break;
		case DevLevelMode.LoadOnlineLevel:
			OnGUILoadOnlineLevel(drawRect);
			break;
		}
		
		
		GUI.EndGroup();
	}
	
	   /////////////////////
	  // EDITOR DRAW FNS //
	 /////////////////////
	/// <summary>
	/// Helper method to draw the buttons in the top toolbar and highlight the currentl active one.
	/// </summary>
	/// <param name="mode">The DevLevelMode that this button will switch to.</param>
	/// <param name="offset">The multiplier that width should be multiplied by when drawing this button.</param>
	/// <param name="width">How wide this button should be drawn.</param>
	/// <param name="text">The text that this button should draw.</param>
	private void DrawTopTabButton(DevLevelMode mode, int offset, float width, string text) {
		
		// GUI.color is global state, so it is saved here and restored after the button; otherwise
		// the green tint would spread to every control drawn afterward.
		Color oldColor = GUI.color;
		if (currentLevelMode == mode) {
			GUI.color = Color.green;
		}
		
		if (GUI.Button(new Rect(offset * width, 0, width, eltHeight), text)) {
			// if button is pressed, switch modes
			currentLevelMode = mode;
		}
		GUI.color = oldColor;
	}
	
	   /////////////////////
	  // CREATE NEW MODE //
	 /////////////////////
	/// <summary>
	/// Draws the create new mode gui.
	/// </summary>
	/// <param name="drawRect">The rectangle in which drawing is allowed.</param>
	private void OnGUICreateNewLevel(Rect drawRect) {
		// With the defaults (box 400x300, gaps 4, rows 20), innerWidth is 392, the label column is
		// (392-4)/4 = 97 wide, and the field column is 392-97-4 = 291 wide and starts at x = 105.
		// The first row starts at y = 24, just below the tabs.
		float innerWidth = drawRect.width - 2 * widthBetweenElts;
		float drawDepth = heightBetweenElts + eltHeight;
		
		float innerLeftWidth = (innerWidth - widthBetweenElts) / 4;
		float innerRightWidth = innerWidth - innerLeftWidth - widthBetweenElts;
		
		// Level Name
		GUI.Label(new Rect(widthBetweenElts, drawDepth, innerLeftWidth, eltHeight), "Level Name:");
		levelName = GUI.TextField(new Rect(innerLeftWidth + widthBetweenElts * 2, drawDepth, innerRightWidth, eltHeight), levelName);
		
		drawDepth += eltHeight + heightBetweenElts;
		// Level Width
		GUI.Label(new Rect(widthBetweenElts, drawDepth, innerLeftWidth, eltHeight), "Level Width:");
		// The width is passed by ref, so the field can write an edited value straight back into
		// levelWidth, with the clamp limit set at 8 to 128.
		txtLevelWidth.Draw(new Rect(innerLeftWidth + widthBetweenElts * 2, drawDepth, innerRightWidth, eltHeight), ref levelWidth, NumberTextField.Clamp(8, 128));
		
		drawDepth += eltHeight + heightBetweenElts;
		// Level Height
		GUI.Label(new Rect(widthBetweenElts, drawDepth, innerLeftWidth, eltHeight), "Level Height:");
		txtLevelHeight.Draw(new Rect(innerLeftWidth + widthBetweenElts * 2, drawDepth, innerRightWidth, eltHeight), ref levelHeight, NumberTextField.Clamp(8, 128));
		
		drawDepth += eltHeight + heightBetweenElts;
		
		// The action button is pinned to the bottom of the box, at y = 300-20-4 = 276 with the
		// defaults.
		Rect buttonRect = new Rect(widthBetweenElts, drawRect.height - eltHeight - heightBetweenElts, innerWidth, eltHeight);
		
		// Tileset
		GUI.Label(new Rect(widthBetweenElts, drawDepth, innerLeftWidth, eltHeight), "Tileset:");
		// The tileset list fills the space between the last form row and the button: it starts at
		// y = 96 and is 276-96-4 = 176 tall with the defaults. Names are fetched by index only for
		// the rows that are drawn.
		ScrollingButtonList.Draw(
			new Rect(innerLeftWidth + widthBetweenElts * 2, drawDepth, innerRightWidth, buttonRect.y - drawDepth - heightBetweenElts),
			LocalResourceManager.Instance.TilesetCount,
			tilesetSelectedIdx,
			ref tilesetScroll,
			eltHeight,
			heightBetweenElts / 2,
			delegate(int buttonIdx) { tilesetSelectedIdx = buttonIdx; },
			delegate(int contentIdx) { return new GUIContent(LocalResourceManager.Instance.GetTilesetName(contentIdx)); });
		
		// "Create Level" Button
		bool oldEnable = GUI.enabled;
		// GUI.enabled is saved before this and restored after the button, so disabling the button
		// does not disable the controls that follow.
		if (tilesetSelectedIdx == -1) {
			GUI.enabled = false;
		}
		if (GUI.Button (buttonRect, "Create Level")) {
			// The editor scene gets its startup mode, name, size and tileset path through these
			// PlayerPrefs keys.
			PlayerPrefs.SetString("editorstartuptype", "createnew");
			PlayerPrefs.SetString("createlevel_name", levelName);
			PlayerPrefs.SetInt("createlevel_size", levelWidth);
			PlayerPrefs.SetInt("createlevel_height", levelHeight);
			PlayerPrefs.SetString("createlevel_tileset", LocalResourceManager.Instance.GetTilesetLocation(tilesetSelectedIdx));
			Application.LoadLevel("LevelEditor");
		}
		GUI.enabled = oldEnable;
	}
	
	   //////////////////////
	  // ONLINE EDIT MODE //
	 //////////////////////
	/// <summary>
	/// Draws the edit online levels mode.
	/// </summary>
	/// <param name="drawRect">The rectangle in which drawing is allowed.</param>
	private void OnGUILoadOnlineLevel(Rect drawRect) {
		
	}
	
	   /////////////////////
	  // LOCAL EDIT MODE //
	 /////////////////////
	/// <summary>
	/// Draws the local edit mode gui.
	/// </summary>
	/// <param name="drawRect">The rectangle in which drawing is allowed.</param>
	private void OnGUILoadLocalLevel(Rect drawRect) {
		float innerWidth = drawRect.width - 2 * widthBetweenElts;
		float drawDepth = heightBetweenElts + eltHeight;
		
		float innerLeftWidth = (innerWidth - widthBetweenElts) / 4;
		float innerRightWidth = innerWidth - innerLeftWidth - widthBetweenElts;
		
		// Local Level List
		Rect buttonRect = new Rect(widthBetweenElts, drawRect.height - eltHeight - heightBetweenElts, innerWidth, eltHeight);
		
		// Level
		GUI.Label(new Rect(widthBetweenElts, drawDepth, innerLeftWidth, eltHeight), "Level:");
		ScrollingButtonList.Draw(
			new Rect(innerLeftWidth + widthBetweenElts * 2, drawDepth, innerRightWidth, buttonRect.y - drawDepth - heightBetweenElts),
			LocalResourceManager.Instance.LevelCount,
			localLevelSelectedIdx,
			ref localLevelScroll,
			eltHeight,
			heightBetweenElts / 2,
			delegate(int buttonIdx) { localLevelSelectedIdx = buttonIdx; },
			delegate(int contentIdx) { return new GUIContent(LocalResourceManager.Instance.GetLevelName(contentIdx)); });
		
		// "Edit Level" Button
		bool oldEnable = GUI.enabled;
		// As in the create form, the button stays disabled until a level index is selected.
		if (localLevelSelectedIdx == -1) {
			GUI.enabled = false;
		}
		if (GUI.Button (buttonRect, "Edit Level")) {
			// A stored level is identified only by its index in LocalResourceManager's level list,
			// together with the "local" type.
			PlayerPrefs.SetString("loadexisting_leveltype", "local");
			PlayerPrefs.SetString("editorstartuptype", "loadexisting");
			PlayerPrefs.SetInt("loadexisting_levelid", localLevelSelectedIdx);
			Application.LoadLevel("LevelEditor");
		}
		GUI.enabled = oldEnable;
	}
	
	// IGMEVENTLISTENER //
	//////////////////////	
	public void EventFired(GMEvent e) {
		// Only the download-complete event counts, and only when it carries at least one argument.
		if (e.EventType.Equals(XML_DOWNLOADED_EVENT) && e.EventArgs.Length > 0) {
			
		}
	}
}
