/*
 * Counts players and guards inside this trigger collider and tells its SensorDoor to open or
 * close. Anyone entering opens an unlocked door, and a guard also opens one whose keys are still
 * missing. The door closes when the matching count drops to zero.
 */
using UnityEngine;

public class SensorDoorTrigger : MonoBehaviour {

	public SensorDoor sensorDoor;
	
	private int peopleNearDoor;
	private int guardsNearDoor;
	
	public void Awake() {
		// Forced to be a trigger so the enter and exit callbacks fire instead of collisions.
		collider.isTrigger = true;
	}
	
	public void Start() {
		// Registered in Start so the door's Awake has already built its trigger list.
		sensorDoor.RegisterDoorTrigger(this);
	}
	
	public void OnTriggerEnter(Collider other) {
		if(IsGuardOrPlayer(other)) {
			peopleNearDoor++;
			if(IsGuard(other)) {
				guardsNearDoor++;
			}
			
			// open the door, play animation, etc
			if(guardsNearDoor > 0) {
				sensorDoor.OpenDoorIfLocked();
			}
			
			// Always true after the increment, so every person who enters tries OpenDoor, which
			// does nothing while keys are missing.
			if(peopleNearDoor > 0) {
				sensorDoor.OpenDoor();
			}
		}

	}
	
	public void OnTriggerExit(Collider other) {
		if(IsGuardOrPlayer(other)) {
			peopleNearDoor--;
			if(IsGuard(other)) {
				guardsNearDoor--;
			}
			
			// CHEAP HACK.
			if(peopleNearDoor < 0) peopleNearDoor = 0;
			if(guardsNearDoor < 0) guardsNearDoor = 0;
				
			if(guardsNearDoor == 0) {
				sensorDoor.CloseDoorIfLocked();
			}
			
			if(peopleNearDoor == 0) {
				sensorDoor.CloseDoor();
			}
		}
		
	}

	private bool IsGuardOrPlayer(Collider other) {
		return other.gameObject.layer == LayerMask.NameToLayer("Player") || other.gameObject.layer == LayerMask.NameToLayer("Guard");
	}
	
	private bool IsGuard(Collider other) {
		return other.gameObject.layer == LayerMask.NameToLayer("Guard");
	}
	
	private bool IsPlayer(Collider other) {
		return other.gameObject.layer == LayerMask.NameToLayer("Player");
	}

	public bool PeopleInsideDoorTrigger {
		get {return peopleNearDoor > 0;}
	}
	
	public void Reset() {
		peopleNearDoor = 0;
		sensorDoor.CloseDoor();
	}
	
}
