/*
 * Toggles the centred level box between info and high scores through LevelBoxGroup and sets its
 * icon to match. It refreshes the icon whenever the group's panel begins recentering.
 */
using UnityEngine;

public class LevelBoxModeSwitchButton : MonoBehaviour
{
	public LevelBoxGroup levelBoxGroup;
	public UISprite sprite;
	
	void Start()
	{
		levelBoxGroup.uiCenterOnChild.customOnRecenterBeginning += OnRecenterBeginning;
	}
	
	void OnDestroy()
	{
		levelBoxGroup.uiCenterOnChild.customOnRecenterBeginning -= OnRecenterBeginning;
	}

	void OnClick()
	{
		if (levelBoxGroup.CenteredLevelBox != null)
		{
			levelBoxGroup.ShowHighScoresInClosestLevelBox(!levelBoxGroup.CenteredLevelBox.ShowingHighScores);
			
			// flip state of centered level box to determine sprite
			SetSprite(levelBoxGroup.CenteredLevelBox != null && levelBoxGroup.CenteredLevelBox.ShowingHighScores); 
		}
	}
	
	private void OnRecenterBeginning(GameObject newCenteredObject)
	{
		SetSprite(levelBoxGroup.CenteredLevelBox != null && levelBoxGroup.CenteredLevelBox.ShowingHighScores);
	}
	
	private void SetSprite(bool isShowingHighScores)
	{
		// "infoicon" while high scores show, "worldicon" otherwise.
		sprite.spriteName = isShowingHighScores ? "infoicon" : "worldicon";
	}
}
