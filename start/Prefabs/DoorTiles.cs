// The door tiles of the "villainsLair" tileset, registered as "<asset>_tile" where Tileset loads
// them: a single sensor door and one half of a double door. As a wall piece running north-south
// (start/Prefabs/Tiles.cs), the door closes the tile's middle line and the way through runs
// east-west. Its "SensorDoor" child holds SensorDoor and the Animation it drives, whose one clip
// slides the leaf (a 2 m high box collider) north, or for a double door's half away from the other
// half (which lies north, as TiledLevel's orientation turns it), into the wall beside it; a
// SensorDoorTrigger's box covers the way through on both sides of the door.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterDoorTiles()
	{
		Engine.RegisterPrefab("Tiles/door_single_tile", () => DoorTile("door_single_tile", "SensorDoor", 0.95f));
		Engine.RegisterPrefab("Tiles/door_double_tile", () => DoorTile("door_double_tile", "SensorDoor (Double)", -0.95f));
	}

	static GameObject DoorTile(string name, string doorName, float slide)
	{
		GameObject root = new GameObject(name);
		GameObject floor = Scenes.Make("Floor", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
		floor.transform.localScale = new Vector3(1f, 0.01f, 1f);

		GameObject door = Scenes.Make(doorName, root.transform);
		WallBox(door.transform, "Leaf", Vector3.zero, new Vector3(0.2f, WallHeight, 1f));
		AnimationClip open = new AnimationClip("open", 1f);
		open.SetCurve("Leaf", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, 1f, slide));
		door.AddComponent<Animation>().AddClip(open, "open");
		SensorDoor sensorDoor = door.AddComponent<SensorDoor>();
		sensorDoor.indicator = Quad(door.transform, "Indicator", true).renderer;
		sensorDoor.indicator.transform.localPosition = new Vector3(0f, WallHeight + 0.1f, 0f);
		sensorDoor.padlockAnimationPosition = Scenes.Make("PadlockPosition", door.transform).transform;
		sensorDoor.padlockAnimationPosition.localPosition = new Vector3(0f, 1.5f, 0f);

		GameObject trigger = Scenes.Make("SensorDoorTrigger", door.transform);
		trigger.layer = LayerMask.NameToLayer("Ignore Raycast");
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.size = new Vector3(2.2f, WallHeight, 1f);
		box.center = new Vector3(0f, WallHeight * 0.5f, 0f);
		trigger.AddComponent<SensorDoorTrigger>().sensorDoor = sensorDoor;
		return root;
	}
}
