/*
 * Implements a key the player steals by staying inside its trigger collider until an accumulated
 * timer reaches SecondsToSteal. OnTriggerEnter and OnTriggerExit set playerWithinRange and aim a
 * BitStreamAnimation from the key to the player's satchel. Update then grows or drains
 * SecondsWithinRange, whose setter drives the timer shell's shader cutoff, and fades the bit trail
 * in or out. Reaching the threshold marks the key stolen, fires the acquired event and plays the
 * success clip. PlayerCaught and LevelWon events silence audio and fade the trail, Reset restores
 * the unstolen state, and ToXML and FromXML persist colour, door tiles and steal time.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class DoorKey : MonoBehaviour, IGMEventListener, IResettable, ISaveRestorable
{
	#region Members
	
	// Events
	public const string DOOR_KEY_ACQUIRED_EVENT = "EVENT_DOOR_KEY_ACQUIRED";
	public const string DOOR_KEY_START_EVENT = "EVENT_DOOR_KEY_START";
	public const string DOOR_KEY_RESET = "EVENT_DOOR_KEY_RESET";

	public MeshRenderer doorKeyMeshRenderer;
	public MeshRenderer doorKeyTimerRenderer;
	public GameObject doorKeyGlow;
	public BitStreamAnimation bitStreamAnimation;
	public float secondsWithinRange;
	public bool playerWithinRange;

	public System.Guid doorGuid;
	public Color keyColor;
	#endregion

	#region Audio
	private AudioSource audioSource;
	private AudioClip sniffingClip, successClip, failureClip;
	#endregion

	// Local member variables
	private float doorKeyGlowSize;
	private bool playerCaught;
	
	#region Properties
	
	public Color KeyColor
	{
		get { return keyColor; }
		set
		{
			// Renderers are only touched when the colour actually changes, so assigning the
			// current colour leaves all materials as they are.
			if (keyColor != value)
			{
				this.keyColor = value;
			
				// Update doorKeyMeshRenderer
				this.doorKeyMeshRenderer.material.color = this.keyColor;
				this.doorKeyTimerRenderer.material.SetColor("_Emission", this.keyColor);
				// The LineRendererColor setter looks up its own LineRenderer when it is unset, so
				// this works even before the BitStreamAnimation has run Awake.
				this.bitStreamAnimation.LineRendererColor = this.keyColor;
				Color glowColor = this.keyColor;
				// The glow always uses half alpha, whatever alpha the key colour itself has.
				glowColor.a = 0.5f;
				this.doorKeyGlow.renderer.material.SetColor("_TintColor", glowColor);
			}
		}
	}
	
	public float SecondsToSteal { get; set; }
	public bool HasBeenStolen { get; set; }
	public List<KeyValuePair<int, int>> DoorCoordinates { get; set; }

	public float SecondsWithinRange
	{
		get { return secondsWithinRange; }
		set
		{
		// Only a changed value rewrites the shader, which is why Reset also sets _Cutoff directly.
		if (secondsWithinRange != value)
		{
			secondsWithinRange = value;
		
				// Shader _Cutoff values: 1f is mesh at zero fill, 0.02 is at 100% fill
				// Clamp 100% fill to shader at 0.98
				float shaderCutoff = 1.0f - ( (secondsWithinRange / SecondsToSteal) * 0.98f);
				// The cutoff maps progress onto the shader. With SecondsToSteal 3, 0 seconds gives
				// 1.0 (empty), 1.5 seconds gives 1 - 0.5 * 0.98 = 0.51, and 3 seconds gives 0.02
				// (full).
				this.doorKeyTimerRenderer.material.SetFloat("_Cutoff", shaderCutoff);
		}

		}
	}
	#endregion
	
	#region MonoBehaviour Overrides
	// Use this for initialization
	void Awake ()
	{
		// A fresh identifier is made on every Awake, and FromXML does not read the saved guid
		// attribute, so a loaded key keeps this new value.
		this.doorGuid = Guid.NewGuid();
		
		// Default member variables
		this.secondsWithinRange = 0.0f;
		this.playerWithinRange = false;
		this.DoorCoordinates = new List<KeyValuePair<int, int>>();
		// Set through the property so the mesh, timer shell, trail and glow all pick up the
		// default colour. The referenced renderers and bitStreamAnimation must already be assigned
		// when Awake runs.
		this.KeyColor = Color.magenta;
		this.SecondsToSteal = 3.0f;
		this.HasBeenStolen = false;
		
		// BitStreamAnimation calls this to get the remaining steal time, and it only spawns a bit
		// while that time is at least its fullMovementTime.
		this.bitStreamAnimation.getTimeRemaining += GetTimeRemaining;

		// Audio setup
		audioSource = gameObject.AddComponent<AudioSource>();
		sniffingClip = Resources.Load("SFX/doorkey_sniffing", typeof(AudioClip)) as AudioClip;
		successClip = Resources.Load("SFX/doorkey_success", typeof(AudioClip)) as AudioClip;
		failureClip = Resources.Load("SFX/doorkey_failure", typeof(AudioClip)) as AudioClip;

		// Registered here and removed in OnDestroy, so EventFired receives PlayerCaught and
		// LevelWon while the key exists.
		GameManager.Instance.RegisterIGMEventListener(this);
	}

	void Start()
	{
		// Send a start event (for tutorial level)
		GameManager.Instance.FireEventWithName(DOOR_KEY_START_EVENT, new object[] { this });
	}

	void OnDestroy()
	{
		GameManager.DeregisterIGMEventListener(this);
	}
	
	void Update()
	{
		// Alpha is clamped by its setter, so at 5 per second a full trail fades out in 0.2
		// seconds, and reaching zero retires every bit.
		if (playerCaught)
			this.bitStreamAnimation.Alpha -= 5.0f * Time.deltaTime;

		if (!this.HasBeenStolen)
		{
			// Update the glow
			this.doorKeyGlowSize = 10.0f + Mathf.Sin(Time.timeSinceLevelLoad * 4.0f);
			
			// The threshold is checked before the increment below, so the steal happens on the
			// frame after SecondsWithinRange reaches SecondsToSteal. Setting HasBeenStolen keeps
			// every later frame out of this branch.
			if(this.playerWithinRange)
			{
				// Update seconds within range
				if(this.secondsWithinRange >= this.SecondsToSteal)
				{
					// Beware of double counting, as we're calling this little statement in Update()
					this.HasBeenStolen = true;
					
					this.UpdateParticleRendering();
					
					// Event that this key has been taken!
					GameManager.Instance.FireEventWithName(DOOR_KEY_ACQUIRED_EVENT, new object[] {this});

					// Play success audio
					PlaySuccessAudio();

					// Make sure we're filled in
					this.doorKeyTimerRenderer.material.SetFloat("_Cutoff", 0.02f);
				}

				// Progress climbs one unit per real second and is capped at SecondsToSteal, so the
				// shader never goes past its full-fill value.
				float newVal = this.SecondsWithinRange + Time.deltaTime;
				this.SecondsWithinRange = Mathf.Min(newVal, this.SecondsToSteal);
				
				// Make trail
				this.bitStreamAnimation.Alpha += Mathf.Min(5.0f * Time.deltaTime, 0.1f);
			}
			else
			{
				// Leaving the trigger drains progress at the same rate instead of zeroing it. For
				// example, 2 of 3 seconds followed by 0.5 seconds outside leaves 1.5.
				float newVal = this.SecondsWithinRange - Time.deltaTime;
				this.SecondsWithinRange = Mathf.Max(newVal, 0.0f);
				
				
				// Remove trail
				this.bitStreamAnimation.Alpha -= 5.0f * Time.deltaTime;
			}
		}
		else
		{
			// Random animation of the glow growing smaller to a sphere (while we're dying)
			this.doorKeyGlowSize -= Time.deltaTime * 5.0f;
			// Before the steal the glow oscillates between 9 and 11. After it, the glow shrinks to
			// zero in about two seconds, and the clamp keeps the scale from going negative.
			this.doorKeyGlowSize = Mathf.Max(0.0f, this.doorKeyGlowSize);

			this.bitStreamAnimation.Alpha -= 5.0f * Time.deltaTime;
		}
		
		// Update glow object
		if(this.doorKeyGlow != null)
			this.doorKeyGlow.transform.localScale = Vector3.one * this.doorKeyGlowSize;
	}
	
	public void OnTriggerEnter(Collider other)
	{
		// Only colliders on the Player layer count, and that object is expected to carry a
		// PlayerCharacter with a satchelTransform.
		if(other.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			this.playerWithinRange = true;
			
			// Get the player character so we can set the transform start and end points
			PlayerCharacter player = other.gameObject.GetComponent<PlayerCharacter>();
			// Assigning both ends lets BitStreamAnimation.Update run, since it returns early while
			// either transform is null.
			this.bitStreamAnimation.fromTransform = this.transform;
			this.bitStreamAnimation.toTransform = player.satchelTransform;
			
			UpdateParticleRendering();

			// Entering after the key is stolen still retargets the trail but starts no sniffing
			// loop.
			if (!this.HasBeenStolen)
				PlaySniffingAudio();
		}
		
	}
	
	public void OnTriggerExit(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			this.playerWithinRange = false;
			
			UpdateParticleRendering();

			// Leaving early plays the failure clip, which replaces the looping sniffing clip on
			// the shared AudioSource.
			if(!this.HasBeenStolen)
				PlayFailureAudio();
		}
	}
	#endregion
	
	void UpdateParticleRendering()
	{
	}
	
	#region Helper Methods
	
	/// <summary>
	/// For example, SecondsToSteal 3 with 2.2 seconds accumulated returns 0.8.
	/// </summary>
	private float GetTimeRemaining()
	{
		return this.SecondsToSteal - this.secondsWithinRange;
	}
	#endregion
	
	#region ISaveRestorable implementation
	public string XMLElementName()
	{
		return "DoorKey";
	}
	
	public GameObject prefabObject()
	{
		return null;
	}

	/// <summary>
	/// Colour and steal time are written with the invariant culture so decimal points survive any
	/// locale. Each door tile becomes a DoorTile child with integer x and y.
	/// </summary>
	public void ToXML(XmlDocument doc, XmlElement parent)
	{
		XmlElement doorKey = doc.CreateElement("DoorKey");
		parent.AppendChild(doorKey);
		doorKey.SetAttribute("guid", this.doorGuid.ToString());
		doorKey.SetAttribute("r", this.KeyColor.r.ToString(CultureInfo.InvariantCulture));
		doorKey.SetAttribute("g", this.KeyColor.g.ToString(CultureInfo.InvariantCulture));
		doorKey.SetAttribute("b", this.KeyColor.b.ToString(CultureInfo.InvariantCulture));
		doorKey.SetAttribute("a", this.KeyColor.a.ToString(CultureInfo.InvariantCulture));
		
		// Save tile coordinates
		foreach(KeyValuePair<int, int> doorCoordinate in this.DoorCoordinates)
		{
			XmlElement child = doc.CreateElement("DoorTile");
			doorKey.AppendChild(child);
			child.SetAttribute("x", doorCoordinate.Key.ToString());
			child.SetAttribute("y", doorCoordinate.Value.ToString());
		}

		//Save timer
		doorKey.SetAttribute("secondsToSteal", this.SecondsToSteal.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Every child node is read as a door tile with x and y attributes and appended to
	/// DoorCoordinates, which is not cleared first. The r, g, b and a attributes are required,
	/// while secondsToSteal is optional and otherwise stays at the 3 seconds set in Awake.
	/// </summary>
	public void FromXML(XmlElement elt, TiledLevel tiledLevel)
	{
		if (elt.Name != "DoorKey")
		{
			throw new Exception("DoorKey: Invalid XML element " + elt.Name);
		}

		this.KeyColor = new Color(float.Parse(elt.Attributes["r"].Value, CultureInfo.InvariantCulture),
											float.Parse(elt.Attributes["g"].Value, CultureInfo.InvariantCulture),
											float.Parse(elt.Attributes["b"].Value, CultureInfo.InvariantCulture),
											float.Parse(elt.Attributes["a"].Value, CultureInfo.InvariantCulture));

		foreach(XmlNode child in elt.ChildNodes)
		{
			int x = int.Parse(child.Attributes["x"].Value);
			int y = int.Parse(child.Attributes["y"].Value);
			this.DoorCoordinates.Add(new KeyValuePair<int, int>(x, y));
		}

		//Load timer
		if (elt.Attributes["secondsToSteal"] != null)
			this.SecondsToSteal = float.Parse(elt.Attributes["secondsToSteal"].Value, CultureInfo.InvariantCulture);

	}
	#endregion

	#region IResettable implementation
	public void Reset()
	{
		//Visual
		this.secondsWithinRange = 0.0f;
		this.playerWithinRange = false;
		this.HasBeenStolen = false;
		this.doorKeyMeshRenderer.material.color = this.KeyColor;
		this.UpdateParticleRendering();
		// Setting Alpha to zero moves any active trail bits to the spare list and deactivates
		// them.
		this.bitStreamAnimation.Alpha = 0.0f;
		this.SecondsWithinRange = 0.0f;

		// Make shell cut off at nothing
		this.doorKeyTimerRenderer.material.SetFloat("_Cutoff", 1.0f);

		// Clearing playerCaught lets audio play again and stops Update from forcing the trail to
		// fade.
		this.playerCaught = false;

		GameManager.Instance.FireEventWithName(DOOR_KEY_RESET, new object[] { this });

		StopAudio();
	}
	#endregion

	#region IGMEventListener implementation
	public void EventFired(GMEvent e)
	{
		// PlayerCaught and LevelWon are handled identically. Audio stops, and playerCaught makes
		// Update fade the trail and blocks further clips until Reset.
		if (e.EventType == "PlayerCaught")
		{
			StopAudio();
			playerCaught = true;
		}

		if (e.EventType == "LevelWon")
		{
			StopAudio();
			playerCaught = true;
		}

	}
	#endregion
	
	#region Audio
	/// <summary>
	/// All three clips share one AudioSource with panLevel 0, so each Play replaces whatever was
	/// sounding. Sniffing loops at 0.15 volume, while success and failure play once at 0.3.
	/// </summary>
	void PlaySniffingAudio()
	{
		if (playerCaught)
			return;

		audioSource.loop = true;
		audioSource.panLevel = 0;
		audioSource.clip = sniffingClip;
		audioSource.volume = 0.15f;
		audioSource.Play();
	}

	void PlaySuccessAudio()
	{
		if (playerCaught)
			return;

		audioSource.loop = false;
		audioSource.panLevel = 0;
		audioSource.clip = successClip;
		audioSource.volume = 0.3f;
		audioSource.Play();
	}

	void PlayFailureAudio()
	{
		if (playerCaught)
			return;

		audioSource.loop = false;
		audioSource.panLevel = 0;
		audioSource.clip = failureClip;
		audioSource.volume = 0.3f;
		audioSource.Play();
	}

	void StopAudio()
	{
		if(audioSource.isPlaying)
			audioSource.Stop();
	}
	#endregion
}
