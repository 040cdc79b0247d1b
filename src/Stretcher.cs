/*
 * At start, scales the object to the screen's aspect ratio at its current height, adds padding,
 * then multiplies by any DPI compensation factor.
 */
using UnityEngine;

public class Stretcher : MonoBehaviour {

	public DPICompensator dpiCompensator;
	
	public float padding = 16.0f;
	
	// Use this for initialization
	void Start () {
		float compensationFactor = 1.0f;
		if( dpiCompensator != null ) {
			compensationFactor = dpiCompensator.CompensationFactor;
		}
		transform.localScale = new Vector3(transform.localScale.y * ((float)Screen.width / (float)Screen.height) + padding, transform.localScale.y + padding, 1) * compensationFactor;
	}
}
