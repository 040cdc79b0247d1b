/*
 * Keeps a flat, clickable grid quad under the level. Awake ensures a renderer with the grid
 * material and a collider, and each "levelResized" event from the GameManager rebuilds the mesh
 * and box collider from the current level's width and depth.
 */
using UnityEngine;


public class TouchSelectionPlane : MonoBehaviour, IGMEventListener {
	const bool DEBUG_PRINT = true;
	
	
	MeshFilter meshFilter;
	
	private void Awake() {
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (mr == null) {
			mr = gameObject.AddComponent<MeshRenderer>();
		}
		mr.material = Resources.Load("TouchSelectionPlane/GridSquareMaterial") as Material;
	
		if (GetComponent<Collider>() == null) {
			gameObject.AddComponent<BoxCollider>();
		}
	}
	
	private void Start() {
		if (DEBUG_PRINT) Debug.Log("TouchSelectionPlane::Start");
		// Registers in both Start and OnEnable; OnDisable deregisters.
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	
	private void OnEnable() {
		if (DEBUG_PRINT) Debug.Log("TouchSelectionPlane::OnEnable");
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	
	
	private void OnDisable() {
		if (DEBUG_PRINT) Debug.Log("TouchSelectionPlane::OnDisable");
		GameManager.DeregisterIGMEventListener(this);
	}
	
	
	public void EventFired(GMEvent e) {
		if (e.EventType == "levelResized") {
			RebuildGrid();
		}
	}
	
	/// <summary>
	/// Cells sit on integer coordinates, so the quad runs from -0.5 to size - 0.5 on x and z.
	/// Example: width 4 and depth 3 span x -0.5 to 3.5 and z -0.5 to 2.5, with UVs counting one
	/// unit per tile.
	/// </summary>
	public void RebuildGrid() {
		TiledLevel currentLevel = GameManager.Instance.GetCurrentTiledLevel();
		if (currentLevel == null) {
			MonoBehaviour.print("TouchSelectionPlane: Null tiled level, cannot resize!");
			return;
		}
		
		meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		
		Mesh mesh = meshFilter.mesh;
        mesh.Clear();
		
        Vector3[] newVertices = new Vector3[4];
        Vector2[] newUVs = new Vector2[4];

        // Assign vertices
        newVertices[0] = new Vector3(-0.5f, 0.0f, -0.5f);
        newUVs[0] = new Vector2(0.0f, 0.0f);

        newVertices[1] = new Vector3(-0.5f, 0.0f, currentLevel.LevelDepth - 0.5f);
        newUVs[1] = new Vector2(0.0f, currentLevel.LevelDepth);

        newVertices[2] = new Vector3(currentLevel.LevelWidth - 0.5f, 0.0f, currentLevel.LevelDepth - 0.5f);
        newUVs[2] = new Vector2(currentLevel.LevelWidth, currentLevel.LevelDepth);

        newVertices[3] = new Vector3(currentLevel.LevelWidth - 0.5f, 0.0f, -0.5f);
        newUVs[3] = new Vector2(currentLevel.LevelWidth, 0.0f);

        // Two triangles, 0-1-2 and 2-3-0, cover the quad.
        int[] newTriangles = new int[6]{0, 1, 2, 2, 3, 0};

        // assign variables to a new mesh
        mesh.vertices = newVertices;
        mesh.uv = newUVs;
        mesh.triangles = newTriangles;
		
		
		BoxCollider collider = GetComponent<BoxCollider>();
		if (collider != null) {
			// Centred on the grid, one tile wider on each side and with zero height. For width 4
			// and depth 3, the centre is (1.5, 0, 1) and the size is (6, 0, 5).
			collider.center = new Vector3(currentLevel.LevelWidth * 0.5f - 0.5f, 0f, currentLevel.LevelDepth * 0.5f - 0.5f);
			collider.size = new Vector3(currentLevel.LevelWidth + 2, 0, currentLevel.LevelDepth + 2);
		}		
	}
}
