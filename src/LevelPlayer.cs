/*
 * Runs one play session of a tile level. If the scene has no level, it loads one and waits for the
 * GameManager's LevelLoadCompleted event. It then spawns the player, resets treasures, sensors,
 * guards and end zones, and enters Playing. After that, GameManager events drive it: treasure
 * pickups count down activeTreasures, an end-zone trigger wins only once that count is zero, and
 * pause, resume and capture change the state. SetLevelState switches timeScale, music and UI
 * panels; on a win it stores the best time and pack progress in PlayerPrefs and may upload the
 * time.
 */
using UnityEngine;

public class LevelPlayer : MonoBehaviour, IGMEventListener {
    /// <summary>
    /// Stays -1 unless the play_levelid pref exists; Start treats any negative value as invalid and
    /// returns to MainMenu.
    /// </summary>
    private int levelId = -1;
    protected TiledLevel tiledLevel;

    private GameObject playerCharacterPrefab;
    private PlayerCharacter playerCharacter;
    private PlayerCamera playerCam;
    private Treasure[] treasures;
    /// <summary>
    /// Set to the scene's Treasure count in BeginPlaying and decremented once per TreasurePickedUp
    /// event.
    /// </summary>
    private int activeTreasures;
    private EndZone[] endZones;
    protected System.Action onLevelComplete = null;

    private bool paused = false;

    private GameTimer gameTimer;

    private LevelState levelState;
    /// <summary>
    /// Holds the state that was current when the last Paused transition happened; ResumeLevel and
    /// GUIFadeOutFinished_Pause return to it.
    /// </summary>
    private LevelState prePauseLevelState;

    private bool godMode = false;

    private float winTime;
    public GameTimer Timer { get { return this.gameTimer; } }
    public float WinTime { get { return winTime; } }

    private bool hasPostedLevelTimeToFacebook = false;
    public bool HasPostedLevelTimeToFacebook { get { return this.hasPostedLevelTimeToFacebook; } }

    private bool hasRequestedLevelTimeDownload;
    public bool HasRequestedLevelTimeDownload { get { return this.hasRequestedLevelTimeDownload; } }

    public int ActiveTreasures {
        get { return activeTreasures; }
    }
    public TiledLevel TiledLevel
    {
        get { return tiledLevel; }
        set { tiledLevel = value; }
    }

    public System.Action OnLevelComplete
    {
        get { return onLevelComplete; }
        set { onLevelComplete = value; }
    }

    public LevelState CurrentLevelState { get { return this.levelState; } }
    public LevelState PrePauseLevelState { get { return this.prePauseLevelState; } }

    // This is the playable character that is currently active.
    public PlayerCharacter ActivePlayerCharacter { get; set; }

    /// <summary>
    /// Runs before Start: if a LevelRoot object already carries a TiledLevel, it is picked up here,
    /// and Start then skips loading.
    /// </summary>
    public virtual void Awake() {
        playerCharacterPrefab = Resources.Load( "Prefabs/Players/DefaultThief" ) as GameObject;
        playerCam = GameObject.Find( "_MainCamera" ).GetComponent<PlayerCamera>();

        GameObject levelRootObject = GameObject.Find( "LevelRoot" );
        if( levelRootObject != null ) {
            this.tiledLevel = levelRootObject.GetComponent<TiledLevel>();
        }

        Application.targetFrameRate = 60;
        GameManager.Instance.ActiveLevelPlayer = this;

        // The same GameTimer instance is later handed to every guard patrol in BeginPlaying.
        gameTimer = new GameTimer();
    }

    public virtual void Start() {
        GameManager.Instance.RegisterIGMEventListener( this );

        // The level is loaded only when Awake found no LevelRoot; loading is asynchronous and play
        // begins when LevelLoadCompleted arrives in EventFired.
        if( this.tiledLevel == null ) {
            GameObject tiledLevelRoot = new GameObject( "LevelRoot" );
            this.tiledLevel = tiledLevelRoot.AddComponent<TiledLevel>();

            if( PlayerPrefs.HasKey( "play_levelid" ) ) {
                levelId = PlayerPrefs.GetInt( "play_levelid", -1 );
            }
            if (levelId >= 0) {
                bool loadLocallyCachedLevel = true;
                // A missing play_leveltype pref means a locally cached file; any stored value
                // other than "local" selects the URL load.
                if( PlayerPrefs.HasKey( "play_leveltype" ) ) {
                    loadLocallyCachedLevel = (PlayerPrefs.GetString( "play_leveltype" ) == "local");
                }

                if (loadLocallyCachedLevel) {
                    string filePath = LocalResourceManager.Instance.GetLevelFile(levelId);
                    this.tiledLevel.BeginLoadFromFile(filePath);
                    GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeIn", "Loading"));
                }
                else {
                    string urlLevelPath = "http://www.levels.example/masterthief/webassets/levels/" + levelId + ".level";
                    this.tiledLevel.BeginLoadFromURL( urlLevelPath );
                    GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeIn", "Loading" ) );
                }
            }
            else {
                print("Attempting to load level with invalid ID.");
                Application.LoadLevel("MainMenu");
            }
        }
    }

