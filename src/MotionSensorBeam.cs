/*
 * Counts the players and guards inside the beam's trigger and fades the beam down while a guard is
 * inside, back up after it leaves. During play it fires a PlayerCaught event with an alarm
 * whenever a player is inside a beam that is not powered down. Trigger callbacks keep the two
 * counters; Update turns them into strength, redness, tint and the catch check.
 */
using UnityEngine;

public class MotionSensorBeam : MonoBehaviour {
	
	private const float 		BEAM_DOWN_LERP_PER_SEC 		= -3f;
	private const float 		BEAM_UP_LERP_PER_SEC 		= 2f;
	private const float 		BEAM_REDDEN_LERP_PER_SEC 	= 10f;
	
	/// <summary>
	/// Ranges from -6 to 1; below 0.5 the beam counts as powered down.
	/// </summary>
	public float 				beamStrength 				= 1f; 			//low value=bad    high value=good 
	public float 				beamRedness 				= 0f; 
    private float               beamStrengthDeltaPerSec 	= 0f;
    private float 				beamRednessDeltaPerSec 		= 0f;
	private bool				beamActivated 				= true;
	
    private bool                playerCaught 				= false;
	
    public int 					playersWithinBeam 			= 0;
    public int 					guardsWithinBeam 			= 0;

    
   	Color 						BLUE_SHADE 					= new Color(0.03f, 0.1f, 0.3f, 1f); 
    Color 						RED_SHADE 					= new Color(0.1f, 0,0, 1f);
        
    public Renderer[] beamRenderers;
	
	private AudioSource 		audioSource;
	private AudioClip 			alarmClip;
	
	public bool BeamActivated
	{
		get
		{
			return beamActivated;
		}
		set
		{
			beamActivated 			= value;
		}
	}
	
	void Awake()
	{
		audioSource 		=	gameObject.AddComponent<AudioSource>();
		
		alarmClip		=	Resources.Load("SFX/triggered_alarm", typeof(AudioClip)) as AudioClip;
	}
	
    void Start ()
    {
    }
    
    void Update ()
    {
		// Strength rises at 2 per second unless the beam is activated with a guard inside, when it
		// falls at 3 per second. From full it drops below 0.5 after (1 − 0.5) / 3 ≈ 0.17 seconds.
		if (!beamActivated || guardsWithinBeam == 0)
		{
			beamStrength += BEAM_UP_LERP_PER_SEC * Time.deltaTime;
		}
		else if (beamActivated)
		{
			beamStrength += BEAM_DOWN_LERP_PER_SEC * Time.deltaTime;
		}
		
        beamRedness 			+= Time.deltaTime * beamRednessDeltaPerSec;
        
        // Hitting zero with a guard inside drops strength to -6, so after the guard leaves it
        // needs (0.5 + 6) / 2 = 3.25 seconds to pass 0.5 again.
        if (beamStrength <= 0f && guardsWithinBeam > 0)
		{
			beamStrength 		= -6f;
		}
		else if (beamStrength > 1)
		{
			beamStrength		= 1f;
		}
		
		if (beamRenderers != null)
		{
			// Color.Lerp clamps its factor to 0–1, so a negative strength gives a fully clear
			// beam.
			Color c 			= calculateColor();

            for (int i = 0; i < beamRenderers.Length; i++)
			{
                beamRenderers[i].material.SetColor("_TintColor", c);
			}
		}
		
		// The player is caught when inside a beam that is not powered down
        if (playersWithinBeam > 0 
				&& !IsPoweredDown()
			    && GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Playing)
        {
            GameManager.Instance.FireEventWithName("PlayerCaught", new object[] {gameObject});
            playerCaught 					= true;
            // Redness rises at 10 per second, reaching full red after 0.1 seconds.
            beamRednessDeltaPerSec 			= BEAM_REDDEN_LERP_PER_SEC;
			
			PlayAlarmSound();
        }
    }
    
    /**
     *
     * Calculates alpha based 
     * on the current variables
     */
    private Color calculateColor()
    {
        //we have a color variable called redness
        //we have a color value called strength
        Color redness 			= Color.Lerp(BLUE_SHADE, RED_SHADE, beamRedness);
        Color alpha 			= Color.Lerp(Color.clear, redness, beamStrength); 
     
        return alpha;
    }
	
	public void UpdateBeamPosition(Vector3 start, Vector3 end)
	{
		// Midway between the plates, facing the start and stretched along local z to their
		// distance. Example: start (0,0,0) and end (4,0,0) give position (2,0,0) and z scale 4.
		transform.position 		= (start + end)*0.5f;

        //We look at the start position
        transform.LookAt(start);
        
        transform.localScale 	= new Vector3(0.1f, 0.1f, Vector3.Distance(start, end));
	}
	
	// Fires when a guard or player enters the beam.
	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("GuardDeactivate"))
		{
			++guardsWithinBeam;
		}
		else if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			++playersWithinBeam;
		}
	}
	
	// Fires when a guard or player leaves the beam.
    public void OnTriggerExit(Collider other)
    {
		if (other.gameObject.layer == LayerMask.NameToLayer("GuardDeactivate"))
		{
			--guardsWithinBeam;
			// Clamped so an exit after Reset zeroed the counter doesn't go negative.
			guardsWithinBeam 	= Mathf.Max(guardsWithinBeam, 0);
		}
		else if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			--playersWithinBeam;
			playersWithinBeam 	= Mathf.Max(playersWithinBeam, 0);
		}
    }
    
	/*
	 * IsPoweredDown return true if the beam is off
	 */
    public bool IsPoweredDown()
    {
		return beamStrength < 0.5f;
    }
    
    public void Reset()
    {
        beamStrength 					= 1f;
        beamRedness 					= 0f;
        beamStrengthDeltaPerSec			= 0f;
		beamRednessDeltaPerSec 			= 0f;
		beamActivated 					= true;
        playerCaught 					= false;
        playersWithinBeam 				= 0;
        guardsWithinBeam 				= 0;
		
		if (beamRenderers != null)
		{
			// With strength 1 this equals BLUE_SHADE.
			Color theColor 	=	new Color(0.03f * beamStrength, beamStrength * 0.1f, beamStrength * 0.3f, 1f);
			
			for (int i = 0; i < beamRenderers.Length; ++i)
			{
				beamRenderers[i].material.SetColor("_TintColor", theColor);
			}
		}
    }
	
	void PlayAlarmSound()
	{						
		audioSource.loop 		= false;
		// Pan level 0.5 blends flat and positional sound.
		audioSource.panLevel 	= 0.5f;
		audioSource.clip 		= alarmClip;
		audioSource.volume 		= 0.8f;
        audioSource.Play();	
	}
}
