/*
 * Shows a top-down, looping replay of the whole level in its own child camera, driven by a private
 * GameTimer that every patrolling object in the level is pointed at. Awake builds the camera and
 * timer and finds the level, Start frames the level and hooks each patrol's GameTimer up to the
 * shared timer, Update advances and wraps the timer while playing, and OnGUI draws a Back button
 * plus a bottom bar with a time label, a scrub slider and a play/pause toggle. OnDestroy sets
 * those patrol timers back to null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary> Controls a miniature camera to render a view of the entire level and its overground.
///           When called as a component of a GameObject, you need to set the <m>OnBackButtonPressed</m>.
/// </summary>
public class FullLevelViewer : MonoBehaviour
{
	private const float GUI_BOX_WIDTH = 640.0f;
	private const float GUI_BOX_HEIGHT = 48.0f;
	private const float GUI_PADDING_FROM_BOTTOM = 8.0f;
	private const float GUI_PADDING_BETWEEN_COMPONENTS = 8.0f;

    private TiledLevel tiledLevel;
    private Camera fullViewCamera;
    private GameTimer gameTimer;
    private bool isPlaying;
    private int totalLevelTime;
    /// <summary>
    /// Invoked from OnGUI with this viewer when Back is clicked; it has to be assigned before the
    /// first GUI pass.
    /// </summary>
    private Action<FullLevelViewer> onBackButtonPressed;


    /// <summary> the <c>System.Action</c> to invoke when the back button is pressed.
    /// </summary>
    public Action<FullLevelViewer> OnBackButtonPressed
    {
        get { return this.onBackButtonPressed; }
        set { this.onBackButtonPressed = value; }
    }

    // Use this for initialization
	void Awake()
	{
        // The camera lives on a new child object so that it goes away when this viewer's
        // GameObject is destroyed.
        GameObject newCameraObject = new GameObject();
        this.fullViewCamera = newCameraObject.AddComponent<Camera>();
        newCameraObject.transform.parent = this.transform;
        this.gameTimer = new GameTimer();
        this.tiledLevel = UnityEngine.Object.FindObjectOfType( typeof( TiledLevel ) ) as TiledLevel;
    }

    void Start()
    {
        // LevelWidth sets both the x and z centre and the ortho size, so the framing fits square
        // levels.
        float levelCenter = tiledLevel.LevelWidth * 0.5f;
        this.fullViewCamera.transform.position = new Vector3( levelCenter, 20, levelCenter );
        this.fullViewCamera.transform.LookAt( this.fullViewCamera.transform.position + Vector3.down, Vector3.down );
        this.fullViewCamera.orthographic = true;
        this.fullViewCamera.orthographicSize = this.tiledLevel.LevelWidth * ( 2.0f / 3.0f );
        this.fullViewCamera.backgroundColor = Color.black;

        // Each patrol shares one timer, so moving the slider or playing moves every patroller
        // together.
        List<IPatrolable> patrolables = tiledLevel.GetPatrolables();
        int[] patrolableTotalTimes = new int[patrolables.Count];
        for( int i = 0; i < patrolables.Count; i++ )
        {
            patrolables[i].GetPatrol().GameTimer = this.gameTimer;
            patrolableTotalTimes[i] = patrolables[i].GetTotalTime();
        }

        // The loop length is the least common multiple of all patrol durations, so every patrol is
        // back at its start when the loop restarts; for example, durations 4 and 6 give a
        // 12-second loop.
        this.totalLevelTime = MathsUtility.LeastCommonMultiple( patrolableTotalTimes );
    }

    void Update()
    {
        // If totalLevelTime is zero or less, the timer is left alone even while playing.
        if( this.isPlaying && this.totalLevelTime > 0 )
        {
            this.gameTimer.Time += Time.deltaTime;
            if( this.gameTimer.Time > this.totalLevelTime )
            {
                // Subtracting the length, rather than setting zero, keeps the overshoot; at a
                // 12-second loop, 12.3 becomes 0.3.
                this.gameTimer.Time -= this.totalLevelTime;
            }
        }
    }

	void OnGUI()
	{
		if( GUI.Button( new Rect( 8, 8, 128, 64 ), "Back" ) )
		{
            onBackButtonPressed( this );
		}

		// calculate the rect for the bounding box
		Rect boundingRect = new Rect( ( Screen.width - GUI_BOX_WIDTH ) / 2, // center horizontally
		                              Screen.height - GUI_BOX_HEIGHT - GUI_PADDING_FROM_BOTTOM, // bottom aligned
		                              GUI_BOX_WIDTH, GUI_BOX_HEIGHT );

        GUI.Box( boundingRect, string.Empty );

        GUI.BeginGroup( boundingRect );
        this.DrawGUIBoxContents();
		GUI.EndGroup();
	}

    private void DrawGUIBoxContents()
    {
        TimeSpan time = TimeSpan.FromSeconds( this.gameTimer.Time );
        // Minutes use TotalMinutes, so they can go past 59; 75.25 seconds prints as "01:15.250".
        string labelString = string.Format( "{0}:{1}.{2}", ( (int) time.TotalMinutes ).ToString( "D2" ),
                                                           time.Seconds.ToString( "D2" ),
                                                           time.Milliseconds.ToString( "D3" ) );

        GUIContent labelContent = new GUIContent( labelString );
        float buttonSize = 32.0f;
        float labelWidth = GUI.skin.label.CalcSize( labelContent ).x;
        // The four paddings are left, after the label, after the slider and right of the button: 8
        // + label + 8 + slider + 8 + 32 + 8 = 640.
        float sliderWidth = GUI_BOX_WIDTH - buttonSize - labelWidth - ( GUI_PADDING_BETWEEN_COMPONENTS * 4 );

        float horizPos = 0;

        // leftmost padding
        horizPos += GUI_PADDING_BETWEEN_COMPONENTS;

        // label
        GUI.Label( new Rect( horizPos, GUI_PADDING_BETWEEN_COMPONENTS, labelWidth, buttonSize ), labelString );
        horizPos += GUI_PADDING_BETWEEN_COMPONENTS + labelWidth;

        // slider
        float newSliderVal = GUI.HorizontalSlider( new Rect( horizPos, GUI_PADDING_BETWEEN_COMPONENTS, sliderWidth, buttonSize ), this.gameTimer.Time, 0.0f, (float) totalLevelTime );
        // Dragging the slider pauses playback, so the timer doesn't keep running away from the
        // scrubbed position.
        if( ! Mathf.Approximately( newSliderVal, this.gameTimer.Time ) )
        {
            this.isPlaying = false;
        }

        // Written back on every GUI pass, so the slider is the last thing to set the time each
        // frame.
        this.gameTimer.Time = newSliderVal;
        horizPos += GUI_PADDING_BETWEEN_COMPONENTS + sliderWidth;

        // play/pause
        if( GUI.Button( new Rect( horizPos, GUI_PADDING_BETWEEN_COMPONENTS, buttonSize, buttonSize ), this.isPlaying ? "||" : ">" ) )
        {
            this.isPlaying = ! this.isPlaying;
        }
    }

    void OnDestroy()
    {
        // Clean up references to this scene's game timer
        List<IPatrolable> patrolables = tiledLevel.GetPatrolables();
        for( int i = 0; i < patrolables.Count; i++ )
        {
            patrolables[i].GetPatrol().GameTimer = null;
        }
    }
}
