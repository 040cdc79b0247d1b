/*
 * Draws the in-level IMGUI overlay for the LevelPlayer found in Awake. It shows a Pause button or,
 * while paused, Resume and a two-tap Exit button, plus the remaining-loot count and a frame-time
 * readout. The buttons only fire GameManager events, except Exit, which loads MainMenu itself.
 */
using UnityEngine;

public class LevelPlayerGUI : MonoBehaviour {
    public GUIStyle styleLootLabel;
    public GUIStyle styleLootCounter;

    private LevelPlayer levelPlayer;
    private float frameTime = 0;
    private float exitTimeStamp = -1.0f;

    private void Awake() {
        // Without a LevelPlayer in the scene, the GUI abandons it for MainMenu.
        levelPlayer = FindObjectOfType( typeof( LevelPlayer ) ) as LevelPlayer;
        if( levelPlayer == null ) {
            print( "Error: LevelPlayer must exist for LevelPlayerGUI to function." );
            Application.LoadLevel( "MainMenu" );
        }
    }

    private void Update() {
        this.frameTime = Time.deltaTime;
    }

    private void OnGUI() {
        if( this.levelPlayer.CurrentLevelState == LevelState.Paused ) {
            GUI.Box( new Rect( Screen.width / 2 - 100, Screen.height / 2 - 150, 200, 300 ), "Paused" );
            if( GUI.Button( new Rect( Screen.width / 2 - 90, Screen.height / 2 - 100, 180, 30 ), "Resume" ) ) {
                GameManager.Instance.FireEvent( new GMEvent( "ResumeLevel" ) );
            }
            // realtimeSinceStartup is used because timeScale is 0 while paused. The first tap sets
            // exitTimeStamp to now + 1, which switches the label to the confirmation; a second tap
            // exits if it comes within two seconds of the first.
            string exitLabel = ( Time.realtimeSinceStartup < exitTimeStamp + 1.0f ? "Are you sure? Tap again." : "Exit" );
            if( GUI.Button( new Rect( Screen.width / 2 - 90, Screen.height / 2 + 110, 180, 30 ), exitLabel ) ) {
                if( Time.realtimeSinceStartup > this.exitTimeStamp + 1.0f || this.exitTimeStamp < 0 ) {
                    this.exitTimeStamp = Time.realtimeSinceStartup + 1.0f;
                }
                else {
                    // Restores timeScale before leaving, since pausing set it to 0.
                    Time.timeScale = 1;
                    Application.LoadLevel( "MainMenu" );
                }
            }
        }
        else {
            if( GUI.Button( new Rect( Screen.width - 100, 10, 90, 30 ), "Pause" ) ) {
                GameManager.Instance.FireEvent( new GMEvent( "PauseLevel" ) );
            }
        }

        GUI.Label( new Rect( 10, Screen.height - 10 - 30, 120, 30 ), "Loot remaining:", this.styleLootLabel );
        GUI.Label( new Rect( 135, Screen.height - 10 - 28, 45, 30 ), levelPlayer.ActiveTreasures.ToString(), this.styleLootCounter );

        // Draw FPS
        float frameMilliseconds = this.frameTime * 1000f;
        // The thresholds are one frame at 60 and at 30 fps: a 0.02 s frame is 20 ms, shows yellow,
        // and the label reads 50 (0.02).
        if( frameMilliseconds < 16.666f ) {
            GUI.color = Color.green;
        }
        else if( frameMilliseconds < 33.333f ) {
            GUI.color = Color.yellow;
        }
        else {
            GUI.color = Color.red;
        }
        GUI.Label( new Rect( 10, 10, 100, 20 ), ( 1.0f / this.frameTime ).ToString() + " (" + this.frameTime + ")" );
        GUI.color = Color.white;
    }
}
