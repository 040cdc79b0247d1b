/*
 * Turns each frame's touches, plus the left mouse button off mobile platforms, into GameManager
 * events for clicks, drag start and end, and pinch start and end. Each finger accumulates time and
 * path length from Began; reaching dragThreshold starts a drag. A second finger doing so while
 * exactly one drag is active ends that drag and starts a pinch. While a pinch runs, Update
 * refreshes the per-frame change of its midpoint, spread and angle, read through the Delta
 * properties. Ended or canceled fingers are queued and removed at the start of the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchTracker : MonoBehaviour {
	/// <summary>
	/// Id used in events for the mouse in place of a finger id.
	/// </summary>
	public const int LEFT_MOUSE_BUTTON = 10000;
	static TouchTracker instance = null;
	
	
	private Dictionary<int, float> fingerTimes; //Move this to properties if anyone needs duration access.
	/// <summary>
	/// Path length moved per finger, summed from deltaPosition magnitudes and compared with
	/// dragThreshold to tell a tap from a drag.
	/// </summary>
	private Dictionary<int, float> fingerDrags;
	/// <summary>
	/// Fingers to purge at the start of the next Update.
	/// </summary>
	private List<int> removalList;
	
	//pinch shenanigans
	private bool pinchInProgress;
	private Vector2 deltaPinchPosition;
	private float deltaPinchDistance;
	private float deltaPinchRotation;
	private Vector2 previousPinchPosition;
	private float previousPinchDistance;
	private float previousPinchRotation;
	
	// mouse shenanigans
	private float mouseTime;
	private float mouseDrag;
	private Vector3 mousePosOld;
	
	
	// pinch/touch info
	private List<int> firedDragEventIds;
	/// <summary>
	/// Finger ids of the two pinching fingers, -1 when no pinch is running.
	/// </summary>
	private int[] pinchEventTouchIds = { -1, -1 };
	public Vector2 DeltaPinchPosition
	{
		get
		{
			return deltaPinchPosition;
		}
	}
	
	public float DeltaPinchDistance
	{
		get
		{
			return deltaPinchDistance;
		}
	}
	
	public float DeltaPinchRotation
	{
		get
		{
			return deltaPinchRotation;
		}
	}
	
	public static TouchTracker Instance {
		get {
			return instance;	
		}
	}
	
	//Settings/Tuning
	public float dragThreshold = 10f;
	
	void Awake() {
		if (instance != null) {
			// A second tracker removes only its own component; Instance keeps pointing at the
			// first.
			Destroy(this);
		} else {
			instance = this;
		}
		fingerTimes = new Dictionary<int, float>();
		fingerDrags = new Dictionary<int, float>();
		removalList = new List<int>();
		firedDragEventIds = new List<int>();
	}	

	void Update() {
		
		// Removal waits a frame, so the dictionaries still hold a finger for the rest of the frame
		// it ended or was canceled in.
		while(removalList.Count > 0) {
			fingerTimes.Remove(removalList[0]);
			fingerDrags.Remove(removalList[0]);
			removalList.RemoveAt(0);
		}
		
		if (pinchInProgress) {
			// Runs before this frame's phases, so on the frame a pinch starts ResetPinchData
			// leaves the deltas at zero.
			CalculateAndUpdatePinchDeltas();
		}
		
		for (int i = 0; i < Input.touchCount; i++) {
			switch(Input.touches[i].phase) {
				case TouchPhase.Began:
						fingerTimes.Add(Input.touches[i].fingerId, 0);
						fingerDrags.Add(Input.touches[i].fingerId, 0);
					break;
				case TouchPhase.Stationary:
						fingerTimes[Input.touches[i].fingerId] += Time.deltaTime;
					break;
				case TouchPhase.Moved:
						fingerTimes[Input.touches[i].fingerId] += Time.deltaTime;
						// With the default threshold of 10, moves of 4, 4 and 3 pixels reach 11 on
						// the third frame and fire once; firedDragEventIds blocks any refiring.
						fingerDrags[Input.touches[i].fingerId] += Input.touches[i].deltaPosition.magnitude;
						if (fingerDrags[Input.touches[i].fingerId] >= dragThreshold && !firedDragEventIds.Contains(Input.touches[i].fingerId)) {
							//Pinch!
							if (firedDragEventIds.Count == 1) {
								// Exactly one finger already dragging: that drag ends and both
								// fingers form the pinch.
								int trackedFinger = firedDragEventIds[0];
								GMEvent dEnded = new GMEvent("touchTrackerDragEnded", trackedFinger);
								GameManager.Instance.FireEvent(dEnded);
								
								pinchEventTouchIds[0] = trackedFinger;
								pinchEventTouchIds[1] = Input.touches[i].fingerId;
								firedDragEventIds.Add(pinchEventTouchIds[1]);
								pinchInProgress = true;
								ResetPinchData();
								GMEvent pctStarted = new GMEvent("touchTrackerPinchStarted");
								GameManager.Instance.FireEvent(pctStarted);
							} else {
								// With no finger dragging, or with two or more, this finger starts
								// a drag of its own.
								GMEvent tdStarted = new GMEvent("touchTrackerDragStarted", Input.touches[i].fingerId);
								GameManager.Instance.FireEvent(tdStarted);
								firedDragEventIds.Add(Input.touches[i].fingerId);
							}						
						}
					break;
				case TouchPhase.Ended:
						// A finger released under the threshold counts as a tap, however long it
						// was held.
						if (fingerDrags[Input.touches[i].fingerId] < dragThreshold) {
							GMEvent tapped = new GMEvent("touchTrackerClicked", Input.touches[i].fingerId);
							GameManager.Instance.FireEvent(tapped);
						} else {
							int found = -1;
							for (int j = 0; j < pinchEventTouchIds.Length; j++) {
								if (pinchEventTouchIds[j] == Input.touches[i].fingerId) {
									found = j;	
								}
							}
							
							if (found != -1) {
								// Releasing either pinch finger ends the pinch, but only this
								// finger leaves firedDragEventIds; its partner fires no new drag
								// start, and its own release later fires a drag end.
								pinchEventTouchIds[0] = pinchEventTouchIds[1] = -1;
								pinchInProgress = false;
								//EventFire for end here
								GMEvent pctEnded = new GMEvent("touchTrackerPinchEnded");
								GameManager.Instance.FireEvent(pctEnded);
								firedDragEventIds.Remove(Input.touches[i].fingerId);
							} else {
								GMEvent dEnded = new GMEvent("touchTrackerDragEnded", Input.touches[i].fingerId);
								GameManager.Instance.FireEvent(dEnded);
								firedDragEventIds.Remove(Input.touches[i].fingerId);
							}
						}
						removalList.Add(Input.touches[i].fingerId);
					break;
				case TouchPhase.Canceled:
						// A canceled finger never fires a click, and fires an end event only if it
						// had started a drag or pinch.
						removalList.Add(Input.touches[i].fingerId);
						if (firedDragEventIds.Contains(Input.touches[i].fingerId)) {
							firedDragEventIds.Remove(Input.touches[i].fingerId);
							if (pinchEventTouchIds[0] == Input.touches[i].fingerId || pinchEventTouchIds[1] == Input.touches[i].fingerId) {
								pinchEventTouchIds[0] = pinchEventTouchIds[1] = -1;
								pinchInProgress = false;
								GameManager.Instance.FireEvent(new GMEvent("touchTrackerPinchEnded"));
							} else {
								GameManager.Instance.FireEvent(new GMEvent("touchTrackerDragEnded", Input.touches[i].fingerId));
							}
						}
					break;
			}
		}
		// Mouse input is tracked only off iPhone and Android.
		if (!(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) ) {
			if (Input.GetMouseButtonDown(0)) {
				mouseTime = 0f;
				mouseDrag = 0f;
				mousePosOld = Input.mousePosition;
			} else if (Input.GetMouseButton(0)) {
				mouseTime += Time.deltaTime;
				// Adds the screen distance moved since the last frame, the mouse counterpart of a
				// finger's path length.
				mouseDrag += (Input.mousePosition - mousePosOld).magnitude;
				mousePosOld = Input.mousePosition;
				if (mouseDrag >= dragThreshold && !firedDragEventIds.Contains(LEFT_MOUSE_BUTTON)) {
					GMEvent tdStarted = new GMEvent("touchTrackerDragStarted", LEFT_MOUSE_BUTTON);
					GameManager.Instance.FireEvent(tdStarted);
					firedDragEventIds.Add(LEFT_MOUSE_BUTTON);
				}
			} else if (Input.GetMouseButtonUp(0)) {
				if (mouseDrag < dragThreshold) {
					GMEvent tapped = new GMEvent("touchTrackerClicked", LEFT_MOUSE_BUTTON);
					GameManager.Instance.FireEvent(tapped);
				} else {
					GMEvent dEnded = new GMEvent("touchTrackerDragEnded", LEFT_MOUSE_BUTTON);
					GameManager.Instance.FireEvent(dEnded);
					firedDragEventIds.Remove(LEFT_MOUSE_BUTTON);
				}
			}
		}
	}
	
	//UTILITY METHODS - Work better for rectangles instead of circles in this case.
	public int TouchBeganHere(Rect area) {
		// Each of these returns the first finger in the given phase inside area, or -1; area is
		// tested against raw touch positions, whose origin is bottom-left.
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches[i].phase == TouchPhase.Began) {
				if (area.Contains( Input.touches[i].position)) {
					return Input.touches[i].fingerId;
				}
			}
		}
		return -1;	
	}
	
	public int TouchHeldHere(Rect area) {
		for (int i = 0; i < Input.touchCount; i++) {
			// Both Stationary and Moved count as held.
			if (Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved) {
				if (area.Contains( Input.touches[i].position)) {
					return Input.touches[i].fingerId;
				}
			}
		}
		return -1;	
	}
	
	public int TouchEndedHere(Rect area) {
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches[i].phase == TouchPhase.Ended) {
				if (area.Contains( Input.touches[i].position)) {
					return Input.touches[i].fingerId;
				}
			}
		}
		return -1;	
	}
	
	public static Vector2 TouchPosition(int id) {
		if (id == LEFT_MOUSE_BUTTON) {
			// Flips y to a top-left origin, so y 100 on a 480-pixel-high screen becomes 380.
			return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		} else {
			return new Vector2(TouchById(id).position.x, Screen.height - TouchById(id).position.y);
		}
	}
	
	//Finger ids are not positions in Input.touches once an earlier finger has lifted.
	public static Touch TouchById(int id) {
		foreach (Touch touch in Input.touches) {
			if (touch.fingerId == id) {
				return touch;
			}
		}
		// An unknown id yields a default Touch at (0, 0).
		return new Touch();
	}
	
	//Values originating from iPhone are oriented with an origin at bottom-left.
	//GUI objects recained with top-left oriented origins have above method applied for consistency with GUI
	//and Android devices.
	private Vector2 FlipYCoordinate(Vector2 p) {
		return new Vector2(p.x, Screen.height - p.y);	
	}
	
	//UTILITY METHODS FOR PINCHING
	public Vector2 PinchPosition() {
		Vector2 a = TouchById(pinchEventTouchIds[0]).position;
		Vector2 b = TouchById(pinchEventTouchIds[1]).position;
		// Only the midpoint is flipped to a top-left origin; distance and rotation use raw
		// positions.
		return FlipYCoordinate((a + b) * 0.5f);
	}
	
	public float PinchDistance() {
		Vector2 a = TouchById(pinchEventTouchIds[0]).position;
		Vector2 b = TouchById(pinchEventTouchIds[1]).position;
		return Vector2.Distance(a, b);
	}
	
	public float PinchRotation() {
		Vector2 a = TouchById(pinchEventTouchIds[0]).position;
		Vector2 b = TouchById(pinchEventTouchIds[1]).position;
		Vector2 diff = b - a;
		// Angle in radians of the line from the first to the second pinch finger, between -π and
		// π.
		return Mathf.Atan2(diff.y, diff.x);
	}
	
	private void ResetPinchData() {
		previousPinchPosition = PinchPosition();
		deltaPinchPosition = Vector2.zero;
		previousPinchDistance = PinchDistance();
		deltaPinchDistance = 0;
		previousPinchRotation = PinchRotation();
		deltaPinchRotation = 0;
	}
	
	private void CalculateAndUpdatePinchDeltas() {
		//position
		deltaPinchPosition = PinchPosition() - previousPinchPosition;
		// Adding the delta sets the previous value to the current one, so a distance going from
		// 100 to 112 gives delta 12 and previous 112.
		previousPinchPosition += deltaPinchPosition;
		
		//distance
		deltaPinchDistance = PinchDistance() - previousPinchDistance;
		previousPinchDistance += deltaPinchDistance;
		
		//rotation
		deltaPinchRotation = PinchRotation() - previousPinchRotation;
		previousPinchRotation += deltaPinchRotation;
	}
}
