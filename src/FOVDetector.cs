/*
 * Builds a flat, fan-shaped mesh for a field of view and detects the player inside it. Awake adds
 * its own MeshFilter and MeshRenderer. Start precomputes baseDivisions + 1 ray directions across
 * fovAngle. Each LateUpdate follows an animated transform if one is set, casts one ray per
 * direction, and fires "PlayerCaught" when an inner ray hits the player during play. It then
 * rebuilds the mesh from the hit distances. Inside the level editor, Start disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class FOVDetector : MonoBehaviour
{
    float prevRayDistance = -1.0f;
    
	public Material material;
    
    public LayerMask layerMask;
    
    private MeshFilter meshFilter;
	private Mesh mesh;
    
    /// <summary>
    /// The animated transform which we are meant to follow
    /// </summary>
	public Transform animatedTransform = null;
    
    private MeshRenderer meshRenderer;

    public float maxDistance = 5.0f;
    public int baseDivisions = 10;
    public float fovAngle = 90.0f;
    
    public int maxSearchRecursions = 3;
    
    public Security owner;
    

    
    List<Vector3> verts;
    List<Vector2> uvs;
    List<int> tris;
    
    int currentExtraDivisions;
    

    
    List<float> angles;
    List<Quaternion> directions;
    List<float> distances;
    List<bool> skips;
    
	void Awake ()
    {
		verts = new List<Vector3>();
		uvs = new List<Vector2>();
		tris = new List<int>();
		
        meshFilter = gameObject.AddComponent<MeshFilter>();

        meshRenderer = gameObject.AddComponent<MeshRenderer>();

        // The inspector value is overwritten, with null if the resource is missing; in that case
        // the renderer's material is left unchanged.
        material = Resources.Load("Materials/LightBeamMaterial") as Material;
        if (material != null)
        {
            meshRenderer.material = material;
        }

        mesh = new Mesh();

        meshFilter.mesh = mesh;

        // The capacity baseDivisions + 2 covers the baseDivisions + 1 rays; the lists still grow
        // if extra vertices are added.
        angles = new List<float>(baseDivisions + 2);
        directions = new List<Quaternion>(baseDivisions + 2);
        distances = new List<float>(baseDivisions + 2);
        skips = new List<bool>(baseDivisions + 2);
	}
    
    // Use this for initialization
    void Start ()
    {
        if (GameManager.Instance.ActiveLevelEditor != null)
        {
            enabled = false;
            return;
        }
        CalculateAngles();
        // do an initial mesh calculation so we can find collisions early
        UpdateMesh();
    }
    
    // Update is called once per frame
    void LateUpdate ()
    {
        // Copies the position, and copies the forward direction flattened onto the XZ plane, so
        // the fan stays horizontal even if the animation tilts.
        if (animatedTransform != null)
        {
            transform.position = animatedTransform.position;

            Vector3 newforward = animatedTransform.forward;
            newforward.y = 0.0f;
            newforward.Normalize();
            transform.forward = newforward;
        }
        UpdateMesh();
    }
    
    void CalculateAngles()
    {
        angles.Clear();
        directions.Clear();

        // Example: a fovAngle of 90 with 10 divisions gives 11 rays, 9 degrees apart, from -45 to
        // +45.
        float startAngle = -fovAngle / 2.0f;

        float degreesAround = fovAngle / baseDivisions;

        for (int i = 0; i < (baseDivisions + 1); i++)
        {
            angles.Add(startAngle + i * degreesAround);
            directions.Add(Quaternion.AngleAxis(angles[i], Vector3.up));
        }
    }


	void UpdateMesh()
	{
		distances.Clear();
		skips.Clear();
		
        bool playerRunning = GameManager.Instance.ActiveLevelEditor == null
                          && GameManager.Instance.ActiveLevelPlayer != null
                          && GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Playing;
        GameObject playerGO = GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter.gameObject;

		Vector3 dirForward = transform.forward;
		dirForward.y = 0.0f;

		for (int i = 0; i < (baseDivisions + 1); i++)
		{
			Ray ray = new Ray (transform.position, directions[i] * dirForward);
			RaycastHit hit = new RaycastHit();
			// A miss is recorded as maxDistance, so the fan reaches full length wherever nothing
			// blocks it.
			distances.Add(Physics.Raycast(ray, out hit, maxDistance, layerMask) ? hit.distance : maxDistance);

            // The two edge rays (0 and baseDivisions) never catch the player. Each inner ray that
            // hits fires its own event, so one frame can fire several.
            if (hit.collider != null && playerRunning && hit.collider.gameObject == playerGO 
                                                     && i != 0 && i != baseDivisions)
            {
                GameManager.Instance.FireEvent(new GMEvent("PlayerCaught", owner));

                if(owner is Guard)
                {
                    Guard g = owner as Guard;
                    g.OnCaughtPlayer();
                }
            }
        }

        int skipCount = 0;

        verts.Clear();
        uvs.Clear();
        // Vertex 0 is the fan's centre in local space; every UV points at the texture's centre.
        verts.Add(Vector3.zero);
        uvs.Add(new Vector2(0.5f, 0.5f));

        for (int i = 0; i < (baseDivisions + 1); i++)
        {
            // Where a hit ray borders a missed ray, an extra full-range vertex is placed on the
            // hit ray. The edge between the two rays then runs at full range rather than cutting
            // diagonally. The skip flag drops the triangle between the two vertices on the same
            // ray, which are in line with the centre.
            bool needStart = (i > 0) && distances[i - 1] >= maxDistance && distances[i] < maxDistance;
            bool needEnd = (i < distances.Count - 1) && distances[i + 1] >= maxDistance && distances[i] < maxDistance;

            if (needStart)
            {
                verts.Add(directions[i] * new Vector3(0.0f, 0.0f, maxDistance));
                uvs.Add(new Vector2(0.5f, 0.5f));
                skips.Add(true);
                skipCount++;
            }

            verts.Add(directions[i] * new Vector3(0.0f, 0.0f, distances[i]));
            uvs.Add(new Vector2(0.5f, 0.5f));
            skips.Add(needEnd);

            if (needEnd)
            {
                verts.Add(directions[i] * new Vector3(0.0f, 0.0f, maxDistance));
                uvs.Add(new Vector2(0.5f, 0.5f));
                skips.Add(false);
                skipCount++;
            }
        }
        tris.Clear();
        // There are 1 + baseDivisions + 1 + skipCount vertices, giving baseDivisions + skipCount
        // consecutive rim pairs. For example, 10 divisions with no extras give 10 triangles.
        int trisCount = baseDivisions + skipCount;

        for (int i = 0; i < trisCount; i++)
        {
            if (!skips[i])
            {
                tris.Add(0);
                tris.Add(i + 1);
                tris.Add(i + 2);
            }

        }

        mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = tris.ToArray();

	}
}
