/*
 * On click, fades out the menu panel, stores this button's level id in PlayerPrefs and loads the
 * promo level-player scene one second later.
 */
using UnityEngine;

public class LoadLevelButton : MonoBehaviour {

    public int levelId;
	
	public void OnClick()
	{
    GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeOut", "MenuPanel"));
    PlayerPrefs.SetInt("levelId", levelId);
    RealTimeActionTimer.AttachActionTimerWithAction(GameObject.Find("UI Root (2D)"), 1.0f, () => Application.LoadLevel("LevelPlayer_Promo"));
	}
}
