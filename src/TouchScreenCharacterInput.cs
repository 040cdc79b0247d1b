/*
 * Turns a touch inside a configured screen region into a virtual joystick. The first touch that
 * begins in the region is tracked by finger id; its start point becomes the stick centre, and
 * later positions, clamped to radius, give axes between -1 and 1. Ending or cancelling that touch
 * recentres the stick and zeroes the axes. OnGUI draws the base and knob only while a finger is
 * tracked.
 */
using UnityEngine;

public class TouchScreenCharacterInput : CharacterInput {
	
	/// <summary>
	/// Fractions of screen width and height, turned into pixels once in Awake; the default covers
	/// the whole screen.
	/// </summary>
	public Rect normalisedScreenArea = new Rect(0, 0, 1, 1);
	public Texture2D background;
	public Texture2D stick;
	public float radius = 64.0f;
	public float stickRadius = 32.0f;
	
	private Rect screenArea;
	private Vector2 fingerDownPosition;
	private Vector2 fingerCurrentPosition;
	/// <summary>
	/// -1 means no finger is being tracked.
	/// </summary>
	private int fingerId = -1;
	private Vector2 axes;
	
	public override Vector2 Axes {
		get {
			return axes;
		}
	}
	
	void Awake() {
		if (background == null) background = Resources.Load("GUI/placeholder_circle") as Texture2D;
		if (stick == null) stick = Resources.Load("GUI/placeholder_circle") as Texture2D;
		screenArea = new Rect(normalisedScreenArea.x * Screen.width, normalisedScreenArea.y * Screen.height, normalisedScreenArea.width * Screen.width, normalisedScreenArea.height * Screen.height);
	}
	
	void Update() {
		if (fingerId < 0) {
			for (int i = 0; i < Input.touches.Length; i++) {
				if ((Input.touches[i].phase == TouchPhase.Began) && screenArea.Contains(Input.touches[i].position)) {
					fingerId = Input.touches[i].fingerId;
					fingerDownPosition = Input.touches[i].position;
					fingerCurrentPosition = fingerDownPosition;
					axes = Vector2.zero;
					break;
				}
			}
		} else {
			for (int i = 0; i < Input.touches.Length; i++) {
				if (Input.touches[i].fingerId == fingerId) {
					if ((Input.touches[i].phase == TouchPhase.Ended) || Input.touches[i].phase == TouchPhase.Canceled) {
						fingerId = -1;
						fingerCurrentPosition = fingerDownPosition;
						axes = Vector2.zero;
					} else {
						fingerCurrentPosition = Input.touches[i].position;
						Vector2 v = fingerCurrentPosition - fingerDownPosition;
						if (v.sqrMagnitude > (radius * radius)) {
							// Example: radius 64 and a drag of (128, 0) clamps the knob to (64,
							// 0), giving axes (1, 0).
							fingerCurrentPosition = fingerDownPosition + (v.normalized * radius);
						}
						axes.x = (fingerCurrentPosition.x - fingerDownPosition.x) / radius;
						axes.y = (fingerCurrentPosition.y - fingerDownPosition.y) / radius;
					}
					
					break;
				}
			}
		}
	}
	
	void OnGUI() {
		
		if ((fingerId < 0) || Event.current.type != EventType.Repaint) return;
		
		// Touch positions count y up from the bottom while GUI rects count it down from the top,
		// hence Screen.height minus y.
		GUI.DrawTexture(new Rect(fingerDownPosition.x - radius, Screen.height - fingerDownPosition.y - radius, (radius + radius), (radius + radius)), background);
		GUI.DrawTexture(new Rect(fingerCurrentPosition.x - stickRadius, Screen.height - fingerCurrentPosition.y - stickRadius, (stickRadius + stickRadius), (stickRadius + stickRadius)), stick);
	}
}
