using UnityEngine;

/**
 * This script narrows the field of view of the attached Camera on small screens, then destroys itself.
 * Attach to a GameObject with a Camera component to enable the script.
 */
public class SmallScreenZoom : MonoBehaviour {

	public float relativeFOV = 0.75f;
	public float smallScreenInches = 2.5f;

	void Start () {
		if(camera==null){
			Debug.LogError("SmallScreenZoom: This must be attached to a GameObject with a Camera component.");
			return;
		}
		if(Screen.dpi>0){
			float inWidth = Screen.width/Screen.dpi;
			float inHeight = Screen.height/Screen.dpi;
			if(inWidth<smallScreenInches || inHeight<smallScreenInches){
				camera.fieldOfView = camera.fieldOfView*relativeFOV;
			}
		}
		Destroy(this);
	}

}
