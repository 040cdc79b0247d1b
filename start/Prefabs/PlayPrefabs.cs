// The prefabs of playing a level: the thief (LevelPlayer), the treasure and the start and end zones
// (TiledLevel); and the cards of the level packs menu that LevelBoxGroup copies (a level card and a
// pack-for-sale card, each dragging the carousel), wired as the scene "MenuExperiment" hands them to it.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterPlayPrefabs()
	{
		Engine.RegisterPrefab("Prefabs/Players/DefaultThief", DefaultThief);
		Engine.RegisterPrefab("Prefabs/Pickups/Treasure", Treasure);
		Engine.RegisterPrefab("Prefabs/Zones/StartZone", StartZone);
		Engine.RegisterPrefab("Prefabs/Zones/EndZone", EndZone);
		Engine.RegisterPrefab("Prefabs/Menu/LevelBox", LevelBoxCard);
		Engine.RegisterPrefab("Prefabs/Menu/LevelPackPurchaseBox", LevelPackPurchaseCard);
	}

	/// <summary>The thief: a CharacterController (feet at the root) and PlayerCharacter on layer
	/// Player; the model "vincent" with its two animations, its "Hips" and the "satchel" below.</summary>
	static GameObject DefaultThief()
	{
		GameObject root = new GameObject("DefaultThief");
		root.layer = LayerMask.NameToLayer("Player");
		CharacterController controller = root.AddComponent<CharacterController>();
		controller.radius = 0.25f;
		controller.height = 1f;
		controller.center = new Vector3(0f, 0.5f, 0f);
		root.AddComponent<PlayerCharacter>();

		GameObject model = Scenes.Make("vincent", root.transform);
		Animation animation = model.AddComponent<Animation>();
		animation.AddClip(new AnimationClip("crouched_walking_2", 1f) { wrapMode = WrapMode.Loop }, "crouched_walking_2");
		const string roll = "vincent@dive roll from standing - loop";
		animation.AddClip(new AnimationClip(roll, 1f), roll);
		GameObject hips = Scenes.Make("Hips", model.transform);
		hips.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		Scenes.Make("satchel", hips.transform, typeof(MeshFilter), typeof(MeshRenderer));
		return root;
	}

	/// <summary>Treasure: the trigger on the root (on "Ignore Raycast", so that it blocks no ray),
	/// the visuals as children, which Treasure hides when it is picked up.</summary>
	static GameObject Treasure()
	{
		GameObject root = TriggerRoot("Treasure", new Vector3(0.5f, 1f, 0.5f), Vector3.zero);
		root.AddComponent<Treasure>();
		GameObject model = Scenes.Make("Model", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
		model.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		return root;
	}

	/// <summary>The start zone: a marker whose renderer LevelPlayer hides when play begins.</summary>
	static GameObject StartZone()
	{
		GameObject root = new GameObject("StartZone", typeof(MeshFilter), typeof(MeshRenderer));
		root.AddComponent<StartZone>();
		return root;
	}

	/// <summary>An exit: a trigger (on "Ignore Raycast") and a floor quad whose tint EndZone fades.</summary>
	static GameObject EndZone()
	{
		GameObject root = TriggerRoot("EndZone", new Vector3(0.8f, 1f, 0.8f), Vector3.zero);
		GameObject quad = Scenes.Make("Quad", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
		quad.transform.localPosition = new Vector3(0f, -0.49f, 0f);
		EndZone zone = root.AddComponent<EndZone>();
		zone.quad = quad;
		zone.color = new Color(0.2f, 1f, 0.3f, 1f);
		return root;
	}

	/// <summary>A level card: pack and level name, and in its content group the info group (image,
	/// description, best time), the friends' times group and the play button.</summary>
	static GameObject LevelBoxCard()
	{
		GameObject root = DraggedCard("LevelBox");
		LevelBox box = root.AddComponent<LevelBox>();
		GameObject content = Scenes.Make("Content", root.transform);
		box.contentGroupObject = content;
		box.packLabel = Placed(Scenes.Label(content.transform, "Label (Pack)", ""), 160f);
		box.nameLabel = Placed(Scenes.Label(content.transform, "Label (Name)", ""), 120f);

		box.infoGroup = Scenes.Make("Info", content.transform);
		box.imageTexture = Placed(Scenes.Make("Texture (Image)", box.infoGroup.transform).AddComponent<UITexture>(), 40f);
		box.descriptionLabel = Placed(Scenes.Label(box.infoGroup.transform, "Label (Description)", ""), -60f);
		box.winTimeLabel = Placed(Scenes.Label(box.infoGroup.transform, "Label (BestTime)", ""), -100f);

		GameObject scores = Scenes.Make("HighScores", content.transform);
		box.highScoresGroup = scores;
		MainMenuHighScoreList list = scores.AddComponent<MainMenuHighScoreList>();
		list.levelBox = box;
		list.titleLabel = Placed(Scenes.Label(scores.transform, "Label (ScoresTitle)", "Friends' best times"), 80f);
		list.loggedInObjects = Scenes.Make("LoggedIn", scores.transform);
		list.loggedOutObjects = Scenes.Make("LoggedOut", scores.transform);
		list.fetchingObjects = Scenes.Make("Fetching", scores.transform);
		Scenes.Label(list.loggedOutObjects.transform, "Label (LoggedOut)", "Sign in to Facebook to see your friends' times.");
		Scenes.Label(list.fetchingObjects.transform, "Label (Fetching)", "Fetching times...");
		const int rows = 5;
		list.numberLabels = new UILabel[rows];
		list.nameLabels = new UILabel[rows];
		list.timeLabels = new UILabel[rows];
		for (int i = 0; i < rows; i++)
		{
			float y = 40f - 30f * i;
			list.numberLabels[i] = Placed(Scenes.Label(list.loggedInObjects.transform, "Label (Number " + (i + 1) + ")", (i + 1) + "."), y);
			list.nameLabels[i] = Placed(Scenes.Label(list.loggedInObjects.transform, "Label (Name " + (i + 1) + ")", ""), y);
			list.timeLabels[i] = Placed(Scenes.Label(list.loggedInObjects.transform, "Label (Time " + (i + 1) + ")", ""), y);
		}

		GameObject play = Scenes.Button(content.transform, "Button (Play)", "Play", typeof(LevelBoxPlayButton));
		play.transform.localPosition = new Vector3(0f, -150f, 0f);
		box.playButton = play.GetComponent<UIButton>();
		return root;
	}

	/// <summary>The card of a pack not owned: name, description, image and the buy button.</summary>
	static GameObject LevelPackPurchaseCard()
	{
		GameObject root = DraggedCard("LevelPackPurchaseBox");
		LevelPackPurchaseBox box = root.AddComponent<LevelPackPurchaseBox>();
		box.nameLabel = Placed(Scenes.Label(root.transform, "Label (Name)", ""), 120f);
		box.imageTexture = Placed(Scenes.Make("Texture (Image)", root.transform).AddComponent<UITexture>(), 40f);
		box.descriptionLabel = Placed(Scenes.Label(root.transform, "Label (Description)", ""), -60f);
		Scenes.Button(root.transform, "Button (Buy)", "Buy", typeof(LevelPackBuyButton)).transform.localPosition = new Vector3(0f, -150f, 0f);
		return root;
	}

	/// <summary>A card's root on the UI layer, with a collider behind its buttons (a cell wide) that
	/// hands a drag starting on it to the carousel's draggable panel.</summary>
	static GameObject DraggedCard(string name)
	{
		GameObject root = new GameObject(name);
		root.layer = LayerMask.NameToLayer("UI");
		BoxCollider box = root.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0f, 1f);
		box.size = new Vector3(400f, 400f, 0f);
		root.AddComponent<UIDragPanelContents>();
		return root;
	}

	static T Placed<T>(T widget, float y) where T : Component
	{
		widget.transform.localPosition = new Vector3(0f, y, 0f);
		return widget;
	}
}
