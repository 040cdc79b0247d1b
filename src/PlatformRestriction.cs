/*
 * Destroys this GameObject in Awake when the flag for the running platform is off. With editor
 * set, both editors keep the object whatever the other flags say. Platforms not tested here always
 * keep it.
 */
using UnityEngine;

public class PlatformRestriction : MonoBehaviour {
	public bool iPhone = true;
	public bool android = true;
	
	public bool desktop = true;
	public bool web = true;
	
	public bool editor = true;
	
	private void Awake() {
		

		// Returning here skips every later check, so play in the editor ignores the mobile,
		// desktop and web flags.
		if(this.editor && (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)) {
			return;
		}

		if(!this.iPhone && Application.platform == RuntimePlatform.IPhonePlayer) {
			Destroy(gameObject);
			return;
		}
		
		if(!this.android && Application.platform == RuntimePlatform.Android) {
			Destroy(gameObject);
			return;
		}
		
		if(!this.desktop && (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)) {
			Destroy(gameObject);
			return;
		}
		
		if(!this.web && (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)) {
			Destroy(gameObject);
			return;
		}
	}
}
