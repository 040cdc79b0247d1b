/*
 * Waits the given delay while MenuFadeAnimator fades to opaque over the same time. It then stores
 * levelId in PlayerPrefs and loads the LevelPlayer_Promo scene.
 */
using UnityEngine;

public class MenuLevelLoader : MonoBehaviour 
{
	private bool go = false;
	private float loadDelay = 1.0f;
	private int levelId = -1;

	public void LoadLevelWithDelay(int levelId, float delay)
	{
		loadDelay = delay;
		MenuFadeAnimator mfaa = FindObjectOfType(typeof(MenuFadeAnimator)) as MenuFadeAnimator;
		if (mfaa != null)
		{
			// Matching the fade duration to the delay makes the screen reach full black just as
			// the scene loads.
			mfaa.fadeDuration = loadDelay;
			mfaa.SetOpaque(true);
		}
		this.levelId = levelId;
		go = true;
	}

	private void Update()
	{
		if (!go)
		{
			return;
		}

		loadDelay -= Time.deltaTime;
		if (loadDelay <= 0.0f)
		{
			PlayerPrefs.SetInt("levelId", levelId);
			Application.LoadLevel("LevelPlayer_Promo");
		}
	}
}
