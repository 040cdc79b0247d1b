// The obstacles TiledLevel, SensorDoor and DoorKey load: guard, waypoint, security camera, motion
// sensor, pressure plate, door key with its bit stream, and the door padlock; and the HUD padlock
// that LockWidgetDisplay copies for each key.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterObstacles()
	{
		Engine.RegisterPrefab("Prefabs/Obstacles/Guard", Guard);
		Engine.RegisterPrefab("Prefabs/Obstacles/Waypoint", () => Quad(null, "Waypoint", true));
		Engine.RegisterPrefab("Prefabs/Obstacles/SecurityCamera", SecurityCamera);
		Engine.RegisterPrefab("Prefabs/Obstacles/MotionSensor", MotionSensor);
		Engine.RegisterPrefab("Prefabs/Obstacles/PressureSensor", PressureSensor);
		Engine.RegisterPrefab("Prefabs/Obstacles/DoorKey", DoorKey);
		Engine.RegisterPrefab("Prefabs/Obstacles/DoorKeyBit", () => Quad(null, "DoorKeyBit", true));
		Engine.RegisterPrefab("Prefabs/Obstacles/PadlockAnimation", Padlock);
		Engine.RegisterPrefab("Prefabs/GUI/LockWidget", LockWidget);
	}

	/// <summary>A flat marker with a renderer (shown or hidden) under a parent.</summary>
	static GameObject Quad(Transform parent, string name, bool shown)
	{
		GameObject go = Scenes.Make(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
		go.renderer.enabled = shown;
		return go;
	}

	/// <summary>The guard: the root stays on its start tile with a kinematic Rigidbody (so that door
	/// triggers and beams see it); "GuardActor" walks the patrol, with its animations and its
	/// colliders on the layers doors (Guard) and beams (GuardDeactivate) look for; the vision cone
	/// follows the actor and looks for walls and the thief.</summary>
	static GameObject Guard()
	{
		GameObject root = new GameObject("Guard");
		Guard guard = root.AddComponent<Guard>();
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Quad(root.transform, "SelectionSquare", false);
		Scenes.Make("WaypointParent", root.transform);
		Scenes.Make("PatrolRenderer", root.transform, typeof(LineRenderer));

		GameObject actor = Scenes.Make("GuardActor", root.transform);
		Animation animation = actor.AddComponent<Animation>();
		animation.AddClip(new AnimationClip("walk", 1.6f) { wrapMode = WrapMode.Loop }, "walk");
		animation.AddClip(new AnimationClip("idle", 2f) { wrapMode = WrapMode.Loop }, "idle");
		foreach (string layer in new[] { "Guard", "GuardDeactivate" })
		{
			GameObject part = Scenes.Make("Body (" + layer + ")", actor.transform);
			part.layer = LayerMask.NameToLayer(layer);
			CapsuleCollider capsule = part.AddComponent<CapsuleCollider>();
			capsule.isTrigger = true;
			capsule.radius = 0.3f;
			capsule.height = 1.8f;
			capsule.center = new Vector3(0f, 0.9f, 0f);
		}

		FOVDetector fov = Scenes.Make("FOVDetector", root.transform).AddComponent<FOVDetector>();
		fov.owner = guard;
		fov.animatedTransform = actor.transform;
		fov.layerMask = LayerMask.GetMask("Default", "Player");
		return root;
	}

	static GameObject SecurityCamera()
	{
		GameObject root = new GameObject("SecurityCamera");
		root.AddComponent<SecurityCamera>();
		Quad(root.transform, "SelectionSquare", false);
		Scenes.Make("WaypointParent", root.transform);
		Scenes.Make("PatrolRenderer", root.transform, typeof(LineRenderer));
		return root;
	}

	/// <summary>The motion sensor: two wall plates (at the back edge of their tiles, turned by their
	/// orientation) and the beam's trigger between them.</summary>
	static GameObject MotionSensor()
	{
		GameObject root = new GameObject("MotionSensor");
		foreach (string end in new[] { "StartPoint", "EndPoint" })
		{
			GameObject point = Scenes.Make(end, root.transform);
			Quad(point.transform, "SelectionSquare", false);
			Quad(point.transform, "LaserPlate", true).transform.localPosition = new Vector3(0f, 0.4f, -0.45f);
		}
		Scenes.Make("LaserBeam", root.transform, typeof(LineRenderer)).transform.localPosition = new Vector3(0f, 0.4f, 0f);

		GameObject hitBox = Scenes.Make("BeamHitBox", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
		hitBox.layer = LayerMask.NameToLayer("Ignore Raycast");
		hitBox.AddComponent<BoxCollider>().isTrigger = true;
		MotionSensorBeam beam = hitBox.AddComponent<MotionSensorBeam>();
		beam.beamRenderers = new Renderer[] { hitBox.renderer };
		root.AddComponent<MotionSensor>();
		return root;
	}

	/// <summary>The pressure plate: a flat trigger over its tile and the plate it tints.</summary>
	static GameObject PressureSensor()
	{
		GameObject root = TriggerRoot("PressureSensor", new Vector3(0.9f, 0.2f, 0.9f), new Vector3(0f, 0.1f, 0f));
		PressureSensor sensor = root.AddComponent<PressureSensor>();
		sensor.renderedMesh = Scenes.Make("Plate", root.transform).AddComponent<LineRenderer>();
		return root;
	}

	/// <summary>The door key a guard carries: its trigger (the range the thief steals from), mesh,
	/// timer shell, glow and the bit stream that flows to the thief's satchel.</summary>
	static GameObject DoorKey()
	{
		GameObject root = new GameObject("DoorKey");
		root.layer = LayerMask.NameToLayer("Ignore Raycast");
		SphereCollider range = root.AddComponent<SphereCollider>();
		range.isTrigger = true;
		range.radius = 1.5f;
		range.center = new Vector3(0f, 0.5f, 0f);

		DoorKey key = root.AddComponent<DoorKey>();
		key.doorKeyMeshRenderer = (MeshRenderer)Quad(root.transform, "KeyMesh", true).renderer;
		key.doorKeyMeshRenderer.transform.localPosition = new Vector3(0f, 1.2f, 0f);
		key.doorKeyTimerRenderer = (MeshRenderer)Quad(root.transform, "KeyTimer", true).renderer;
		key.doorKeyGlow = Quad(root.transform, "KeyGlow", true);

		GameObject stream = Scenes.Make("BitStream", root.transform);
		LineRenderer line = stream.AddComponent<LineRenderer>();
		line.SetVertexCount(2);
		BitStreamAnimation bits = stream.AddComponent<BitStreamAnimation>();
		bits.lineRenderer = line;
		bits.quadPrefab = (GameObject)Resources.Load("Prefabs/Obstacles/DoorKeyBit");
		bits.bitMaterials = new[] { new Material(Shader.Find("Particles/Additive")) { name = "bit0" }, new Material(Shader.Find("Particles/Additive")) { name = "bit1" } };
		bits.fullMovementTime = 0.5f;
		bits.timeBetweenSpawn = 0.1f;
		key.bitStreamAnimation = bits;
		return root;
	}

	/// <summary>The padlock over a locked door: background, pad and shackle quads.</summary>
	static GameObject Padlock()
	{
		GameObject root = new GameObject("PadlockAnimation");
		PadlockAnimation padlock = root.AddComponent<PadlockAnimation>();
		padlock.backgroundQuad = Quad(root.transform, "Background", true);
		padlock.padQuad = Quad(root.transform, "Pad", true);
		padlock.lockQuad = Quad(root.transform, "Lock", true);
		return root;
	}

	/// <summary>One HUD padlock: its base and the latch that lifts when the key is taken.</summary>
	static GameObject LockWidget()
	{
		GameObject root = new GameObject("LockWidget");
		LockWidget widget = root.AddComponent<LockWidget>();
		widget.lockBase = Scenes.Sprite(root.transform, "Sprite (lockbase)", "lock_base");
		widget.lockLatch = Scenes.Sprite(root.transform, "Sprite (locklatch)", "lock_latch");
		return root;
	}
}
