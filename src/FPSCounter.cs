/*
 * Shows the frame rate, estimated from the last frame's duration, in the attached UILabel. It is
 * green at 60 or more, yellow at 30 or more, and red below that.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    UILabel label;

	void Awake ()
    {
        label = gameObject.GetComponent<UILabel>(); 
        if (label == null)
        {
            Debug.LogError("FPSCounter attached to GameObject without UILabel component.");
            Destroy(this); 
            return;
        }
	}
    
    // Update is called once per frame
    void Update()
    {
        // Example: a deltaTime of 0.02 gives 50 and turns yellow; the cast truncates rather than
        // rounds.
        int number = (int)(1.0f / Time.deltaTime);
        label.text = number.ToString();
        label.color = (number >= 60) ? Color.green : ((number >= 30) ? Color.yellow : Color.red);
    }
}
