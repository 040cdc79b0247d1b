/*
 * Fades a black sprite toward opaque or transparent over fadeDuration seconds, and deactivates it
 * once it is fully transparent. SetOpaque picks the direction and reactivates the sprite.
 */
using UnityEngine;

public class MenuFadeAnimator : MonoBehaviour 
{
	public UISprite blackSprite;
	public float fadeDuration = 1.0f;
	private bool opaque = true;

	private void Start () 
	{
	}
	
	private void Update () 
	{
		blackSprite.alpha += Time.deltaTime / fadeDuration * (opaque ? 1 : -1);
		blackSprite.alpha = Mathf.Clamp01(blackSprite.alpha);
		if (blackSprite.alpha <= 0.0f)
		{
			blackSprite.gameObject.active = false;
		}
	}

	public void SetOpaque(bool newOpaque)
	{
		opaque = newOpaque;
		blackSprite.gameObject.active = true;
	}
}
