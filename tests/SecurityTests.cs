// Guards, sensors, doors and keys in play; losing and restarting (LevelPlayer_Promo), on
// the security levels of pack 0 (Levels/Pack0/nightwatch, laserhall, keyguard).
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;

public class SecurityTests : GameTest
{
	static LevelPlayer Player { get { return GameManager.Instance.ActiveLevelPlayer; } }
	static float T { get { return Player.Timer.Time; } }
	static Vector3 Thief { get { return Player.ActivePlayerCharacter.transform.position; } }
	static LevelState State { get { return Player.CurrentLevelState; } }

	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	// Plays a level of pack 0 as the menu's level card starts it.
	static void Play(string level)
	{
		PlayerPrefs.SetString("selected_level_data_path", "Levels/Pack0/" + level);
		PlayerPrefs.SetInt("selected_pack", 0);
		PlayerPrefs.SetInt("selected_level", 3);
		Load("LevelPlayer_Promo");
		Assert.True(StepUntil(() => Player != null && State == LevelState.Playing, 10f));
	}

	static void WaitUntil(float time) { Assert.True(StepUntil(() => T >= time, 30f)); }

	// After a catch: the lose panel runs its course and the level starts again.
	static void Restarted()
	{
		Assert.Equal(LevelState.Lost, State);
		Assert.True(StepUntil(() => State == LevelState.Playing && T < 0.5f, 5f));
	}

