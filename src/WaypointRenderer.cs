/*
 * Shows guard patrol routes, driven by GameManager events. Each Patrol gets a child LineRenderer
 * drawn as a closed loop through its waypoints, and each waypoint gets an on-screen label with its
 * order number in the patrol's color. Patrol events create, redraw or destroy the line and
 * reassign colors, while waypoint events maintain a map from tile coordinates to the waypoints on
 * that tile. OnGUI reads that map and the color map, spreading labels in a small circle when
 * several waypoints share a tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointRenderer : MonoBehaviour, IGMEventListener {
    public const string DEFAULT_MATERIAL_PATH = "Materials/PatrolPath";
    public const string DEFAULT_GUISKIN_PATH = "GUI/BuiltinSkinModified/Modified";
    public const float LINE_RENDERER_THICKNESS = 0.1f;

    public Material patrolRenderMaterial;
    public GUISkin guiSkin;

    /// <summary>
    /// Groups waypoints by their (x, y) tile so labels on the same tile can be fanned out.
    /// </summary>
    private Dictionary<Vector2, List<Waypoint>> tileToWaypointMap;
    private Dictionary<Patrol, LineRenderer> patrolToLineRendererMap;
    /// <summary>
    /// Rebuilt by UpdateLineRendererColors; OnGUI looks up each label color here by the waypoint
    /// owner's patrol.
    /// </summary>
    private Dictionary<Patrol, Color> patrolToColorMap;

    private bool renderWaypoints = false;
    public bool RenderWaypoints {
        get { return renderWaypoints; }
        set { this.renderWaypoints = value; }
    }

    private void Awake() {
        this.tileToWaypointMap = new Dictionary<Vector2, List<Waypoint>>();
        this.patrolToLineRendererMap = new Dictionary<Patrol, LineRenderer>();
        this.patrolToColorMap = new Dictionary<Patrol, Color>();

        // Overrides the false initializer, so labels draw unless RenderWaypoints is later set to
        // false.
        this.renderWaypoints = true;
    }

    private void Start() {
        GameManager.Instance.RegisterIGMEventListener( this );

        // A material or skin assigned in the inspector is kept; otherwise the default is loaded
        // from Resources.
        if( this.patrolRenderMaterial == null ) {
            this.patrolRenderMaterial = Resources.Load( DEFAULT_MATERIAL_PATH ) as Material;
        }
        if( this.guiSkin == null ) {
            this.guiSkin = Resources.Load( DEFAULT_GUISKIN_PATH ) as GUISkin;
        }
    }

    private void Update() {
    }

    private void OnGUI() {
        if( this.renderWaypoints ) {
            foreach( KeyValuePair<Vector2, List<Waypoint>> pair in this.tileToWaypointMap ) {
                Vector2 tileKey = pair.Key;
                List<Waypoint> waypointList = pair.Value;
                // A lone waypoint is labelled at its own position; lists left empty by deletions
                // draw nothing, since the loop below does not run.
                if( waypointList.Count == 1 ) {
                    this.DrawWaypointLabel( waypointList[0] );
                }
                else {
                    // Spreads n labels evenly 0.25 units from their waypoint: with 4 on one tile
                    // the angles are 0, π/2, π and 3π/2 radians.
                    float increment = 2 * Mathf.PI / waypointList.Count;
                    float offset = 0;
                    for( int i = 0; i < waypointList.Count; i++ ) {
                        this.DrawWaypointLabel( waypointList[i], offset, 0.25f );
                        offset += increment;
                    }
                }
            }
        }
    }

    public void EventFired( GMEvent e ) {
        switch( e.EventType ) {
            case "EVENT_PatrolCreated":
                // Each event carries the Patrol or Waypoint as its first argument; other event
                // types are ignored.
                this.HandlePatrolCreatedEvent( (Patrol) e.EventArgs[0] );
                break;
            case "EVENT_PatrolUpdated":
                this.HandlePatrolUpdatedEvent( (Patrol) e.EventArgs[0] );
                break;
            case "EVENT_PatrolDeleted":
                this.HandlePatrolDeletedEvent( (Patrol) e.EventArgs[0] );
                break;

            case "EVENT_WaypointCreated":
                this.HandleWaypointCreatedEvent( (Waypoint) e.EventArgs[0] );
                break;
            case "EVENT_WaypointUpdated":
                this.HandleWaypointUpdatedEvent( (Waypoint) e.EventArgs[0] );
                break;
            case "EVENT_WaypointDeleted":
                this.HandleWaypointDeletedEvent( (Waypoint) e.EventArgs[0] );
                break;
            default:
                break;
        }
    }

    // Patrol events
    private void HandlePatrolCreatedEvent( Patrol pat ) {
        // Create a new patrol line renderer and add it to our map
        GameObject newLineRendererObject = new GameObject();
        LineRenderer patrolLineRenderer = newLineRendererObject.AddComponent<LineRenderer>();
        // Parenting keeps every patrol line under this object in the hierarchy.
        newLineRendererObject.transform.parent = this.transform;

        // Initialize the line renderer stuff
        patrolLineRenderer.useWorldSpace = true;
        patrolLineRenderer.material = patrolRenderMaterial;
        patrolLineRenderer.SetWidth( WaypointRenderer.LINE_RENDERER_THICKNESS, WaypointRenderer.LINE_RENDERER_THICKNESS );

        // Map the patrol to the line renderer and update colors
        this.patrolToLineRendererMap[pat] = patrolLineRenderer;
        // Colors are assigned before the first vertex update; adding a patrol changes the count
        // and so recolors every patrol.
        this.UpdateLineRendererColors();
        this.UpdateLineRendererToMatchPatrol( pat );
    }

    private void HandlePatrolUpdatedEvent( Patrol pat ) {
        this.UpdateLineRendererToMatchPatrol( pat );
    }

    private void HandlePatrolDeletedEvent( Patrol pat ) {
        if( this.patrolToLineRendererMap[pat].gameObject != null ) {
            this.patrolToLineRendererMap[pat].gameObject.SetActiveRecursively(false);
            Destroy( this.patrolToLineRendererMap[pat].gameObject );
        }
        // The map entry is removed after the object is destroyed, and colors are regenerated for
        // the patrols that remain.
        this.patrolToLineRendererMap.Remove( pat );
        this.UpdateLineRendererColors();
    }

    // Waypoint events
    private void HandleWaypointCreatedEvent( Waypoint waypoint ) {
        this.AddWaypointToTileToWaypointMap( waypoint );
        // The owning patrol must already have a line renderer from its created event, since the
        // dictionary indexer throws on a missing key.
        this.UpdateLineRendererToMatchPatrol( waypoint.waypointOwner.GetPatrol() );
    }

    private void HandleWaypointUpdatedEvent( Waypoint waypoint ) {
    }

    private void HandleWaypointDeletedEvent( Waypoint waypoint ) {
        this.RemoveWaypointFromTileToWaypointMap( waypoint );
    }

    private Vector2 WaypointToTile( Waypoint waypoint ) {
        // Casts waypoint.x and waypoint.y to float; RemoveWaypointFromTileToWaypointMap builds the
        // identical key, so lookups match.
        Vector2 tile = new Vector2( (float) waypoint.x, (float) waypoint.y );
        return tile;
    }

    private void UpdateLineRendererColors() {
        Debug.Log( "Updating Line Renderers in " + this );

        this.patrolToColorMap.Clear();

        // One color per patrol, assigned in dictionary enumeration order, so existing patrols can
        // change color whenever a patrol is added or removed.
        int numPatrols = this.patrolToLineRendererMap.Keys.Count;
        Color[] colors = UniqueColorGenerator.GenerateNUniqueColors( numPatrols );

        int n = 0;
        foreach( KeyValuePair<Patrol, LineRenderer> pair in this.patrolToLineRendererMap ) {
            Patrol pat = pair.Key;
            LineRenderer lineRenderer = pair.Value;

            lineRenderer.SetColors( colors[n], colors[n] );

            this.patrolToColorMap[pat] = colors[n];

            n++;
        }
    }

    private void UpdateLineRendererToMatchPatrol( Patrol patrol ) {
        LineRenderer renderer = this.patrolToLineRendererMap[patrol];

        // With 3 waypoints the line gets 4 vertices, the last repeating the first to close the
        // loop; with none it gets 0 and nothing is drawn.
        int totalVertexCount = patrol.Waypoints.Count;
        if( totalVertexCount > 0 ) {
            // We need an extra vertex to close the patrol path
            totalVertexCount += 1;
        }

        renderer.SetVertexCount( totalVertexCount );
        for( int i = 0; i < patrol.Waypoints.Count; i++ ) {
            Waypoint wp = patrol.Waypoints[i];
            // Waypoint x and y map to world x and z, raised to height 1.
            Vector3 v = new Vector3( (float) wp.x, 1, (float) wp.y );
            renderer.SetPosition( i, v );
        }

        // We need to close the patrol path
        if( totalVertexCount > 0 ) {
            renderer.SetPosition( totalVertexCount - 1, new Vector3( (float) patrol.Waypoints[0].x, 1, (float) patrol.Waypoints[0].y ) );
        }
    }

    private void AddWaypointToTileToWaypointMap( Waypoint waypoint ) {
        List<Waypoint> waypointList;
        Patrol patrol = waypoint.waypointOwner.GetPatrol();
        Vector2 tile = this.WaypointToTile( waypoint );

        // Appends to the tile's existing list or starts a new one; the same waypoint added twice
        // appears twice.
        if( this.tileToWaypointMap.ContainsKey( tile ) ) {
            waypointList = this.tileToWaypointMap[tile];
            waypointList.Add( waypoint );
        }
        else {
            waypointList = new List<Waypoint>();
            waypointList.Add( waypoint );
            this.tileToWaypointMap[tile] = waypointList;
        }
    }

    private void RemoveWaypointFromTileToWaypointMap( Waypoint waypoint ) {
        Vector2 tile = new Vector2( (float) waypoint.x, (float) waypoint.y );

        List<Waypoint> waypointList;
        if( this.tileToWaypointMap.TryGetValue( tile, out waypointList ) ) {
            // Lists stay in the map even after their last waypoint is removed.
            waypointList.Remove( waypoint );
        }
    }

    private void DrawWaypointLabel( Waypoint waypoint ) {
        this.DrawWaypointLabel( waypoint, false, 0, 0 );
    }

    private void DrawWaypointLabel( Waypoint waypoint, float offsetDegrees, float offsetDistance ) {
        this.DrawWaypointLabel( waypoint, true, offsetDegrees, offsetDistance );
    }

    private void DrawWaypointLabel( Waypoint waypoint, bool drawAtOffset, float offsetDegrees, float offsetDistance ) {
        GUIContent content = new GUIContent( waypoint.order.ToString() );
        // Measures the order text with the skin's label style so the rect can be centered on the
        // point.
        Vector2 contentSize = this.guiSkin.label.CalcSize( content );

        Camera mainCam = Camera.main;
        Vector2 waypointOnScreen;
        if( drawAtOffset ) {
            // offsetDegrees goes straight into Mathf.Cos and Mathf.Sin, which take radians,
            // placing the label offsetDistance away on the ground plane.
            waypointOnScreen = mainCam.WorldToScreenPoint( waypoint.transform.position + new Vector3( offsetDistance * Mathf.Cos(offsetDegrees), 0, offsetDistance * Mathf.Sin(offsetDegrees) ) );
        }
        else {
            waypointOnScreen = mainCam.WorldToScreenPoint( waypoint.transform.position );
        }
        // WorldToScreenPoint measures y up from the bottom while GUI rects measure y down from the
        // top, so y is flipped.
        waypointOnScreen.y = Screen.height - waypointOnScreen.y;

        Rect waypointRect = new Rect( waypointOnScreen.x - contentSize.x / 2, waypointOnScreen.y - contentSize.y / 2, contentSize.x, contentSize.y );
        // The owner's patrol must have a color entry, which only UpdateLineRendererColors writes.
        Color waypointColor = this.patrolToColorMap[waypoint.waypointOwner.GetPatrol()];
        MasterThiefUtility.DrawContentWithStroke( content, waypointRect, guiSkin.label, waypointColor, Color.black );
    }
}
