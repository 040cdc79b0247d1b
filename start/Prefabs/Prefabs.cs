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
}
