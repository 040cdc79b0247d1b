/*
 * At Start, finds the nearest enclosing LevelPackPurchaseBox. A click starts its purchase,
 * disables the button and registers for GameManager events, and a cancelled purchase re-enables
 * the button and deregisters.
 */
using UnityEngine;

public class LevelPackBuyButton : MonoBehaviour, IGMEventListener
{
	private LevelPackPurchaseBox levelPackBox;
	private float enableTime;
	
	void Start()
	{
		Transform trans = transform;
		while (trans != null)
		{
			LevelPackPurchaseBox box = trans.GetComponent<LevelPackPurchaseBox>();
			if (box != null)
			{
				levelPackBox = box;
				return;
			}
			
			trans = trans.parent;
		}
	}
	
	void OnClick()
	{
		levelPackBox.PurchaseButtonPressed();
		
		UIButton button = GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = false;
		}
		
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	public void EventFired(GMEvent e)
	{
		// Only cancellation is handled here; any other event leaves the button disabled.
		if (e.EventType == "InAppPurchaseCancelled")
		{
			UIButton button = GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = true;
			}
			
			GameManager.DeregisterIGMEventListener(this);
		}
	}
}
