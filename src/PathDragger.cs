/*
 * Lets the player draw a Path by dragging the mouse over a ground plane. A press that lands on the
 * plane near this object clears the old path and starts dragging. Each frame the button stays held
 * adds a node under the cursor, and releasing the button returns to Idle.
 */
using UnityEngine;

public class PathDragger : MonoBehaviour {
	public GameObject plane;
	public Path path;
	public float minDistance = .1f;
	public float dragStartThreshold = 1.5f;

	private enum DragState {
		Idle,
		Dragging
	}
	private DragState dragState = DragState.Idle;
	
	private void Awake() {
		if(path == null) {
			GameObject pathGo = new GameObject();
			pathGo.name = "Path";
			pathGo.transform.position = transform.position;
			path = pathGo.AddComponent<Path>();
		}

		if(plane == null) {
			plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
			plane.transform.parent = transform.parent;
			plane.transform.localPosition = Vector3.zero;
			plane.transform.eulerAngles = new Vector3(0, 0, 0);
			// A plane primitive is 10 by 10 units, so this scale gives a 100 by 100 ground.
			plane.transform.localScale = new Vector3(10, 10, 10);
		}
	}

	private void Update() {
		switch(dragState) {
		case DragState.Idle:
			if(Input.GetMouseButtonDown(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit = new RaycastHit();
				bool hitPlaneAttempt = plane.collider.Raycast(ray, out hit, 1000.0f);
				
				// Comparing squared distances avoids a square root; with the default 1.5 the hit
				// must lie within 2.25 squared units of this object.
				if(hitPlaneAttempt && (hit.point - transform.position).sqrMagnitude < dragStartThreshold * dragStartThreshold) {
					dragState = DragState.Dragging;
					path.Clear();
				}
			}
			
			break;
		case DragState.Dragging:
			if(Input.GetMouseButton(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit = new RaycastHit();
				bool hitPlaneAttempt = plane.collider.Raycast(ray, out hit, 1000.0f);
				
				if(hitPlaneAttempt) {
					// Points closer than minDistance to the last node are skipped, so at the
					// default 0.1 a cursor held still adds nothing.
					if(path.LastNode == null || (hit.point - path.LastNode.transform.position).sqrMagnitude > minDistance * minDistance)
						path.AddNode(hit.point);
				}
			} else {
				dragState = DragState.Idle;
			}
			break;
		}

	}
}
