/*
 * Draws the level editor's immediate-mode GUI, with one set of controls for each editing mode
 * (tiles, treasures, security, zones, system), and passes button presses to the LevelEditor on the
 * "_Managers" object. The mode buttons call ChangeMode, and OnGUI then hands drawing to the one
 * Draw_ method for the current mode. In tile mode, a touch-driven thumbnail scroller spans
 * EventFired, Update and DrawTileScroller. Drag events capture a finger, Update turns that
 * finger's movement into a per-frame velocity, and DrawTileScroller advances a state machine,
 * wraps the selected tile index and fires "SetTileType" events. Security editing works through a
 * single ISelectEditable selection that falls back to the default security menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// The LevelEditorGUI does two things: handles UI interaction, and manages the "modes" required to interrogate
// and alter the level in general.   This results in an unwield
public class LevelEditorGUI : MonoBehaviour, IGMEventListener
{
	/// <summary>
	/// Fallback selection for security mode. SetCurrentlySelectedObject substitutes it whenever the
	/// selection is set to null, so currentlySelectedEditableObject is never null after Awake.
	/// </summary>
	DefaultSecurityMenu defaultSecurityMenu = new DefaultSecurityMenu();

	// Tiles/Treasures/Security/Zones, as well as pull out save/load option & Play/Stop
	enum Mode { Tiles, Treasures, Security, Zones, System }
	Mode currentMode;
	
	// - Display the currently selected tileset as a series of horizontal buttons. Optionally, one could
	//   use 3D objects with AR, but I opted for 2D for simplicity.
	Tileset currentTileset;
	/// <summary>
	/// Index into the current tileset's thumbnails. It is kept in range with mod, so scrolling past
	/// either end wraps around.
	/// </summary>
	int selectedTileType = 0;			// tile within current tileset
	/// <summary>
	/// Idle does nothing, UserDragging follows the finger, VelocityDragging coasts with decaying
	/// speed, and ScrollingToNearest eases onto a whole slot.
	/// </summary>
	enum ScrollerState {Idle, UserDragging, ScrollingToTarget, ScrollingToNearest, VelocityDragging};
	/// <summary>
	/// Touch ID of the finger dragging the scroller, or -1 when there is none. EventFired sets and
	/// clears it, and Update reads it.
	/// </summary>
	int tileScrollerFingerID = -1;
	/// <summary>
	/// Bottom-left strip that drag starts are tested against. Screen.height is read once, when the
	/// component is constructed.
	/// </summary>
	Rect tileScrollerArea = new Rect(0f, Screen.height - 110, 330f, 110f);



	ScrollerState horizontalScrollerState;
			
	// Used to support touch-based scrolling of buttons.
	public float currentScrollingOffset = 0;
	/// <summary>
	/// Offset change per frame, measured in slots. Update sets it to the finger's horizontal
	/// movement divided by 400, so a 40-pixel move gives 0.1.
	/// </summary>
	float currentScrollingVelocity = 0f;
	/// <summary>
	/// Screen rects of the thumbnails from the last draw, in draw order, so index k shows tile
	/// selectedTileType + k - 1. EventFired hit-tests clicks against them.
	/// </summary>
	List<Rect> rectangleList = new List<Rect>();
	/// <summary>
	/// Stays true until a finger has been seen for one frame, so the first drag frame yields zero
	/// velocity instead of a jump from a stale oldMousePos.
	/// </summary>
	bool firstDragFrame = false;
	Vector2 oldMousePos;

	int targetTile = -1;


	TouchSelectionPlane touchSelectionPlane;


	
	// Level Manipulation
	LevelEditor levelEditor;	
	LevelPlayer levelPlayer;
	
	
	// Security
	ISelectEditable currentlySelectedEditableObject;
	
	// Camera Control
	EditorCamera editorCam;
	PlayerCamera playerCam;
	
	
	// Misc stuff
	float exitTimer;
	
	// Snapping fields
	bool snapToNearestNumber = false;

	// slightly goofy GUI selection fields
	Waypoint selectedWaypoint = null;	// In the case user has waypoint mode on, but no waypoint selected.
	SingleSelectScrollList waypointSelectionList = new SingleSelectScrollList(new Rect(0,0,0,0), 2f);

	/// <summary>
	/// Looks up collaborators by object name: both managers must sit on "_Managers" and both
	/// cameras on "_MainCamera".
	/// </summary>
	private void Awake() {
		GameManager.Instance.RegisterIGMEventListener(this);
		
		levelEditor = GameObject.Find("_Managers").GetComponent<LevelEditor>();
		levelPlayer = GameObject.Find("_Managers").GetComponent<LevelPlayer>();
		
		editorCam = GameObject.Find("_MainCamera").GetComponent<EditorCamera>();
		playerCam = GameObject.Find("_MainCamera").GetComponent<PlayerCamera>();
		
		// Can be null; Draw_Tiles then greys out the grid toggle.
		touchSelectionPlane = FindObjectOfType(typeof(TouchSelectionPlane)) as TouchSelectionPlane;
		defaultSecurityMenu.LevelEditorGUI = this;
		// Security mode starts with the default menu selected and wired to change the selection.
		SetCurrentlySelectedObject(defaultSecurityMenu);
	}


	private void Start() {
		currentScrollingOffset = 0f;
		currentMode = Mode.Tiles;	
	}
	
	/// <summary>
	/// Registers again whenever the component is re-enabled, as in SwitchToEditingMode, because
	/// OnDisable deregisters.
	/// </summary>
	void OnEnable() {
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	void OnDisable() {
		GameManager.DeregisterIGMEventListener(this);
	}
		
	
	/// <summary>
	/// Only samples the scroller finger here; DrawTileScroller applies the velocity during OnGUI.
	/// </summary>
	void Update() {
		switch (currentMode) {
			case Mode.Tiles:
				if (tileScrollerFingerID != -1) {	// if hovering over tile scroller
					Vector2 mousePos = TouchTracker.TouchPosition(tileScrollerFingerID);
					Vector2 mouseDelta = firstDragFrame ? Vector2.zero : (mousePos - oldMousePos);
					currentScrollingVelocity = mouseDelta.x / 400f;
					oldMousePos = mousePos;
					firstDragFrame = false;
				}
				else {
					firstDragFrame = true;
				}
				break;
				
			default:
				// Nada
				break;
		}
		
		// Clear out the Double-click feedback
		if (exitTimer >= 0f) {
			exitTimer -= Time.deltaTime;
			if (exitTimer < 0f) {
				exitTimer = 0f;
			}
		}
	}
	

	
	/// <summary>
	/// Double-tap apply is live only in tile mode, and multi-selection is switched off when leaving
	/// it. Every mode except Security resets the selection, which SetCurrentlySelectedObject
	/// replaces with the default security menu.
	/// </summary>
	void ChangeMode(Mode newMode) {
		currentMode = newMode;
		if (currentMode == Mode.Tiles) {
			levelEditor.doubleTapApply = true;
		}
		else {
			levelEditor.doubleTapApply = false;
			levelEditor.MultiSelectMode = false;
		}
		if (newMode != Mode.Security) {
			SetCurrentlySelectedObject(null);
		}
	}
	
	
	
	/// <summary>
	/// The tracker is told a new pass has begun before any rect is created or added through it.
	/// </summary>
	void OnGUI() {
		
		GUIRectTracker.Instance.NewFrameStarted();
		
		// Draw the mode selection buttons.  Style 'em with selected labels as needed.
		if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width/2-250, 0, 100, 40), "Tiles")) {
			ChangeMode(Mode.Tiles);
		}
		if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width/2-150, 0, 100, 40), "Treasures")) {
			ChangeMode(Mode.Treasures);
		}
		if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width/2-50, 0, 100, 40), "Security")) {
			ChangeMode(Mode.Security);
		}
		if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width/2+50, 0, 100, 40), "Zones")) {
			ChangeMode(Mode.Zones);
		}
		if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width/2+150, 0, 100, 40), "System")) {
			ChangeMode(Mode.System);
		}
		
		// The toggle is labelled with the projection it switches to, so an orthographic camera
		// shows "3D".
		if (editorCam.GetOrthographic()) {
			if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width-80, 10, 70, 70), "3D")) {
				editorCam.SetOrthographic(false);
			}
		}
		else {
			if (GUI.Button(GUIRectTracker.Instance.CreateRect(Screen.width-80, 10, 70, 70), "2D")) {
				editorCam.SetOrthographic(true);
			}
		}
		
		switch (currentMode) {
			case Mode.Tiles:
				Draw_Tiles();
				break;
			case Mode.Treasures:
				Draw_Treasures();
				break;
			case Mode.Security:
				Draw_Security();
				break;
			case Mode.Zones:
				Draw_Zones();
				break;
			case Mode.System:
				Draw_System();
				break;
			default:
				break;
		}
		
		// DEBUG FUN!
		GUI.Label(new Rect(10,10,150,25), levelEditor.GetLastSelectedX() + ", " + levelEditor.GetLastSelectedY());
	}
		
		
		
		
		
	void Draw_Tiles() {
		
		// The whole scroller strip is registered with the tracker, not just the individual
		// thumbnails.
		GUIRectTracker.Instance.AddRect(tileScrollerArea);
		DrawTileScroller();
		
		// Apply the selection
		Rect applyRect = GUIRectTracker.Instance.CreateRect(Screen.width-105, Screen.height - 80, 100, 75);
		if (GUI.Button(applyRect, "Apply")) {
			levelEditor.ApplySelectionToTile();
		}
		
		// Rotate the selection
		Rect cwButtonRect = GUIRectTracker.Instance.CreateRect(Screen.width-80, Screen.height - 140, 75, 50);
		if (GUI.Button(cwButtonRect, "CW ->")) {
			levelEditor.RotateSelectedTile(true /* ClockWise */);
		}
		Rect acwButtonRect = GUIRectTracker.Instance.CreateRect(Screen.width-160, Screen.height - 140, 75, 50);
		if (GUI.Button(acwButtonRect, "<- ACW")) {
			levelEditor.RotateSelectedTile(false /* ClockWise */);
		}
		
		// Clear the tile selection
		Rect clearSelectionRect = GUIRectTracker.Instance.CreateRect(Screen.width-310, Screen.height - 80, 100, 75);
		if (GUI.Button(clearSelectionRect, "Clear Selection")) {
			levelEditor.ClearAllSelectedTiles();
		}
		
		
		// Multi-selection toggle box and label
		GUI.enabled = levelEditor.MultiSelectMode;
		// GUI.enabled was just set from MultiSelectMode, so this button works only while
		// multi-selection is on.
		Rect autoWallRect = GUIRectTracker.Instance.CreateRect(Screen.width/2-100, Screen.height-75, 200, 30);
		if (GUI.Button(autoWallRect, "Wall Selected Tiles")) {
			levelEditor.AutoPlaceWalls();
		}
		GUI.enabled = true;
		
		GUI.Box(GUIRectTracker.Instance.CreateRect(Screen.width/2-150, Screen.height-40, 300, 40), string.Empty);
		
		Rect multiSelectBoxRect = GUIRectTracker.Instance.CreateRect(Screen.width/2-115, Screen.height-30, 140, 40);
		levelEditor.MultiSelectMode = GUI.Toggle(multiSelectBoxRect, levelEditor.MultiSelectMode, "Multi-selection");
		// The grid toggle is greyed out when Awake found no TouchSelectionPlane; otherwise it
		// reads and writes the plane's renderer visibility directly.
		GUI.enabled = (touchSelectionPlane != null);
		Rect baseGridActiveToggleRect = GUIRectTracker.Instance.CreateRect(Screen.width/2+35, Screen.height-30, 140, 40);
		bool showGrid = GUI.Toggle(baseGridActiveToggleRect, touchSelectionPlane != null && touchSelectionPlane.renderer.enabled, "Show grid");
		if (touchSelectionPlane != null) {
			touchSelectionPlane.renderer.enabled = showGrid;
		}
	}
	
	/// <summary>
	/// Runs once per OnGUI pass. It first advances the scroller state machine, then draws six
	/// thumbnails, from one left of the selected tile to four right, shrinking with distance.
	/// </summary>
	private void DrawTileScroller() {
		if (currentTileset == null) {
			Debug.Log("LevelEditorGUI: Current tileset = null");

			return;
		}
		int totalThumbnails = currentTileset.GetThumbnailCount();
		if (totalThumbnails <= 0) {
			Debug.Log("LevelEditorGUI: Thumbnail count = 0");
			return;
		}
		
		// Only its xMin is used, as the starting x; the loop replaces the rect.
		Rect pipRect = GUIRectTracker.Instance.CreateRect(5, Screen.height-105, 100, 100);
		
		// Update internal state of the scroller
		switch (horizontalScrollerState) {

			case ScrollerState.Idle:
				break;			
			case ScrollerState.UserDragging:		// slight kludge, but handle user dragging here
				// The velocity comes from Update while the finger is down.
				currentScrollingOffset += currentScrollingVelocity;
				UpdateSelectedTile(totalThumbnails);
				break;
			case ScrollerState.ScrollingToNearest:
				// Moves one third of the way to the nearest whole slot on each pass. Example: an
				// offset of 0.3 goes to 0.2, then 0.133, and so on until it is 0.01 or less; an
				// offset of 0.7 goes to 0.8, then 0.867, and so on until it is 0.99 or more.
				currentScrollingOffset = (Mathf.Round(currentScrollingOffset) + 2f*currentScrollingOffset) / 3f;
				
				if (currentScrollingOffset <= 0.01f) {
					currentScrollingOffset = 0f;
					// SetTileType is fired even when the index is unchanged, announcing the
					// settled choice.
					selectedTileType = mod(selectedTileType, totalThumbnails);
					GMEvent newEvent = new GMEvent("SetTileType", selectedTileType);
					GameManager.Instance.FireEvent(newEvent);
					horizontalScrollerState = ScrollerState.Idle;

				}
				else if (currentScrollingOffset >= 0.99f) {
					// Settling a full slot to the right means the previous tile now sits in the
					// centre, so the index steps back by one.
					currentScrollingOffset = 0f;
					selectedTileType = mod(selectedTileType-1, totalThumbnails);
					horizontalScrollerState = ScrollerState.Idle;
					GMEvent newEvent = new GMEvent("SetTileType", selectedTileType);
					GameManager.Instance.FireEvent(newEvent);
				}
				break;
			case ScrollerState.ScrollingToTarget:
			
				break;
			// Coasting after release: speed drops by 10% per pass, so 0.1 falls below 0.01 after
			// 22 passes, and the strip then eases onto the nearest slot.
			case ScrollerState.VelocityDragging:
				currentScrollingOffset += currentScrollingVelocity;
				currentScrollingVelocity *= 0.9f;
				UpdateSelectedTile(totalThumbnails);
				if (Mathf.Abs(currentScrollingVelocity) < 0.01f) {
					horizontalScrollerState = ScrollerState.ScrollingToNearest;
					currentScrollingVelocity = 0f;
				}
				break;
			default:
				break;
		}
		
		// To support button clicking
		rectangleList.Clear();
		
		// rectangleList is rebuilt below in draw order, so index 0 is the tile left of the
		// selection.
		float tileDrawX = pipRect.xMin;
		float tileDrawY = (Screen.height - 110);
		// i is the slot relative to the selected tile, from -1 to 4. normScale = 1 - |offset + i|
		// / 5, so at offset 0 the sizes are 80, 100, 80, 60, 40 and 20 pixels.
		for (int i = -1; i < 5; i++) {
			float x = currentScrollingOffset + i;
			float normScale = 1f - Mathf.Abs(x) / 5f;
			int tileToDraw = mod(selectedTileType + i, totalThumbnails);
			Texture tex = currentTileset.GetThumbnail(tileToDraw);
			if (i < 0) {
				// The leftmost tile is placed from the offset instead of the running x. At offset
				// 0 it starts at -80, partly off screen, and slides in as the offset grows.
				tileDrawX = (i + currentScrollingOffset) * ((normScale * 100f) + 5f) + 5f;
			}
			else if (i == 0 || i==1) {
				// Adds an extra 5-pixel gap on both sides of the selected tile.
				tileDrawX += 5;
			}
			// Y is pushed down by the size lost to scaling, so the bottom edges of all thumbnails
			// line up.
			pipRect = GUIRectTracker.Instance.CreateRect(tileDrawX, tileDrawY + ((1f - normScale) * 100f), normScale * 100f, normScale * 100f);
			
			// The selected tile gets a box 5 pixels larger on each side, drawn before the texture
			// so it sits behind it.
			if (i==0) {
				GUI.Box(new Rect(
					pipRect.x - 5f,
					pipRect.y - 5f,
					pipRect.width + 10f,
					pipRect.height + 10f), string.Empty);
				// Draw a box behind it
			}
			
			rectangleList.Add(pipRect);
			tileDrawX += (normScale * 100f) + 5f;
			GUI.DrawTexture(pipRect, tex);
		}
	}
	
	
	// Only used in tile selection mode.
	void UpdateSelectedTile(int totalThumbnails) {
		// An offset at or above 1 means the strip moved a whole slot right, bringing the previous
		// tile to the centre; an offset below 0 brings in the next tile. Each step moves the
		// offset one slot back toward [0, 1) and fires SetTileType.
		if (currentScrollingOffset >= 1f) {
			currentScrollingOffset--;
			selectedTileType = mod(selectedTileType-1, totalThumbnails);
			GMEvent newEvent = new GMEvent("SetTileType", selectedTileType);
			GameManager.Instance.FireEvent(newEvent);
		}
		else if (currentScrollingOffset < 0f) {
			currentScrollingOffset++;
			selectedTileType = mod(selectedTileType+1, totalThumbnails);
			GMEvent newEvent = new GMEvent("SetTileType", selectedTileType);
			GameManager.Instance.FireEvent(newEvent);
		}
	}
	
	
	// Helpfully "not" given by the mighty .NET architecture.
	int mod(int x, int m) {
	    // C# % keeps the sign of the dividend, so -1 % 5 is -1, and adding m gives 4. m must be
	    // non-zero, or % throws DivideByZeroException.
	    int r = x%m;
	    return r<0 ? r+m : r;
	}
	
		
	/// <summary>
	/// One button toggles between adding and removing a treasure on the selected tile, with its
	/// label chosen from the current state.
	/// </summary>
	void Draw_Treasures() {
		Rect setApplicatorRect = GUIRectTracker.Instance.CreateRect(Screen.width-105, Screen.height - 80, 100, 75);
		bool alreadyHaveTreasure = levelEditor.TreasureOnSelectedTile();
		if (GUI.Button(setApplicatorRect, (alreadyHaveTreasure ? "Remove Treasure" : "Add Treasure"))) {
			if (alreadyHaveTreasure) {
				levelEditor.RemoveTreasure();
			}
			else {
				Treasure newTreasure = levelEditor.AddTreasure();
			}
		}
	}
	
	
	/// <summary>
	/// While the default menu is showing, selecting a tile with an obstacle hands the selection to
	/// that obstacle. Once another object is selected, tile changes no longer switch it here.
	/// </summary>
	void Draw_Security() {
		Security security = levelEditor.ObstacleOnSelectedTile();
		
		if (currentlySelectedEditableObject == defaultSecurityMenu && security) {
			SetCurrentlySelectedObject((ISelectEditable)security);
		}
		
		if (currentlySelectedEditableObject != null) {
			// Drawing is delegated to the selected object, which can change the selection through
			// the delegate set in SetCurrentlySelectedObject.
			currentlySelectedEditableObject.DrawEditableGUI(levelEditor);
		}
	}
	
	
	/// <summary>
	/// The end zone is a toggle on the selected tile, as treasures are; the start zone button only
	/// sets.
	/// </summary>
	void Draw_Zones() {
		Rect endZoneDesignatorRect = GUIRectTracker.Instance.CreateRect(Screen.width-105, Screen.height - 80, 100, 75);
		bool alreadyHaveEndZone = levelEditor.EndZoneOnSelectedTile();
		if (GUI.Button(endZoneDesignatorRect, (alreadyHaveEndZone ? "Remove End Zone" : "Add End Zone"))) {
			if (alreadyHaveEndZone) {
				levelEditor.RemoveEndZone();
			}
			else {
				levelEditor.AddEndZone();
			}
		}
		Rect startZoneDesignatorRect = GUIRectTracker.Instance.CreateRect(Screen.width-210, Screen.height - 80, 100, 75);
		if (GUI.Button(startZoneDesignatorRect, "Set Start Zone")) {
			levelEditor.SetStartZone();
		}
	}
	
	
	/// <summary>
	/// Saves and restores GUI.enabled so that greying out Test leaves the caller's state intact.
	/// Rects inside the group are relative to the centred 400 by 600 box.
	/// </summary>
	void Draw_System() {
		bool wasEnabled = GUI.enabled;
		
		Rect boxRect = GUIRectTracker.Instance.CreateRect(Screen.width/2-200, Screen.height/2-285, 400, 600);
		GUI.Box(boxRect, string.Empty);
		
		GUI.BeginGroup(boxRect);
			// Local save is offered only when the resource manager reports it available.
			if (LocalResourceManager.Instance.LocalSaveAvailable) {
				Rect saveRect = new Rect(5, 200, 390, 40);
				if (GUI.Button(saveRect, "Save Local")) {
					levelEditor.SaveLevelLocal();
				}
			}
			
			Rect onlineSaveRect = new Rect(5, 250, 390, 40);
			if (GUI.Button(onlineSaveRect, "Save Online")) {
				levelEditor.SaveLevelRemote();
			}
			
			Rect playLevelRect = new Rect(5, 450, 390, 40);
			GUI.enabled = wasEnabled && levelEditor.TiledLevel.IsPlayableLevel();
			if (GUI.Button(playLevelRect, "Test")) {
				PreviewLevelInPlayer();
			}
			GUI.enabled = wasEnabled;
			
			
			Rect exitRect = new Rect(5, 555, 390, 40);
			// Exit needs two taps within one second. The first sets exitTimer to 1, which Update
			// counts down, and the label asks for confirmation until the timer reaches zero.
			string exitButtonLabel = (exitTimer > 0f) ? "Are you sure? Tap again." : "Exit";
			if (GUI.Button(exitRect, exitButtonLabel)) {
				if (exitTimer <= 0f) {
					exitTimer = 1.0f;	// reset, expires, listen for double tap
				}
				else {
					Application.LoadLevel("MenuExperiment");
				}
			}

	
		GUI.EndGroup();
		
	}
	
	/// <summary>
	/// Tileset events are handled in every mode; drag and click events only in tile mode.
	/// </summary>
	public void EventFired(GMEvent e) {
		if (e.EventType.Equals("TilesetDownloadComplete") && e.EventArgs.Length == 1) {
			currentTileset = (Tileset) e.EventArgs[0];
		}
		else if (e.EventType.Equals("TilesetCleared")) {
			currentTileset = null;
			// Old thumbnail rects are dropped, so a click finds no rects until a new tileset is
			// drawn.
			rectangleList.Clear();
		}
		else if (e.EventType.Equals("TileTypeChanged") && e.EventArgs.Length == 1) {
			
		}
		
		
		// If we're in tile mode
		if (currentMode == Mode.Tiles) {		
			
			if (e.EventType.Equals("touchTrackerDragStarted") && e.EventArgs.Length == 1) {
				// Only drags that start inside the scroller strip capture the finger.
				if (tileScrollerArea.Contains(TouchTracker.TouchPosition((int) e.EventArgs[0]))) {
					tileScrollerFingerID = (int) e.EventArgs[0];
					horizontalScrollerState = ScrollerState.UserDragging;
				}
			}
			else if (e.EventType.Equals("touchTrackerDragEnded") && e.EventArgs.Length == 1) {
				// On release, the last velocity from Update carries on as coasting.
				if (tileScrollerFingerID != -1) {
					tileScrollerFingerID = -1;
					horizontalScrollerState = ScrollerState.VelocityDragging;
				}
			}
			else if (e.EventType.Equals("touchTrackerClicked") && e.EventArgs.Length == 1) {
				
				// Index i of the clicked rect maps to tile selectedTileType + i - 1. Tapping the
				// centred tile applies it; tapping any other tile selects it.
				for (int i = 0; i < rectangleList.Count; i++) {
					Rect rect = rectangleList[i];
					if (rect.Contains(TouchTracker.TouchPosition((int)e.EventArgs[0]))) {
						int newTileType = mod(selectedTileType + i - 1, currentTileset.GetThumbnailCount());
						if (newTileType == selectedTileType) {
							levelEditor.ApplySelectionToTile();
						}
						else {
							selectedTileType = newTileType;
							GMEvent newEvent = new GMEvent("SetTileType", selectedTileType);
							GameManager.Instance.FireEvent(newEvent);
						}
						
					}
				}
			}
		}		
	}
	
	// This handles the 2D gui for the guard military path
	void DrawGuardPathGUI() {
	}
	
	
	/// <summary>
	/// Flips y, because screen coordinates start at the bottom and GUI coordinates at the top.
	/// </summary>
	Vector3 MouseToGUISpace(Vector3 inPos) {
		return new Vector3(inPos.x, Screen.height - inPos.y, inPos.z);
	}
	

	

	
	
	/// <summary>
	/// Saves a preview copy first, then records in PlayerPrefs that the player scene is opened from
	/// the editor and where the preview file is, and only then loads that scene.
	/// </summary>
	void PreviewLevelInPlayer() {
		levelEditor.SaveLevelLocalAsPreview();
		
		PlayerPrefs.SetInt("editor_preview", 1);
		PlayerPrefs.SetString(
			"selected_level_data_path",
			LocalResourceManager.Instance.GetFullLevelSavePath("_Preview_")
			);
		Application.LoadLevel("LevelPlayer_Promo");
	}
	
	
	void SwitchToPlayingMode() {
		// This actually doesn't help, because then we're relying on level based keys being synced
		// to local, and vice-versa.
		Debug.LogError("LevelEditorGUI: SwitchToPlayingMode currently disabled in favor of LoadLevelInPlayer.");
	}

	
	/// <summary>
	/// Removes the player object, then restores editing.
	/// </summary>
	void OnLevelComplete() {
		Destroy(GameObject.Find("Player"));
		
		SwitchToEditingMode();
	}
	
	/// <summary>
	/// Undoes play mode: drops the completion callback, destroys the player's level, reactivates
	/// the editor's level and makes it current in GameManager, then swaps the cameras and
	/// components back. Enabling this component runs OnEnable, which re-registers the listener.
	/// </summary>
	void SwitchToEditingMode() {
		levelPlayer.OnLevelComplete = null;
		Destroy(levelPlayer.TiledLevel.gameObject);
		
		levelEditor.TiledLevel.gameObject.SetActiveRecursively(true);
		GameManager.Instance.SetCurrentTiledLevel(levelEditor.TiledLevel);

		touchSelectionPlane.gameObject.SetActiveRecursively(true);
		editorCam.enabled = true;
		playerCam.enabled = false;
		editorCam.ResetCamera();
		levelEditor.enabled = true;
		levelPlayer.enabled = false;
		levelEditor.SetActiveTileSelections(true);
		this.enabled = true;
	}
	
	
	/// <summary>
	/// The old object is deselected and its delegate cleared, so it can no longer redirect the
	/// selection. Null is replaced by the default menu, and the new object receives this method as
	/// its delegate, letting it hand the selection to another object.
	/// </summary>
	void SetCurrentlySelectedObject(ISelectEditable selectable) {
		if (currentlySelectedEditableObject != null) {
			currentlySelectedEditableObject.SetSelected(false);
			currentlySelectedEditableObject.SetChangeSelectedDelegate(null);
		}
		currentlySelectedEditableObject = selectable;
		if (currentlySelectedEditableObject == null) {
			currentlySelectedEditableObject = defaultSecurityMenu;
		}
		currentlySelectedEditableObject.SetSelected(true);
		currentlySelectedEditableObject.SetChangeSelectedDelegate(SetCurrentlySelectedObject);
	}
	
}
