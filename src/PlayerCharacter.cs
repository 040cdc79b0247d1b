/*
 * Moves the player through a CharacterController. Each frame it reads input axes, applies gravity
 * up to a terminal velocity, runs a timed dash with a cooldown, moves, then turns and animates the
 * model. Awake registers the component as the active level player's character and as an event
 * listener, and OnDestroy undoes both. A dash starts from Space, Fire1 or a "Dash" game event. The
 * input source is created lazily: a joystick on mobile, a built-in input component elsewhere.
 */
using UnityEngine;

public class PlayerCharacter : MonoBehaviour, IGMEventListener {
	
	CharacterController characterController;
	
	public float speed = 2.0f;
	public bool gravityEnabled = true;
	public float gravity = -9.8f;
	public float terminalVelocity = -6.5f;
	
	/// <summary>
	/// Vertical speed carried between frames; negative values fall, down to terminalVelocity.
	/// </summary>
	private float fallVelocity;
	private CollisionFlags collisionFlags;
	
	private CharacterInput characterInput;
	
	private GameObject characterModel;
	private Animation animation;

	private Vector2 axes;
	
	// Dash functionalities
	private Vector2 dashAxes;
	/// <summary>
	/// Seconds left in the current dash; it keeps counting below zero, and only positive values
	/// mean dashing.
	/// </summary>
	private float dashDuration = 0.0f;
	private float dashDuration_default = 0.5f;
	
	/// <summary>
	/// Cooldown before another dash is allowed; it counts down every frame, including during the
	/// dash.
	/// </summary>
	private float dashDelay = 0.0f;
	private float dashDelay_default = 3.0f;

	private float dashSpeed = 6.0f;
	
	AnimationState aniStateWalk, aniStateRoll;

	public bool IsDashing { get { return dashDuration > 0 ? true : false; } }
	private Vector3 moveDelta;
	public Transform satchelTransform;
	
	private Vector3 lookCurrent;
	
	Transform hackHips;
	
	void Awake()
	{
		characterController = GetComponent<CharacterController>();
		

		if(characterController == null) 
		{
			print("Error: PlayerCharacter requires CharacterController component.");
			DestroyImmediate(this);
		}
			
		characterModel = transform.FindChild("vincent").gameObject;
		if(characterModel != null) {
			animation = characterModel.GetComponent<Animation>();
			CacheAniStateReferences();
		}
		
		GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter = this;
		GameManager.Instance.RegisterIGMEventListener(this);
		
		hackHips = characterModel.transform.FindChild("Hips");

		satchelTransform = GameObjectExtensions.FindChildRecursive(characterModel.transform, "satchel");
	}
	
	private void CacheAniStateReferences()
	{
		if(animation == null) return;
		
		foreach(AnimationState aniState in animation) {
			if(aniState.name == "crouched_walking_2") aniStateWalk = aniState;
			else if(aniState.name == "vincent@dive roll from standing - loop") { 
				aniStateRoll = aniState;
				aniState.wrapMode = WrapMode.ClampForever;
				// Speed 1/0.5 plays the roll at double rate, and ClampForever holds its last frame
				// instead of looping.
				aniState.speed = 1.0f/dashDuration_default;
			}
		}
	}
	
	void Start()
	{
		lookCurrent = transform.forward;
		GetCharacterInputSafely();
		if(aniStateWalk != null) animation.Play(aniStateWalk.name);
	}
	
	void OnDestroy()
	{
		if(GameManager.Instance.ActiveLevelPlayer != null &&
			GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter == this) {
			GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter = null;
		}
		
		GameManager.DeregisterIGMEventListener(this);
	}
	
	public void EventFired(GMEvent e)
	{
		if(e.EventType == "Dash") { BeginDash(); }
	}
	
