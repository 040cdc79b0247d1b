/*
 * Holds a patrol route as a looping list of waypoints and answers where along it a walker is at
 * any moment. Each waypoint links to the next, and the last links back to the first. Standing and
 * travel times add up to totalTime, one full loop. Every change runs CallUpdated, which renumbers
 * orders from 1, invokes OnUpdated and fires the updated game event. ToXML and FromXML save the
 * route and rebuild it through a TiledLevel.
 */
using System.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Patrol : ISaveRestorable {

	public const string EVENT_PATROL_CREATED = "EVENT_PatrolCreated";
	public const string EVENT_PATROL_UPDATED = "EVENT_PatrolUpdated";
	public const string EVENT_PATROL_DELETED = "EVENT_PatrolDeleted";

	public const string XML_ELT_NAME = "patrol";
	
	private List<Waypoint> waypoints;
	/// <summary>
	/// Sum of each waypoint's standing time plus rounded travel time; a zero here makes
	/// PositionByTime throw.
	/// </summary>
	private int totalTime;
	
	private GameTimer gameTimer;
	private Action<Patrol> onUpdated;
	
	public Patrol() {
		waypoints = new List<Waypoint>();

		SendPatrolCreateEvent();
	}
	
	public List<Waypoint> Waypoints { get { return waypoints; } }
	public int TotalTime { get { return totalTime; } }
	
	public GameTimer GameTimer { 
		get { return gameTimer; } 
		set { gameTimer = value; }
	}
	
	public Action<Patrol> OnUpdated {
		get { return onUpdated; }
		set { onUpdated = value; }
	}
	
	//Waypoint Handling
	public void AddWaypoint(Waypoint way) {
		waypoints.Add(way);
		way.order = waypoints.Count;
		// Any timing change on a waypoint recomputes totalTime, which in turn raises the update
		// notifications.
		way.OnWaypointChanged = (Waypoint w) => {
			RecalculateTotalTime();
		};

		if(waypoints.Count > 1) {
			waypoints[waypoints.Count-2].NextWaypoint = way;
		}
		// The new last waypoint points back to the first, which keeps the route a loop; a single
		// waypoint points to itself.
		way.NextWaypoint = waypoints[0];

		// RecalculateTotalTime already calls CallUpdated, so listeners hear about each added
		// waypoint twice.
		RecalculateTotalTime();
		CallUpdated();
	}

	public void InsertWaypointAfter(Waypoint newWaypoint, Waypoint afterWaypoint) {

		MonoBehaviour.print("BEFORE====");
		for(int i = 0; i < waypoints.Count; i++) {
			MonoBehaviour.print("["+i+"] = " + waypoints[i]);
		}

		// The new waypoint is spliced into both the list and the link chain, so list order and
		// link order stay the same.
		int afterWaypointIndex = waypoints.IndexOf(afterWaypoint);

		waypoints.Insert(afterWaypointIndex+1, newWaypoint);
		newWaypoint.NextWaypoint = afterWaypoint.NextWaypoint;
		afterWaypoint.NextWaypoint = newWaypoint;

		newWaypoint.OnWaypointChanged = (Waypoint w) => {
			RecalculateTotalTime();
		};

		RecalculateTotalTime();
		CallUpdated();

		MonoBehaviour.print("AFTER====");
		for(int i = 0; i < waypoints.Count; i++) {
			MonoBehaviour.print("["+i+"] = " + waypoints[i]);
		}
	}
	
	public void RemoveWaypoint(int index) {
		RemoveWaypoint(waypoints[index]);
	}
	
	public void RemoveWaypoint(Waypoint way) {
		int wayIndex = waypoints.IndexOf(way);
		if (waypoints.Count>1) {
			waypoints.Remove(way);
			// The waypoint before the removed one takes over its link; removing the first waypoint
			// relinks the last one, which closes the loop again.
			if (wayIndex > 0) {
				waypoints[wayIndex-1].NextWaypoint = way.NextWaypoint;
			} else {
				waypoints[waypoints.Count-1].NextWaypoint = way.NextWaypoint;
			}
			CallUpdated();
		} else if (waypoints.Count==1) {
			waypoints.Remove(way);
			CallUpdated();
		}
	}
	
	/// <summary>
	/// Orders are 1-based and follow list position, so they shift after any insert or removal.
	/// </summary>
	private void FixOrdering() {
		for(int i = 0; i < waypoints.Count; i++) {
			waypoints[i].order = i+1;
		}
	}
	
	public Waypoint GetWaypoint(int index) {
		if (index>=0 && index < waypoints.Count) {
			return waypoints[index];
		} else {
			return null;
		}
	}
	
	public int Length() {
		return waypoints.Count;
	}
	
	public void RecalculateTotalTime() {
		totalTime = 0;
		for(int i = 0; i < waypoints.Count; i++) {
			totalTime += waypoints[i].timeStandingAtWaypoint + waypoints[i].roundedTimeToNextWaypoint;
		}
		CallUpdated();
	}

    // Also gives the waypoint being left, for use in TimeredDirector
	public Vector3 PositionByTime(float time, out Waypoint currentFromWaypoint, out bool idling) {
		if(totalTime == 0) {
			throw new System.Exception("Patrol waypoints invalid!");
		}
		
		time = FloatMod(time, totalTime);
		
		for(int i = 0; i < waypoints.Count; i++) {
			currentFromWaypoint = waypoints[i];
			
			// Each waypoint owns a slice of standing time followed by travel time, and whole
			// slices are subtracted until one holds the time. Example: A stands 2 and travels 3, B
			// stands 1 and travels 4, total 10. A time of 13 wraps to 3 and fits inside A's slice
			// of 5. Past A's 2 standing seconds, 1 of its 3 travel seconds is left, so the result
			// is one third of the way from A to B.
			if(time > currentFromWaypoint.roundedTimeToNextWaypoint + currentFromWaypoint.timeStandingAtWaypoint) {
				time -= (currentFromWaypoint.roundedTimeToNextWaypoint + currentFromWaypoint.timeStandingAtWaypoint);
			} else {
				//only idle if enough time past (or waypoint is 0)
				if (time >= currentFromWaypoint.timeStandingAtWaypoint) {
					time -= currentFromWaypoint.timeStandingAtWaypoint;
					float percent = time / currentFromWaypoint.roundedTimeToNextWaypoint;


					idling = false;
					return Vector3.Lerp(currentFromWaypoint.transform.position, currentFromWaypoint.NextWaypoint.transform.position, percent);
				} else {
					idling = true;
					return currentFromWaypoint.transform.position;
				}
			}
		}

		currentFromWaypoint = null;
		throw new System.Exception("Patrol waypoints invalid!");
	}
	public Vector3 PositionByTime(float time) {
		Waypoint currentFromWaypoint;
		bool idling;
		return PositionByTime(time, out currentFromWaypoint, out idling);
	}
	
	/// <summary>
	/// Returns a unit heading. While idling it points from the previous waypoint in list order to
	/// the current position, the way the walker arrived. While moving it points from the current
	/// position toward the list's next waypoint. Both cases wrap at the ends of the list.
	/// </summary>
	public Vector3 DirectionAtTime(float time) {
		Waypoint currentFromWaypoint;
		bool idling;
		Vector3 dir = PositionByTime(time, out currentFromWaypoint, out idling);
		
		int wayIndex=0;
		for (int i = 0; i<waypoints.Count;i++) {
			if (waypoints[i] == currentFromWaypoint) {
				wayIndex = i;
				break;
			}
		}
		
		if (idling) {
			wayIndex = (wayIndex>0 ? wayIndex-1 : waypoints.Count-1);
			Vector3 wayPos = waypoints[wayIndex].transform.position;
			return (dir - wayPos).normalized;
		} else {
			wayIndex = (wayIndex<waypoints.Count-1 ? wayIndex+1 : 0);
			Vector3 wayPos = waypoints[wayIndex].transform.position;
			return (wayPos - dir).normalized;
		}
	}

	/// <summary>
	/// Floored modulo, so negative times wrap forward: -1 with a loop of 10 gives floor(-0.1) = -1,
	/// and -1 + 10 = 9.
	/// </summary>
	private float FloatMod(float a, float div) {
		int divInt = Mathf.FloorToInt( a / div );
		return a - div * divInt;
	}
	
	/// <summary>
	/// Renumbering runs before the callback and the event, so listeners see current orders.
	/// </summary>
	private void CallUpdated() {
		FixOrdering();
		if(onUpdated != null)
			onUpdated(this);
		
		SendPatrolChangeEvent();
	}

	#region ISaveRestorable Implementation
	public string XMLElementName () {
		return XML_ELT_NAME;
	}

	public GameObject prefabObject() {
		return null;
	}

	
	public void ToXML (XmlDocument doc, XmlElement parent) {
		XmlElement patrolElt = doc.CreateElement(XML_ELT_NAME);
		parent.AppendChild(patrolElt);

		// Only grid position, list index and standing time are written. The "order" attribute here
		// is 0-based, unlike Waypoint.order.
		for(int i = 0; i < waypoints.Count; i++) {
			XmlElement waypointElt = doc.CreateElement("waypoint");
			waypointElt.SetAttribute("x", waypoints[i].x.ToString());
			waypointElt.SetAttribute("y", waypoints[i].y.ToString());
			waypointElt.SetAttribute("order", i.ToString());
			waypointElt.SetAttribute("timeStandingAtWaypoint", waypoints[i].timeStandingAtWaypoint.ToString());
			patrolElt.AppendChild(waypointElt);
		}

		MonoBehaviour.print(patrolElt.OuterXml);
	}
	
	public void FromXML (XmlElement elt, TiledLevel tiledLevel) {
		if(elt.Name != XML_ELT_NAME) {
			MonoBehaviour.print("Error: This is not a patrol element. Aborting.");
			return;
		}

		// Each loaded waypoint is created by the TiledLevel and then passed through AddWaypoint,
		// which rebuilds links and timing callbacks in file order.
		waypoints.Clear();

		foreach(XmlElement child in elt) {
			if(child.Name != "waypoint") {
				continue;
			}

			// An element missing x or y is skipped, and the rest of the patrol still loads;
			// int.Parse below throws on text that is not an integer.
			if(child.Attributes["x"] == null || child.Attributes["y"] == null) {
				MonoBehaviour.print ("Waypoint node missing data. Aborting.");
				continue;
			}

			int x = int.Parse(child.Attributes["x"].Value);
			int y = int.Parse(child.Attributes["y"].Value);

			Waypoint newWaypoint = tiledLevel.AddWaypoint(x, y);
			
			if(child.Attributes["timeStandingAtWaypoint"] != null) {
				newWaypoint.timeStandingAtWaypoint = int.Parse(child.Attributes["timeStandingAtWaypoint"].Value);					
			} else {
				newWaypoint.timeStandingAtWaypoint = 0;
			}

			AddWaypoint (newWaypoint);
		}

		CallUpdated();
	}


	#region MISC METHODS
	private void SendPatrolChangeEvent() {
		GMEvent e = new GMEvent(EVENT_PATROL_UPDATED, this);
		GameManager.Instance.FireEvent(e);
	}
	
	private void SendPatrolCreateEvent() {
		GMEvent e = new GMEvent(EVENT_PATROL_CREATED, this);
		GameManager.Instance.FireEvent(e);
	}
	
	private void SendPatrolDeleteEvent() {
		GMEvent e = new GMEvent(EVENT_PATROL_DELETED, this);
		GameManager.Instance.FireEvent(e);
	}
	#endregion
	#endregion
}
