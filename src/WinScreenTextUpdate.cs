/*
 * Each time the object is enabled, fills %time% in the template text with the level's win time as
 * minutes, seconds and hundredths.
 */
using UnityEngine;
using System;

public class WinScreenTextUpdate : MonoBehaviour {
	
	public UILabel label;
	
	public string text;
	
	void OnEnable(){
		
		if(GameManager.Instance == null || GameManager.Instance.ActiveLevelPlayer == null) {
			return;
		}
		
		float time = GameManager.Instance.ActiveLevelPlayer.WinTime;
		TimeSpan timeSpan = TimeSpan.FromSeconds(time);
		// Example: 83.456 s gives 01:23.45, because 456 milliseconds divide down to 45.
		string timeString = string.Format("{0:00}:{1:00}.{2:00}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds/10);
		
		label.text = text.Replace("%time%", timeString);		
	}
}
