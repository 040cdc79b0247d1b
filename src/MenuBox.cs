/*
 * Slides a menu panel between three rest positions: off screen right, centred, and off screen
 * left. SetBoxState picks the start and target positions and enables the component. Update then
 * advances a SmoothStep blend on real time and, on finishing, disables itself, fires a GameManager
 * event named for the new state and opens any box queued by OpenOtherMenuBox. Boxes can also open
 * or close on named GameManager events, and static lists shared by all boxes hold every started
 * box and the names already opened for auto-skip.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuBox : MonoBehaviour, IGMEventListener
{	
	public enum BoxState
	{
		ClosedRight,
		Open,
		ClosedLeft
	}
	
	private static List<MenuBox> sharedBoxList = null;
	
	/// <summary>
	/// Elapsed time comes from realtimeSinceStartup. OnEnable resets it so the time spent disabled
	/// isn't applied as one large step.
	/// </summary>
	private float prevRealTimeSinceStartup;
	private MenuBox.BoxState currentBoxState = MenuBox.BoxState.ClosedRight;
	
	public MenuBox.BoxState initialBoxState = MenuBox.BoxState.ClosedRight;
	
	/// <summary>
	/// aniLerp grows by elapsed times lerpSpeed, so 1.0 takes one second per move and 2.0 half a
	/// second.
	/// </summary>
	public float lerpSpeed = 1.0f;
	/// <summary>
	/// Counted down once in real seconds before any movement; nothing resets it.
	/// </summary>
	public float aniDelay = 0.0f;
	private Vector3 posClosedRight;
	private Vector3 posOpen = new Vector3(0, 0, 0);
	private Vector3 posClosedLeft;
	
	private Vector3 aniTgtPos = new Vector3(0, 0, 0);
	private Vector3 aniStartPos = new Vector3(0, 0, 0);
	
	private float aniLerp = 0.0f;
	private bool aniCompleted = false;
	
	public string openOnEvent;
	public string closeOnEvent;
	
	public float width = 300.0f;
	
	public bool skippable = false;
	
	// keeps track of menu boxes we've opened so we don't
	// continually loop around dummy bits, just skips that box.
	private static List<string> skipList = null;
	/// <summary>
	/// When set, each open after the first for a GameObject name is skipped at once, provided
	/// skippable is also true.
	/// </summary>
	public bool autoSkipOnRepeat = false;
	
	// oooh, blocking call to open another block here...
	private MenuBox openTarget;
	
	void Start()
	{
		if (sharedBoxList == null)
		{
			sharedBoxList = new List<MenuBox>();
		}
		
		sharedBoxList.Add(this);
		
		// For a 1024x768 screen and width 300: 384 × 1.333 = 512, plus 150 gives 662, and times
		// 1.1 gives about 728.
		posClosedRight = new Vector3((384.0f * (Screen.width / (float)Screen.height) + width / 2.0f) * 1.1f, 0, 0);
		posOpen = new Vector3(0.0f, 0.0f, 0.0f);
		posClosedLeft = new Vector3(-(384.0f * (Screen.width / (float)Screen.height) + width / 2.0f) * 1.1f, 0, 0);
		
		this.transform.position = posClosedRight;
		SetBoxState(initialBoxState);
		
		if (openOnEvent != null && openOnEvent.Length > 0 || 
		    closeOnEvent != null && closeOnEvent.Length > 0)
		{
			GameManager.Instance.RegisterIGMEventListener(this);
		}
		
		// A box that doesn't start Open stays disabled, so Update doesn't run until a later
		// SetBoxState enables it.
		if (initialBoxState != MenuBox.BoxState.Open)
		{
			this.enabled = false;
		}
		
		prevRealTimeSinceStartup = Time.realtimeSinceStartup;
	}
	
	void OnDestroy()
	{
		sharedBoxList.Remove(this);
		
		if (openOnEvent != null && openOnEvent.Length > 0 || 
		    closeOnEvent != null && closeOnEvent.Length > 0)
		{
			GameManager.DeregisterIGMEventListener(this);
		}
	}
	
	void OnEnable()
	{
		prevRealTimeSinceStartup = Time.realtimeSinceStartup;
	}
	
	public void EventFired(GMEvent e)
	{
		if (openOnEvent != null && e.EventType == openOnEvent)
		{
			// The state is forced to ClosedRight so the opening move always starts from the right
			// rest position.
			currentBoxState = MenuBox.BoxState.ClosedRight;
			SetBoxState(MenuBox.BoxState.Open);
		}
		else
		if (closeOnEvent != null && e.EventType == closeOnEvent && currentBoxState == MenuBox.BoxState.Open)
		{
			// Closing only happens from Open.
			SetBoxState(MenuBox.BoxState.ClosedLeft);
		}
	}
		
	void Update()
	{
		float elapsed = Time.realtimeSinceStartup - prevRealTimeSinceStartup;
		prevRealTimeSinceStartup = Time.realtimeSinceStartup;
		
		// With aniDelay 0.5 and 0.3-second frames, the delay reads 0.2 and then -0.1, and movement
		// begins on the third frame.
		if (aniDelay > 0.0f)
		{
			aniDelay -= elapsed;
			return;
		}
		
		if (skippable && Input.anyKeyDown)
		{
			Skip();
		}
		
		aniLerp += elapsed * lerpSpeed;
		// The clamp keeps the blend in 0 to 1, so the extra 1.0 added by Skip finishes the move in
		// one frame.
		aniLerp = Mathf.Clamp01(aniLerp);
		
		// smooth step said to be best in general lerp type scenarios.
		Vector3 lp = new Vector3(Mathf.SmoothStep(aniStartPos.x, aniTgtPos.x, aniLerp),
								Mathf.SmoothStep(aniStartPos.y, aniTgtPos.y, aniLerp),
								Mathf.SmoothStep(aniStartPos.z, aniTgtPos.z, aniLerp));
		this.transform.localPosition = lp;
		
		// On the first frame at 1.0 the flag is set and the component is disabled, so the
		// completion event fires once per move.
		if (aniLerp >= 1.0f && aniCompleted == false)
		{
			aniCompleted = true;
			this.enabled = false; // no point in continuing to update when we are done...
			
			switch (currentBoxState)
			{
			case MenuBox.BoxState.ClosedRight:
				GameManager.Instance.FireEventWithName("MenuBoxClosedRight", this);
				// OpenOtherMenuBox queues openTarget, and it opens only after this box has fully
				// left.
				if (openTarget != null)
				{
					openTarget.SetBoxState(MenuBox.BoxState.Open);
					openTarget = null;
				}
				break;
			case MenuBox.BoxState.Open:
				GameManager.Instance.FireEventWithName("MenuBoxOpened", this);
				break;
			case MenuBox.BoxState.ClosedLeft:
				GameManager.Instance.FireEventWithName("MenuBoxClosedLeft", this);
				if (openTarget != null)
				{
					openTarget.SetBoxState(MenuBox.BoxState.Open);
					openTarget = null;
				}
				break;
			default:
				break;
			};
		}
	}
	
	public void Skip()
	{
		if (!skippable)
		{
			Debug.Log("MenuBox: Attempting to skip non-skippable box.");
			return;
		}
		
		SetBoxState(MenuBox.BoxState.ClosedLeft);
		// SetBoxState zeroes aniLerp, so the added 1.0 makes the next Update snap to the left
		// position and fire MenuBoxClosedLeft. Without it, the box would animate out normally.
		aniLerp += 1.0f;
	}
	
	public void SetBoxState(MenuBox.BoxState newBoxState)
	{
		// The start position is the rest position of the current state, not the live transform, so
		// a move interrupted midway restarts from that rest point.
		switch (currentBoxState)
		{
		case MenuBox.BoxState.ClosedRight:
			aniStartPos = posClosedRight;
			break;
		case MenuBox.BoxState.Open:
			aniStartPos = posOpen;
			break;
		case MenuBox.BoxState.ClosedLeft:
			aniStartPos = posClosedLeft;
			break;
		default:
			break;
		};
		
		switch (newBoxState)
		{
		case MenuBox.BoxState.ClosedRight:
			aniTgtPos = posClosedRight;
			break;
		case MenuBox.BoxState.Open:
			aniTgtPos = posOpen;
			break;
		case MenuBox.BoxState.ClosedLeft:
			aniTgtPos = posClosedLeft;
			break;
		default:
			break;
		}
		
		aniLerp = 0.0f;
		aniCompleted = false;
		currentBoxState = newBoxState;
		this.enabled = true;
		
		if (autoSkipOnRepeat && newBoxState == BoxState.Open)
		{
			if (skipList == null)
			{
				skipList = new List<string>();
			}
			
			// skipList is static and keyed by object name, so boxes that share a name also share
			// one entry.
			if (skipList.Contains(this.gameObject.name))
			{
				Skip();
			}
			else
			{
				skipList.Add(this.gameObject.name);
			}
		}
	}
	
	public MenuBox.BoxState GetBoxState()
	{
		return currentBoxState;
	}
	
	public void OpenOtherMenuBox(MenuBox other)
	{
		openTarget = other;
		// If the other box is off to the left, this one exits right; otherwise it exits left. For
		// example, returning to a box closed left sends this one out to the right.
		if (other.GetBoxState() == MenuBox.BoxState.ClosedLeft)
		{
			SetBoxState(MenuBox.BoxState.ClosedRight);
		}
		else
		{
			SetBoxState(MenuBox.BoxState.ClosedLeft);
		}
	}
}
