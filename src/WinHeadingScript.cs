/*
 * Sets the label to "Level won: " plus the level name stored in PlayerPrefs, leaving it unchanged
 * when that name is missing or empty.
 */
using UnityEngine;

public class WinHeadingScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
		UILabel label = gameObject.GetComponent<UILabel>();
		
		if(label != null)
		{
			string levelName = PlayerPrefs.GetString("gui_level_name", string.Empty);
			if(levelName.Length > 0)
			{
				label.text = "Level won: " + levelName;	
			}
		}
	}
}