    private void OnEnable() {
        GameManager.Instance.RegisterIGMEventListener( this );
    }

    private void OnDisable() {
        GameManager.DeregisterIGMEventListener( this );
    }

    private void OnDestroy() {
        // Clears the GameManager slot only if it still points here, so a newer LevelPlayer that
        // registered in its own Awake keeps its entry.
        if( GameManager.Instance.ActiveLevelPlayer == this ) {
            GameManager.Instance.ActiveLevelPlayer = null;
        }
    }

    private void Update() {
        // Time.deltaTime is scaled, so the timer stops while timeScale is 0 (Paused or Starting)
        // and the recorded win time excludes pauses.
        this.gameTimer.Time += Time.deltaTime;

        // C toggles godMode, which makes PlayerCaught only log a warning; P forces a win through
        // the normal Won path.
        if( Input.GetKeyDown( KeyCode.C ) ) {
            this.godMode = !this.godMode;
        }
        if( Input.GetKeyDown( KeyCode.P ) ) {
            this.SetLevelState( LevelState.Won );
        }
    }

    public virtual void EventFired( GMEvent e ) {
        if( e.EventType == "LevelLoadCompleted" ) {
            this.BeginPlaying();
        }
        else if( e.EventType == "Triggered_EndZone" ) {
            this.EndZoneTriggered();
        }
        else if( e.EventType == "TreasurePickedUp" ) {
            this.TreasurePickedUp();
        }
        else if( e.EventType == "PauseLevel" ) {
            this.SetLevelState( LevelState.Paused );
        }
        else if( e.EventType == "ResumeLevel" ) {
            // Resuming into Starting would set timeScale back to 0, so a pause taken during
            // loading resumes straight into Playing.
            LevelState newState = (this.PrePauseLevelState == LevelState.Starting) ? LevelState.Playing : this.PrePauseLevelState;
            this.SetLevelState( newState );
            Time.timeScale = 1;
        }
        else if( e.EventType == "UIPanel_FadeOut_Complete" && e.EventArgs.Length == 1 && e.EventArgs[0].GetType() == typeof( string ) && (string) e.EventArgs[0] == "WinPanel" ) {
            Debug.LogError( "UNTESTED CHANGES!" );
            Application.LoadLevel( "MainMenu" );
        }
        else if( e.EventType == "GUIFadeOutFinished_Pause" ) {
            this.SetLevelState( this.PrePauseLevelState );
        }
        else if( e.EventType == "PlayerCaught" ) {
            if( !this.godMode ) {
                this.SetLevelState( LevelState.Lost );
            }
            else {
                Debug.LogWarning( "It's not broken, god mode is on" );
            }
        }
        else if( e.EventType == "LevelTimeUploaded" ) {
            Debug.Log( "LevelPlayer: Received time uploaded message." );
            if(UCFacebook.Instance.LoggedIn) {
                // The download is requested only after this session's time upload finished and
                // only for a logged-in user; the flag is cleared when the level next enters
                // Playing.
                LevelTimeDownloader.DownloadHighScoreList( tiledLevel.LevelHash, UCFacebook.Instance.Id, gameObject );
                hasRequestedLevelTimeDownload = true;
            }
        }
        else if( e.EventType == "PostedScoreToFacebook" ) {
            this.hasPostedLevelTimeToFacebook = true;
        }
    }

