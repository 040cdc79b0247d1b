/*
 * Asks UnibillManager to restore purchases on click, then disables the button for three seconds.
 * The component's enabled flag makes Update run only during that countdown.
 */
using UnityEngine;

public class CheckPurchasesButtonPressed : MonoBehaviour
{
    float timer;

    // Use this for initialization
    void Start ()
    {
        // Update stays off until the first click.
        enabled = false;
    }

    void OnClick()
    {
        UnibillManager.Instance.RestoreTransactions();
        enabled = true;
        timer = 3.0f;
        UIButton b = GetComponent<UIButton>();
        if(b)
        {
            b.isEnabled = false;
        }
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if(timer <= 0.0f)
        {
            enabled = false;
            UIButton b = GetComponent<UIButton>();
            if(b)
            {
                b.isEnabled = true;
            }
        }
    }
}
