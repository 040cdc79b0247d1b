using UnityEngine;

/// <summary>
/// Button that informs a WWWTester to open another connection.
/// </summary>
public class NoConnectionPanelTryAgainButton : MonoBehaviour
{
    WWWTester tester;

    public void Awake()
    {
        tester = GameObject.FindObjectOfType(typeof(WWWTester)) as WWWTester;
    }

    public void OnClick()
    {
        if (tester != null)
        {
            tester.TryAgain();
        }
    }
}
