/*
 * A LevelPlayer variant that loads its level from the path stored in the selected_level_data_path
 * pref. It reads that path either as a Resources TextAsset or, in editor preview, as a file. It
 * adds in-place restarts: RestartLevel destroys the active player, restores timeScale and reruns
 * BeginPlaying while fading out the end panels, and RestartLevelDelayed schedules that event. It
 * stays in the scene after the win panel fades out instead of returning to the main menu.
 */
using UnityEngine;

public class LevelPlayer_Promo : LevelPlayer {

    public override void Start() {
        GameManager.Instance.RegisterIGMEventListener( this );

        if( this.tiledLevel == null ) {
            GameObject tiledLevelRoot = new GameObject( "LevelRoot" );
            this.tiledLevel = tiledLevelRoot.AddComponent<TiledLevel>();

            if( PlayerPrefs.HasKey( "selected_level_data_path" ) ) {
                // editor_preview 0, which is also the default, reads a TextAsset through
                // Resources.Load; any other value treats the stored path as a file.
                int isPreview = PlayerPrefs.GetInt("editor_preview", 0);
                if (isPreview == 0)
                {
                    // load from file using path
                    string levelDataPath = PlayerPrefs.GetString("selected_level_data_path");
                    TextAsset ta = Resources.Load(levelDataPath) as TextAsset;
                    this.tiledLevel.BeginLoadFromString(ta.text);
                    GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeIn", "Loading"));
                }
                else
                {
                    // load from cache
                    string levelDataPath = PlayerPrefs.GetString("selected_level_data_path");
                    this.tiledLevel.BeginLoadFromFile(levelDataPath);
                    GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeIn", "Loading"));
                }
            }
            else {
                Debug.LogError( "LevelPlayer_Promo: selected_level_data_path is not set." );
                // Returning here also skips the MOTDFetcher access at the end of Start.
                Application.LoadLevel( "MenuExperiment" );
                return;
            }
        }

        MOTDFetcher fetcher = MOTDFetcher.Instance;
    }

	public override void EventFired( GMEvent e ) {
        if (e.EventType == "RestartLevel") {
            // ActivePlayerCharacter must be set at this point; BeginPlaying then spawns a fresh
            // player and resets treasures, sensors, guards and the timer.
            Destroy(this.ActivePlayerCharacter.gameObject);
            this.ActivePlayerCharacter = null;

            Time.timeScale = 1.0f;
            this.BeginPlaying();

            GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "LosePanel");
            GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "WinPanel");
            GameManager.Instance.FireEventWithName("UIPanel_FadeOut", "MOTDDisplay");
        }
        else if (e.EventType == "RestartLevelDelayed") {
            // Attaches a 1.0 timer to this object whose action fires RestartLevel and sets
            // timeScale back to 1.
            RealTimeActionTimer.AttachActionTimerWithAction(this.gameObject, 1.0f, () => {
                GameManager.Instance.FireEventWithName("RestartLevel");
                Time.timeScale = 1.0f;
            });
        }
        else if (e.EventType == "UIPanel_FadeOut_Complete" && e.EventArgs.Length == 1 && e.EventArgs[0].GetType() == typeof(string) && (string)e.EventArgs[0] == "WinPanel") {
        }
        else {
            base.EventFired(e);
        }
    }

    /// <summary>
    /// Same default as the base: onLevelComplete, when set, replaces the win panel sequence.
    /// </summary>
    protected override void CallOnLevelFinishedDelegate() {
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
}
