// The level editor: "_Managers" with the editor scripts, "_MainCamera" with the editor camera.
using UnityEngine;

public static partial class Scenes
{
	// LevelEditor's Start makes "LevelRoot"; EditorCamera's Start looks it up, so "_Managers" is
	// built first (Start runs in the order the components were added). LevelEditorGUI finds both
	// objects in its Awake, which runs once the whole scene is built.
	static void LevelEditorScene()
	{
		GameObject managers = Make("_Managers", null);
		managers.AddComponent<LevelEditor>().selectorPrefab = Resources.Load(Prefabs.EditorSelectionTilePath) as GameObject;
		managers.AddComponent<LevelPlayer>().enabled = false;
		managers.AddComponent<LevelEditorGUI>();
		managers.AddComponent<TouchTracker>();
		managers.AddComponent<WaypointRenderer>();

		GameObject cam = Make("_MainCamera", null, typeof(Camera));
		cam.tag = "MainCamera";
		EditorCamera editorCamera = cam.AddComponent<EditorCamera>();
		cam.transform.position = new Vector3(4f, 0f, 4f) + editorCamera.relativePosition;
		cam.AddComponent<PlayerCamera>().enabled = false;
	}
}
