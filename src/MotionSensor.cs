/*
 * Places a laser tripwire between two child endpoints, StartPoint and EndPoint, each with a
 * selection square and a laser plate. After Start, the edit panel's end-point and rotate buttons,
 * or either orientation setter changes an endpoint, the drawn lines are rebuilt. The
 * MotionSensorBeam hitbox is moved at the same time, and both are read from the laser plates'
 * positions. Detection and its reset live in MotionSensorBeam. This class only positions that
 * hitbox, labels the endpoints Start and End while selected, and shows or hides the lines.
 */
using UnityEngine;
using System;

public class MotionSensor : Security, ISelectEditable
{
	private GameObject				startPoint;
	private GameObject				endPoint;
	private GameObject				startSelectionTile;
	private GameObject				endSelectionTile;
	private GameObject				startLaserPlate;
	private GameObject				endLaserPlate;
	private MotionSensorBeam		motionSensorBeam;
	/// <summary>
	/// Every LineRenderer under this sensor; each draws the same beam at its own height.
	/// </summary>
	private LineRenderer[]			lineRenderer;
	
	/// <summary>
	/// Starts true, so the lines show while unselected; the editor toggle only takes effect on the
	/// next SetSelected.
	/// </summary>
	private bool					showBeamWhenNotSelected	= true;
	private bool 					isSelected;
	private Action<ISelectEditable> changeSelectableCallback;
	
	//=================================================================
	//Safe accessors
	//=================================================================
	public Vector2 StartPoint
	{
	    get
	    {
			// Ground-plane coordinates: world x and z, with height dropped.
			return new Vector2(startPoint.transform.position.x, startPoint.transform.position.z);
	    }
	}

    public Vector3 StartRot
    {
        get 
        {
            return startPoint.transform.eulerAngles;
        }
    }
    public GameObject StartPointGO
    {
        get
        {
            return startPoint;
        }
    }
		
	public Vector2 EndPoint
	{
	    get
	    {
			return new Vector2(endPoint.transform.position.x, endPoint.transform.position.z);
	    }
	}
	
    public Vector3 EndRot
    {
        get 
        {
            return endPoint.transform.eulerAngles;
        }
    }
	
    public GameObject EndPointGO
    {
        get 
        {
            return endPoint;
        }
    }
	
	void Awake()
	{
		// Children are found by exact name; a missing one makes .gameObject throw on the null
		// result.
		startPoint 				= gameObject.transform.FindChild("StartPoint").gameObject;
		endPoint				= gameObject.transform.FindChild("EndPoint").gameObject;
		
		startSelectionTile	 	= startPoint.transform.FindChild("SelectionSquare").gameObject;
		endSelectionTile 		= endPoint.transform.FindChild("SelectionSquare").gameObject;
		
		lineRenderer			= transform.GetComponentsInChildren<LineRenderer>();
		
		startLaserPlate 		= startPoint.transform.FindChild("LaserPlate").gameObject;
		endLaserPlate 			= endPoint.transform.FindChild("LaserPlate").gameObject;
		
		motionSensorBeam		= gameObject.transform.FindChild("BeamHitBox").gameObject.GetComponent<MotionSensorBeam>();
		
		// Hides both selection squares but leaves the lines visible, since showBeamWhenNotSelected
		// starts true.
		SetSelected(false);
	}

	void Start()
	{
		// Update call here because when loading a level it's sometimes not updated
		UpdateLineRenderer();
		UpdateMotionSensorBeam();
	}

	void Update()
	{

	}

	void OnGUI()
	{
		if(isSelected)
		{
			GUIStyle textStyle = GUI.skin.label;
			
			Vector2 textSize = textStyle.CalcSize (new GUIContent ("Start"));
			// Each label is centred on its endpoint by shifting it half its measured text size
			// left and up.
			Vector3 screenPos = GetScreenPosition(startPoint);

			GUI.Label(
					new Rect(screenPos.x - textSize.x/2f, screenPos.y - textSize.y/2f, textSize.x, textSize.y),
					"Start");
			
			textSize = textStyle.CalcSize (new GUIContent ("End"));
			screenPos = GetScreenPosition(endPoint);
			
			GUI.Label(
					new Rect(screenPos.x - textSize.x/2f, screenPos.y - textSize.y/2f, textSize.x, textSize.y),
					"End");
		}
	}
	
