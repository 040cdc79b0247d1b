// The tiles of the "villainsLair" tileset (start/Resources/tilesets/villainsLair.xml), registered
// as "<asset>_tile" where Tileset loads them: the floor, and the wall pieces its connections name.
// A tile's local +z is north and +x east; TiledLevel turns the tile for its orientation. A wall is
// a post in the middle of the tile with an arm (a 2 m high box collider) to each side it connects
// to, so that the thief walks beside it. The door tiles ("Tiles/door_single", "Tiles/door_double")
// are in start/Prefabs/DoorTiles.cs.
using UnityEngine;

public static partial class Prefabs
{
	const float WallThickness = 0.4f;
	const float WallHeight = 2f;

	static void RegisterTiles()
	{
		Engine.RegisterPrefab("Tiles/floor_tile", () => TilePiece("floor", ""));
		Engine.RegisterPrefab("Tiles/wall_end_tile", () => TilePiece("wall_end", "N"));
		Engine.RegisterPrefab("Tiles/wall_straight_tile", () => TilePiece("wall_straight", "NS"));
		Engine.RegisterPrefab("Tiles/wall_corner_tile", () => TilePiece("wall_corner", "NE"));
		Engine.RegisterPrefab("Tiles/wall_tee_tile", () => TilePiece("wall_tee", "NES"));
		Engine.RegisterPrefab("Tiles/wall_cross_tile", () => TilePiece("wall_cross", "NESW"));
	}

	/// <summary>A floor plate, and for a wall its post and one arm to each connected side.</summary>
	static GameObject TilePiece(string name, string connections)
	{
		GameObject root = new GameObject(name + "_tile");
		GameObject floor = Scenes.Make("Floor", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
		floor.transform.localScale = new Vector3(1f, 0.01f, 1f);
		if (connections.Length == 0) return root;

		WallBox(root.transform, "Post", Vector3.zero, new Vector3(WallThickness, WallHeight, WallThickness));
		foreach (char c in connections)
		{
			Vector3 dir = c == 'N' ? Vector3.forward : c == 'E' ? Vector3.right : c == 'S' ? Vector3.back : Vector3.left;
			Vector3 size = new Vector3(dir.x != 0f ? 0.5f : WallThickness, WallHeight, dir.z != 0f ? 0.5f : WallThickness);
			WallBox(root.transform, "Wall " + c, dir * 0.25f, size);
		}
		return root;
	}

	/// <summary>A box standing on the floor at the given offset: mesh, renderer and collider.</summary>
	public static GameObject WallBox(Transform parent, string name, Vector3 offset, Vector3 size)
	{
		GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
		box.name = name;
		box.transform.parent = parent;
		box.transform.localPosition = offset + new Vector3(0f, size.y * 0.5f, 0f);
		box.transform.localScale = size;
		return box;
	}
}
