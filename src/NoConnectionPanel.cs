using UnityEngine;

/// <summary>
/// This script is attached to the No Connection Panel. It receives events
/// from the WWWTester and hides the panel when a request succeeds.
/// </summary>
public class NoConnectionPanel : MonoBehaviour
{
    WWWTester tester;

    private void Awake()
    {
        tester = GameObject.FindObjectOfType(typeof(WWWTester)) as WWWTester;
    }

    private void Update()
    {
        if (tester != null && tester.Passed() > 0)
        {
            Debug.Log("Connection made, fading.");
            GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeOut", "NoConnectionPanel"));
            tester = null;
        }
    }
}
