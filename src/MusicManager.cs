/*
 * Plays background music and short sound effects through a lazily created singleton. One looping
 * AudioSource carries the music, and each effect gets its own AudioSource, which Update destroys
 * once it stops. All output is scaled by Volume. Fades lower the music's unscaled level each frame
 * and can queue a track to start once it is silent. GameManager events can start, stop or fade the
 * music.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour, IGMEventListener
{
	private static MusicManager instance = null;
	/// <summary>
	/// Reuses a MusicManager already in the scene, or else creates one on a new object. Only a
	/// newly created one is marked DontDestroyOnLoad.
	/// </summary>
	public static MusicManager Instance {
		get
		{
			if(instance == null)
			{
				MusicManager mm = FindObjectOfType(typeof(MusicManager)) as MusicManager;
				if(mm != null)
				{
					instance = mm;
					
				}
				else
				{
						GameObject go = new GameObject("_MusicManager");
						instance = go.AddComponent("MusicManager") as MusicManager;
						DontDestroyOnLoad(go);
				}
			}
			return instance;
		}
	}
	
	public AudioClip[] sfx;
	private List<AudioSource> sfxSources;
	private List<float> sfxVolumes;
	private AudioSource musicSource;
	private bool fadeOut = false;
	private string fadeToTrack = null;
	private float fadeSpeed = 1f;
	private float unscaledVolume = 1f;
	private float volumeScale = 1f;
	
	public float Volume
	{
		get
		{
			return volumeScale;
		}
		set
		{
			// Clamped to 0–1 and reapplied at once to the music and every playing effect. For
			// example, a scale of 0.5 at an unscaled 0.6 plays music at 0.3.
			volumeScale = Mathf.Clamp01(value);
			SetVolume(unscaledVolume);
		}
	}
		
	
	public void Awake()
	{
		// The lists are created before SetVolume runs, because SetVolume walks sfxSources.
		sfxSources = new List<AudioSource>();
		sfxVolumes = new List<float>();
		
		musicSource = (AudioSource)this.gameObject.AddComponent("AudioSource");
		
		GameManager.Instance.RegisterIGMEventListener(this);
		
		SetVolume(1);
		
		// Load SFX
		this.sfx = new AudioClip[2];
		this.sfx[0] = (AudioClip)Resources.Load("SFX/pickup_alt");
		this.sfx[1] = (AudioClip)Resources.Load("SFX/gruntsound");
	
	}
	
	void OnDestroy()
	{
		GameManager.DeregisterIGMEventListener(this);
	}
	
	public void EventFired(GMEvent e)
	{
		// Arguments must be exactly a string or a boxed float, so a double or int fade speed is
		// ignored.
		if(e.EventType == "PlayMusic" && e.EventArgs.Length == 1 && e.EventArgs[0].GetType() == typeof(string))
			this.PlayMusic((string)e.EventArgs[0]);
		else if(e.EventType == "StopMusic")
			this.StopMusic();
		else if(e.EventType == "FadeOutMusic" && e.EventArgs.Length == 1 && e.EventArgs[0].GetType() == typeof(float))
			FadeOutMusic( (float)e.EventArgs[0] );
	}
	
	void Update ()
	{
		if(fadeOut)
		{
			// The unscaled level drops by fadeSpeed per second, so a speed of 0.5 from full takes
			// about two seconds. Music stops and any queued track starts only once the level goes
			// below zero, and PlayMusic restores full level.
			SetVolume(unscaledVolume - Time.deltaTime * fadeSpeed);
			if(unscaledVolume < 0)
			{
				unscaledVolume = 0;
				musicSource.Stop();
				
				if(fadeToTrack != null)
				{
					PlayMusic(fadeToTrack);
					fadeToTrack = null;
				}
						
				fadeOut = false;
			}
		}
		// Destroy any SFX which has finished
		for(int i = 0; i < sfxSources.Count; i++)
		{
			if(!sfxSources[i].isPlaying)
			{
				Destroy(sfxSources[i]);
				sfxSources.RemoveAt(i);
				sfxVolumes.RemoveAt(i);
				// Stepping back after a removal keeps the index on the next entry and keeps
				// sfxVolumes aligned with sfxSources.
				i--;
			}
		}
	}
	
	public void PlayMusic(string trackName)
	{
		AudioClip clip = (AudioClip)Resources.Load("Music/" + trackName);
		// A missing clip leaves the current music playing.
		if(clip == null)
		{
			Debug.LogWarning("Attempting to play invalid music track: " + trackName);
			return;
		}
		
		musicSource.Stop();
		SetVolume(1);
		musicSource.panLevel = 0f;
		musicSource.clip = clip;
		musicSource.loop = true;
		musicSource.Play();
		fadeOut = false;
	}
	
	public void StopMusic()
	{
		if(musicSource.isPlaying)
		{
			musicSource.Stop();
		}
		
		fadeOut = false;
	}
	public void FadeOutMusic(float spd)
	{
		fadeOut = true;
		fadeSpeed = spd;
		fadeToTrack = null;
	}
	
	/// <summary>
	/// With nothing playing, the track starts immediately; otherwise it is queued behind a fade at
	/// the given speed.
	/// </summary>
	public void FadeToMusic(string trackName, float spd)
	{
		
		if(!musicSource.isPlaying)
			PlayMusic(trackName);
		else
		{
			fadeOut = true;
			fadeSpeed = spd;
			fadeToTrack = trackName;
		}
	}
	
	/// <summary>
	/// Sets the volume of all in-game sound, relative to unscaled volume
	/// </summary>
	/// <param name="unscaled">Unscaled.</param>
	void SetVolume(float unscaled)
	{
		unscaledVolume = unscaled;
		musicSource.volume = volumeScale * unscaled;
		for(int i = 0; i < sfxSources.Count; i++)
			sfxSources[i].volume = volumeScale * sfxVolumes[i];
	}
	
	/// <summary>
	/// Plays a sound effect.
	/// </summary>
	/// <param name="effectName">Name of the effect. See MusicManager.sfx array for names</param>
	/// <param name="effectVolume">Volume of the effect (relative to currently set volume)</param>
	public void PlayEffect(string effectName, float effectVolume)
	{
		if(sfx == null)
			return;
		// Clips are matched by name and the loop does not stop at the first hit, so an unknown
		// name plays nothing.
		for(int i = 0; i < sfx.Length; i++)
		{
			if(sfx[i].name == effectName)
			{
				AudioSource src = this.gameObject.AddComponent<AudioSource>();
				src.panLevel = 0f;
				src.clip = sfx[i];
				src.loop = false;
				src.volume = volumeScale * effectVolume;
				src.Play();
				sfxSources.Add(src);
				sfxVolumes.Add(effectVolume);
			}
		}
	}
}
