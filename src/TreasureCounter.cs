/*
 * Shows the scene LevelPlayer's ActiveTreasures count in the UILabel on this object, refreshed
 * every frame.
 */
using UnityEngine;

public class TreasureCounter : MonoBehaviour {
	
	// ui and level components
	private UILabel label;
	private LevelPlayer levelPlayer;
	
	void Awake() {
		
		// get components
		label = gameObject.GetComponent<UILabel>();
		
		// make sure label exists
		if(label == null) {
			Debug.LogError("TreasureCounter attached to GameObject without UILabel component.");
			// Removing the component when a reference is missing keeps Update from throwing on
			// every frame.
			Destroy(this);
			return;
		}
		
		// get level components
		levelPlayer = FindObjectOfType(typeof(LevelPlayer)) as LevelPlayer;
		
		// make sure scripts exist
		if(levelPlayer == null) {
			Debug.LogError("TreasureCounter can't find LevelPlayer.");
			Destroy(this);
			return;
		}
	}
	
	void Update() {
		label.text = levelPlayer.ActiveTreasures.ToString();
	}



}
