/*
 * Registers with the GameManager as an event listener for its lifetime, and can show or hide its
 * attached UISprite through SetOn.
 */
using UnityEngine;

public class DashSlider : MonoBehaviour, IGMEventListener
{
    UISprite panelSprite;

    public void Awake()
    {
        GameManager.Instance.RegisterIGMEventListener(this);
        panelSprite = transform.GetComponent<UISprite>();
    }
    
    void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    public void EventFired(GMEvent evt)
    {
        
    }

    private void SetOn(bool on)
    {
        panelSprite.enabled = on;
    }
}
