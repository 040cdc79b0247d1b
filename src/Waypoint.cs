/*
 * One stop on a patrol, placed on a tile of the level. It knows the next waypoint of its patrol and
 * the whole seconds a guard stands here and takes to walk on to the next one (at WALK_SPEED tiles a
 * second, rounded up, never 0). Changes to those times call OnWaypointChanged, which the owning
 * Patrol uses to recount its total time. It fires EVENT_WaypointCreated once its owner is set,
 * EVENT_WaypointUpdated on every change and EVENT_WaypointDeleted when destroyed, each with itself
 * as argument. In the level editor its panel edits the standing time and deletes the waypoint from
 * its owner's patrol.
 */
using System;
using UnityEngine;

public class Waypoint : MonoBehaviour, IListSelectable, ISelectEditable {

	public const string EVENT_WAYPOINT_CREATED = "EVENT_WaypointCreated";
	public const string EVENT_WAYPOINT_UPDATED = "EVENT_WaypointUpdated";
	public const string EVENT_WAYPOINT_DELETED = "EVENT_WaypointDeleted";

	// tiles a second a guard walks between waypoints
	public const float WALK_SPEED = 1.0f;
	public const int MAX_STANDING_TIME = 600;

	public int order;

	private int tileX;
	private int tileY;
	private int standingTime;
	private Waypoint nextWaypoint;
	private IPatrolable owner;
	private bool createdEventSent = false;

	private Action<Waypoint> onWaypointChanged;
	private Action<ISelectEditable> changeSelectableCallback;

	private static NumberTextField standingTimeField;

	public int x { get { return tileX; } }
	public int y { get { return tileY; } }

	public int timeStandingAtWaypoint {
		get { return standingTime; }
		set {
			int newTime = Mathf.Max(0, value);
			if (newTime == standingTime)
				return;
			standingTime = newTime;
			Changed();
		}
	}

	public int roundedTimeToNextWaypoint {
		get {
			if (nextWaypoint == null)
				return 1;
			float dx = nextWaypoint.x - tileX;
			float dy = nextWaypoint.y - tileY;
			float distance = Mathf.Sqrt(dx * dx + dy * dy);
			return Mathf.Max(1, Mathf.CeilToInt(distance / WALK_SPEED));
		}
	}

	public Waypoint NextWaypoint {
		get { return nextWaypoint; }
		set {
			if (nextWaypoint == value)
				return;
			nextWaypoint = value;
			Changed();
		}
	}

	public Action<Waypoint> OnWaypointChanged {
		get { return onWaypointChanged; }
		set { onWaypointChanged = value; }
	}

	public IPatrolable waypointOwner {
		get { return owner; }
		set {
			owner = value;
			if (owner != null && !createdEventSent) {
				createdEventSent = true;
				GameManager.Instance.FireEvent(new GMEvent(EVENT_WAYPOINT_CREATED, this));
			}
		}
	}

	public void SetWaypoint(int x, int y) {
		tileX = x;
		tileY = y;
		transform.position = new Vector3(x, transform.position.y, y);
		Changed();
	}

	void OnDestroy() {
		if (GameManager.Exists)
			GameManager.Instance.FireEvent(new GMEvent(EVENT_WAYPOINT_DELETED, this));
	}

	private void Changed() {
		if (onWaypointChanged != null)
			onWaypointChanged(this);
		GameManager.Instance.FireEvent(new GMEvent(EVENT_WAYPOINT_UPDATED, this));
	}

	#region IListSelectable Implementation
	public string GetListSelectableString(int mode) {
		return string.Format("Waypoint {0} ({1}, {2}): wait {3}s, walk {4}s", order, tileX, tileY, standingTime, roundedTimeToNextWaypoint);
	}
	#endregion

	#region ISelectEditable Implementation
	public void DrawEditableGUI(LevelEditor levelEditor) {
		GUI.Box(GUIRectTracker.Instance.CreateRect(0f, 100, 300, Screen.height - 200), "Edit Waypoint " + order);

		float ypos = 140;
		float spacing = 5;
		float btnHeight = 40;
		float leftWinMargin = 5;
		float colWidth = (300 - leftWinMargin * 3) / 2;

		if (GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Delete Waypoint")) {
			if (owner != null && owner.GetPatrol() != null)
				owner.GetPatrol().RemoveWaypoint(this);
			ISelectEditable ownerEditable = owner as ISelectEditable;
			Destroy(gameObject);
			if (changeSelectableCallback != null)
				changeSelectableCallback(ownerEditable);
			return;
		}
		ypos += btnHeight + spacing;

		bool enabled = GUI.enabled;
		GUI.enabled = enabled && owner is ISelectEditable;
		if (GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Select Owner")) {
			if (changeSelectableCallback != null)
				changeSelectableCallback(owner as ISelectEditable);
		}
		GUI.enabled = enabled;
		ypos += btnHeight + spacing;

		if (standingTimeField == null)
			standingTimeField = new NumberTextField();

		GUI.Label(new Rect(leftWinMargin, ypos, colWidth, btnHeight), "Time Standing:");
		int time = standingTime;
		if (standingTimeField.Draw(new Rect(leftWinMargin * 2 + colWidth, ypos, colWidth, btnHeight), ref time, NumberTextField.Clamp(0, MAX_STANDING_TIME)))
			timeStandingAtWaypoint = time;
		ypos += btnHeight + spacing;

		GUI.Label(new Rect(leftWinMargin, ypos, colWidth, btnHeight), "Time To Next:");
		GUI.enabled = false;
		GUI.TextField(new Rect(leftWinMargin * 2 + colWidth, ypos, colWidth, btnHeight), string.Format("{0} seconds", roundedTimeToNextWaypoint));
		GUI.enabled = enabled;
	}

	public void SetSelected(bool isSelected) {
		if (isSelected) {
			if (standingTimeField == null)
				standingTimeField = new NumberTextField();
			standingTimeField.Text = standingTime.ToString();
			// the owner hides its waypoints when it is deselected; keep them shown while this one is edited
			if (owner != null)
				owner.SetWaypointsVisible(true);
		}
	}

	public void SetChangeSelectedDelegate(Action<ISelectEditable> del) {
		changeSelectableCallback = del;
	}
	#endregion
}
