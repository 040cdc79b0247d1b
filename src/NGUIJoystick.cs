 /*
  * Turns a dragged UI thumb into a two-axis input. While pressed, each LateUpdate raycasts the
  * tracked touch onto a drag collider, moves the thumb to the hit point and clamps it within
  * maxDistance of its parent. When no touch matches, the mouse position is used instead. After
  * release the thumb eases back toward the centre. Resume and restart events force a release.
  */
 using System;
using UnityEngine;

public class NGUIJoystick : CharacterInput, IGMEventListener
{
    private int touchId;
    private Vector3 origin = new Vector3(0, 0, 0);
    public float maxDistance = 50.0f;
    public float returnSpeed = 500.0f;

    bool dragging = false;
    public Collider dragCollider;

    private UICamera uiCamera;

    public override Vector2 Axes
    {
        // Scales the offset so the clamp radius maps to length 1: a local offset of (25, 0) with
        // maxDistance 50 gives (0.5, 0).
        get { return (Vector2) transform.localPosition / maxDistance; }
    }

    void Start()
    {
        origin = transform.parent.localPosition;
        GameManager.Instance.RegisterIGMEventListener(this);

        uiCamera = UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera;
    }

    private void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    public void OnPress(bool pressed)
    {
        Debug.Log("Pressed" + pressed);
        dragging = pressed;
        // This id is matched against the finger ids in Input.touches. When no touch has it, the
        // mouse position is used instead.
        touchId = UICamera.currentTouchID;
    }

	
	void LateUpdate ()
    {
        if (dragging)
        {
            int index = GetTouchIndexByFingerId(touchId);

            Vector3 touchPosition;

            if (index >= 0)
            {
                Touch touch = Input.touches[index];
                touchPosition = new Vector3(touch.position.x, touch.position.y, 0);
            }
            else
            {
                touchPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
            }

            Ray ray = uiCamera.camera.ScreenPointToRay(touchPosition);
            RaycastHit hit;
            bool bHit = dragCollider.Raycast(ray, out hit, float.MaxValue);

            if (bHit)
            {
                // The hit point is in world space; the clamp below works on the resulting local
                // position.
                transform.position = hit.point;
            }

            if (transform.localPosition.sqrMagnitude > maxDistance * maxDistance)
            {
                // For example, a local offset of (60, 80) has length 100, which exceeds 50, so it
                // becomes (30, 40).
                transform.localPosition = transform.localPosition.normalized * maxDistance;
            }
        }
        else
        {
            // Each frame scales the offset by 0.8 * (1 - dt). At dt = 0.02 that factor is 0.784,
            // so the thumb moves about 22% of the way back to the centre each frame.
            transform.localPosition *= 0.8f * (1-Time.deltaTime);
        }
	}

    private int GetTouchIndexByFingerId(int id)
    {
        for (int i = 0; i < Input.touches.Length; i++ )
        {
            if (Input.touches[i].fingerId == id)
                return i;
        }
    
        return -1;
    }

    void OnEnable()
    {
        transform.localPosition = Vector3.zero;
    }

    void OnDisable()
    {
        transform.localPosition = Vector3.zero;
    }

    #region IGMEventListener Members
    public void EventFired(GMEvent e)
    {
        if (e.EventType == "ResumeLevel" || e.EventType == "RestartLevel")
        {
            OnPress(false);
        }
    }
    #endregion
}