    //Top-Level Methods
    public void BeginPlaying()
    {
        MusicManager.Instance.FadeToMusic("Impact Prelude", 1f);
        // Find start zone
        StartZone startZone = FindObjectOfType( typeof( StartZone ) ) as StartZone;
        // Without a StartZone the player spawns on tile (1, 1).
        Vector3 playerStartPosition = ( startZone != null ) ? startZone.transform.position : this.tiledLevel.GetTile( 1, 1 ).transform.position;
        if( startZone != null && startZone.renderer != null ) {
            startZone.renderer.enabled = false;
        }

        // Player character
        Vector3 spawnOffset = Vector3.up * 0.01f;       // There seems to be some really strange bug where the starting zone z-fights with the ground...this is a hack fix that works for me.
        GameObject playerCharacterObject = Instantiate( playerCharacterPrefab, playerStartPosition + spawnOffset, Quaternion.identity ) as GameObject;
        playerCharacterObject.name = "Player";
        playerCharacter = playerCharacterObject.GetComponent<PlayerCharacter>();
        // The camera follows the newly spawned player; BeginPlaying can run again on restart, and
        // each run creates a new player object.
        playerCam.target = playerCharacter.transform;

        // Treasures
        treasures = FindObjectsOfType( typeof( Treasure ) ) as Treasure[];
        // Every Treasure found is counted as active and Reset, so a replay starts with all loot
        // back in play.
        activeTreasures = treasures.Length;
        foreach (Treasure t in treasures) {
            t.Reset();
        }

        // Sensors (Sensor Doors)
        SensorDoor[] sensorDoors = FindObjectsOfType( typeof( SensorDoor ) ) as SensorDoor[];
        foreach (SensorDoor sD in sensorDoors) {
            sD.Reset();
        }
        MotionSensor[] motionSensors = FindObjectsOfType(typeof(MotionSensor)) as MotionSensor[];
        foreach (MotionSensor mS in motionSensors) {
            mS.Reset();
        }
        PressureSensor[] pressureSensors = FindObjectsOfType(typeof(PressureSensor)) as PressureSensor[];
        foreach (PressureSensor pS in pressureSensors) {
            pS.Reset();
        }

        // Game Timer
        gameTimer.ResetTimer();

        // Guards/Enemies
        Guard[] guards = FindObjectsOfType( typeof( Guard ) ) as Guard[];
        foreach (Guard g in guards) {
            g.PlayMode = true;
            g.Reset();
            // Each patrol reads the shared GameTimer, which Update advances and which stands still
            // while timeScale is 0.
            g.patrol.GameTimer = this.gameTimer;
            g.SetSelected( false );
            g.WaypointsVisible = false;
        }

        // Waypoints and End Zones
        Waypoint[] waypoints = FindObjectsOfType( typeof( Waypoint ) ) as Waypoint[];
        foreach (Waypoint waypoint in waypoints) {
            waypoint.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        // End zones are looked up only on the first BeginPlaying and the cached array is reused on
        // later runs.
        if( this.endZones == null ) {
            this.endZones = FindObjectsOfType( typeof( EndZone ) ) as EndZone[];
        }
        foreach (EndZone endZone in this.endZones) {
            endZone.Reset();
        }

        // Only make visible when we're out of collectibles
        if (activeTreasures == 0) {
            foreach (EndZone endZone in endZones) {
                endZone.MakeVisible();
            }
        }

        // Finishing Up - tell other members it's time to start, change level state, transition out any loading screens.
        GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeIn", "PlayPanel" ) );
        GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeOut", "BlackPanel" ) );

        // Called last so the Playing case sees the previous state and fades out the Pause or
        // Loading panel when leaving one of those states.
        this.SetLevelState( LevelState.Playing );
    }

    private void EndZoneTriggered()
    {
        // Reaching an end zone with loot left does nothing; the level is won only after all
        // treasures are taken.
        if (activeTreasures > 0) {
            return;
        }
        this.SetLevelState( LevelState.Won );
    }

    /// <summary>
    /// A caller-supplied onLevelComplete replaces the default win panel sequence entirely.
    /// </summary>
    protected virtual void CallOnLevelFinishedDelegate() {
        if( this.onLevelComplete != null ) {
            this.onLevelComplete();
        }
        else {
            // Default behavior
            GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeOut", "PlayPanel" ) );
            GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeIn", "BlackPanel" ) );
            GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeIn", "WinPanel" ) );
        }
    }

    private void TreasurePickedUp()
    {
        // Remove treasures from active game objects
        activeTreasures--;

        // Uses == 0, so the end zones are revealed once, on the pickup that takes the count from 1
        // to 0.
        if (activeTreasures == 0) {
            // Make available endzones visible
            foreach( EndZone endZone in endZones ) {
                endZone.MakeVisible();
            }
        }
    }

    /// <summary>
    /// Each case compares against levelState before it is overwritten at the end; for example,
    /// Paused copies the old state into prePauseLevelState, and Playing fades out the PausePanel
    /// only when leaving Paused.
    /// </summary>
    public void SetLevelState( LevelState newState ) {
        switch( newState ) {
        case LevelState.Starting:
            Time.timeScale = 0;
            break;
        case LevelState.Playing:
                if(this.CurrentLevelState == LevelState.Paused) {
                    GameManager.Instance.FireEvent(new GMEvent( "UIPanel_FadeOut", "PausePanel" ));
                }
                if(this.CurrentLevelState == LevelState.Starting) {
                    GameManager.Instance.FireEvent(new GMEvent( "UIPanel_FadeOut", "Loading" ));
                }
            
            Time.timeScale = 1;
            // Entering Playing clears both Facebook flags so each run can post and download its
            // own time.
            this.hasPostedLevelTimeToFacebook = false;
            hasRequestedLevelTimeDownload = false;
            break;
        case LevelState.Lost:
            Time.timeScale = 1;
            MusicManager.Instance.FadeToMusic("Impact Intermezzo Short1", 10f);
            GameManager.Instance.FireEventWithName( "UIPanel_FadeOut", "PlayPanel" );
            GameManager.Instance.FireEvent( new GMEvent( "UIPanel_FadeIn", "BlackPanel" ) );
            GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeIn", "LosePanel"));
            GameManager.Instance.FireEvent(new GMEvent("LevelLost"));
            break;
        case LevelState.Won:
            MusicManager.Instance.FadeToMusic("Impact Allegretto Short1", 6f);
            Time.timeScale = 1;
            // Taken from the scaled GameTimer; for example, 42.5 s of play plus a 10 s pause
            // records 42.5.
            winTime = this.gameTimer.Time;
            this.UpdateWinTimePref();
            this.UpdateHighestLevelCompleted();
            this.CallOnLevelFinishedDelegate();
            GameManager.Instance.FireEvent(new GMEvent("LevelWon"));

            // The upload needs network reachability, a non-null Facebook Id and a login; otherwise
            // the time is kept only in PlayerPrefs.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (UCFacebook.Instance.Id != null && UCFacebook.Instance.LoggedIn)
                {
                    LevelTimeUploader.UploadHighScore(TiledLevel.LevelHash, UCFacebook.Instance.Id, winTime);
                }
            }
            break;
        case LevelState.Paused:
            Time.timeScale = 0;
            this.prePauseLevelState = this.levelState;
            GameManager.Instance.FireEventWithName( "UIPanel_FadeIn", "PausePanel" );
            break;
        }

        levelState = newState;
    }

