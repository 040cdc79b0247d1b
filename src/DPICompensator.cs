using UnityEngine;

public class DPICompensator : MonoBehaviour
{
    /// <summary>
    /// Beware, you will screw up the dpi detection if you mess with this field!
    /// </summary>
    public bool fakeSmallScreen = false;

    private float compensationFactor = 1.0f;
    /// <value>
    /// The factor by which this compensator has modified the screen.
    /// </value>
    public float CompensationFactor
    {
        get {return compensationFactor;}
    }
    // Use this for initialization
    void Start ()
    {
        UIRoot rt = GetComponent<UIRoot>();
        if (rt == null)
        {
            Debug.LogError("DPICompensator: Can not operate without a UIRoot component on the GameObject.");
            return;
        }
        if (Screen.dpi == 0.0f && !fakeSmallScreen)
        {
            Debug.Log("DPICompensator: Unable to determine DPI for this device. Keeping defaults.");
            return;
        }
        
            float screenHeightInInches = Screen.height / Screen.dpi;

            if (screenHeightInInches < 3.0f || fakeSmallScreen)
            {
                compensationFactor = 0.75f;
                rt.manualHeight = (int)(rt.manualHeight * compensationFactor);
            }
	}
}
