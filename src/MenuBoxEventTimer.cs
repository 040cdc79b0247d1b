/*
 * A delayed menu action tied to a MenuBox on the same GameObject. It registers for game events and
 * stays disabled until an event of eventType arrives whose first argument is that MenuBox. Update
 * then counts timerDuration seconds and performs the action once. The action opens or closes-left
 * the actionTarget MenuBox, or fades the menu overlay through MenuFadeAnimator, and then the
 * component disables itself again.
 */
using UnityEngine;

public class MenuBoxEventTimer : MonoBehaviour, IGMEventListener 
{
	private MenuBox menuBox;
	private float timer = 0.0f;

	public float timerDuration = 3.0f;
	public string eventType;
	public EventAction actionType;
	public Transform actionTarget;

	public enum EventAction
	{
		OpenMenuBox,
		CloseMenuBoxLeft,
		MenuFadeOut,
		MenuFadeIn
	}

	private void Start () 
	{
		menuBox = gameObject.GetComponent<MenuBox>();
		if (menuBox == null)
		{
			Debug.LogWarning("MenuBoxEventTimer: Attached to a GameObject without a MenuBox. Oops?");
			Destroy(this);
			return;
		}
		GameManager.Instance.RegisterIGMEventListener(this);
		// Disabling stops Update, so the countdown only runs after a matching event.
		enabled = false;
	}

	private void OnDestroy()
	{
		GameManager.DeregisterIGMEventListener(this);
	}

	public void EventFired(GMEvent e)
	{
		if (e.EventType == this.eventType && e.EventArgs[0] == (object)menuBox)
		{
			// A repeated matching event restarts the countdown from zero.
			timer = 0.0f;
			enabled = true;
		}
	}

	private void Update () 
	{

		timer += Time.deltaTime;

		if (timer < timerDuration)
		{
			return;
		}

		switch (actionType)
		{
			case EventAction.OpenMenuBox:
				if (actionTarget.gameObject.GetComponent<MenuBox>() == null)
				{
					Debug.LogError("MenuBoxEventTimer: OpenMenuBox target must have attaced MenuBox.");
					return;
				}
				actionTarget.gameObject.GetComponent<MenuBox>().SetBoxState(MenuBox.BoxState.Open);
				break;
			case EventAction.CloseMenuBoxLeft:
				if (actionTarget.gameObject.GetComponent<MenuBox>() == null)
				{
					Debug.LogError("MenuBoxEventTimer: CloseMenuBoxLeft target must have attaced MenuBox.");
					return;
				}
				actionTarget.gameObject.GetComponent<MenuBox>().SetBoxState(MenuBox.BoxState.ClosedLeft);
				break;
			case EventAction.MenuFadeIn:
				// MenuFadeIn makes the overlay transparent so the menu shows, and MenuFadeOut
				// makes it opaque.
				MenuFadeAnimator mfaa = FindObjectOfType(typeof(MenuFadeAnimator)) as MenuFadeAnimator;
				if (mfaa != null)
				{
					mfaa.SetOpaque(false);
				}
				break;
			case EventAction.MenuFadeOut:
				MenuFadeAnimator mfaa2 = FindObjectOfType(typeof(MenuFadeAnimator)) as MenuFadeAnimator;
				if (mfaa2 != null)
				{
					mfaa2.SetOpaque(true);
				}
				break;
		}

		enabled = false;
	}
}
