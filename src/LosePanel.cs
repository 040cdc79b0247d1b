/*
 * Slides the lose panel down from above the screen to the centre when a fade-in event names it.
 * After a pause it fires a restart event and slides the panel on past the bottom. A timer and a
 * TweenPosition are each kept in one field and created only when that field is empty. Reset,
 * enable and disable destroy both and park the panel off screen at the top. The tween's finish
 * callback chains the second phase.
 */
using System;

using UnityEngine;

/// <summary>
/// Handle fading in the lose panel.
/// </summary>
public class LosePanel : MonoBehaviour, IGMEventListener
{
    private RealTimeActionTimer actionTimer;
    private TweenPosition tweenPosition;

    private float childHeight;

    private void Awake()
    {
        GameManager.Instance.RegisterIGMEventListener(this);

        Transform gameOverTextTransform = transform.FindChild("Sprite (losercaught)");
        // This height is added to half the screen height so the panel starts fully above the view.
        childHeight = gameOverTextTransform.localScale.y;
    }

    private void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    // Reset ourselves when enabled or disabled.
    private void OnEnable() { ResetLosePanel(); }
    private void OnDisable() { ResetLosePanel(); }

    public void EventFired(GMEvent e)
    {
        if (e == null)
            return;

        if (e.EventType.Equals("UIPanel_FadeIn"))
        {
            if (e.EventArgs.Length > 0 && e.EventArgs[0].Equals("LosePanel"))
            {
                // Resetting destroys any running timer and tween and nulls the field, so the check
                // below passes and a fresh 0.05-second delay starts.
                ResetLosePanel();                

                if (actionTimer == null)
                {
                    actionTimer = RealTimeActionTimer.AttachActionTimerWithAction(this, 0.05f, () => AttachTweenerTopToCenter());
                }
            }
        }
    }

    /// <summary>
    /// Called by name through the tween's callWhenFinished. Clearing the first timer and tween
    /// empties both fields for the next phase. After 0.45 seconds the panel starts leaving,
    /// RestartLevel is fired and the timer destroys itself.
    /// </summary>
    public void TweenHasReachedCenter()
    {
        DestroyActionTimer();
        DestroyTweenPosition();

        if (actionTimer == null)
        {
            actionTimer = RealTimeActionTimer.AttachActionTimerWithAction(this, 0.45f, () =>
            {
                AttachTweenerCenterToBottom();
                GameManager.Instance.FireEventWithName("RestartLevel");
                DestroyActionTimer();
            });
        }
    }

    private void AttachTweenerTopToCenter()
    {
        if (tweenPosition == null)
        {
            tweenPosition = gameObject.AddComponent<TweenPosition>();
            // Moves from the top off-screen point to the parent's origin, eased at both ends.
            tweenPosition.from = GetOffScreenAtTopPosition();
            tweenPosition.to = Vector3.zero;
            tweenPosition.method = UITweener.Method.EaseInOut;
            tweenPosition.callWhenFinished = "TweenHasReachedCenter";
            tweenPosition.eventReceiver = this.gameObject;
        }
    }

    private void AttachTweenerCenterToBottom()
    {
        if (tweenPosition == null)
        {
            tweenPosition = gameObject.AddComponent<TweenPosition>();
            tweenPosition.from = Vector3.zero;
            // Negating the top position gives the mirror point below the screen. No callback is
            // set, so this tween ends the sequence.
            tweenPosition.to = -GetOffScreenAtTopPosition();
            tweenPosition.method = UITweener.Method.EaseInOut;
            tweenPosition.callWhenFinished = string.Empty;
            tweenPosition.eventReceiver = null;
        }
    }

    /// <summary>
    /// Return the off screen position at the top.
    /// </summary>
    private Vector3 GetOffScreenAtTopPosition()
    {
        float screenHeight = Screen.height;
        // For example, an 800-pixel screen and a child height of 60 give y = 460.
        float yPos = screenHeight / 2f + childHeight;
        return new Vector3(0f, yPos, 0f);
    }

    private void ResetLosePanel()
    {
        transform.localPosition = GetOffScreenAtTopPosition();
        DestroyActionTimer();
        DestroyTweenPosition();
    }

    private void DestroyActionTimer()
    {
        if (actionTimer != null)
        {
            GameObject.Destroy(actionTimer);
            actionTimer = null;
        }
    }

    private void DestroyTweenPosition()
    {
        if (tweenPosition != null)
        {
            GameObject.Destroy(tweenPosition);
            tweenPosition = null;
        }
    }
}
