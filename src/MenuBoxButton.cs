/*
 * A menu button that runs one of four actions, chosen by actionType, when it is clicked. It can
 * open another MenuBox, load a scene by name, store a selected level in PlayerPrefs, or load that
 * stored level after a one-second fade. Awake walks up the transform parents to find the enclosing
 * MenuBox, which the open and load-selected actions then use. Selecting writes selected_level and
 * gui_level_name, and loading reads selected_level back.
 */
using UnityEngine;

public class MenuBoxButton : MonoBehaviour 
{
	public enum Action
	{
		OpenMenuBox,
		LoadLevelByName,
		SelectLevel,
		LoadSelectedLevel
	}

	private MenuBox menuBox;

	public Action actionType;
	public string actionArgumentString;
	public int actionArgumentInt;
	public Transform actionTarget;

	private void Awake()
	{
		menuBox = FindMenuBox();
		if (menuBox == null)
		{
			Debug.LogError("MenuBoxButton: MenuBoxButton is not a child of a MenuBox. No good will come of this...");
		}
	}

	public void OnClick()
	{
		switch (actionType)
		{
			case Action.OpenMenuBox:
				PerformOpenMenuBoxAction();
				break;
			case Action.LoadLevelByName:
				PerformLoadLevelByNameAction();
				break;
			case Action.LoadSelectedLevel:
				PerformLoadSelectedLevelAction();
				break;
			case Action.SelectLevel:
				PerformSelectLevelAction();
				break;
		}
	}

	private void PerformOpenMenuBoxAction()
	{
		if (menuBox == null)
		{
			Debug.LogError("MenuBoxButton: Requires a menuBox to perform this action.");
			return;
		}
		MenuBox targetMenuBox = actionTarget.GetComponent<MenuBox>();
		if (targetMenuBox == null)
		{
			Debug.LogError("MenuBoxButton: Requires a target with an attached MenuBox to perform this action.");
		}

		// Pending OpenMenuBox timers on the current box are destroyed first, so their delayed open
		// does not also run after this click opens the target.
		MenuBoxEventTimer[] timers = menuBox.gameObject.GetComponents<MenuBoxEventTimer>();
		for (int i = 0; i < timers.Length; ++i)
		{
			if (timers[i].actionType == MenuBoxEventTimer.EventAction.OpenMenuBox)
			{
				Destroy(timers[i]);
			}
		}

		menuBox.OpenOtherMenuBox(targetMenuBox);
	}

	private void PerformLoadLevelByNameAction()
	{
		if (actionArgumentString == null || actionArgumentString.Length == 0)
		{
			Debug.LogError("MenuBoxButton: Requires the name of a level to load to perform this action.");
			return;
		}
		Application.LoadLevel(actionArgumentString);
	}

	private void PerformLoadSelectedLevelAction()
	{
		// The default of -1 means no level has been selected, and any negative id stops the load.
		int levelId = PlayerPrefs.GetInt("selected_level", -1);
		if (levelId < 0)
		{
			Debug.LogError("MenuBoxButton: Can not load selected level as no level is selected.");
			return;
		}

		// A new MenuLevelLoader on this button fades the menu out over one second and then loads
		// the level.
		MenuLevelLoader mll = gameObject.AddComponent<MenuLevelLoader>();
		mll.LoadLevelWithDelay(levelId, 1.0f);
		menuBox.SetBoxState(MenuBox.BoxState.ClosedLeft);
	}

	private void PerformSelectLevelAction()
	{
		PlayerPrefs.SetInt("selected_level", actionArgumentInt);

		UILabel label = GetComponentInChildren<UILabel>();
		if (label != null)
		{
			PlayerPrefs.SetString("gui_level_name", label.text);
		}
		else
		{
			PlayerPrefs.DeleteKey("gui_level_name");
		}

		GameManager.Instance.FireEvent(new GMEvent("level_selected"));
	}

	private MenuBox FindMenuBox()
	{
		// The search starts at this object itself, so a MenuBox on the button also counts.
		Transform p = transform;
		while (p != null)
		{
			MenuBox mb = p.gameObject.GetComponent<MenuBox>();
			if (mb != null)
			{
				return mb;
			}
			p = p.parent;
		}
		return null;
	}
}
