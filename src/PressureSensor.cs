/*
 * A floor pressure sensor that runs a timed loop of Off, TurningOn, On and TurningOff, and traps
 * the player if they are standing on it while it is On and not dashing. Update moves one shared
 * progress value, lerpCurrentState, toward 1 at a per-state rate and switches state when it
 * arrives. Reset, and through it SetStateForStartTime, puts the sensor at the point in the loop
 * given by startTime, so sensors with different start times are out of step. The sensor also saves
 * and loads its timings as XML, and it draws level-editor fields that write straight into those
 * timings.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;

public class PressureSensor : Security, ISaveRestorable, ISelectEditable {

	/// <summary>
	/// CaughtPlayer has no transition out of it in Update. Only Reset leaves it.
	/// </summary>
	public enum PressureSensorState
	{
		Off,
		TurningOn,
		On,
		TurningOff,
		CaughtPlayer
	}
	public LineRenderer renderedMesh;
	public PressureSensorState currentSensorState;
	public bool playerIsWithinTrigger;
	public Color uncaughtColor = new Color(0, 0, 1, 1);
	public Color caughtColor = new Color(1, 0, 0, 1);
	public float timeInOffState = 1f;
	public float changeStateTime = 0.5f;
	public float timeInOnState = 1f;
	public float startTime;

	/// <summary>
	/// Progress from 0 to 1 within the current state. It is capped at 1, and reaching 1 triggers
	/// the next state.
	/// </summary>
	public float lerpCurrentState;
	/// <summary>
	/// Rate of progress per second, set to 1 divided by the current state's duration, so progress
	/// reaches 1 exactly when that duration has passed.
	/// </summary>
	public float lerpCurrentStatePerSec;

	private AudioSource audioSource;
	private AudioClip alarmClip;

	private bool isSelected = false;
	private System.Action<ISelectEditable> changeSelectableCallback;

	/// <summary>
	/// Fades the blue tint: 0 is fully visible and 1 is fully transparent. The material is touched
	/// only when the value changes, and the starting value of -1 makes sure the first assignment
	/// always writes.
	/// </summary>
	private float AlphaCutoff
	{
		get
		{
			return alphaCutoff;
		}
		set
		{
			if(alphaCutoff != value)
			{
				alphaCutoff = value;
				renderedMesh.material.SetColor("_TintColor", new Color(uncaughtColor.r, uncaughtColor.g, uncaughtColor.b, 1 - alphaCutoff));
			}
		}
	}
	private float alphaCutoff = -1;
	/// <summary>
	/// Blends the tint from the uncaught to the caught colour. It writes the same _TintColor
	/// property as AlphaCutoff, so whichever setter ran last decides the colour.
	/// </summary>
	private float ColorLerp
	{
		get
		{
			return colorLerp;
		}
		set
		{
			if(colorLerp != value)
			{
				colorLerp = value;
				renderedMesh.material.SetColor("_TintColor", Color.Lerp(uncaughtColor, caughtColor, colorLerp));
			}
		}
	}
	private float colorLerp = -1;

	void Awake()
	{
		InitialiseNumTextFields();

		audioSource = gameObject.AddComponent<AudioSource>();
		alarmClip = Resources.Load("SFX/triggered_alarm", typeof(AudioClip)) as AudioClip;
	}

	void Start()
	{
		Reset();
	}

	void Update()
	{
		// Progress is capped so a long frame cannot overshoot, and hasReachedEndOfLerp becomes
		// true on the first frame it touches 1.
		lerpCurrentState += lerpCurrentStatePerSec * Time.deltaTime;
		lerpCurrentState = Mathf.Min(lerpCurrentState, 1);

		bool hasReachedEndOfLerp = (lerpCurrentState >= 1);

		switch(currentSensorState)
		{
		case PressureSensorState.CaughtPlayer:
			// At a rate of 4 per second the tint turns fully red in a quarter of a second.
			ColorLerp = lerpCurrentState;
			break;
		case PressureSensorState.Off:
			if(hasReachedEndOfLerp)
			{
				currentSensorState = PressureSensorState.TurningOn;
				lerpCurrentState = 0;
				lerpCurrentStatePerSec = 1.0f / changeStateTime;
			}
			break;
		case PressureSensorState.On:
			// A dashing player crosses an On sensor without being caught. The alarm and the
			// PlayerCaught event fire only while the level is in the Playing state, but the sensor
			// still goes to CaughtPlayer in any other state.
			if(playerIsWithinTrigger && !GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.IsDashing)
			{
				currentSensorState = PressureSensorState.CaughtPlayer;
				lerpCurrentState = 0;
				lerpCurrentStatePerSec = 4;
				if(GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Playing)
				{
					GameManager.Instance.FireEvent(new GMEvent("PlayerCaught", this));
					PlayAlarmSound();
				}
			}
			else if(hasReachedEndOfLerp)
			{
				currentSensorState = PressureSensorState.TurningOff;
				lerpCurrentState = 0;
				lerpCurrentStatePerSec = 1.0f / changeStateTime;
			}
			break;
		case PressureSensorState.TurningOff:
			AlphaCutoff = lerpCurrentState;

			if(hasReachedEndOfLerp)
			{
				currentSensorState = PressureSensorState.Off;
				lerpCurrentState = 0;
				lerpCurrentStatePerSec = 1.0f / timeInOffState;
			}
			break;
		case PressureSensorState.TurningOn:
			AlphaCutoff = 1 - lerpCurrentState;
			
			if(hasReachedEndOfLerp)
			{
				currentSensorState = PressureSensorState.On;
				lerpCurrentState = 0;
				lerpCurrentStatePerSec = 1.0f / timeInOnState;
			}
			break;
		default:
			break;

		}
	}

	/// <summary>
	/// Maps startTime onto the loop. For example, with 1 s off, 0.5 s changing and 1 s on, the loop
	/// is 3 s long. A startTime of 2 wraps to 2, which falls in On with progress (2 − 1 − 0.5) / 1
	/// = 0.5. A startTime of 4 wraps to 1 and begins TurningOn at progress 0.
	/// </summary>
	void SetStateForStartTime()
	{
		// With no off time the sensor is held On forever. The rate of 0 means progress never
		// reaches 1, so Update never moves it to TurningOff.
		if(timeInOffState == 0)
		{
			currentSensorState = PressureSensorState.On;
			AlphaCutoff = 0;
			lerpCurrentState = 0;
			lerpCurrentStatePerSec = 0;
			startTime = 0;
			return;
		}

		float modTime = Mathf.Repeat(startTime, GetTotalTime());

		// in off state
		if(modTime < timeInOffState)
		{
			currentSensorState = PressureSensorState.Off;
			lerpCurrentState = modTime / timeInOffState;
			lerpCurrentStatePerSec = 1.0f / timeInOffState;

			AlphaCutoff = 1;
		}
		// turning on
		else if(modTime < timeInOffState + changeStateTime)
		{
			currentSensorState = PressureSensorState.TurningOn;
			lerpCurrentState = (modTime - timeInOffState) / changeStateTime;
			lerpCurrentStatePerSec = 1.0f / changeStateTime;

			AlphaCutoff = 1 - lerpCurrentState;
		}
		// in on state
		else if(modTime < timeInOffState + changeStateTime + timeInOnState)
		{
			currentSensorState = PressureSensorState.On;
			lerpCurrentState = (modTime - timeInOffState - changeStateTime) / timeInOnState;
			lerpCurrentStatePerSec = 1.0f / timeInOnState;

			AlphaCutoff = 0;
		}
		// turning off
		else
		{
			currentSensorState = PressureSensorState.TurningOff;
			lerpCurrentState = (modTime - timeInOffState - changeStateTime - timeInOnState) / changeStateTime;
			lerpCurrentStatePerSec = 1.0f / changeStateTime;
			
			AlphaCutoff = lerpCurrentState;
		}
	}

	/// <summary>
	/// Both transition states use changeStateTime, which is why it is counted twice.
	/// </summary>
	public float GetTotalTime()
	{
		return timeInOnState + timeInOffState + changeStateTime * 2;
	}

	/// <summary>
	/// Clears the trigger flag, because a player inside the sensor before the reset would otherwise
	/// still count as standing on it. ColorLerp is set before SetStateForStartTime, so the
	/// AlphaCutoff write inside that call decides the final tint.
	/// </summary>
	public override void Reset()
	{
		playerIsWithinTrigger = false;
		ColorLerp = 0;
		SetStateForStartTime();
	}

	public override void OnCaughtPlayer()
	{

	}

	void OnTriggerEnter(Collider other)
	{
		// Only the active player character's own collider counts. Other objects entering the
		// trigger are ignored.
		if(other.gameObject == GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.gameObject)
		{
			playerIsWithinTrigger = true;
		}
	}
	void OnTriggerExit(Collider other)
	{
		if(other.gameObject == GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.gameObject)
		{
			playerIsWithinTrigger = false;
		}
	}

	/// <summary>
	/// Serialisable override.
	/// Refer to serialisation interface for method summaries.
	/// </summary>
	#region ISaveRestorable implementation
	public string XMLElementName()
	{
		return "PressureSensor";
	}
	
	public GameObject prefabObject()
	{
		return null;
	}
	
	public void ToXML(XmlDocument doc, XmlElement parent)
	{
		XmlElement pressureSensorDataElement = doc.CreateElement("PressureSensorData");
		parent.AppendChild(pressureSensorDataElement);
		
		// Invariant culture keeps the decimal separator the same whatever the machine's locale, so
		// FromXML can read the values back.
		pressureSensorDataElement.SetAttribute("timeInOffState", timeInOffState.ToString(CultureInfo.InvariantCulture));
		pressureSensorDataElement.SetAttribute("changeStateTime", changeStateTime.ToString(CultureInfo.InvariantCulture));
		pressureSensorDataElement.SetAttribute("timeInOnState", timeInOnState.ToString(CultureInfo.InvariantCulture));
		pressureSensorDataElement.SetAttribute("startTime", startTime.ToString(CultureInfo.InvariantCulture));
	}
	
	/// <summary>
	/// Each of the four attributes must be present and must parse as a float. The values are only
	/// stored here, and the running loop picks them up at the next Reset.
	/// </summary>
	public void FromXML(XmlElement elt, TiledLevel tiledLevel)
	{
		if(elt.Name != "PressureSensorData")
		{
			print("Error: This is not pressure sensor data. Aborting.");
			return;
		}
		
		timeInOffState = float.Parse(elt.Attributes["timeInOffState"].Value, CultureInfo.InvariantCulture);
		changeStateTime = float.Parse(elt.Attributes["changeStateTime"].Value, CultureInfo.InvariantCulture);
		timeInOnState = float.Parse(elt.Attributes["timeInOnState"].Value, CultureInfo.InvariantCulture);
		startTime = float.Parse(elt.Attributes["startTime"].Value, CultureInfo.InvariantCulture);
	}
	#endregion

	/// <summary>
	/// Editing interface and text fields.
	/// Refer to interface summaries for method descriptions.
	/// </summary>
	#region ISelectableEditableImplementation
	private static NumberTextField numTexTimeInOff;
	/// <summary>
	/// These text fields are static, so all sensors share one set, and SetSelected loads the
	/// selected sensor's values into them.
	/// </summary>
	private static NumberTextField numTexTimeInOn;
	private static NumberTextField numTextTimeChanging;
	private static NumberTextField numTextStartTime;

	void InitialiseNumTextFields()
	{
		if(numTexTimeInOff == null)
		{
			numTexTimeInOff = new NumberTextField();
			numTexTimeInOn = new NumberTextField();
			numTextTimeChanging = new NumberTextField();
			numTextStartTime = new NumberTextField();
		}
	}

	public void DrawEditableGUI(LevelEditor levelEditor)
	{
		GUI.Box(GUIRectTracker.Instance.CreateRect(0f, 100, 300, Screen.height - 200), "Edit Pressure Sensor");

		float ypos = 140;
		float spacing = 5;
		float btnHeight = 40;
		float leftWinMargin = 5;

		if(GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Delete Pressure Sensor"))
		{
			levelEditor.RemoveSecurity(this);

			if(changeSelectableCallback != null)
			{
				changeSelectableCallback(null);
			}
		}
		ypos += btnHeight + spacing;

		bool enabled = GUI.enabled;
		// Deselect is greyed out while this sensor sits on the editor's selected tile. The
		// previous GUI.enabled value is put back afterwards so later controls are not affected.
		if(levelEditor.ObstacleOnSelectedTile() == this)
		{
			GUI.enabled = false;
		}
		if(GUI.Button(new Rect(leftWinMargin, ypos, 300 - leftWinMargin * 2, btnHeight), "Deselect Pressure Sensor"))
		{
			if(changeSelectableCallback != null)
			{
				changeSelectableCallback(null);
			}
		}
		ypos += btnHeight + spacing;
		GUI.enabled = enabled;


		// Splits the 300-pixel panel into a label column and an input column of (300 − 15) / 2 =
		// 142.5 pixels each, with margins on either side and between them.
		float EditTilecol1width = (300 - leftWinMargin * 3)/2;



		GUI.Label(new Rect(leftWinMargin, ypos, EditTilecol1width, btnHeight), "Time In Off:");		
		// Each field is clamped to zero or more and writes into the timing through ref. The
		// running loop does not change until Reset rebuilds it from these values.
		numTexTimeInOff.Draw(new Rect(leftWinMargin * 2 + EditTilecol1width, ypos, EditTilecol1width, btnHeight), ref timeInOffState, NumberTextField.Clamp(0, Single.MaxValue));
		ypos += btnHeight + spacing;

		GUI.Label(new Rect(leftWinMargin, ypos, EditTilecol1width, btnHeight), "Change State Time:");		
		numTextTimeChanging.Draw(new Rect(leftWinMargin * 2 + EditTilecol1width, ypos, EditTilecol1width, btnHeight), ref changeStateTime, NumberTextField.Clamp(0, Single.MaxValue));
		ypos += btnHeight + spacing;

		GUI.Label(new Rect(leftWinMargin, ypos, EditTilecol1width, btnHeight), "Time In On:");		
		numTexTimeInOn.Draw(new Rect(leftWinMargin * 2 + EditTilecol1width, ypos, EditTilecol1width, btnHeight), ref timeInOnState, NumberTextField.Clamp(0, Single.MaxValue));
		ypos += btnHeight + spacing;

		GUI.Label(new Rect(leftWinMargin, ypos, EditTilecol1width, btnHeight), "Start Time:");		
		numTextStartTime.Draw(new Rect(leftWinMargin * 2 + EditTilecol1width, ypos, EditTilecol1width, btnHeight), ref startTime, NumberTextField.Clamp(0, Single.MaxValue));
	}

	public void SetSelected(bool isSelected)
	{
		this.isSelected = isSelected;

		if(isSelected)
		{
			numTexTimeInOff.Text = timeInOffState.ToString();
			numTexTimeInOn.Text = timeInOnState.ToString();
			numTextTimeChanging.Text = changeStateTime.ToString();
			numTextStartTime.Text = startTime.ToString();
		}
	}

	public void SetChangeSelectedDelegate(Action<ISelectEditable> del)
	{
		changeSelectableCallback = del;
	}
	#endregion

	/// <summary>
	/// Audio functions.
	/// Refer to function summaries for details.
	/// </summary>
	#region AudioFunctions
	private void PlayAlarmSound() 
	{
		audioSource.loop = false;
		// A pan level of 0.5 places the alarm halfway between flat 2D playback and fully
		// positional 3D playback.
		audioSource.panLevel = 0.5f;
		
		audioSource.clip = alarmClip;
		audioSource.volume = 0.8f;
		audioSource.Play();
	}
	#endregion
}