	void Update()
	{
		// Handle gravity
		if(!gravityEnabled || collisionFlags == CollisionFlags.Below)
		{
			// collisionFlags comes from the previous frame's Move, and the exact comparison means
			// ground contact alone; touching a wall as well counts as airborne.
			fallVelocity = 0.0f;
		} else {
			// With gravity -9.8 and a 0.02 s frame, fall speed drops by 0.196 each frame and
			// reaches the -6.5 cap after about 0.66 s.
			fallVelocity += gravity * Time.deltaTime;
			
			if(fallVelocity < terminalVelocity) {
				fallVelocity = terminalVelocity;
			}
		}
		
		// Get input axes only if playing
		if(GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Playing)
			axes = GetCharacterInputSafely();
		else axes = Vector2.zero;

		// Handle dash input
		dashDelay -= Time.deltaTime;
		// Both timers decrease unconditionally, so a dash lasts 0.5 s and the next is possible 3 s
		// after it began.
		dashDuration -= Time.deltaTime;
		
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Fire1")) BeginDash();
		
		
		// Compute applied axes and multiply by speed ('move')
		float appliedSpeed = (dashDuration > 0) ? dashSpeed: speed;
		// During a dash the locked, normalized dash direction is used at dashSpeed 6, ignoring
		// current input.
		var appliedAxes = (dashDuration > 0) ? dashAxes : axes;
		// Input x and y map to world x and z; axes (1,0) at speed 2 and a 0.02 s frame move 0.04
		// units along x.
		moveDelta = new Vector3(appliedAxes.x * appliedSpeed * Time.deltaTime,
					fallVelocity * Time.deltaTime,
					appliedAxes.y * appliedSpeed * Time.deltaTime);
		if(Input.GetKeyDown(KeyCode.J)) {
			Debug.Log(string.Format("appliedAxes={0}, appliedSpeed={1}, deltaTime={2}", appliedAxes, appliedSpeed, Time.deltaTime));
			Debug.Log("Speed: "+speed);
			Debug.Log("dashDuration"+dashDuration);
			Debug.Log("Movedelta: "+moveDelta);
		}
		// The returned flags decide next frame's gravity handling.
		collisionFlags = characterController.Move(moveDelta);
		
		// Handle animation updates
		UpdateAnimation();
		
		if (Input.GetButtonDown("Start"))
		{
			// The Start button toggles between pausing and resuming the level.
			if (GameManager.Instance.ActiveLevelPlayer.CurrentLevelState != LevelState.Paused)
			{
				GameManager.Instance.FireEventWithName("PauseLevel");
			}
			else
			{
				GameManager.Instance.FireEventWithName("ResumeLevel");
			}
		}
	}
	
	void LateUpdate()
	{
		// Runs after animation each frame and clamps the hips' local z so it never goes above 0.
		if(hackHips.localPosition.z > 0) hackHips.localPosition = new Vector3(hackHips.localPosition.x, hackHips.localPosition.y, 0);
	}
	
	void BeginDash()
	{
		var axes = GetCharacterInputSafely();
		// A dash needs an expired cooldown and stick input above 0.1 in magnitude (squared 0.01).
		// Normalizing gives diagonal dashes the same speed as straight ones.
		if(dashDelay <= 0 && axes.sqrMagnitude > 0.01f) {
			dashDelay = dashDelay_default;
			dashDuration = dashDuration_default;
			dashAxes = axes.normalized;
			
			MusicManager.Instance.PlayEffect("gruntsound", 0.7f);
		}
	}
	
	private void UpdateAnimation()
	{
		var appliedAxes = (dashDuration > 0) ? dashAxes : axes;
		
		// Yaw handling
		if(appliedAxes.sqrMagnitude > 0.01f)
		{
			var desired = new Vector3(appliedAxes.x, 0, appliedAxes.y);
			// Turns the facing toward the movement direction at up to 8 radians per second instead
			// of snapping.
			lookCurrent = Vector3.RotateTowards(lookCurrent, desired, 8.0f * Time.deltaTime, 1.0f * Time.deltaTime);
			transform.LookAt(transform.position + lookCurrent);
		}

		if(animation == null) return;
		
		// Animation handling
		if(aniStateWalk != null && dashDuration <= 3.0f/40.0f) {
			// Walking resumes once 0.075 s or less of the dash remains, giving the cross-fade time
			// to blend. Walk playback speed follows stick magnitude, so zero input freezes the
			// clip.
			animation.CrossFade(aniStateWalk.name, 0.15f);
			aniStateWalk.speed = axes.magnitude;
		} else {
			animation.CrossFade(aniStateRoll.name, 0.15f);
		}
	}
	
	/// <summary>
	/// Returns a 0 to 1 value for a cooldown display. During a dash it is the elapsed fraction, so
	/// 0.2 s left gives 0.6. Afterwards it is the remaining cooldown fraction, so 1.5 s left gives
	/// 0.5, falling to 0.
	/// </summary>
	public float GetNormalisedDashDelay()
	{
		if(dashDuration <= 0) {
			return dashDelay < 0 ? 0f : dashDelay / dashDelay_default;
		}
		
		return 1 - (dashDuration / dashDuration_default);
	}
	
	/// <summary>
	/// The first call only creates the input source and returns zero. On mobile, if no joystick is
	/// found the field stays null and the lookup repeats on the next call.
	/// </summary>
	private Vector2 GetCharacterInputSafely()
	{	
		// The cache input is null, so it needs to be created
		if(characterInput == null) {
			
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				characterInput = (CharacterInput) FindObjectOfType(typeof(NGUIJoystick));
			} else {
				characterInput = gameObject.AddComponent<BuiltinCharacterInput>();
			}
			
			return Vector2.zero;
		}
		
		return characterInput.Axes;
	}
}
