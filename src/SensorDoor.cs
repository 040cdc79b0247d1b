/*
 * Drives an animated door and its indicator light. Update moves the animation's normalized time
 * toward 1 while opening is set and the door isn't locked, and toward 0 otherwise. Triggers call
 * the open and close methods, and OpenDoor acts only once every required DoorKey reports
 * HasBeenStolen. Key pickups arrive as game events and are matched against the required list. Once
 * all are collected, the padlock animation starts and the door opens for anyone already in a
 * trigger. The two halves of a double door find each other so that only one plays each sound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SensorDoor : MonoBehaviour, IGMEventListener {
	public float speed = 5f;

	/// <summary>
	/// The door's single animation clip, driven by hand through normalizedTime instead of being
	/// played at a speed.
	/// </summary>
	private AnimationState animationState;
	private float animationTime;

	public Renderer indicator;
	private float indicatorLerp = 0.5f;
	private Color openColor = Color.green;
	private Color closedColor = Color.yellow;
	private Color lockedColor = Color.red;

	public bool locked;

	private List<DoorKey> doorKeysRequired;
	private List<DoorKey> doorKeysAcquired;
	/// <summary>
	/// Becomes true once every required key has been picked up, and stops further pickup handling
	/// until Reset.
	/// </summary>
	private bool playerHasPickedUpKeys;

	private PadlockAnimation padlockAnimation;
	public Transform padlockAnimationPosition;

	private bool opening;
	private List<SensorDoorTrigger> doorTriggers;
	
	private AudioSource audioSource;
	private AudioClip openClip;
	private AudioClip closeClip;

    // SensorDoor should behave in sync with double doors when player is walking through them
    private List<SensorDoor> adjacentDoors;
    private SensorDoor doubleDoorOtherHalf;

	public void Awake() {
		// Keeps the last state in the Animation component, so the door expects exactly one clip.
		foreach(AnimationState a in animation) {
			animationState = a;
		}
		
		doorKeysRequired = new List<DoorKey>();
		doorKeysAcquired = new List<DoorKey>();
		doorTriggers = new List<SensorDoorTrigger>();
		
		// Speed 0 freezes the clip so Update can set its position directly; ClampForever holds the
		// end pose.
		animationState.speed = 0;
		animationState.enabled = true;
		animationState.wrapMode = WrapMode.ClampForever;
		animation.Play(animationState.name);
		
		GameManager.Instance.RegisterIGMEventListener(this);
		
		audioSource = gameObject.AddComponent<AudioSource>();
		openClip = Resources.Load("SFX/door_open", typeof(AudioClip)) as AudioClip;
		closeClip = Resources.Load("SFX/door_close", typeof(AudioClip)) as AudioClip;
	}
    private void Start()
    {
        // Runs in Start, after every Awake in the scene, because it reads the tiled level and the
        // other door half.
        FindDoubleDoorOtherHalf();
    }

	public void OnDestroy() {
		GameManager.DeregisterIGMEventListener(this);
	}

	public void Update() {
		// Example: at speed 5 and a 0.02 s frame the time moves by 0.1, so a full open or close
		// takes 0.2 s. Setting locked closes the door even while opening is true.
		animationState.normalizedTime += speed * (opening && !locked ? Time.deltaTime : -Time.deltaTime);

		animationState.normalizedTime = Mathf.Clamp01(animationState.normalizedTime);

		if(!locked && CheckUnlocked()) {
			// The emission fades from yellow (closed) to green (open) along with the animation. It
			// stays red while locked or while keys are still missing.
			indicator.material.SetColor("_Emission", Color.Lerp(closedColor, openColor, animationState.normalizedTime));
		} else {
			indicator.material.SetColor("_Emission", lockedColor);
		}
	}

	public void RegisterDoorTrigger(SensorDoorTrigger trigger) {
		if(doorTriggers != null) {
			doorTriggers.Add(trigger);
		} else {
			Debug.LogError("SensorDoor: Attempting to register door trigger while doorTriggers collection is null?");
		}
	}

	public void OpenDoor() {
		if(!CheckUnlocked())
			return;
		opening = true;

		PlayOpenAudio();
	}
    /// <summary>
    /// Opens only while the required keys are not all stolen; SensorDoorTrigger calls this when a
    /// guard is inside.
    /// </summary>
    public void OpenDoorIfLocked()
    {
        if (!CheckUnlocked())
        {
            opening = true;
            PlayOpenAudio();
        }
    }

	public void CloseDoor() {
		opening = false;

		PlayCloseAudio();
	}
    /// <summary>
    /// Guard counterpart of CloseDoor: it closes only while keys are still missing, and plays no
    /// sound.
    /// </summary>
    public void CloseDoorIfLocked()
    {
        if (!CheckUnlocked())
        {
            opening = false;
        }
    }

	#region PUBLIC MANAGEMENT METHODS
	/// <summary>
	/// The padlock is created on the first Reset of a keyed door and tinted with the first required
	/// key's colour, then reset to locked on every call. padlockAnimationPosition must be assigned
	/// for doors that need keys.
	/// </summary>
	public void Reset() {

		opening = false;
		playerHasPickedUpKeys = false;
		doorKeysAcquired.Clear();
		
		// Reset door animation
		animationState.speed = 0;
		animationState.normalizedTime = 0;
		
		//Reset padlock animations
		if(doorKeysRequired.Count > 0) {
			if(padlockAnimation == null) {
				padlockAnimation = PadlockAnimation.PadlockAnimationAtPosition(padlockAnimationPosition.position);
				padlockAnimation.transform.parent = padlockAnimationPosition;
				padlockAnimation.transform.localScale = Vector3.one;
				padlockAnimation.transform.localEulerAngles = Vector3.zero;
				padlockAnimation.SetPadlockColor(doorKeysRequired[0].KeyColor);
			}
			
			padlockAnimation.ResetToLocked();
		}

		for(int i = 0; i < doorTriggers.Count; i++) {
			doorTriggers[i].Reset();
		}

	}

	/// <summary>
	/// True when every required key is stolen, so a door with no required keys is always unlocked.
	/// </summary>
	public bool CheckUnlocked() {
		for(int i = 0; i < doorKeysRequired.Count; i++) {
			if(doorKeysRequired[i].HasBeenStolen) {
				// leave empty
			} else {
				return false;
			}
		}

		return true;
	}
	#endregion
	
	#region DOOR KEYS
	public void AddKeyToRequiredList(DoorKey dKey) {
		doorKeysRequired.Add(dKey);
	}
	
	public void RemoveKeyFromRequiredList(DoorKey dKey) {
		doorKeysRequired.Remove(dKey);
	}
	#endregion
	

	#region IGMEventListener implementation
	public void EventFired(GMEvent e) {
		// Only key-acquired events matter, and their first argument is expected to be the DoorKey.
		if(e.EventType == "EVENT_DOOR_KEY_ACQUIRED") {
			HandleDoorKeyAcquiredEvent(e.EventArgs[0] as DoorKey);
		}
	}
	#endregion

	private void HandleDoorKeyAcquiredEvent(DoorKey doorKey) {
		// if the player hasn't picked up all the necessary keys, check to see which keys the player HAS picked up
		if(!playerHasPickedUpKeys) {
			// Keys that are not on this door's required list are ignored.
			for(int i = 0; i < doorKeysRequired.Count; i++) {
				if(doorKeysRequired[i] == doorKey) {
					doorKeysAcquired.Add(doorKey);
				}
			}
			
			CheckDoorKeys();
			
			// padlockAnimation exists only after a Reset that ran with keys required.
			if(playerHasPickedUpKeys && padlockAnimation != null) {
				padlockAnimation.StartUnlockingAnimation();
				
				// OpenDoor checks CheckUnlocked again, so the door opens only if the keys also
				// report HasBeenStolen.
				if(IsPersonInsideDoorTrigger()) {
					OpenDoor();
				}
			}
		}
	}

	private bool IsPersonInsideDoorTrigger() {
		// True if any registered trigger has someone inside it.
		return doorTriggers.Select(x => x.PeopleInsideDoorTrigger).Any(b => b == true);
	}

	/// <summary>
	/// Counts the required keys that have a matching acquired entry. For example, required {red,
	/// blue} and acquired {blue, red} gives 2, which equals the required count, so the flag is set.
	/// </summary>
	private void CheckDoorKeys() {
		int numKeysAcquired = 0;
		
		for(int i = 0; i < doorKeysRequired.Count; i++) {
			for(int j = 0; j < doorKeysAcquired.Count; j++) {
				if(doorKeysAcquired[j] == doorKeysRequired[i]) {
					numKeysAcquired++;
				}
			}
		}
		
		if(numKeysAcquired == doorKeysRequired.Count) {
			playerHasPickedUpKeys = true;
		}
	}

    private void FindDoubleDoorOtherHalf()
    {
        // See if this tile is even a 'double door'
        if (!gameObject.name.Contains("Double"))
            return;

        // Attempt to find the Tile component
        Transform parentTransform = transform;
        Tile tileComponent = null;
        // Walks up from this transform through its parents until a Tile is found or the root has
        // been passed.
        for(; tileComponent == null && parentTransform != null; parentTransform = parentTransform.parent)
            tileComponent = parentTransform.GetComponent<Tile>();
        if (tileComponent == null)
        {
            Debug.Log("SensorDoor: Unable to find Tile component.");
            return;
        }

        // Find the other half of the double door
        Tile otherHalfTile = null;
        // The orientation points toward the other half. For example, an East-facing double door at
        // (5,3) checks tile (4,3) and accepts it only if that tile is a double type facing West.
        switch (tileComponent.tileOrientation)
        {
            // For double doors, the orientation indicates where the second door (the ending door) is
            case TileOrientation.East:
                otherHalfTile = GameManager.Instance.GetCurrentTiledLevel().GetTile(tileComponent.x - 1, tileComponent.y);
                if (otherHalfTile != null && otherHalfTile.tileType.ToString().ToLower().Contains("double") && otherHalfTile.tileOrientation == TileOrientation.West)
                    doubleDoorOtherHalf = otherHalfTile.GetComponentInChildren<SensorDoor>();
                break;
            case TileOrientation.West:
                otherHalfTile = GameManager.Instance.GetCurrentTiledLevel().GetTile(tileComponent.x + 1, tileComponent.y);
                if (otherHalfTile != null && otherHalfTile.tileType.ToString().ToLower().Contains("double") && otherHalfTile.tileOrientation == TileOrientation.East)
                    doubleDoorOtherHalf = otherHalfTile.GetComponentInChildren<SensorDoor>();
                break;
            case TileOrientation.North:
                otherHalfTile = GameManager.Instance.GetCurrentTiledLevel().GetTile(tileComponent.x, tileComponent.y + 1);
                if (otherHalfTile != null && otherHalfTile.tileType.ToString().ToLower().Contains("double") && otherHalfTile.tileOrientation == TileOrientation.South)
                    doubleDoorOtherHalf = otherHalfTile.GetComponentInChildren<SensorDoor>();
                break;
            case TileOrientation.South:
                otherHalfTile = GameManager.Instance.GetCurrentTiledLevel().GetTile(tileComponent.x, tileComponent.y - 1);
                if (otherHalfTile != null && otherHalfTile.tileType.ToString().ToLower().Contains("double") && otherHalfTile.tileOrientation == TileOrientation.North)
                    doubleDoorOtherHalf = otherHalfTile.GetComponentInChildren<SensorDoor>();
                break;
        }
    }

	private void PlayOpenAudio() {
        // Don't play the noise if the other door half (if we are one a double door) is playing it
        if (doubleDoorOtherHalf != null && doubleDoorOtherHalf.IsPlayingOpenAudio())
            return;
		// panLevel 1 makes the sound fully positional in 3D.
		audioSource.loop = false;
		audioSource.panLevel = 1.0f;
		audioSource.clip = openClip;
		audioSource.volume = 0.7f;
		audioSource.Play();
	}
    public bool IsPlayingOpenAudio()
    {
        // The clip is checked as well as isPlaying, so a close sound on the other half does not
        // block this open sound.
        return audioSource != null && audioSource.clip == openClip && audioSource.isPlaying;
    }

	private void PlayCloseAudio() {
        if (doubleDoorOtherHalf != null && doubleDoorOtherHalf.IsPlayingCloseAudio())
            return;
		audioSource.loop = false;
		audioSource.panLevel = 1.0f;
		audioSource.clip = closeClip;
		audioSource.volume = 0.7f;
		audioSource.Play();
	}
    public bool IsPlayingCloseAudio()
    {
        return audioSource != null && audioSource.clip == closeClip && audioSource.isPlaying;
    }
}
