/*
 * Destroys this GameObject in Awake when the flag for the current platform is false. Each editor
 * is grouped with its operating system's standalone build, and untested platforms keep the object.
 */
using UnityEngine;

public class PlatformSpecific : MonoBehaviour {
	public bool iPhone = true;
	public bool android = true;
	
	public bool webplayer = true;
	public bool standalone_win = true;
	public bool standalone_mac = true;
	
	private void Awake() {
		if(!this.iPhone && Application.platform == RuntimePlatform.IPhonePlayer) {
			Destroy(gameObject);
			return;
		}
		
		if(!this.android && Application.platform == RuntimePlatform.Android) {
			Destroy(gameObject);
			return;
		}
		
		if(!this.webplayer && (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)) {
			Destroy(gameObject);
			return;
		}
		
		// Since there is no editor flag, turning off standalone_win also removes the object during
		// play in the Windows editor, and standalone_mac does the same for the Mac editor.
		if(!this.standalone_win && (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)) {
			Destroy(gameObject);
			return;
		}
		
		if(!this.standalone_mac && (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)) {
			Destroy(gameObject);
			return;
		}
	}
}
