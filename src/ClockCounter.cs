/*
 * Shows the active level player's timer in the attached UILabel as minutes, seconds and
 * hundredths, or zero when there is no active player.
 */
using UnityEngine;
using System;

public class ClockCounter : MonoBehaviour
{
    UILabel label;

	void Awake ()
    {
        label = gameObject.GetComponent<UILabel>(); 
        if (label == null)
        {
            Debug.LogError("ClockCounter attached to GameObject without UILabel component.");
            // Only this component is removed, so Update never runs with a null label.
            Destroy(this); 
            return;
        }
	}
    
    // Update is called once per frame
    void Update()
    {
        float currentTime = GameManager.Instance.ActiveLevelPlayer ? GameManager.Instance.ActiveLevelPlayer.Timer.Time : 0.0f;
        TimeSpan ts = TimeSpan.FromSeconds(currentTime);
        // Example: 75.437 seconds gives "01:15.43" (437 ms / 10 = 43); ts.Minutes wraps at 60, so
        // hours are not shown.
        label.text = String.Format("{0:00}:{1:00}.{2:00}", ts.Minutes, ts.Seconds, 
                                   (ts.Milliseconds / 10));
    }
}
