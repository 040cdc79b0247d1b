/*
 * Drives one patrolling guard. Each frame it samples its Patrol for a position at the current game
 * time and moves the GuardActor child there. It then faces and animates that child toward a point
 * a quarter second ahead, and catches the player within playerCatchDistance. The root object stays
 * where it was placed, so zeroing the child's local position returns the guard to that spot. In
 * the level editor the same component draws an edit panel, parents new waypoints under
 * WaypointParent, and redraws a closed patrol line whenever the patrol calls its OnUpdated
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Guard : Security, ISelectEditable, IPatrolable
{
	public const string 	XML_NODE_TYPE = 			"guard";
	public const float 		editPanelWidth = 		300f;
	
	/// <summary>
	/// Holds the waypoints and the time-to-position mapping; Start creates an empty one when none
	/// was assigned.
	/// </summary>
	public Patrol			patrol;
	public int 				startTileX;
	public int 				startTimeY;
	
	// - this shouldn't be a problem because they're in the hierarchy of  the prefab
	private GameObject				selectionTile;		
	/// <summary>
	/// SetWaypointsVisible activates or deactivates this object with all its children, so waypoints
	/// parented here show and hide together.
	/// </summary>
	private GameObject				waypointParent;
	private LineRenderer			lineRenderer;
	/// <summary>
	/// The moving, animated child; its local position is the guard's offset from where it was
	/// placed.
	/// </summary>
	private GameObject				guardActor;					
	
	/// <summary>
	/// Set by the editor toggle, but only applied the next time SetSelected runs.
	/// </summary>
	private bool					showWaypointsWhenNotSelected	= false;	
	
	private bool 								isSelected;
	private Action<ISelectEditable> 			changeSelectableCallback;
	
	/// <summary>
	/// Catch radius in world units; CheckPlayerDistance compares squared distances, so 0.7 becomes
	/// a threshold of 0.49.
	/// </summary>
	public float							playerCatchDistance			= 0.7f;
	
	// dont bother saving these variables
	private Transform 						guardTransform;
	/// <summary>
	/// Null until a player character exists; OnCaughtPlayer clears it so the catch can't repeat,
	/// and Reset fetches it again.
	/// </summary>
	private Transform 						playerTransform;
	private bool 							caughtPlayer;
	
	private bool							playMode 					= false;
	private bool							waypointsVisible			= false;
	
	// animations
	private Animation						animation;			
	private AnimationState					asWalk;
	private AnimationState					asIdle;
	
	// Sounds
	private AudioSource 					audioSource;
	private AudioClip 						caught1Audio;
	private AudioClip 						caught2Audio;
	
	/// <summary>
	/// Built with an empty rectangle; DrawEditableGUI sets its bounds on every GUI pass.
	/// </summary>
	private SingleSelectScrollList 				waypointSelectionList 		= new SingleSelectScrollList(new Rect(0f, 0f, 0f, 0f), 2f, null, null);
	
	// DOORKEY CONTROLS
	public DoorKey							DoorKey { get; set; }

	public bool PlayMode
	{
		get
		{
			return playMode;
		}
		set
		{
			// Entering play mode also hides the waypoints and patrol line through the
			// WaypointsVisible setter.
			if (playMode != value)
			{
				playMode = value;
				if (playMode == true)
				{
					WaypointsVisible = false;
				}
			}
		}
	}

	public bool WaypointsVisible
	{
		get
		{
			return waypointsVisible;
		}
		
		set
		{
			if (waypointsVisible != value)
			{
				SetWaypointsVisible(value);
				waypointsVisible = value;
			}
		}
	}
	
	// Called by unity
	void Awake()
	{
		// Children are found by exact name; a missing one makes reading .gameObject from the null
		// result throw.
		selectionTile 				= gameObject.transform.FindChild("SelectionSquare").gameObject;
		
		// WAYPOINTS	
		waypointParent				= gameObject.transform.FindChild("WaypointParent").gameObject;
		lineRenderer				= gameObject.transform.FindChild("PatrolRenderer").gameObject.GetComponent<LineRenderer>();
		
		//Components
		guardActor 					= gameObject.transform.FindChild("GuardActor").gameObject;
		
		CacheAnimationStates();
		
		audioSource 				= guardActor.gameObject.AddComponent<AudioSource>();
		
		caught1Audio				= Resources.Load("SFX/guard_caught1", typeof(AudioClip)) as AudioClip;
		caught2Audio				= Resources.Load("SFX/guard_caught2", typeof(AudioClip)) as AudioClip;
		
		PlayMode 					= false;
	}
	
	void Start()
	{
		// The editor panel adds waypoints to the patrol without a null check, so one must exist.
		if (patrol == null)
		{
			patrol 					= new Patrol();
		}
		
		// This is an assignment, so it replaces any callback already set on the patrol.
		patrol.OnUpdated			= UpdateLineRenderer;
		
		// For in-game
		guardTransform 				= guardActor.transform;
		
		if (GameManager.Instance.ActiveLevelPlayer != null && GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter != null)
		{
			playerTransform 		= GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.transform;
		}
	}
	
	void CacheAnimationStates()
	{
		animation = GetComponentInChildren<Animation>();
		
		if( animation == null ) 
		{
			return;
		}
		
		foreach(AnimationState state in animation) 
		{
			if( state.name == "walk" )
			{
				asWalk = state;
			}
			else if( state.name == "idle" ) 
			{
				asIdle = state;
			}
		}
	}

	
	// In update if PLAY
	// Called by unity
	void Update()
	{
		// The guard moves in play mode, as a preview while selected, or whenever its patrol has
		// its own GameTimer.
		if (PlayMode || isSelected || (patrol != null && patrol.GameTimer != null))
		{
			if (patrol != null)
			{
				try
				{
					float gameTime;
					if (patrol.GameTimer != null)
					{
						gameTime					= patrol.GameTimer.Time;
					}
					else
					{
						gameTime					= Time.time;
					}
					
					// Once the player is caught the guard holds its position; the actor is raised
					// 0.05 units above the patrol point.
					if (!caughtPlayer)
					{
						guardActor.transform.position 				= patrol.PositionByTime(gameTime) + new Vector3(0f, 0.05f, 0f);
					}

					// The point 0.25 seconds ahead gives both the facing direction and the
					// distance used to choose walk or idle.
					UpdateAnimation(patrol.PositionByTime(gameTime + 0.25f) + new Vector3(0f, 0.05f, 0f) );
					
					CheckPlayerDistance();
				}
				catch (Exception ex)
				{
					// Errors from the patrol lookup or the catch check are logged and the actor
					// snaps back to the root.
					Debug.Log(string.Format("Expception={0} Time={1}", ex, Time.time));
					guardActor.transform.localPosition 				= Vector3.zero;
				}
			}
		}
	}
	
	void UpdateAnimation(Vector3 nextPosition)
	{
		if (!caughtPlayer)
		{
			Vector3 direction 				= nextPosition - guardActor.transform.position;
			// The distance to the look-ahead point divided by the frame time. Example: 0.5 units
			// at a 0.02 second frame gives 25, and the walk speed becomes Clamp01(25 × 0.062) = 1.
			float speed						= (direction.magnitude / Time.deltaTime); // how many meters per second do we move?
			
			if (speed > 0.01f)
			{
				// Turns at most 4 radians per second; the zero-length check avoids calling LookAt
				// on the guard's own position.
				Vector3 lookDirection = Vector3.RotateTowards(guardActor.transform.forward, direction.normalized, 4f*Time.deltaTime, 1f*Time.deltaTime);
				if (lookDirection.sqrMagnitude > 0f)
				{
					guardActor.transform.LookAt(guardActor.transform.position + lookDirection);
				}
			}
			
			if (animation == null) {
				return;
			}
			
			if( speed > 0.01f )
			{
				if (asWalk != null) {
					animation.CrossFade(asWalk.name, 0.3f);
					asWalk.speed = Mathf.Clamp01(speed * 0.062f);
				}
			}
			else if (asIdle != null) 
			{
				animation.CrossFade(asIdle.name, 0.3f);
			}
		}
		else
		{
			// Caught pose: walk time is pulled toward 1.55 each frame while the guard turns toward
			// the player at up to 10 radians per second.
			animation.CrossFade(asWalk.name, 0.1f);
			asWalk.time = Mathf.MoveTowards(asWalk.time, 1.55f, Time.deltaTime * 5f);
			
			Vector3 direction 				= GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.transform.position 
													- guardActor.transform.position;
			
			Vector3 lookDirection 			= Vector3.RotateTowards(guardActor.transform.forward, 
																	direction, 
																	10f * Time.deltaTime, 
																	1f);
			
			// Zeroing the height keeps the guard upright when the player stands higher or lower.
			lookDirection.y					= 0f;
			guardActor.transform.LookAt(guardActor.transform.position + lookDirection);
		}
	}
	
	void CheckPlayerDistance()
	{
		if (playerTransform != null && !caughtPlayer)
		{
			// A won level never triggers a catch.
			if ((guardTransform.position - playerTransform.position).sqrMagnitude < playerCatchDistance * playerCatchDistance &&
				GameManager.Instance.ActiveLevelPlayer.CurrentLevelState != LevelState.Won) // shouldnt show game over when you've won
			{
				// The event fires first; OnCaughtPlayer then clears playerTransform, so later
				// frames skip this check.
				GameManager.Instance.FireEvent(new GMEvent("PlayerCaught", this));
				
				// "stun" player
				// Call actual caught event
				OnCaughtPlayer();
			}
					
		}
	}

	/** This function adds a Doorkey script to the guard, and sets its transform within the Guard hiearchy*/
	public void AttachDoorKey(DoorKey d)
	{
		DoorKey 					= d;
		d.doorKeyTimerRenderer.transform.parent = guardActor.transform;
		d.doorKeyTimerRenderer.transform.localPosition = Vector3.zero;
		
		// The key hangs from a bone named Spine when the model has one, otherwise from the actor's
		// root.
		Transform spineTransform 	= guardActor.transform.FindChildRecursive("Spine");
		if (spineTransform == null)
		{
			spineTransform 			= guardActor.transform;
		}
		
		d.transform.parent 			= spineTransform;
		d.transform.localPosition 	= new Vector3(0.1f, 0, -0.1f);
	}
	
	public override void Reset()
	{
		SetToStartingRotation();
		// Reads the active player character with no null check, so one must exist when Reset runs.
		playerTransform 					= GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.transform;
		foreach (AnimationState state in guardActor.animation)
		{
			state.time = 0f;
		}
		caughtPlayer 						= false;
		
		if (DoorKey != null)
		{
			DoorKey.Reset();
		}	
	}

	public void SetToStartingRotation()
	{
		if (patrol != null)
		{
			// Faces the patrol's direction at time zero, where Update starts the guard moving.
			Vector3 initialForward 				= patrol.DirectionAtTime(0f);
			
			guardActor.transform.LookAt(guardActor.transform.position + initialForward);
		}
		else
		{
			Debug.Log(">>> Guard starting position set to FORWARD");
			guardActor.transform.LookAt(guardActor.transform.position + Vector3.forward);
		}
	}
	
	public override void OnCaughtPlayer()
	{
		caughtPlayer 				= true;
		playerTransform					= null;
		
		PlayCaughtAudio();
	}

	private void TurnOnWaypoints()
	{
		
	}
	
	private void TurnOffWaypoints()
	{
		
	}
	
	public void DrawEditableGUI(LevelEditor levelEditor) 
	{
	        
		// Rows start at 140 and step by 45 (40 high plus 5 gap): delete 140, deselect 185, scroll
		// 230, add waypoint 275, total time 320, toggle 365, label 410, list 455.
		GUI.Box(GUIRectTracker.Instance.CreateRect(0f, 100f, editPanelWidth, Screen.height - 200f), "Edit Guard");
		
		
		float topPadding 		= 140f;
		float padding 			= 5f;
		float buttonHeight 		= 40f;
		float halfPadding 		= 5f;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, editPanelWidth -  halfPadding*2f, buttonHeight), "Delete Guard")) 
		{
			levelEditor.RemoveSecurity(this);
			if (changeSelectableCallback != null)
			{
				changeSelectableCallback(null);
			}
		}
		
		topPadding += buttonHeight + padding;
		bool guiEnabled 		= GUI.enabled;
		// Deselect is greyed out when this guard is the obstacle on the editor's selected tile;
		// the saved GUI.enabled is restored afterwards so later rows stay clickable.
		if (levelEditor.ObstacleOnSelectedTile() == this)
		{
			GUI.enabled = false;
		}
		
		if (GUI.Button(new Rect(halfPadding, topPadding, editPanelWidth - halfPadding*2f, buttonHeight), "Deselect Guard"))
		{
			if (changeSelectableCallback != null)
			{
				changeSelectableCallback(null); 
			}
		}
		
		topPadding += buttonHeight + padding;
		GUI.enabled = guiEnabled;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, editPanelWidth - halfPadding*2f, buttonHeight), "Scroll to Selected Guard"))
		{
		}
		
		
		topPadding += buttonHeight + padding;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, editPanelWidth - halfPadding*2f, buttonHeight), "Add New Waypoint"))
		{
			// The editor may return null; a created waypoint joins the patrol, is parented under
			// WaypointParent, and records this guard as its owner.
			Waypoint wp 			= levelEditor.AddWaypoint();
			
			if (wp != null)
			{		
				patrol.AddWaypoint(wp);
				
				wp.transform.parent = waypointParent.transform;
				
				wp.waypointOwner 	= this;
			}
		}
		
		topPadding += buttonHeight + padding;
		// (300 − 15) / 2 = 142.5 per column; the second column starts at 10 + 142.5 = 152.5.
		float halfWidth 			= (editPanelWidth - halfPadding*3f)/2f;
		GUI.Label(new Rect(halfPadding, topPadding, halfWidth, buttonHeight),  string.Format("Total Patrol Time:"));
		guiEnabled 		= GUI.enabled;
		// Disabling the text field makes the total time read-only.
		GUI.enabled 	= false;
		
		GUI.TextField(new Rect(halfPadding*2f + halfWidth, topPadding, halfWidth, buttonHeight), string.Format("{0} seconds", GetTotalTime()));
		
		GUI.enabled 	= guiEnabled;
		
		topPadding += buttonHeight + padding;
		
		showWaypointsWhenNotSelected = GUI.Toggle(new Rect(halfPadding, topPadding, editPanelWidth - halfPadding*2f, buttonHeight), showWaypointsWhenNotSelected, "Always Show Waypoints");
		
		topPadding += buttonHeight + padding;
		
		GUI.Label(new Rect(halfPadding, topPadding, editPanelWidth - halfPadding*2f, 25f),  string.Format("Waypoints:"));
		topPadding += buttonHeight + padding;
		
		// updated every gui call
		waypointSelectionList.boundingRect = new Rect(halfPadding, topPadding, editPanelWidth - halfPadding*2f, 200f);
		
		if (patrol != null)
		{
			List<IListSelectable> wpObjects 		= patrol.Waypoints.ConvertAll<IListSelectable>((Waypoint w) => 
				{ return w; });
			
			bool selectedWaypoint;
			Waypoint wp 							= (Waypoint)waypointSelectionList.DrawList(wpObjects, null, out selectedWaypoint);
	
			if (selectedWaypoint && changeSelectableCallback != null) 
			{
				changeSelectableCallback(wp);
			}
		}
    }


	public void SetSelected(bool isSelected)
	{
		this.isSelected						= isSelected;
		
		if (isSelected == false)
		{
			// On deselect the actor returns to the root, undoing the preview motion Update
			// applied.
			guardActor.transform.localPosition = Vector3.zero;
		}
		
		if (selectionTile != null)
		{
			lineRenderer.gameObject.renderer.enabled
													= isSelected;
			selectionTile.renderer.enabled 			= isSelected;
			
			
			waypointsVisible = isSelected || showWaypointsWhenNotSelected;
			SetWaypointsVisible(waypointsVisible);
		}
	}
	
	public void SetChangeSelectedDelegate(Action<ISelectEditable> del)
	{
		changeSelectableCallback	= del;
	}
	
	
	
	
	private void UpdateLineRenderer(Patrol pat)
	{
	        
		// Drawn as a closed loop, so n waypoints use n + 1 vertices, the last repeating the first.
		// Example: three waypoints give four vertices. Waypoint x and y map to world x and z at
		// height zero.
		if (pat.Waypoints.Count > 1)
		{
			lineRenderer.enabled = true;
			
			lineRenderer.SetVertexCount(pat.Waypoints.Count + 1);
			for (int i = 0; i < pat.Waypoints.Count; ++i)
			{
				lineRenderer.SetPosition(i, 
					new Vector3
					(
							(float)pat.Waypoints[i].x,
							0f, 
							(float)pat.Waypoints[i].y
						)
				);
			}
			
			lineRenderer.SetPosition(pat.Waypoints.Count, new Vector3(
															(float)pat.Waypoints[0].x,  
															0f, 
															(float)pat.Waypoints[0].y));
		}
		else
		{
			// With zero or one waypoint the line is hidden and emptied.
			lineRenderer.enabled = false;
			lineRenderer.SetVertexCount(0);
		}
	}
	
	//=================================================================
	//IPatrolable methods
	//=================================================================
	
	public Patrol GetPatrol()
	{
		return patrol;
	}
	
	public Transform GetWaypointParent()
	{
		return waypointParent.transform;
	}	

	/**
	 *
	 * IPatrolable
	 */
	public void SetWaypointsVisible(bool isVisible)
	{
		lineRenderer.gameObject.renderer.enabled
												= isVisible;
		waypointParent.SetActiveRecursively(isVisible);
	}

	/**
	 *
	 * IPatrolable
	 */
	public int GetTotalTime()
	{
        // Reports 0 seconds when there is no patrol.
        if (patrol != null)
        {
            return patrol.TotalTime;
        }
       
        return 0;
	}
	
	
	void PlayCaughtAudio()
	{
		// The integer Range excludes its top, giving 1 to 9: values 6 to 9 (four of nine) pick the
		// first clip, and 1 to 5 (five of nine) pick the second.
		int rnd 						= UnityEngine.Random.Range(1, 10);
		AudioClip clip					= (rnd > 5) ? caught1Audio : caught2Audio;
		
		// Pitch lands between 0.85 and 1.15.
		float randPitch					= UnityEngine.Random.Range(-0.15f, 0.15f);
		
		audioSource.loop 				= false;
		audioSource.panLevel 			= 0.5f;
		audioSource.clip 				= clip;
		audioSource.volume 				= 1f;
		audioSource.pitch 				= 1f + randPitch;
        audioSource.Play();	
	}
}
