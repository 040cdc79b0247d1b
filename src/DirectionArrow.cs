/*
 * Each frame, places an arrow between the active player character and a goal. While any treasures
 * remain, the goal is the closest uncollected treasure; otherwise it is the closest end zone. The
 * arrow aims for a point up to maxDistanceFromPlayer along the direction to the goal, raised one
 * unit, and glides there. It then turns to face the goal.
 */
using UnityEngine;

public class DirectionArrow : MonoBehaviour
{
    private Transform thisTransform;
    public float maxDistanceFromPlayer = 4.0f;
    public float exLerp = 0.2f;
    Vector3 targetPosition = Vector3.zero;
    
    void Start ()
    {
        thisTransform = transform;
    }
    
    void Update ()
    {
        GameObject target = null;
        LevelPlayer lp = GameManager.Instance.ActiveLevelPlayer;
        // With no active level, the arrow is left where it was.
        if (lp == null) return;
        
        float distanceToActiveTarget;
        if (lp.ActiveTreasures > 0)
        {
            // gather treasures, find closest
            Treasure closestTreasure = lp.ClosestUncollectedTreasureToPlayer(out distanceToActiveTarget);
            if (closestTreasure != null)
            {
                target = closestTreasure.gameObject;
                
            }
        }
        else // no treasures left, find closest exit
        {
            EndZone closestEndZone = lp.ClosestEndZoneToPlayer(out distanceToActiveTarget);
            if (closestEndZone != null)
            {
                target = closestEndZone.gameObject;
            }
        }
        
        if (target != null)
        {
            targetPosition = lp.ActivePlayerCharacter.transform.position;
            Vector3 directionOfTravel = (target.transform.position - lp.ActivePlayerCharacter.transform.position);
            // Example: with a goal 10 units away and a maximum of 4, the point is 4 units toward
            // the goal. With a goal 2 units away, the point lands on the goal itself.
            targetPosition += (Mathf.Min(maxDistanceFromPlayer, distanceToActiveTarget) * directionOfTravel.normalized);
                    
            // True while the computed point stays more than 0.1 units from the goal, that is,
            // while the goal lies beyond the clamped distance.
            bool pastTarget = (Vector3.Distance(targetPosition, target.transform.position) > 0.1f);
                    
            // A fixed factor of 0.2 closes a fifth of the remaining gap every frame, so the speed
            // depends on the frame rate.
            thisTransform.position = Vector3.Lerp(thisTransform.position, targetPosition + Vector3.up, 0.2f);
            if (pastTarget)
            {
                thisTransform.LookAt(target.transform.position, Vector3.up);
            }
            else
            {
                // Once the point has reached the goal, the travel direction is used as LookAt's up
                // vector instead of world up.
                thisTransform.LookAt(target.transform.position, directionOfTravel);
            }
        }
    }
}
