// Prefabs and assets that the level editor alone uses.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>The square LevelEditor puts on each selected tile (its selectorPrefab).</summary>
	public const string EditorSelectionTilePath = "Prefabs/Editor/SelectionTile";

	static void RegisterEditor()
	{
		Engine.RegisterPrefab(EditorSelectionTilePath, () =>
		{
			GameObject square = new GameObject("SelectionTile");
			square.AddComponent<MeshFilter>();
			square.AddComponent<MeshRenderer>();
			return square;
		});
	}
}
