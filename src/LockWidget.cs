/*
 * Animates one padlock tinted to a key's colour. Assigning a key tints both sprites and records
 * the rest position and scale. Open restarts a short animation that Update drives, and Reset snaps
 * back to the starting pose. The component stays disabled except while animating, so Update runs
 * only during an opening.
 */
using UnityEngine;

/// <summary>
/// LockWidget is responsible for handling open/close transition for a specific DoorKey.
/// </summary>
public class LockWidget : MonoBehaviour
{
	public UISprite lockBase;
	public UISprite lockLatch;

    private DoorKey assignedKey;

    public DoorKey AssignedKey
    {
        get { return assignedKey; }
        set {
            assignedKey = value;
            if (assignedKey != null && lockLatch != null)
            {
                // Multiplying a Color by 0.5 also halves its alpha, so alpha is set back to 1
                // after each tint.
                lockLatch.color = assignedKey.keyColor * 0.5f;
				lockLatch.alpha = 1f;
				lockBase.color = assignedKey.keyColor * 0.5f;
				lockBase.alpha = 1f;
                // The animation offsets from this pose, so the key should be assigned once the
                // widget has been placed.
                originalScale = transform.localScale;
                originalPos = transform.localPosition;
            }
        }
    }

    private Vector3 originalPos;
    private Vector3 originalScale;

    private float latchLerp;

    private void Awake()
    {
        enabled = false;
    }
	
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // At 3 units per second the progress reaches 1 after about a third of a second.
        latchLerp += Time.deltaTime * 3.0f;
        UpdateAnimation();
	}

    private void UpdateAnimation()
    {
        if (latchLerp > 1.0f) latchLerp = 1.0f;
        lockLatch.transform.localPosition = new Vector3(0, Mathf.SmoothStep(0, 5, latchLerp), 0);
        
        // sin(progress * pi) rises from 0 to 1 at the halfway point and falls back to 0. At
        // progress 0.5 the widget is 15 units to the right and 0.66 larger on each axis, and at 1
        // it is back at rest.
        float sinLerp = Mathf.Sin(latchLerp * Mathf.PI) ;
        transform.localPosition = originalPos + new Vector3(sinLerp * 15, 0, 0) ;
        transform.localScale = originalScale + new Vector3(sinLerp, sinLerp, sinLerp) * 0.66f;

        if (latchLerp >= 1.0f)
            enabled = false;
    }

    public void Reset()
    {        
        latchLerp = 0.0f;
        UpdateAnimation();
        enabled = false;
    }

    public void Open()
    {
        enabled = true;
        latchLerp = 0.0f;
    }
}
