// The development scenes: the level menu that opens the editor, and the prototypes (maths checks,
// the dragged path and its follower, the hover menu item, the pinch printer, the screen and
// platform scripts); the touch joystick of both level players, and the level picture taker of
// "LevelPlayer_Promo".
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The development level menu: tabs for a new level (name, size, tileset of "tilesets/list") and
	// for a local level of the level folder; each opens "LevelEditor" on the choice.
	static void DevLevelMenu()
	{
		Make("DevLevelEditorMenuCreate", null, typeof(DevLevelEditorMenuCreate));
	}

	// The prototypes under a camera looking straight down on the ground (1 unit is about 66 pixels,
	// the origin at the middle of the screen): MathUtilTester prints its checks; a drag that starts
	// on PathDragger lays a Path, and PathFollower walks it; the menu item to the right swaps its
	// material while the mouse is over it (not on phones, which have no hover); on phones and in
	// the editor PinchEventTester prints TouchTracker's pinches. The screen scripts: the camera
	// zooms in on small screens, the UI root shrinks its layout there, the background is stretched
	// to the screen, the FPS label counts frames, the scaled group scales to the screen while its
	// "Inverter" undoes it, the map pieces scroll left and wrap round, the sparks fly to the
	// follower, and the frame rate is set to 60.
	static void DevPrototypes()
	{
		GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(SmallScreenZoom));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 10f, 0f);
		cam.transform.eulerAngles = new Vector3(90f, 0f, 0f);

		Make("MathUtilTester", null, typeof(MathUtilTester));

		Make("PathDragger", null, typeof(PathDragger));
		GameObject follower = Make("PathFollower", null, typeof(PathFollower));

		GameObject item = GameObject.CreatePrimitive(PrimitiveType.Cube);
		item.name = "MenuItem";
		item.transform.position = new Vector3(4f, 0.5f, 0f);
		PlatformSpecific mouseOnly = item.AddComponent<PlatformSpecific>();
		mouseOnly.iPhone = false;
		mouseOnly.android = false;
		MainMenu hover = item.AddComponent<MainMenu>();
		hover.normalMaterial = new Material(Shader.Find("Diffuse")) { name = "MenuItemNormal" };
		hover.hoverMaterial = new Material(Shader.Find("Diffuse")) { name = "MenuItemHover" };
		item.renderer.material = hover.normalMaterial;

		GameObject pinch = Make("TouchTracker", null, typeof(TouchTracker), typeof(PinchEventTester));
		PlatformRestriction touchOnly = pinch.AddComponent<PlatformRestriction>();
		touchOnly.desktop = false;
		touchOnly.web = false;

		// The UI root lays out by its manual height (768, the screen the scene is built for), which
		// DPICompensator shrinks on small screens.
		Transform anchor = UIRootWithAnchor();
		UIRoot uiRoot = anchor.root.GetComponent<UIRoot>();
		uiRoot.automatic = false;
		uiRoot.manualHeight = 768;
		DPICompensator dpi = uiRoot.gameObject.AddComponent<DPICompensator>();
		UISprite background = Sprite(anchor, "Sprite (Background)", "background");
		background.transform.localScale = new Vector3(768f, 768f, 1f);
		background.gameObject.AddComponent<Stretcher>().dpiCompensator = dpi;
		Label(anchor, "Label (FPS)", "0").gameObject.AddComponent<FPSCounter>().transform.localPosition = new Vector3(-480f, 360f, 0f);
		GameObject scaled = Make("MMScaler", anchor);
		Make("Inverter", scaled.transform);
		scaled.AddComponent<MMScaler>();

		MapAnimator map = Make("Map", null).AddComponent<MapAnimator>();
		map.transform.position = new Vector3(0f, -1f, -4f);
		map.mapPieces = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			map.mapPieces[i] = Make("MapPiece", map.transform);
			map.mapPieces[i].transform.localPosition = new Vector3(i, 0f, 0f);
		}

		GameObject sparks = Make("Sparks", null, typeof(ParticleEmitter));
		sparks.transform.position = new Vector3(-3f, 0f, 2f);
		sparks.particleEmitter.minEmission = sparks.particleEmitter.maxEmission = 10f;
		ParticleMover mover = sparks.AddComponent<ParticleMover>();
		mover.targetTransform = follower.transform;
		mover.speed = 1f;

		Make("FramerateController", null, typeof(FramerateController));

		if (!hoverReported) HostConsole.ScreenReporters.Add(DescribeHover);
		hoverReported = true;
	}

	static bool hoverReported;

	// For the console's `screen`: the material each hover menu item shows.
	static IEnumerable<string> DescribeHover()
	{
		foreach (MainMenu item in Object.FindObjectsOfType(typeof(MainMenu)))
			yield return "hover " + item.name + " material=" + item.renderer.material.name;
	}

	/// <summary>For "LevelPlayer_Promo": the touch joystick on the play panel and the level picture
	/// taker on the main camera, which works in the editor only.</summary>
	public static NGUIJoystick AddPromoTouchAndThumbnail(Transform playPanel, GameObject mainCamera)
	{
		NGUIJoystick joystick = AddTouchJoystick(playPanel);
		mainCamera.AddComponent<DevLevelThumbGenerator>();
		return joystick;
	}

	/// <summary>For both level players: the touch joystick on the play panel, kept on phones and
	/// in the editor (PlayerCharacter reads it there).</summary>
	public static NGUIJoystick AddTouchJoystick(Transform playPanel)
	{
		// The stick sits at the bottom left; its drag plane lies behind the thumb.
		GameObject stick = Make("Joystick", playPanel);
		stick.transform.localPosition = new Vector3(-380f, -250f, 0f);
		PlatformRestriction touchOnly = stick.AddComponent<PlatformRestriction>();
		touchOnly.desktop = false;
		touchOnly.web = false;
		BoxCollider plane = stick.AddComponent<BoxCollider>();
		plane.center = new Vector3(0f, 0f, 1f);
		plane.size = new Vector3(400f, 400f, 0f);
		Sprite(stick.transform, "Sprite (Base)", "joystick_base").transform.localScale = new Vector3(100f, 100f, 1f);
		GameObject thumb = Make("Thumb", stick.transform, typeof(BoxCollider));
		((BoxCollider)thumb.collider).size = new Vector3(80f, 80f, 0f);
		Sprite(thumb.transform, "Sprite (Thumb)", "joystick_thumb").transform.localScale = new Vector3(60f, 60f, 1f);
		NGUIJoystick joystick = thumb.AddComponent<NGUIJoystick>();
		joystick.dragCollider = plane;
		return joystick;
	}
}
