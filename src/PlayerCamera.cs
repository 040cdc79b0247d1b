/*
 * Each frame after movement, places the camera at a fixed world offset from the target (12 up and
 * 5 back by default) and turns it to face the target.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour 
{
	public Transform target;
	public Vector3 relativePosition = new Vector3(0.0f, 12.0f, -5.0f);
	
	void Start() {}

	void LateUpdate() 
	{	
		if (target != null)
		{
			transform.position = target.position + relativePosition;
			transform.LookAt(target);
		}
	}
}
