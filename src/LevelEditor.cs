/*
 * Runs an in-game tile level editor: it builds or loads a level at startup, keeps a set of
 * selected tiles with a marker object on each, and lets keys, GUI calls and touch or mouse events
 * change those tiles. Touch and mouse input arrives through GameManager events in EventFired,
 * which turn taps into tile selections and drags or pinches into camera motion; Update then moves
 * the camera each frame. Per-tile edits go through TiledLevel, either to every selected tile
 * (type, orientation) or to the first selected tile (treasure, zones, obstacles). selectedTiles
 * and tileToSelection must change together so each selected tile has exactly one marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelEditor : MonoBehaviour, IGMEventListener
{
    /// <summary>
    /// Instantiated once per selected tile as its visible marker, parented under
    /// selectionTileObjRoot.
    /// </summary>
    public GameObject selectorPrefab = null;
    /// <summary>
    /// When true, tapping the tile that is already selected (single-selection mode) applies
    /// nextTileType to it.
    /// </summary>
    public bool doubleTapApply = false;

    private TiledLevel tiledLevel;

    /// <summary>
    /// Order matters: the last entry survives a switch back to single selection, and index 0 is the
    /// tile used by every single-tile placement method below.
    /// </summary>
    private List<Tile> selectedTiles = new List<Tile>();
    /// <summary>
    /// Maps each selected tile to its marker object; its keys must match selectedTiles.
    /// </summary>
    private Dictionary<Tile, GameObject> tileToSelection = new Dictionary<Tile, GameObject>();
    /// <summary>
    /// Common parent of all markers, so SetActiveTileSelections can show or hide them together.
    /// </summary>
    private GameObject selectionTileObjRoot;

    /// <summary>
    /// Set only by the position-based SelectTile; stays -1 when that search found no tile.
    /// </summary>
    private int lastSelectedX;
    private int lastSelectedY;

    /// <summary>
    /// Index into the level tileset applied by Space and ApplySelectionToTile; NextTileType and
    /// PrevTileType keep it in range, SetTileType does not.
    /// </summary>
    private int nextTileType = 0;
    /// <summary>
    /// Updated by every rotation, so later type changes reuse the last orientation chosen.
    /// </summary>
    private TileOrientation nextTileOrientation = TileOrientation.North;

    private EditorCamera editorCamera;
    private GameObject touchSelectionPlane;
    private Vector3 oldMousePos = Vector3.zero;
    
    /// <summary>
    /// -1 means no scene drag; TouchTracker.LEFT_MOUSE_BUTTON means the mouse is dragging, any
    /// other value is a touch id.
    /// </summary>
    private int sceneDragFingerId = -1;
    /// <summary>
    /// Makes the first drag frame produce no movement, since oldMousePos still holds the position
    /// from an earlier drag.
    /// </summary>
    bool firstDragFrame = true;
    /// <summary>
    /// Kept between frames so the camera keeps gliding after a drag ends.
    /// </summary>
    Vector3 moveInput = Vector3.zero;
    
    private bool pinchingCam = false;
    
    private enum LevelEditorMode { SingleSelection, MultiSelection };
    private LevelEditorMode state = LevelEditorMode.SingleSelection;

    public TiledLevel CurrentLevel
    {
        get { return tiledLevel; }
    }

    /// <summary>
    /// Switching to single selection does not trim the selection here; Update does that on the next
    /// frame.
    /// </summary>
    public bool MultiSelectMode
    {
        get { return state == LevelEditorMode.MultiSelection; }
        set { state = value ? LevelEditorMode.MultiSelection : LevelEditorMode.SingleSelection; }
    }

    /// <summary>
    /// Same field as CurrentLevel; replacing it leaves existing selections pointing at the old
    /// level's tiles.
    /// </summary>
    public TiledLevel TiledLevel
    {
        get { return tiledLevel; }
        set { tiledLevel = value; }
    }
    
    private void Awake()
    {
        touchSelectionPlane = new GameObject("TouchSelectionPlane");
        touchSelectionPlane.AddComponent<TouchSelectionPlane>();
        // Registers itself globally; OnDestroy undoes this only if no other editor has taken the
        // slot.
        GameManager.Instance.ActiveLevelEditor = this;
        MusicManager.Instance.FadeToMusic("Impact Andante", 1f);
    }

    void Start()
    {
        GameManager.Instance.RegisterIGMEventListener(this);

        // Startup mode comes from PlayerPrefs written by whatever screen opened the editor:
        // "createnew" builds a blank grid, anything else tries to load a level.
        bool createNew = false;
        if (PlayerPrefs.HasKey("editorstartuptype") && PlayerPrefs.GetString("editorstartuptype") == "createnew")
        {
            createNew = true;
        }

        GameObject levelRoot = new GameObject("LevelRoot");
        levelRoot.transform.position = Vector3.zero;
        tiledLevel = levelRoot.AddComponent<TiledLevel>();

        selectionTileObjRoot = new GameObject("SelectionTiles");

        if (createNew)
        {
            string createTitle = "Unnamed";
            if (PlayerPrefs.HasKey("createlevel_name"))
            {
                createTitle = PlayerPrefs.GetString("createlevel_name");
            }
            tiledLevel.title = createTitle;
            
            if (PlayerPrefs.HasKey("createlevel_tileset"))
            {
                tiledLevel.tilesetLocation = PlayerPrefs.GetString("createlevel_tileset");
            }

            // Defaults give a 32 by 32 grid; if only createlevel_size is stored, height follows
            // it, so size 20 gives 20 by 20.
            int createSize = 32;
            if (PlayerPrefs.HasKey("createlevel_size"))
            {
                createSize = PlayerPrefs.GetInt("createlevel_size");
            }

            int createHeight = createSize;
            if (PlayerPrefs.HasKey("createlevel_height"))
            {
                createHeight = PlayerPrefs.GetInt("createlevel_height");
            }

            ResizeLevel(createSize, createHeight);
        }
        else
        {
            // A level id below zero, or no stored id, falls through to the fallback branch further
            // down.
            int toLoad = -1;
            if (PlayerPrefs.HasKey("loadexisting_levelid"))
            {
                toLoad = PlayerPrefs.GetInt("loadexisting_levelid");
            }

            if (toLoad >= 0)
            {
                // A missing leveltype key counts as local; any stored value other than "local"
                // loads from the server.
                bool loadLocal = true;
                if (PlayerPrefs.HasKey("loadexisting_leveltype"))
                {
                    loadLocal = PlayerPrefs.GetString("loadexisting_leveltype") == "local";
                }

                if (loadLocal)
                {
                    // from local files...
                    tiledLevel.BeginLoadFromFile(LocalResourceManager.Instance.GetLevelFile(toLoad));
                }
                else
                {
                    // from server...
                    string fileUrl = "http://www.levelserver.example/webassets/levels/" + toLoad + ".level";
                    // The URL is built only from the numeric id, so id 7 requests the file named
                    // 7.level.
                    tiledLevel.BeginLoadFromURL(fileUrl);
                }
            }
            else
            {
                // for now, just make the villains lair level...
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    tiledLevel.tilesetLocation = "tilesets/villainsLair";
                    ResizeLevel(32, 32);
                }
                else
                {
                    Application.LoadLevel("MainMenu");
                    print("No level selected to load.");
                }
            }
        }

        // Prefers an existing EditorCamera, then attaches one to the main camera, and only as a
        // last resort creates a new camera object.
        editorCamera = FindObjectOfType(typeof(EditorCamera)) as EditorCamera;
        if (editorCamera == null)
        {
            if (Camera.main != null)
            {
                editorCamera = Camera.main.gameObject.AddComponent("EditorCamera") as EditorCamera;
            }
            else
            {
                GameObject camera = new GameObject("EditorCamera");
                camera.AddComponent("Camera");
                editorCamera = camera.AddComponent("EditorCamera") as EditorCamera;
            }
        }

        // Gives the editor an initial marker at the origin when that tile exists; if the grid has
        // no tile there yet, nothing is selected.
        SelectTile(0, 0);
    }

    private void OnEnable()
    {
        // Paired with OnDisable so a disabled editor stops receiving GameManager events and gets
        // them back when re-enabled.
        GameManager.Instance.RegisterIGMEventListener(this);
    }

    private void OnDisable()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    private void OnDestroy()
    {
        // Checks identity first so destroying an old editor does not clear a newer one that has
        // already registered.
        if (GameManager.Instance.ActiveLevelEditor == this)
            GameManager.Instance.ActiveLevelEditor = null;
    }

    void Update()
    {
        // Restores the single-selection rule after MultiSelectMode is turned off, keeping only the
        // most recently added tile.
        if (!MultiSelectMode && selectedTiles.Count > 1)
        {
            ClearAllButLastTile();
        }

        if (pinchingCam)
        {
            // Moves along the view direction by a tenth of the pinch distance change, so spreading
            // fingers by 30 units moves the camera 3 units forward.
            editorCamera.transform.position += editorCamera.transform.forward * TouchTracker.Instance.DeltaPinchDistance * 0.1f;
        }

        // Scroll moves the camera vertically, then height is clamped to 5..15; a scroll axis of
        // 0.1 at 0.02 s per frame gives 0.1 * 300 * 0.02 = 0.6 units downward.
        float moveVertAmount = -Input.GetAxis("Mouse ScrollWheel") * 300f * Time.deltaTime;
        editorCamera.transform.position += new Vector3(0f, moveVertAmount, 0f);
        if (editorCamera.transform.position.y < 5f)
        {
            editorCamera.transform.position = new Vector3(editorCamera.transform.position.x, 5f, editorCamera.transform.position.z);
        }
        else if (editorCamera.transform.position.y > 15f)
        {
            editorCamera.transform.position = new Vector3(editorCamera.transform.position.x, 15f, editorCamera.transform.position.z);
        }

        // Space applies the current nextTileType; the number keys below apply a type directly
        // without changing nextTileType.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetSelectedTileType(nextTileType);
        }
        // Keys 1 to 9 pick tile indices 0 to 8 and key 0 picks index 9; indices outside the
        // tileset are ignored by SetSelectedTileType.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SetSelectedTileType(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SetSelectedTileType(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SetSelectedTileType(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SetSelectedTileType(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            SetSelectedTileType(4);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            SetSelectedTileType(5);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            SetSelectedTileType(6);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            SetSelectedTileType(7);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            SetSelectedTileType(8);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            SetSelectedTileType(9);
        }
        // Brackets cycle nextTileType and announce it through a TileTypeChanged event.
        if (Input.GetKeyDown(KeyCode.LeftBracket))
        {
            PrevTileType();
        }
        else if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            NextTileType();
        }

        if (sceneDragFingerId >= 0)
        {
            // The mouse button id reads the cursor; any other id reads that touch's screen
            // position.
            Vector3 pos = (sceneDragFingerId == TouchTracker.LEFT_MOUSE_BUTTON) ? Input.mousePosition : (Vector3)TouchTracker.TouchById(sceneDragFingerId).position;
            if (firstDragFrame)
                moveInput = Vector3.zero;
            else
                moveInput = pos - oldMousePos;

            // Screen vertical movement becomes world z so a drag pans the camera over the ground
            // plane, with no height change.
            moveInput.z = moveInput.y;
            moveInput.y = 0f;
            oldMousePos = pos;
            firstDragFrame = false;
        }
        else
        {
            // After release the glide decays each frame; at 0.02 s per frame the factor is 1 -
            // 0.16 = 0.84, and at 0.125 s or longer it drops to zero at once.
            moveInput *= Mathf.Max(0f, (1f - 8f * Time.deltaTime));
            firstDragFrame = true;
        }

        // Subtracting the screen delta moves the camera opposite the drag, so the scene follows
        // the finger; a 50 pixel drag right moves the camera 0.5 units left.
        editorCamera.transform.position -= moveInput / 100f;
    }

    /// <summary>
    /// Requires a non-empty selection whose last tile has a marker; every other marker is destroyed
    /// and both collections are rebuilt with only that tile.
    /// </summary>
    private void ClearAllButLastTile()
    {
        Tile keeper = selectedTiles[selectedTiles.Count - 1];
        GameObject keeperObj = tileToSelection[keeper];
        selectedTiles.Clear();

        foreach (GameObject obj in tileToSelection.Values)
        {
            if (obj != keeperObj)
                Destroy(obj);
        }

        tileToSelection.Clear();

        selectedTiles.Add(keeper);
        tileToSelection.Add(selectedTiles[0], keeperObj);
    }

    /// <summary>
    /// Destroys every marker and empties both collections, leaving no selection at all.
    /// </summary>
    public void ClearAllSelectedTiles()
    {
        selectedTiles.Clear();

        foreach (GameObject obj in tileToSelection.Values)
        {
            Destroy(obj);
        }

        tileToSelection.Clear();
    }

    /// <summary>
    /// Picks wall pieces from which selected neighbours each selected tile has, so a selected run
    /// of tiles becomes a connected wall.
    /// </summary>
    public void AutoPlaceWalls()
    {
        // A set makes each neighbour lookup constant time instead of scanning the list.
        HashSet<Tile> selectedSet = new HashSet<Tile>();
        foreach (Tile t in selectedTiles)
        {
            selectedSet.Add(t);
        }

        foreach (Tile t in selectedTiles)
        {
            print(t);
            string dirsNeeded = string.Empty;

            // Letters are added in N, S, E, W order for neighbours at y+1, y-1, x+1 and x-1; a
            // tile with selected tiles north and west yields "NW".
            if (t.y < tiledLevel.LevelDepth && selectedSet.Contains(tiledLevel.GetTile(t.x, t.y + 1))) dirsNeeded += "N";
            if (t.y > 0 && selectedSet.Contains(tiledLevel.GetTile(t.x, t.y - 1))) dirsNeeded += "S";
            if (t.x < tiledLevel.LevelWidth && selectedSet.Contains(tiledLevel.GetTile(t.x + 1, t.y))) dirsNeeded += "E";
            if (t.x > 0 && selectedSet.Contains(tiledLevel.GetTile(t.x - 1, t.y))) dirsNeeded += "W";

            TileOrientation tileOrientation = TileOrientation.North;
            // The tileset maps the letter pattern to a tile name and orientation; when it returns
            // null the tile is left unchanged.
            string tileName = tiledLevel.LevelTileset.GetTileByDirectionsNeeded(dirsNeeded, out tileOrientation);
            print("dirsNeeded = " + dirsNeeded + ", tileName = " + tileName);
            if (tileName != null)
            {
                tiledLevel.SetTileType(t, tileName);
                tiledLevel.SetTileOrientation(t, tileOrientation);
            }
        }
    }

    public void EventFired(GMEvent e)
    {
        switch (e.EventType)
        {
            // A tap selects the nearest tile to where the screen ray meets the touch selection
            // plane, up to 100 units away.
            case "touchTrackerClicked":
                // Prevent action if we've clicked over the GUI
                if (!GUIRectTracker.Instance.IsOverGUI(MouseToGUISpace(Input.mousePosition)))
                {
                    int fingerId = (int)e.EventArgs[0];
                    
                    Vector2 fingerPos = (fingerId == TouchTracker.LEFT_MOUSE_BUTTON) ? (Vector2)Input.mousePosition : TouchTracker.TouchById(fingerId).position;
                    Ray guiRay = editorCamera.camera.ScreenPointToRay(fingerPos);
                    RaycastHit hit;
                    bool hitSelector = touchSelectionPlane.collider.Raycast(guiRay, out hit, 100f);

                    // SelectTile returns true only when the tapped tile was already the single
                    // selection, so with doubleTapApply a second tap on the same tile applies the
                    // current type.
                    if (hitSelector && SelectTile(hit.point))
                    {
                        if (doubleTapApply)
                        {
                            ApplySelectionToTile();
                        }
                    }
                }

                break;
            case "touchTrackerDragStarted":
                int dragFingerId = (int)e.EventArgs[0];

                // A drag starting over GUI is not tracked as a scene drag, but the camera's target
                // tile below is still set to coordinates outside the grid.
                if (!GUIRectTracker.Instance.IsOverGUI(TouchTracker.TouchPosition(dragFingerId)))
                    sceneDragFingerId = dragFingerId;

                editorCamera.SetTargetTile(-1, -1);
                break;
            case "touchTrackerDragEnded":
                sceneDragFingerId = -1;
                break;
            case "touchTrackerPinchStarted":
                pinchingCam = true;
                break;
            case "touchTrackerPinchEnded":
                pinchingCam = false;
                break;
        }

        // Only the one-argument form is honoured; the value is cast to int and stored as
        // nextTileType.
        if (e.EventType.Equals("SetTileType") && e.EventArgs.Length == 1)
        {
            SetTileType((int)e.EventArgs[0]);
        }

        if (e.EventType == "LevelLoadCompleted")
        {
            editorCamera.SetTargetTile(0, 0);
        }
    }

    /// <summary>
    /// Returns true only in single-selection mode when the tile is already selected; every other
    /// case, including out-of-range or missing tiles, returns false.
    /// </summary>
    private bool SelectTile(int x, int y)
    {
        if (x < tiledLevel.LevelWidth && y < tiledLevel.LevelDepth && x >= 0 && y >= 0)
        {
            Tile t = tiledLevel.GetTile(x, y);
            if (t != null)
            {
                switch (state)
                {
                    case LevelEditorMode.SingleSelection:
                        if (selectedTiles.Contains(t))
                            return true;

                        // Reuses the existing marker: it is re-keyed to the new tile and moved,
                        // rather than destroyed and created again.
                        if (selectedTiles.Count > 0 && tileToSelection.ContainsKey(selectedTiles[0]))
                        {
                            GameObject selection = tileToSelection[selectedTiles[0]];
                            tileToSelection.Remove(selectedTiles[0]);
                            tileToSelection.Add(t, selection);
                            selectedTiles[0] = t;

                            selection.transform.position = t.transform.position;
                        }
                        else
                        {
                            GameObject obj = (GameObject)Instantiate(selectorPrefab);
                            obj.transform.parent = selectionTileObjRoot.transform;

                            selectedTiles.Add(t);
                            tileToSelection.Add(t, obj);

                            obj.transform.position = t.transform.position;
                        }

                        return false;
                    case LevelEditorMode.MultiSelection:
                        // In multi-selection mode a tap toggles the tile: selected tiles lose
                        // their marker, others gain a new one.
                        if (selectedTiles.Contains(t))
                        {
                            selectedTiles.Remove(t);

                            Destroy(tileToSelection[t]);
                            tileToSelection.Remove(t);
                        }
                        else
                        {
                            selectedTiles.Add(t);

                            GameObject obj = (GameObject)Instantiate(selectorPrefab);
                            obj.transform.parent = selectionTileObjRoot.transform;
                            obj.transform.position = t.transform.position;
                            tileToSelection.Add(t, obj);
                        }

                        return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Scans every tile for the smallest squared distance to the hit point, avoiding square roots;
    /// on an empty grid the indices stay -1 and the call below fails its bounds check.
    /// </summary>
    private bool SelectTile(Vector3 position)
    {
        float curDistance = float.MaxValue;
        int curBestI = -1;
        int curBestJ = -1;

        for (int i = 0; i < tiledLevel.LevelWidth; i++)
        {
            for (int j = 0; j < tiledLevel.LevelDepth; j++)
            {
                Tile t = tiledLevel.GetTile(i, j);
                if (t != null)
                {
                    float dist = (position - t.transform.position).sqrMagnitude;

                    if (dist < curDistance)
                    {
                        curDistance = dist;
                        curBestI = i;
                        curBestJ = j;
                    }
                }
            }
        }

        lastSelectedX = curBestI;
        lastSelectedY = curBestJ;

        return SelectTile(curBestI, curBestJ);
    }

    public int GetLastSelectedX()
    {
        return lastSelectedX;
    }

    public int GetLastSelectedY()
    {
        return lastSelectedY;
    }

    public void NextTileType()
    {
        nextTileType++;
        // Wraps around the tileset; with 5 tiles, index 4 moves to 0, and PrevTileType moves 0 to
        // 4.
        if (nextTileType >= tiledLevel.LevelTileset.TileCount)
        {
            nextTileType = 0;
        }

        GMEvent tileChangeEvent = new GMEvent("TileTypeChanged", nextTileType);
        GameManager.Instance.FireEvent(tileChangeEvent);
    }

    public void PrevTileType()
    {
        nextTileType--;
        if (nextTileType < 0)
        {
            nextTileType = tiledLevel.LevelTileset.TileCount - 1;
        }

        GMEvent tileChangeEvent = new GMEvent("TileTypeChanged", nextTileType);
        GameManager.Instance.FireEvent(tileChangeEvent);
    }

    /// <summary>
    /// Stores the index without range checking; an invalid value is later ignored by
    /// SetSelectedTileType.
    /// </summary>
    public void SetTileType(int i)
    {
        nextTileType = i;

        GMEvent tileChangeEvent = new GMEvent("TileTypeChanged", nextTileType);
        GameManager.Instance.FireEvent(tileChangeEvent);
    }

    private void ReplaceAllTiles(GameObject replacement)
    {
        print("Reimplement me with TiledLevel.ReplaceAll");
    }
    
    /// <summary>
    /// Converts the tile prefab to its type name and applies it, with nextTileOrientation, to every
    /// selected tile.
    /// </summary>
    private void SetSelectedTileType(GameObject newTile)
    {
        if (this.selectedTiles != null)
        {
            // Replace selected tiles...
            foreach (Tile tile in selectedTiles)
            {
                tiledLevel.SetTileType(tile, tiledLevel.LevelTileset.GetTileTypeName(newTile));
                tiledLevel.SetTileOrientation(tile, nextTileOrientation);
            }
        }
    }

    private void SetSelectedTileType(int tileIndex)
    {
        // Ignores indices outside 0..TileCount-1 and tileset slots that hold no tile.
        if (tileIndex >= 0 && tileIndex < tiledLevel.LevelTileset.TileCount && tiledLevel.LevelTileset.GetTile(tileIndex) != null)
        {
            SetSelectedTileType(tiledLevel.LevelTileset.GetTile(tileIndex));
        }
    }

    /// <summary>
    /// Also records the orientation so it carries over to the next type placement.
    /// </summary>
    private void SetTileOrientation(Tile t, TileOrientation ori)
    {
        tiledLevel.SetTileOrientation(t, ori);
        nextTileOrientation = ori;
    }

    public void ApplySelectionToTile()
    {
        SetSelectedTileType(nextTileType);
    }

    /// <summary>
    /// Cycles each selected tile's orientation: with clockwise true North goes to West, then South,
    /// East and back to North; otherwise the reverse order.
    /// </summary>
    public void RotateSelectedTile(bool clockwise)
    {
        if (this.selectedTiles == null)
            return;

        foreach (Tile tile in selectedTiles)
        {
            if (clockwise)
            {
                if (tile.tileOrientation == TileOrientation.North)
                {
                    SetTileOrientation(tile, TileOrientation.West);
                }
                else if (tile.tileOrientation == TileOrientation.West)
                {
                    SetTileOrientation(tile, TileOrientation.South);
                }
                else if (tile.tileOrientation == TileOrientation.South)
                {
                    SetTileOrientation(tile, TileOrientation.East);
                }
                else if (tile.tileOrientation == TileOrientation.East)
                {
                    SetTileOrientation(tile, TileOrientation.North);
                }
            }
            else
            {
                if (tile.tileOrientation == TileOrientation.North)
                {
                    SetTileOrientation(tile, TileOrientation.East);
                }
                else if (tile.tileOrientation == TileOrientation.East)
                {
                    SetTileOrientation(tile, TileOrientation.South);
                }
                else if (tile.tileOrientation == TileOrientation.South)
                {
                    SetTileOrientation(tile, TileOrientation.West);
                }
                else if (tile.tileOrientation == TileOrientation.West)
                {
                    SetTileOrientation(tile, TileOrientation.North);
                }
            }
        }
    }

    private void ResizeLevel(int width, int depth)
    {
        tiledLevel.ResizeLevel(width, depth);
    }

    public void SaveLevelLocal()
    {
        tiledLevel.SaveToXML(true);
    }

    /// <summary>
    /// Saves under the title "_Preview_" and then restores the real title, so the level's own name
    /// is unchanged afterwards.
    /// </summary>
    public void SaveLevelLocalAsPreview()
    {
        string tmpTitle = tiledLevel.title;
        tiledLevel.title = "_Preview_";

        tiledLevel.SaveToXML(true);

        tiledLevel.title = tmpTitle;
    }

    public void SaveLevelRemote()
    {
        tiledLevel.SaveToXML(false);
    }

    /// <summary>
    /// This and the placement methods below act on selectedTiles[0], which in multi-selection mode
    /// is the earliest tile still selected; with no selection they do nothing or return null or
    /// false.
    /// </summary>
    public Treasure AddTreasure()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return tiledLevel.AddTreasure(selectedTiles[0].x, selectedTiles[0].y);
        }

        return null;
    }

    public void RemoveTreasure()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.RemoveTreasure(selectedTiles[0].x, selectedTiles[0].y);
        }
    }

    public bool TreasureOnSelectedTile()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return tiledLevel.TreasureOnTile(selectedTiles[0].x, selectedTiles[0].y);
        }

        return false;
    }

    public void AddEndZone()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.AddEndZone(selectedTiles[0].x, selectedTiles[0].y);
        }
    }

    public void RemoveEndZone()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.RemoveEndZone(selectedTiles[0].x, selectedTiles[0].y);
        }
    }

    public bool EndZoneOnSelectedTile()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return tiledLevel.EndZoneOnTile(selectedTiles[0].x, selectedTiles[0].y);
        }

        return false;
    }

    public void SetStartZone()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.SetStartZone(selectedTiles[0].x, selectedTiles[0].y);
        }
    }

    public void AddObstacle(string type)
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.AddObstacle(selectedTiles[0].x, selectedTiles[0].y, type);
        }
    }

    public Guard AddGuard()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            // The cast assumes TiledLevel.AddObstacle returns a Guard for the "guard" type string;
            // the security camera and sensor methods below rely on the same pattern.
            return (Guard)tiledLevel.AddObstacle(selectedTiles[0].x, selectedTiles[0].y, "guard");
        }

        return null;
    }

    public Waypoint AddWaypoint()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return tiledLevel.AddWaypoint(selectedTiles[0].x, selectedTiles[0].y);
        }

        return null;
    }

    public SecurityCamera AddSecurityCamera()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return (SecurityCamera)tiledLevel.AddObstacle(selectedTiles[0].x, selectedTiles[0].y, "securitycamera");
        }

        return null;
    }

    public MotionSensor AddMotionSensor()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return (MotionSensor)tiledLevel.AddObstacle(selectedTiles[0].x, selectedTiles[0].y, "motionsensor");
        }

        return null;
    }

    public PressureSensor AddPressureSensor()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return (PressureSensor)tiledLevel.AddObstacle(selectedTiles[0].x, selectedTiles[0].y, "pressuresensor");
        }

        return null;
    }

    public void MoveMotionSensorEndToSelectedTile(GameObject motionSensorEndPoint)
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.MoveGameObjectToTile(selectedTiles[0].x, selectedTiles[0].y, motionSensorEndPoint);
        }
    }

    public void RemoveObstacle()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            tiledLevel.RemoveObstacle(selectedTiles[0].x, selectedTiles[0].y);
        }
    }

    /// <summary>
    /// Works on the given object directly and does not depend on the selection.
    /// </summary>
    public void RemoveSecurity(Security sec)
    {
        tiledLevel.RemoveSecurity(sec);
    }

    public Security ObstacleOnSelectedTile()
    {
        if (this.selectedTiles != null && selectedTiles.Count > 0)
        {
            return tiledLevel.ObstacleOnTile(selectedTiles[0].x, selectedTiles[0].y);
        }

        return null;
    }

    public void SetActiveTileSelections(bool active)
    {
        // Acts on the shared root, so every marker is shown or hidden at once.
        selectionTileObjRoot.SetActiveRecursively(active);
    }

    private Vector3 MouseToGUISpace(Vector3 inPos)
    {
        // Screen coordinates start at the bottom left, GUI coordinates at the top left; with a 600
        // pixel screen, y = 100 becomes 500.
        return new Vector3(inPos.x, Screen.height - inPos.y, inPos.z);
    }
}
