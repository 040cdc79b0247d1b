/*
 * Plays a one-second padlock unlock effect and then destroys its own object. Start snaps the lock
 * and pad quads to their locked pose, and StartUnlockingAnimation sets the flag that lets Update
 * advance a clock. Each frame that clock is turned into quad positions and a whole-object scale by
 * piecewise curves, and the object is destroyed once the clock reaches 1. The static
 * PadlockAnimationAtPosition either reuses a padlock already near a point or spawns a new one from
 * a Resources prefab.
 */
using UnityEngine;

public class PadlockAnimation : MonoBehaviour {

	public const string PADLOCK_ANIMATION_PREFAB_PATH = "Prefabs/Obstacles/PadlockAnimation";
	public static GameObject PadlockAnimationPrefab = null;

	public GameObject padQuad;
	public GameObject lockQuad;
	public GameObject backgroundQuad;
	public static Vector3 lockedLockLocalPosition = new Vector3(0, 1.2f, 0);
	public static Vector3 unlockedLockLocalPosition = new Vector3(0, 1.35f, 0);

	/// <summary>
	/// Animation clock that starts at 0 and grows by one unit per second while isAnimating is set,
	/// so the whole effect takes one second.
	/// </summary>
	private float animationLerp;
	public bool isAnimating = false;

	void Awake () 
	{
	
	}

	void Start()
	{
		ResetToLocked();
	}

	// Update is called once per frame
	void Update () 
	{
		if(isAnimating)
		{
			// The factor 1 is the playback rate: 1 means the clock reaches 1 after one second of
			// frames.
			animationLerp += Time.deltaTime * 1f;

			lockQuad.transform.localPosition = LockPositionFromAnimationTime(animationLerp);
			padQuad.transform.localPosition = PadPositionFromAnimationTime(animationLerp);
			transform.localScale = ScaleFromAnimationTime(animationLerp);

			// Scale has already reached zero by this point, so the padlock vanishes and is then
			// removed for good.
			if(animationLerp >= 1)
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void StartUnlockingAnimation()
	{
		isAnimating = true;
	}

	/// <summary>
	/// Clears the flag and the clock and poses everything as at time 0, so an animation that was
	/// stopped partway can be replayed from the start.
	/// </summary>
	public void ResetToLocked()
	{
		isAnimating = false;
		animationLerp = 0;

		transform.localScale = Vector3.one;
		lockQuad.transform.localPosition = LockPositionFromAnimationTime(0);
		padQuad.transform.localPosition = PadPositionFromAnimationTime(0);
		transform.eulerAngles = new Vector3(90, 0, 0);
	}

	Vector3 LockPositionFromAnimationTime(float animationTime)
	{
		return LocalPositionFromAnimationTime(animationTime, 1.20f, 1.27f);
	}

	Vector3 PadPositionFromAnimationTime(float animationTime)
	{
		return LocalPositionFromAnimationTime(animationTime, 0f, -0.07f);
	}

	Vector3 LocalPositionFromAnimationTime(float animationTime, float start, float end)
	{
		return new Vector3(0, LocalPositionYFromAnimationTime(animationTime, start, end), 0);
	}

	/// <summary>
	/// Moves from start to end over the first half second and then holds at end. For example, at
	/// time 0.25 the local lerp is 0.5, so the lock's y is halfway between 1.20 and 1.27, which is
	/// 1.235.
	/// </summary>
	float LocalPositionYFromAnimationTime(float animationTime, float start, float end)
	{
		float t0 = 0;
		float t1 = 0.5f;

		if(animationTime <= t0)
		{
			return start;
		}
		else if(animationTime <= t1)
		{
			// With t0 at 0 this is animationTime / 0.5, which runs from 0 to 1 across this branch.
			float localLerp = (animationTime - t0) / t1 - t0;

			return Mathf.Lerp(start, end, localLerp);
		}
		else
		{
			return end;
		}
	}

	/// <summary>
	/// Grows with an ease-out to 1.2 by time 0.3, holds at 1.2 until 0.8, then eases in down to 0
	/// at time 1. For example, time 0.15 gives a local lerp of 0.75 and a scale of 1.15, and time
	/// 0.9 gives (0.1/0.2)² = 0.25 and a scale of 1.2 × 0.75 = 0.9.
	/// </summary>
	Vector3 ScaleFromAnimationTime(float animationTime)
	{
		float t0 = 0.3f;
		float t1 = 0.8f;
		float t2 = 1.2f;

		if(animationTime <= t0)
		{
			float localLerp = 1 - Mathf.Pow(1 - animationTime/t0, 2);

			return Vector3.one *(1 + localLerp * (t2 - 1));

		}
		else if(animationTime <= t1)
		{
			return Vector3.one * t2;
			
		}
		else if(animationTime <= 1)
		{
			float localLerp = Mathf.Pow((animationTime-t1) / (1-t1), 2); 

			return Vector3.one*t2*(1-localLerp);
		}

		// Past time 1 the padlock stays at zero size for any frame that runs before it is
		// destroyed.
		return Vector3.zero;
	}

	public void SetPadlockColor(Color color)
	{
		backgroundQuad.renderer.material.SetColor("_Emission", color);
	}

	/// <summary>
	/// A padlock less than 0.5 units from the point counts as already there, so repeated calls for
	/// one tile share one padlock. Otherwise a new one is loaded and placed.
	/// </summary>
	public static PadlockAnimation PadlockAnimationAtPosition(Vector3 desiredPosition)
	{
		PadlockAnimation[] padlocks = FindObjectsOfType(typeof(PadlockAnimation)) as PadlockAnimation[];
		
		foreach(PadlockAnimation padlock in padlocks)
		{
			if(Vector3.Distance(padlock.transform.position, desiredPosition) < 0.5f)
			{
				return padlock;
			}
		}

		GameObject prefab  = Resources.Load(PADLOCK_ANIMATION_PREFAB_PATH) as GameObject;
		GameObject newPadlock = Instantiate(prefab) as GameObject;
		PadlockAnimation newPadlockAnim = newPadlock.GetComponent<PadlockAnimation>();
		newPadlock.transform.position = desiredPosition;

		return newPadlockAnim;
	}

}
