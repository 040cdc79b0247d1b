/*
 * Fills a dash meter sprite from the active player character's dash cooldown. The sprite's x scale
 * stretches as the cooldown ends, and the sprite turns fullColour once a dash is available.
 */
using UnityEngine;

public class DashButtonScript : MonoBehaviour
{
    public UISprite dashSlider;

    private PlayerCharacter player;

    public float dashSliderFull = 97.0f;
    private Vector3 dashSliderOriginalScale = Vector3.zero;
    public Color emptyColour = Color.white;
    public Color fullColour = Color.green;
    
    public GameObject dashGlow;
    public float dashGlowFull = 140.0f;
	// Use this for initialization
	void Start ()
    {
        dashSliderOriginalScale = dashSlider.transform.localScale;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The player character is looked up each frame until a level player exists, then kept.
        if (player == null && GameManager.Instance.ActiveLevelPlayer != null)
        {
            player = GameManager.Instance.ActiveLevelPlayer.ActivePlayerCharacter;
        }
        if (player == null)
        {
            return;
        }
        float dashDelayNormalised = player.GetNormalisedDashDelay();
        // Example: a normalised delay of 0.25 gives an x scale of 0.75 × 97 = 72.75. The y and z
        // values keep the scale recorded in Start.
        dashSlider.transform.localScale = new Vector3(Mathf.Clamp01(1.0f - dashDelayNormalised)
                                                      * dashSliderFull,
                                                      dashSliderOriginalScale.y, dashSliderOriginalScale.z);
                                                       
        // Only a delay of zero or less counts as full.
        dashSlider.color = (dashDelayNormalised <= 0.0f) ? fullColour : emptyColour;
	}
}
