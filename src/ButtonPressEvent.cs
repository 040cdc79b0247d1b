/*
 * Fires a named GameManager event on click, then ignores further clicks until a cooldown timer,
 * counted down each frame, falls back to zero.
 */
using UnityEngine;

public class ButtonPressEvent : MonoBehaviour
{
    public string eventString = null;
    public float buttonCooldownOnClick = 0.0f;
    public float buttonCooldownTimer = 0.0f;
    public float onEnabledCooldown;

    public void OnClick()
    {
        if (buttonCooldownTimer <= 0.0f)
        {
            // Update clamps the timer at zero, so it is exactly zero here and the addition starts
            // a fresh cooldown.
            buttonCooldownTimer += buttonCooldownOnClick;
            GameManager.Instance.FireEventWithName(eventString);
        }
    }
    
    public void Update()
    {
        buttonCooldownTimer = Mathf.Max(buttonCooldownTimer - Time.deltaTime, 0.0f);
    }
    
    public void OnEnable()
    {
        // Clicks are ignored for onEnabledCooldown seconds after enabling.
        buttonCooldownTimer = onEnabledCooldown;
    }
    
    public void OnDisable()
    {
        buttonCooldownTimer = 0.0f;
    }
}
