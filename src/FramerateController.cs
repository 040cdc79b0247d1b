/*
 * Requests a target of 60 frames per second, then destroys its own GameObject; the setting stays
 * in effect.
 */
using UnityEngine;

public class FramerateController : MonoBehaviour
{
	void Awake ()
    {
        Application.targetFrameRate = 60;
        
        Destroy(gameObject);
    }
}
