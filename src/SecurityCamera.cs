/*
 * A level-editor security camera that owns a patrol route of waypoints and draws it as a closed
 * loop. Start creates the Patrol and hooks UpdateLineRenderer to it, so every change to the patrol
 * redraws the line. DrawEditableGUI adds new waypoints under a child parent object and lists them
 * for selection. SetSelected uses that parent together with the line and the selection square to
 * show or hide the route.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SecurityCamera : Security, ISelectEditable, IPatrolable {

	private float viewingWedgeAngle;
	private float viewingDistance;

	private Patrol patrol;

	private GameObject selectionTile;
	private GameObject waypointParent;
	private LineRenderer lineRenderer;

	private System.Action<ISelectEditable> changeSelectableCallback;

	/// <summary>
	/// One list shared by every camera. Its rectangle is set again at each draw, so it follows
	/// whichever camera's panel is being drawn.
	/// </summary>
	private static SingleSelectScrollList waypointSelectionList = new SingleSelectScrollList(new Rect(0, 0, 0, 0), 2);

	// Use this for initialization
	void Awake () 
	{
		// The prefab must have children named SelectionSquare, WaypointParent and PatrolRenderer,
		// with a LineRenderer on the last one.
		selectionTile = gameObject.transform.FindChild("SelectionSquare").gameObject;
		waypointParent = gameObject.transform.FindChild("WaypointParent").gameObject;
		lineRenderer = gameObject.transform.FindChild("PatrolRenderer").gameObject.GetComponent<LineRenderer>();
	}

	void Start()
	{
		// The patrol exists only after Start, and GetTotalTime reports 0 until then.
		patrol = new Patrol();
		patrol.OnUpdated = UpdateLineRenderer;
	}

	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Draws the patrol as a loop. Waypoint x and y become world x and z on the ground plane, and
	/// the first point is repeated at the end to close the loop. For example, 3 waypoints give 4
	/// vertices. With fewer than two waypoints there is no line, so the renderer is hidden.
	/// </summary>
	void UpdateLineRenderer(Patrol pat)
	{
		if(pat.Waypoints.Count > 1)
		{
			lineRenderer.enabled = true;
			lineRenderer.SetVertexCount(pat.Waypoints.Count + 1);
			for(int i = 0; i < pat.Waypoints.Count; i ++)
			{
				lineRenderer.SetPosition(i, new Vector3(pat.Waypoints[i].x, 0, pat.Waypoints[i].y));
			}
			lineRenderer.SetPosition(pat.Waypoints.Count, new Vector3(pat.Waypoints[0].x, 0, pat.Waypoints[0].y));
		}
		else
		{
			lineRenderer.enabled = false;
			lineRenderer.SetVertexCount(0);
		}
	}

	public override void Reset()
	{
	}

	public override void OnCaughtPlayer()
	{
	}

	/// <summary>
	/// Editing interface and text fields.
	/// Refer to interface summaries for method descriptions.
	/// </summary>
	#region ISelectableEditableImplementation
	public void DrawEditableGUI(LevelEditor levelEditor)
	{
		GUI.Box(GUIRectTracker.Instance.CreateRect(0f, 100, 300, Screen.height - 200), "Edit Security Camera");
		
		float ypos = 120;
		float spacing = 5;
		float btnHeight = 40;
		float leftWinMargin = 5;
		
		if(GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Delete Security Camera"))
		{
			levelEditor.RemoveSecurity(this);
			
			if(changeSelectableCallback != null)
			{
				changeSelectableCallback(null);
			}
		}
		ypos += btnHeight + spacing;
		
		bool enabled = GUI.enabled;
		if(levelEditor.ObstacleOnSelectedTile() == this)
		{
			GUI.enabled = false;
		}
		if(GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Deselect Security Camera"))
		{
			if(changeSelectableCallback != null)
			{
				changeSelectableCallback(null);
			}
		}
		ypos += btnHeight + spacing;
		GUI.enabled = enabled;

		if(GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Add New Waypoint"))
		{
			// AddWaypoint on the editor can return null, and then the patrol is left as it was.
			Waypoint newWp = levelEditor.AddWaypoint();
			if(newWp != null)
			{
				patrol.AddWaypoint(newWp);
				// Parenting the new waypoint under waypointParent is what lets SetWaypointsVisible
				// show and hide it together with the route line.
				newWp.transform.parent = waypointParent.transform;
				newWp.waypointOwner = this;
			}
		}
		ypos += btnHeight + spacing;

		GUI.Label(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, 25), "Waypoints:");
		ypos += 25 + spacing;

		waypointSelectionList.boundingRect = new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, 200);
		if(patrol != null)
		{
			// The list control takes IListSelectable items, so the waypoints are converted. The
			// item it returns is cast back to Waypoint.
			List<IListSelectable> convertedWpList = patrol.Waypoints.ConvertAll<IListSelectable>(delegate(Waypoint w){ return w; });

			bool hasChanged = false;
			Waypoint newSelectedWaypoint = (Waypoint)waypointSelectionList.DrawList(convertedWpList, null, out hasChanged);

			// When the list selection changes, the chosen waypoint becomes the editor's selected
			// object.
			if(hasChanged && changeSelectableCallback != null)
			{
				changeSelectableCallback.Invoke(newSelectedWaypoint);
			}
		}
		
	}
	
	public void SetSelected(bool isSelected)
	{
		// The check is on selectionTile, but the line renderer and the waypoint parent found in
		// Awake are used as well.
		if(selectionTile != null)
		{
			lineRenderer.gameObject.renderer.enabled = isSelected;

			selectionTile.renderer.enabled = isSelected;

			SetWaypointsVisible(isSelected);
		}
	}
	
	public void SetChangeSelectedDelegate(System.Action<ISelectEditable> del)
	{
		changeSelectableCallback = del;
	}

	public Patrol GetPatrol()
	{
		return patrol;
	}

	public Transform GetWaypointParent()
	{
		return waypointParent.transform;
	}
	
	public void SetWaypointsVisible(bool isVisible)
	{
		lineRenderer.gameObject.renderer.enabled = isVisible;
		waypointParent.SetActiveRecursively(isVisible);
	}

	public int GetTotalTime()
	{
		if(patrol != null)
		{
			return patrol.TotalTime;
		}
		else
		{
			return 0;
		}
	}
	#endregion

}