    /// <summary>
    /// Needs BeginPlaying to have filled treasures and spawned the player. Returns null with
    /// distance float.MaxValue when every treasure is picked up; on equal distances the first one
    /// found is kept because the test is strict.
    /// </summary>
    public Treasure ClosestUncollectedTreasureToPlayer( out float distance ) {
        Treasure closestTreasure = null;
        distance = float.MaxValue;
        foreach( Treasure t in this.treasures ) {
            if( !t.PickedUp ) {
                float thisDistance = Vector3.Distance( t.transform.position, this.playerCharacter.transform.position );
                if( thisDistance < distance ) {
                    closestTreasure = t;
                    distance = thisDistance;
                }
            }
        }
        return closestTreasure;
    }

    /// <summary>
    /// Scans TiledLevel.EndZones; returns null with distance float.MaxValue when it holds none.
    /// </summary>
    public EndZone ClosestEndZoneToPlayer( out float distance ) {
        EndZone closestEndZone = null;
        distance = float.MaxValue;
        foreach( EndZone endZone in this.TiledLevel.EndZones ) {
            float thisDistance = Vector3.Distance( endZone.transform.position, this.playerCharacter.transform.position );
            if( thisDistance < distance ) {
                closestEndZone = endZone;
                distance = thisDistance;
            }
        }
        return closestEndZone;
    }

    private void UpdateHighestLevelCompleted() {
        int levelInPack = PlayerPrefs.GetInt( "selected_level", -1 );
        int pack = PlayerPrefs.GetInt( "selected_pack", -1 );
        // Both prefs default to -1; if either is missing, the error is logged and last_level_won
        // is left unset.
        if( levelInPack < 0 || pack < 0 ) {
            Debug.LogError( "LevelPlayer.UpdateHighestLevelCompleted: selectedLevel = " + levelInPack + " selectedPack = " + pack );
            return;
        }

        string key = "pack_level_completed_" + pack;
        // Keeps the highest level index per pack: with 3 stored for pack 2, winning level 5 stores
        // 5, while winning level 1 leaves 3.
        if( levelInPack > PlayerPrefs.GetInt( key, -1 ) ) {
            PlayerPrefs.SetInt( key, levelInPack );
        }

        PlayerPrefs.SetInt("last_level_won", 1);
    }

    private void UpdateWinTimePref() {
        Debug.Log("LevelPlayer: UpdateWinTimePref");

        string levelKey = "win_time_" + this.TiledLevel.LevelHash;
        // With float.MaxValue as the default, the first win on a level is always saved; later wins
        // replace it only when strictly faster, keyed by the level hash.
        float prevWinTime = PlayerPrefs.GetFloat(levelKey, float.MaxValue);
        if (winTime < prevWinTime) {
            Debug.Log("LevelPlayer: Saving win time " + levelKey + " with value " + winTime);

            PlayerPrefs.SetFloat(levelKey, winTime);
        }
    }
}
