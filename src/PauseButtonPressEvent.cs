/*
 * Toggles pause on click by firing PauseLevel or ResumeLevel through the event hub, chosen from
 * the active level player's state, and does nothing once the level is lost.
 */
using UnityEngine;

public class PauseButtonPressEvent : MonoBehaviour {

	public void OnClick() {
		
		//don't allow user to "un-pause" by clicking pause button
		//when they are losing (pause screen is fading in when losing)
		if(GameManager.Instance.ActiveLevelPlayer.CurrentLevelState == LevelState.Lost) {
			return;
		}
		
		if(GameManager.Instance.ActiveLevelPlayer.CurrentLevelState != LevelState.Paused) {	// Pause
			GameManager.Instance.FireEventWithName("PauseLevel");
		} else {
			GameManager.Instance.FireEventWithName("ResumeLevel");
		}
			
	}

}
