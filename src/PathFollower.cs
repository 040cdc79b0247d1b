/*
 * Moves this object toward the front node of a Path at maxSpeed while facing it, then pops that
 * node so the next one becomes the target.
 */
using UnityEngine;

public class PathFollower : MonoBehaviour {
	public Path path;

	public float maxSpeed = 2f;

	private void Start() {
		if(path == null) {
			path = FindObjectOfType(typeof(Path)) as Path;
		}
	}

	private void Update() {
		if(path != null) {
			GameObject currentNode = path.CurrentNode;

			if(currentNode != null) {
				transform.LookAt(currentNode.transform.position);

				Vector3 difference = currentNode.transform.position - transform.position;
				
				// When the node is within one frame's step (2 × 0.02 = 0.04 units at defaults),
				// the object snaps onto it instead, so it never overshoots.
				if(difference.sqrMagnitude > maxSpeed * Time.deltaTime * maxSpeed * Time.deltaTime) {
					transform.position += difference.normalized * Time.deltaTime * maxSpeed;
				}  else {
					transform.position = currentNode.transform.position;
					path.ReachedCurrentNode();
				}
			}
		}
	}
}
