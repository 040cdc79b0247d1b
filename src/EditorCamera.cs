using UnityEngine;

public class EditorCamera : MonoBehaviour
{
	public Vector3	relativePosition = new Vector3( 0, 12, -5 );

	private TiledLevel	tiledLevel;
	private Tile		targetTile = null;

	private Vector3		targetPosition = Vector3.zero;
	private Vector3		moveStartPosition = Vector3.zero;
	private float		moveLerp;

	Camera	camera;
	
	#region init and cleanup
    void Awake()
	{
		ResetCamera();
    }

    public void ResetCamera()
    {
        moveStartPosition = transform.position;
        targetPosition = transform.position;
        moveLerp = 0;
        transform.LookAt(transform.position - relativePosition);

        camera = GetComponent<Camera>();
    }
	
	// Use this for initialization
	void Start ()
	{
		tiledLevel = FindObjectOfType( typeof(TiledLevel) ) as TiledLevel;
	}
	#endregion
	
	#region main cycle

	//-----------------------------------------------------------------------------
	// This seems like it should be done in Update() but doesn't work quite right;
	// positioning it only once per frame, as late as possible seems to work better. (?)
	void LateUpdate()
	{
        if( targetTile != null )
		{
			moveLerp += Time.deltaTime;
			
			transform.position = new Vector3( Mathf.SmoothStep( moveStartPosition.x, targetPosition.x, moveLerp ),
											  Mathf.SmoothStep( moveStartPosition.y, targetPosition.y, moveLerp ),
											  Mathf.SmoothStep( moveStartPosition.z, targetPosition.z, moveLerp ) );
		}

		// Constrain the camera on the x/z axis to the level extents (with a half-tile of slack)
		Vector3 camPos = transform.position;
		camPos.x = Mathf.Clamp( camPos.x, -1.5f, tiledLevel.LevelWidth + 0.5f );
		camPos.z = Mathf.Clamp( camPos.z, -1.5f, tiledLevel.LevelDepth + 0.5f );
		transform.position = camPos;

		// Readjust the orthographic size of the camera to match the current height of the camera
		const float MIN_CAM_HEIGHT = 5.0f;
		const float MAX_CAM_HEIGHT = 20.0f;
		const float MIN_CAM_SIZE = 2.8f;
		const float MAX_CAM_SIZE = 11.4f;
		float tt = ( camPos.y - MIN_CAM_HEIGHT ) / ( MAX_CAM_HEIGHT - MIN_CAM_HEIGHT );
		camera.orthographicSize = MIN_CAM_SIZE + tt * ( MAX_CAM_SIZE - MIN_CAM_SIZE );
	}
	#endregion
	
	#region public interface
	//-----------------------------------------------------------------------------
	/// Initiates a camera move to the specified tile location.
	/// NOTE: a negative tile location means clear current focus; camera stops
	/// moving, stays where it currently is indefinitely until a new location
	/// is set from the game code.
	public void SetTargetTile( int x, int y )
	{
		targetTile = ( x < 0 || y < 0 ) ? null :
					 tiledLevel.GetTile( x, y );

		// We only set the move-to stuff if we got a valid tile.
		if( targetTile != null )
		{
			moveStartPosition = transform.position;
			targetPosition = targetTile.transform.position + relativePosition;
			moveLerp = 0;
		}
	}
	
	//-----------------------------------------------------------------------------
	/// Turns ortho camera on/off. <true> specified camera will display
	/// orthographically; <false> camera will display with perspective.
	public void SetOrthographic( bool isOrthographic )
	{
		camera.orthographic = isOrthographic;
	}

	//-----------------------------------------------------------------------------
	/// Returns <true> if camera is displaying orthographically; <false> if not.
	public bool GetOrthographic()
	{
		return camera.orthographic;
	}
	#endregion
}
