// The prefabs of the game, registered under the Resources paths the scripts load them from and
// built in code in their plainest working form.
using UnityEngine;

public static partial class Prefabs
{
	public static void Register()
	{
		RegisterPlayPrefabs();
		RegisterTiles();
		RegisterEditor();
		RegisterObstacles();
		RegisterDoorTiles();
	}

	/// <summary>A root on "Ignore Raycast" (so that it blocks no ray) holding a box trigger.</summary>
	static GameObject TriggerRoot(string name, Vector3 size, Vector3 center)
	{
		GameObject root = new GameObject(name);
		root.layer = LayerMask.NameToLayer("Ignore Raycast");
		BoxCollider trigger = root.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = size;
		trigger.center = center;
		return root;
	}
}
