/*
 * As soon as the object wakes, asks MusicManager to fade to the Impact Moderato track.
 */
using UnityEngine;

public class MenuMusicStarter : MonoBehaviour 
{
	private void Awake()
	{
		MusicManager.Instance.FadeToMusic("Impact Moderato", 5.0f);
	}
}