	private void UpdateLineRenderer()
	{
		Vector3 startPos 		= startLaserPlate.transform.position;
		// Heights are dropped so each renderer can add its own.
		startPos.y 				= 0f;
		Vector3 endPos			= endLaserPlate.transform.position;
		endPos.y				= 0f;
	
		for (int i = 0; i < lineRenderer.Length; ++i)
		{
			//set vertex count
			lineRenderer[i].SetVertexCount(3);
			float offset 		= lineRenderer[i].transform.position.y;
			lineRenderer[i].SetPosition(0, startPos + new Vector3(0, offset, 0));
			lineRenderer[i].SetPosition(1, endPos + new Vector3(0, offset, 0));
			lineRenderer[i].SetPosition(2, startPos + new Vector3(0, offset, 0));
		}
	}
	
	//sets hibox on motionsnesor beam
	private void UpdateMotionSensorBeam()
	{
		motionSensorBeam.UpdateBeamPosition
		(
			startLaserPlate.transform.position, endLaserPlate.transform.position
		);
	}
	
	private void SetLineRendererVisible(bool isVisible)
	{
		for (int i = 0; i < lineRenderer.Length; ++i)
		{
			lineRenderer[i].enabled = isVisible;
		}
	}
	
	
	private Vector3 GetScreenPosition(GameObject obj)
	{
		// WorldToScreenPoint puts the origin at the bottom left while GUI uses the top left, so y
		// is negated and the screen height added. Example: a point 100 pixels up on a 600-pixel
		// screen becomes GUI y 500.
		Vector3 theWorldPos = Camera.mainCamera.WorldToScreenPoint(obj.transform.position);
        theWorldPos = Vector3.Scale(theWorldPos, new Vector3(1, -1, 1));
        theWorldPos += new Vector3(0, Screen.height, 0);
		return theWorldPos;
	}

	public override void Reset()
	{
		// Only the beam's detection state is reset; endpoint placement is kept.
		motionSensorBeam.Reset();
	}
	
	public override void OnCaughtPlayer()
	{
		
	}

