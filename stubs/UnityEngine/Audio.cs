// Part of the Unity engine stand-in: AudioSource and AudioClip. Nothing sounds; a source keeps
// its settings and counts as playing for the clip's length (over the pitch) in game time.
using System;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		int sampleCount, sampleRate, channelCount;

		AudioClip(string name, int samples, int channels, int frequency)
		{
			this.name = name;
			sampleCount = samples;
			channelCount = channels;
			sampleRate = frequency;
		}

		public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
		public int samples { get { return sampleCount; } }
		public int frequency { get { return sampleRate; } }
		public int channels { get { return channelCount; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip(name, lengthSamples, channels, frequency);
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, lengthSamples, channels, frequency);
		}

		/// <summary>A clip for a sound file: a WAV's length read from its header, else one second.</summary>
		internal static AudioClip FromFile(string path)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			try
			{
				byte[] b = File.ReadAllBytes(path);
				if (b.Length >= 12 && Tag(b, 0) == "RIFF" && Tag(b, 8) == "WAVE")
				{
					int channels = 0, rate = 0, blockAlign = 0, dataSize = -1;
					for (int pos = 12; pos + 8 <= b.Length;)
					{
						string id = Tag(b, pos);
						int size = BitConverter.ToInt32(b, pos + 4);
						if (size < 0) break;
						if (id == "fmt " && pos + 8 + 16 <= b.Length)
						{
							channels = BitConverter.ToUInt16(b, pos + 10);
							rate = BitConverter.ToInt32(b, pos + 12);
							blockAlign = BitConverter.ToUInt16(b, pos + 20);
						}
						else if (id == "data")
						{
							dataSize = Math.Min(size, b.Length - pos - 8);
							break;
						}
						pos += 8 + size + (size & 1);
					}
					if (channels > 0 && rate > 0 && blockAlign > 0 && dataSize >= 0)
						return new AudioClip(name, dataSize / blockAlign, channels, rate);
				}
			}
			catch (IOException) { }
			return new AudioClip(name, 44100, 1, 44100);
		}

		static string Tag(byte[] b, int at)
		{
			return System.Text.Encoding.ASCII.GetString(b, at, 4);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan;
		public float panLevel = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;

		[NonSerialized] bool playing, paused;
		[NonSerialized] float startTime, pausedAt, oneShotEnd = float.NegativeInfinity;

		float Duration(AudioClip c)
		{
			float p = Math.Abs(pitch);
			return c == null ? 0f : (p > 0f ? c.length / p : float.PositiveInfinity);
		}

		/// <summary>True while the clip plays: to its end (length over pitch) or on and on when looping.</summary>
		public bool isPlaying
		{
			get
			{
				if (Time.time < oneShotEnd) return true;
				if (!playing || paused || clip == null) return false;
				return loop || Time.time < startTime + Duration(clip);
			}
		}

		/// <summary>The playback position in the clip, in seconds.</summary>
		public float time
		{
			get
			{
				if (!playing || clip == null) return 0f;
				float t = ((paused ? pausedAt : Time.time) - startTime) * Math.Abs(pitch);
				if (loop && clip.length > 0f) t %= clip.length;
				return Math.Min(t, clip.length);
			}
			set
			{
				if (!playing) return;
				float p = Math.Abs(pitch);
				startTime = (paused ? pausedAt : Time.time) - (p > 0f ? value / p : 0f);
			}
		}

		/// <summary>Plays the clip from the start, or goes on where Pause left it.</summary>
		public void Play()
		{
			if (clip == null) return;
			if (playing && paused) startTime += Time.time - pausedAt;
			else startTime = Time.time;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			oneShotEnd = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (!playing || paused) return;
			paused = true;
			pausedAt = Time.time;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			oneShotEnd = Math.Max(oneShotEnd, Time.time + Duration(clip));
		}
	}
}
