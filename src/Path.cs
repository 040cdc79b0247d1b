/*
 * Keeps an ordered queue of small sphere markers in world space. AddNode appends a marker at the
 * back, ReachedCurrentNode destroys the front one, and Clear destroys them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class Path : MonoBehaviour {
	private List<GameObject> nodes;

	private void Awake() {
		nodes = new List<GameObject>();
	}

	public void AddNode(Vector3 worldPos) {
		GameObject node = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		node.name = "PathNode";
		node.transform.position = worldPos;
		node.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		
		nodes.Add(node);
	}
	
	public void ReachedCurrentNode() {
		if(nodes.Count < 1)
			return;
		
		Destroy(nodes[0]);
		nodes.RemoveAt(0);
	}

	public void Clear() {
		for(int i = 0; i < nodes.Count; i++) {
			Destroy(nodes[i]);
		}
		nodes.Clear();
	}

	public GameObject CurrentNode {
		// Null while the list is empty, and also before Awake has built the list.
		get {return (nodes != null && nodes.Count > 0) ? nodes[0] : null;}
	}
	public GameObject LastNode {
		get {return (nodes != null && nodes.Count > 0) ? nodes[nodes.Count-1] : null;}
	}
}
