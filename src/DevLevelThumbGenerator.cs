/*
 * Works only in the Windows or macOS editor. Pressing Return strips guards, the direction arrow,
 * the player and the UI from the scene and sets the light intensity to 1. It then points the main
 * camera straight down, orthographic, over the centre of the active level. A flag set in Update
 * makes the next OnPostRender write one screenshot to screenie.png in the data folder.
 */
using UnityEngine;

public class DevLevelThumbGenerator : MonoBehaviour {
	
	private bool takeScreenie = false;
	
	public void Start() {
		// On any other platform the component removes itself, so no key handling or screenshot
		// happens there.
		if (Application.platform != RuntimePlatform.WindowsEditor &&
			Application.platform != RuntimePlatform.OSXEditor)
		{
			Destroy(this);
		}
	}
	
	public void Update() {
		if (Input.GetKeyDown(KeyCode.Return)) {
			takeScreenie = true;
			Guard[] guards = FindObjectsOfType(typeof(Guard)) as Guard[];
			foreach (Guard guard in guards) {
				Destroy(guard.gameObject);
			}
			
			DirectionArrow arrow = FindObjectOfType(typeof(DirectionArrow)) as DirectionArrow;
			if (arrow != null) Destroy(arrow.gameObject);
			
			PlayerCharacter player = FindObjectOfType(typeof(PlayerCharacter)) as PlayerCharacter;
			if (player != null) Destroy(player.gameObject);
			// The follow camera would otherwise put the camera back behind the thief in this frame's LateUpdate.
			PlayerCamera follow = Camera.main.GetComponent<PlayerCamera>();
			if (follow != null) follow.target = null;
			
			UIRoot ui = FindObjectOfType(typeof(UIRoot)) as UIRoot;
			if (ui != null) Destroy(ui.gameObject);
			
			Light light = FindObjectOfType(typeof(Light)) as Light;
			if (light != null) light.intensity = 1;
			
			// This is the centre of a grid whose tiles sit at integer positions; a 16-wide level
			// gives 16/2 - 0.5 = 7.5, the midpoint of columns 0 through 15.
			float centreX = GameManager.Instance.ActiveLevelPlayer.TiledLevel.LevelWidth / 2f - 0.5f;
			float centreZ = GameManager.Instance.ActiveLevelPlayer.TiledLevel.LevelDepth / 2f - 0.5f;
			
			Camera.main.transform.position = new Vector3(centreX, 7, centreZ);
			Camera.main.transform.eulerAngles = new Vector3(90f, 0, 0);
			Camera.main.orthographic = true;
			// The orthographic size is half the view's height in world units, so using the larger
			// half-dimension keeps the whole level in frame.
			Camera.main.orthographicSize = Mathf.Max(GameManager.Instance.ActiveLevelPlayer.TiledLevel.LevelDepth /2,
													 GameManager.Instance.ActiveLevelPlayer.TiledLevel.LevelWidth / 2);
		}
	}
	
	private void OnPostRender() {
		// The flag is cleared before capturing, so each Return press yields exactly one
		// screenshot.
		if (takeScreenie) {
			takeScreenie = false;
			Application.CaptureScreenshot(Application.dataPath + "/screenie.png");
		}
	}
}
