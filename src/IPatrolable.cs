/*
 * Contract for objects that expose a Patrol, its waypoint parent, waypoint visibility and a total
 * time.
 */
using UnityEngine;

public interface IPatrolable
{
    Patrol GetPatrol();
    Transform GetWaypointParent();
    void SetWaypointsVisible(bool isVisible);

    int GetTotalTime();
}
