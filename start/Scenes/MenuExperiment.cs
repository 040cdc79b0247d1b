// The NGUI menu: a title box, open at start, whose button opens the box of level packs, where
// LevelBoxGroup lays a card for each level of each owned pack (and one for each pack for sale) on
// a carousel. The title box skips itself when the menu comes back (MenuBox.autoSkipOnRepeat), and
// its timer then opens the level packs. Each box, once open, fades the menu in from black.
using UnityEngine;

public static partial class Scenes
{
	static void MenuExperiment()
	{
		Transform anchor = UIRootWithAnchor();
		Make("MenuMusicStarter", anchor, typeof(MenuMusicStarter));

		// The level packs: LevelBoxGroup sits at the carousel's centre; the cards go into the grid,
		// which UICenterOnChild springs (through the draggable panel) onto the nearest card.
		GameObject levels = Make("LevelPacksBox", anchor);
		MenuBox levelsBox = levels.AddComponent<MenuBox>();
		levelsBox.width = 1024f;
		MenuTimer(levels, "MenuBoxOpened", MenuBoxEventTimer.EventAction.MenuFadeIn, null);
		GameObject groupObject = Make("LevelBoxGroup", levels.transform);
		LevelBoxGroup group = groupObject.AddComponent<LevelBoxGroup>();
		GameObject panel = Make("DraggablePanel", groupObject.transform, typeof(UIPanel));
		panel.GetComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 1024f, 420f);
		group.uiDraggablePanel = panel.AddComponent<UIDraggablePanel>();
		group.uiDraggablePanel.scale = new Vector3(1f, 0f, 0f);
		GameObject grid = Make("Grid", panel.transform);
		grid.AddComponent<UIGrid>().cellWidth = 400f;
		group.uiCenterOnChild = grid.AddComponent<UICenterOnChild>();
		group.levelBoxParent = grid.transform;
		group.levelBoxPrefab = (GameObject)Resources.Load("Prefabs/Menu/LevelBox");
		group.levelPackPurchaseBoxPrefab = (GameObject)Resources.Load("Prefabs/Menu/LevelPackPurchaseBox");
		GameObject modeSwitch = Button(levels.transform, "Button (ModeSwitch)", "Friends' times", typeof(LevelBoxModeSwitchButton));
		modeSwitch.transform.localPosition = new Vector3(400f, -300f, 0f);
		LevelBoxModeSwitchButton switcher = modeSwitch.GetComponent<LevelBoxModeSwitchButton>();
		switcher.levelBoxGroup = group;
		switcher.sprite = modeSwitch.transform.Find("Background").GetComponent<UISprite>();
		switcher.sprite.spriteName = "worldicon";

		// The title box, open at start.
		GameObject top = Make("TopLevelBox", anchor);
		MenuBox topBox = top.AddComponent<MenuBox>();
		topBox.initialBoxState = MenuBox.BoxState.Open;
		topBox.skippable = true;
		topBox.autoSkipOnRepeat = true;
		MenuTimer(top, "MenuBoxOpened", MenuBoxEventTimer.EventAction.MenuFadeIn, null);
		MenuTimer(top, "MenuBoxClosedLeft", MenuBoxEventTimer.EventAction.OpenMenuBox, levels.transform);
		Label(top.transform, "Label (Title)", "Level packs");
		MenuBoxButton open = Button(top.transform, "Button (Levels)", "Play", typeof(MenuBoxButton)).GetComponent<MenuBoxButton>();
		open.transform.localPosition = new Vector3(0f, -100f, 0f);
		open.actionType = MenuBoxButton.Action.OpenMenuBox;
		open.actionTarget = levels.transform;

		// Black over the menu until a box has opened, and again while a level loads.
		GameObject fade = Make("MenuFadeAnimator", anchor);
		fade.AddComponent<MenuFadeAnimator>().blackSprite = Sprite(fade.transform, "Sprite (Black)", "black");

		MenuSocial(anchor);
	}

	static void MenuTimer(GameObject box, string eventType, MenuBoxEventTimer.EventAction action, Transform target)
	{
		MenuBoxEventTimer timer = box.AddComponent<MenuBoxEventTimer>();
		timer.eventType = eventType;
		timer.actionType = action;
		timer.actionTarget = target;
		timer.timerDuration = 0f;
	}
}