	static void Near(Vector3 expected, Vector3 actual, float within = 0.1f)
	{
		Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", was " + actual);
	}

	class CatchWitness : IGMEventListener
	{
		public Vector3 thief, guard, guardForward;
		public int restarts;
		public void EventFired(GMEvent e)
		{
			if (e.EventType == "RestartLevel") restarts++;
			if (e.EventType != "PlayerCaught" || guardForward != Vector3.zero) return;
			Transform actor = GameObject.Find("GuardActor").transform;
			thief = Thief;
			guard = actor.position;
			guardForward = actor.forward;
		}
	}

	[Fact]
	public void GuardWalksItsRoundAndCatchesTheThiefWhoComesTooClose()
	{
		Play("nightwatch");
		Transform actor = Find<Guard>().transform.Find("GuardActor");
		CatchWitness witness = new CatchWitness();
		GameManager.Instance.RegisterIGMEventListener(witness);

		// Round: stands 1 s at (5,7), walks 4 s to (5,3), stands 3 s, walks back. The thief goes up
		// the west wall and along the north wall behind the guard, then runs down at its back.
		Console("hold UpArrow 3");
		Near(new Vector3(5f, 0.05f, 7f - (T - 1f)), actor.position);
		Assert.Equal(-1f, actor.forward.z, 2);
		Console("hold RightArrow 2");
		Near(new Vector3(5f, 0.05f, 3f), actor.position);
		Near(new Vector3(5f, 0f, 7f), Thief, 0.2f);
		Assert.Equal(LevelState.Playing, State);
		Console("hold DownArrow 1.7");

		Assert.Equal(LevelState.Lost, State);
		Assert.True((witness.thief - witness.guard).sqrMagnitude < 0.7f * 0.7f);
		Assert.True(Vector3.Dot(witness.guardForward, witness.thief - witness.guard) < 0f, "caught from behind, out of sight");
	}

	[Fact]
	public void GuardOnAnEastWestRoundTurnsOnTheSpot()
	{
		// Key Guard: stands at (8,4) facing east from 8 s to 15 s, then turns round and walks west.
		Play("keyguard");
		Transform actor = Find<Guard>().transform.Find("GuardActor");
		float tilt = 0f;
		Assert.True(StepUntil(() =>
		{
			tilt = Mathf.Max(tilt, Mathf.Abs(actor.forward.y));
			return T >= 16f;
		}, 20f));
		Assert.True(tilt < 0.01f, "tipped over: forward.y reached " + tilt);
		Assert.Equal(-1f, actor.forward.x, 2);
	}

	[Fact]
	public void CaughtThiefSeesTheLosePanelAndTheLevelStartsAgain()
	{
		Play("nightwatch");
		Transform actor = Find<Guard>().transform.Find("GuardActor");
		Transform anchor = GameObject.Find("UI Root (2D)").transform.Find("Camera/Anchor");
		GameObject panel = anchor.Find("LosePanel").gameObject;
		Assert.False(panel.activeSelf);
		CatchWitness witness = new CatchWitness();
		GameManager.Instance.RegisterIGMEventListener(witness);

		// While the guard walks north the thief takes the treasure and hides behind the wall south
		// of the guard's turning point; the guard comes back and stands facing the wall.
		WaitUntil(8.5f);
		Console("hold RightArrow 2");
		Assert.Equal(0, Player.ActiveTreasures);
		WaitUntil(18f);
		Near(new Vector3(5f, 0.05f, 3f), actor.position);
		Assert.Equal(LevelState.Playing, State);

		// Stepping out of the wall's shadow into the vision cone.
		Console("hold RightArrow 0.75");
		Assert.Equal(LevelState.Lost, State);
		Assert.True(witness.thief.z < witness.guard.z - 1.5f, "seen ahead, not caught at arm's length");
		Assert.True(panel.activeInHierarchy);
		Assert.NotNull(panel.transform.Find("Sprite (losercaught)"));

		// The panel slides in from above the screen (where it was put as the catch went on) to the
		// centre, fires RestartLevel, slides on down and fades out.
		float top = 384f + 256f, lowest = top;
		List<float> heights = new List<float>();
		Assert.True(StepUntil(() =>
		{
			heights.Add(panel.transform.localPosition.y);
			return witness.restarts > 0;
		}, 5f));
		Assert.InRange(heights[0], top / 2f, top);
		Assert.Contains(heights, y => Mathf.Abs(y) < 1f);
		Assert.True(StepUntil(() =>
		{
			lowest = Mathf.Min(lowest, panel.transform.localPosition.y);
			return !panel.activeInHierarchy;
		}, 5f));
		Assert.True(lowest < -300f);

		Assert.Equal(LevelState.Playing, State);
		Assert.True(T < 3f);
		Near(new Vector3(1f, 0f, 1f), Thief, 0.1f);
		Assert.Equal(1, Player.ActiveTreasures);
		Assert.False(Find<Treasure>().PickedUp);
		Near(new Vector3(5f, 0.05f, 7f), actor.position);
	}

	[Fact]
	public void MotionBeamCatchesTheThiefUnlessAGuardWalkingThroughPoweredItDown()
	{
		Play("laserhall");
		MotionSensorBeam beam = Find<MotionSensorBeam>();
		Console("hold RightArrow 2");
		Assert.Equal(LevelState.Lost, State);
		Assert.Equal(1, beam.playersWithinBeam);
		Assert.True(Thief.x < 5f);
		Restarted();
		Assert.Equal(0, beam.playersWithinBeam);

		// The guard's round along the north crosses the beam at 5 s; the thief waits beside it.
		Console("hold RightArrow 1.5");
		Assert.False(beam.IsPoweredDown());
		WaitUntil(5.5f);
		Assert.True(beam.IsPoweredDown());
		Console("hold RightArrow 1");
		Assert.True(Thief.x > 5.5f);
		Assert.Equal(LevelState.Playing, State);
		Assert.Equal(0, beam.playersWithinBeam);

		// Back to full strength some seconds after the guard left it.
		WaitUntil(9f);
		Assert.False(beam.IsPoweredDown());
	}

	[Fact]
	public void PressurePlateCatchesTheThiefStandingOnItWhileOnButNotDashing()
	{
		Play("laserhall");
		PressureSensor plate = Find<PressureSensor>();
		WaitUntil(2.6f);
		Assert.Equal(PressureSensor.PressureSensorState.On, plate.currentSensorState);
		Console("hold RightArrow 1");
		Assert.Equal(PressureSensor.PressureSensorState.CaughtPlayer, plate.currentSensorState);
		Assert.Equal(LevelState.Lost, State);
		Restarted();
		Assert.Equal(PressureSensor.PressureSensorState.Off, plate.currentSensorState);

		WaitUntil(2.6f);
		Console("hold RightArrow+Space 0.5");
		Assert.True(Thief.x > 3.5f);
		Assert.Equal(PressureSensor.PressureSensorState.On, plate.currentSensorState);
		Assert.Equal(LevelState.Playing, State);
	}

	[Fact]
	public void MotionBeamResetWithTheThiefInsideCatchesItWhenItComesBack()
	{
		Play("laserhall");
		MotionSensorBeam beam = Find<MotionSensorBeam>();
		Console("hold RightArrow 1.5");
		WaitUntil(5.5f);
		Console("hold RightArrow 0.4");
		Assert.Equal(1, beam.playersWithinBeam);
		beam.Reset();
		Console("hold RightArrow 1");
		WaitUntil(9f);
		Console("hold LeftArrow 1");
		Assert.Equal(LevelState.Lost, State);
	}

	[Fact]
	public void PlateAndKeyNumbersReadAndWriteTheSameUnderACommaDecimalLocale()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Play("laserhall");
			XmlElement saved = new XmlDocument().CreateElement("security");
			Find<PressureSensor>().ToXML(saved.OwnerDocument, saved);
			Assert.Equal("0.5", ((XmlElement)saved.FirstChild).GetAttribute("changeStateTime"));
			Play("keyguard");
			Assert.Equal(0.8f, Find<DoorKey>().KeyColor.g);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void GuardsVisionConeIsDrawnOutToItsLastRay()
	{
		Play("nightwatch");
		Engine.Step();
		Mesh cone = Find<FOVDetector>().GetComponent<MeshFilter>().sharedMesh;
		Assert.Contains(cone.vertexCount - 1, cone.triangles);
	}

	[Fact]
	public void PressurePlateCyclesFromItsStartTimeAndWrapsRound()
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Obstacles/PressureSensor"));
		PressureSensor plate = go.GetComponent<PressureSensor>();
		// off 1 s, turning 0.5 s, on 2 s, turning off 0.5 s: 4 s round, started 5.25 s in (1.25 s).
		plate.timeInOffState = 1f;
		plate.changeStateTime = 0.5f;
		plate.timeInOnState = 2f;
		plate.startTime = 5.25f;
		Engine.Step();
		Assert.Equal(PressureSensor.PressureSensorState.TurningOn, plate.currentSensorState);
		Assert.Equal(0.5f, plate.lerpCurrentState, 1);
		var seen = new List<PressureSensor.PressureSensorState>();
		for (int i = 0; i < 4 * 60; i++)
		{
			Engine.Step();
			if (seen.Count == 0 || seen[seen.Count - 1] != plate.currentSensorState) seen.Add(plate.currentSensorState);
		}
		Assert.Equal(new[] { PressureSensor.PressureSensorState.TurningOn, PressureSensor.PressureSensorState.On, PressureSensor.PressureSensorState.TurningOff, PressureSensor.PressureSensorState.Off, PressureSensor.PressureSensorState.TurningOn }, seen);
	}

	[Fact]
	public void SensorDoorsOpenForGuardAndThiefAndCloseBehindThem()
	{
		Play("keyguard");
		SensorDoor west = GameObject.Find("4_3").GetComponentInChildren<SensorDoor>();
		SensorDoor east = GameObject.Find("5_3").GetComponentInChildren<SensorDoor>();
		System.Reflection.FieldInfo otherHalf = typeof(SensorDoor).GetField("doubleDoorOtherHalf", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Engine.Step();
		Assert.Same(east, otherHalf.GetValue(west));
		Assert.Same(west, otherHalf.GetValue(east));

		// The guard's round passes the double door at 4.5 s; each half slides into its wall.
		Console("hold RightArrow 1.25");
		Assert.Equal(0f, west.animation["open"].normalizedTime);
		WaitUntil(4.6f);
		Assert.Equal(1f, west.animation["open"].normalizedTime);
		Assert.Equal(1f, east.animation["open"].normalizedTime);
		Near(new Vector3(3.05f, 1f, 3f), west.transform.Find("Leaf").position);
		Near(new Vector3(5.95f, 1f, 3f), east.transform.Find("Leaf").position);
		WaitUntil(7f);
		Assert.Equal(0f, west.animation["open"].normalizedTime);
		Near(new Vector3(4f, 1f, 3f), west.transform.Find("Leaf").position);

		// The thief goes through; behind it the door closes.
		Console("hold UpArrow 1.75");
		Assert.True(Thief.z > 4.4f);
		Engine.RunFor(0.5f);
		Assert.Equal(0f, west.animation["open"].normalizedTime);
		Assert.Equal(LevelState.Playing, State);
	}

	[Fact]
	public void GuardsKeyIsStolenByStayingNearItAndOpensTheLockedDoorUntilCaught()
	{
		Play("keyguard");
		DoorKey key = Find<DoorKey>();
		SensorDoor vault = GameObject.Find("7_6").GetComponentInChildren<SensorDoor>();
		Engine.Step();
		LockWidget widget = Find<LockWidget>();
		Assert.Same(key, widget.AssignedKey);
		Assert.Same(key.transform.root, Find<Guard>().transform);
		PadlockAnimation padlock = Find<PadlockAnimation>();
		Near(vault.padlockAnimationPosition.position, padlock.transform.position);
		Assert.False(vault.CheckUnlocked());

		// Into the guard's room behind it, up to its back while it stands at (8,4) facing east.
		Console("hold RightArrow 1.25");
		WaitUntil(5.3f);
		Console("hold UpArrow 1.5");
		Console("hold RightArrow 1.25");
		Engine.RunFor(0.5f);
		float stolenFor = key.SecondsWithinRange;
		Assert.True(key.playerWithinRange && stolenFor > 0.9f && !key.HasBeenStolen);

		// Up against the locked door: it stays shut, and out of the key's reach the timer runs back.
		Console("hold UpArrow 1");
		Assert.True(Thief.z < 5.7f);
		Assert.Equal(0f, vault.animation["open"].normalizedTime);
		Assert.False(key.playerWithinRange);
		stolenFor = key.SecondsWithinRange;
		Engine.RunFor(0.5f);
		Assert.True(key.SecondsWithinRange < stolenFor - 0.4f);

		// Back within reach and in the door's trigger: stolen, the door opens, the locks open.
		Console("hold DownArrow 0.45");
		Assert.True(StepUntil(() => key.HasBeenStolen, 3f));
		Assert.True(vault.CheckUnlocked());
		Assert.True(StepUntil(() => vault.animation["open"].normalizedTime == 1f, 0.5f));
		Assert.True(padlock.isAnimating);
		Engine.RunFor(1f);
		Assert.Equal(5f, widget.lockLatch.transform.localPosition.y, 1);
		Assert.Equal(LevelState.Playing, State);

		// Caught: the key goes back to the guard, the door locks again with its padlock, so does the HUD's.
		Console("hold RightArrow 1");
		Restarted();
		Assert.False(key.HasBeenStolen);
		Assert.Equal(0f, key.SecondsWithinRange);
		Assert.False(vault.CheckUnlocked());
		Engine.Step();
		Assert.Equal(0f, vault.animation["open"].normalizedTime);
		PadlockAnimation relocked = Find<PadlockAnimation>();
		Assert.False(relocked.isAnimating);
		Near(vault.padlockAnimationPosition.position, relocked.transform.position);
		Assert.Equal(0f, widget.lockLatch.transform.localPosition.y, 1);
	}

	[Fact]
	public void PatrolGivesPositionAndDirectionStandingWalkingAndWrappingRound()
	{
		Patrol patrol = new Patrol();
		foreach (int[] w in new[] { new[] { 0, 0, 2 }, new[] { 3, 0, 1 } })
		{
			Waypoint waypoint = new GameObject("Waypoint").AddComponent<Waypoint>();
			waypoint.SetWaypoint(w[0], w[1]);
			waypoint.timeStandingAtWaypoint = w[2];
			patrol.AddWaypoint(waypoint);
		}
		// Stand 2 s at (0,0), walk 3 s, stand 1 s at (3,0), walk back 3 s: 9 s round.
		Assert.Equal(9, patrol.TotalTime);
		Near(Vector3.zero, patrol.PositionByTime(1f), 0.001f);
		Near(new Vector3(1.5f, 0f, 0f), patrol.PositionByTime(3.5f), 0.001f);
		Near(new Vector3(3f, 0f, 0f), patrol.PositionByTime(5.5f), 0.001f);
		Near(new Vector3(1.5f, 0f, 0f), patrol.PositionByTime(7.5f), 0.001f);
		Near(new Vector3(1.5f, 0f, 0f), patrol.PositionByTime(9f + 3.5f), 0.001f);
		Near(new Vector3(1f, 0f, 0f), patrol.PositionByTime(-1f), 0.001f);
		Near(Vector3.left, patrol.DirectionAtTime(1f), 0.001f);
		Near(Vector3.right, patrol.DirectionAtTime(3.5f), 0.001f);
		Near(Vector3.right, patrol.DirectionAtTime(5.5f), 0.001f);
		Near(Vector3.left, patrol.DirectionAtTime(7.5f), 0.001f);
	}
}