	public void DrawEditableGUI(LevelEditor levelEditor) 
	{
        
		
		GUI.Box(GUIRectTracker.Instance.CreateRect(0f, 100f, 300f, Screen.height - 200f), "Edit Motion Sensor");
		
		// Rows start at 120 and step by 45.
		float topPadding 		= 120f;
		float padding 			= 5f;
		float buttonHeight 		= 40f;
		float halfPadding 		= 5f;
		
		// (300 − 15) / 2 = 142.5, so each rotate row fits two buttons.
		float halfWidth 		= (300f - halfPadding*3f)/2f;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, 300f -  halfPadding*2f, buttonHeight), "Delete Motion Sensor")) 
		{
			levelEditor.RemoveSecurity(this);
			
			if (changeSelectableCallback != null)
			{
				changeSelectableCallback(null);
			}
		}
		
		topPadding += buttonHeight + padding;
		bool enabled 		= GUI.enabled;
		// Deselect is greyed out when this sensor is the obstacle on the editor's selected tile;
		// GUI.enabled is restored afterwards.
		if (levelEditor.ObstacleOnSelectedTile() == this)
		{
			GUI.enabled = false;
		}
		if (GUI.Button(new Rect(halfPadding, topPadding, 300f - halfPadding*2f, buttonHeight), "Deselect Motion Sensor"))
		{
			if (changeSelectableCallback != null)
			{
				changeSelectableCallback(null); 
			}
		}
		
		topPadding += buttonHeight + padding;
		GUI.enabled = enabled;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, 300f - halfPadding*2f, buttonHeight), "Set End Point"))
		{
			// The editor moves the end point to its selected tile; the lines and hitbox are then
			// recomputed because both come from the plate positions.
			levelEditor.MoveMotionSensorEndToSelectedTile(endPoint);
			UpdateLineRenderer();
			UpdateMotionSensorBeam();
		}
		
		topPadding += buttonHeight + padding;
		
		GUI.Label(new Rect(halfPadding, topPadding, 300f - halfPadding*2f, buttonHeight), "Rotate Start Point:");
		
		topPadding += buttonHeight + padding;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, halfWidth, buttonHeight), "<- ACW "))
		{
			// Each rotate button turns one endpoint 90 degrees about the vertical axis, then
			// refreshes the lines and hitbox.
			startPoint.transform.Rotate(new Vector3(0f, 90f, 0f));
			UpdateLineRenderer();
			UpdateMotionSensorBeam();
		}
		
		if (GUI.Button(new Rect(halfPadding*2f + halfWidth, topPadding, halfWidth, buttonHeight), "CW ->"))
		{
			startPoint.transform.Rotate(new Vector3(0f, -90f, 0f));
			UpdateLineRenderer();
			UpdateMotionSensorBeam();
		}
		
		topPadding += buttonHeight + padding;
		
		
		GUI.Label(new Rect(halfPadding, topPadding, 300f - halfPadding*2f, buttonHeight), "Rotate End Point:");
		
		topPadding += buttonHeight + padding;
		
		if (GUI.Button(new Rect(halfPadding, topPadding, halfWidth, buttonHeight), "<- ACW"))
		{
			endPoint.transform.Rotate(new Vector3(0f, 90f, 0f));
			UpdateLineRenderer();
			UpdateMotionSensorBeam();
		}
		
		if (GUI.Button(new Rect(halfPadding*2f + halfWidth, topPadding, halfWidth, buttonHeight), "CW ->"))
		{
			endPoint.transform.Rotate(new Vector3(0f, -90f, 0f));
			UpdateLineRenderer();
			UpdateMotionSensorBeam();
		}
		
		topPadding += buttonHeight + padding;
		
		// The toggle value is only stored here; SetSelected applies it.
		showBeamWhenNotSelected = GUI.Toggle(new Rect(halfPadding, topPadding, 300f - halfPadding*2f, buttonHeight), showBeamWhenNotSelected, "Always Show Beam");
    }
	
	public void SetSelected(bool isSelected)
	{
		this.isSelected						= isSelected;
		
		// Selection squares are touched only once Awake has found both.
		if (startSelectionTile != null && endSelectionTile != null)
		{
			startSelectionTile.renderer.enabled 	= isSelected;
			endSelectionTile.renderer.enabled 		= isSelected;
		}

		// Lines show while selected or, when unselected, only if Always Show Beam is on.
		SetLineRendererVisible(isSelected || showBeamWhenNotSelected);
	}
	
	public void SetChangeSelectedDelegate(Action<ISelectEditable> del)
	{
		changeSelectableCallback					= del;
	}
	
	public void SetStartPointOrientation(TileOrientation ori)
	{
		// Sets an absolute yaw: North 0, West 90, South 180, East 270 degrees. Any other value
		// keeps the current rotation, though the lines and hitbox are still refreshed.
		if(ori == TileOrientation.North)
		{
			startPoint.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		else if(ori == TileOrientation.West)
		{
			startPoint.transform.eulerAngles = new Vector3(0, 90f, 0);
		}
		else if(ori == TileOrientation.South)
		{
			startPoint.transform.eulerAngles = new Vector3(0, 180f, 0);
		}
		else if(ori == TileOrientation.East)
		{
			startPoint.transform.eulerAngles = new Vector3(0, 270f, 0);
		}
		
		UpdateLineRenderer();
		
		UpdateMotionSensorBeam();
	}
	
	public void SetEndPointOrientation(TileOrientation ori)
	{
		// Same mapping as the start point, applied to the end point.
		if(ori == TileOrientation.North)
		{
			endPoint.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		else if(ori == TileOrientation.West)
		{
			endPoint.transform.eulerAngles = new Vector3(0, 90f, 0);
		}
		else if(ori == TileOrientation.South)
		{
			endPoint.transform.eulerAngles = new Vector3(0, 180f, 0);
		}
		else if(ori == TileOrientation.East)
		{
			endPoint.transform.eulerAngles = new Vector3(0, 270f, 0);
		}
		
		UpdateLineRenderer();
		UpdateMotionSensorBeam();
	}
}
