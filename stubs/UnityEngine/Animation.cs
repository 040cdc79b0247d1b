// Part of the Unity engine stand-in: legacy Animation with named AnimationStates whose time
// advances each frame (Animation.TickAll from the frame loop). Of a pose, only the Transform curves a
// builder set with AnimationClip.SetCurve are sampled (local position and scale); nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		float clipLength = 1f;

		public WrapMode wrapMode;

		public AnimationClip() { }

		/// <summary>A clip of the given length in seconds, for scene and prefab builders.</summary>
		public AnimationClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		public float length { get { return clipLength; } }

		internal readonly List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>> curves = new List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>>();

		/// <summary>Animates a Transform property ("localPosition.x", "localScale.y", ...) of the object
		/// at the path below the animated one ("" for itself); other types are not sampled.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (type == typeof(Transform)) curves.Add(new KeyValuePair<string, KeyValuePair<string, AnimationCurve>>(relativePath ?? "", new KeyValuePair<string, AnimationCurve>(propertyName, curve)));
		}

		// Puts the curves' values at that time on the transforms below the root.
		internal void SamplePose(Transform root, float time)
		{
			foreach (KeyValuePair<string, KeyValuePair<string, AnimationCurve>> c in curves)
			{
				Transform t = c.Key.Length == 0 ? root : root.Find(c.Key);
				string[] parts = c.Value.Key.Split('.');
				if (t == null || parts.Length != 2 || parts[1].Length != 1 || "xyz".IndexOf(parts[1][0]) < 0) continue;
				int axis = "xyz".IndexOf(parts[1][0]);
				float value = c.Value.Value.Evaluate(time);
				if (parts[0] == "localPosition" || parts[0] == "m_LocalPosition") { Vector3 v = t.localPosition; v[axis] = value; t.localPosition = v; }
				else if (parts[0] == "localScale" || parts[0] == "m_LocalScale") { Vector3 v = t.localScale; v[axis] = value; t.localScale = v; }
			}
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	/// <summary>A curve through its keys, joined by straight lines and held flat before the first
	/// and after the last (tangents are not kept).</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public int length { get { return keys.Length; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					float span = keys[i].time - keys[i - 1].time;
					return span <= 0f ? keys[i].value : Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / span);
				}
			return keys[keys.Length - 1].value;
		}
	}

	public sealed class AnimationState
	{
		internal AnimationClip clipValue;
		internal float fadeTarget = -1f, fadeSpeed;

		public string name;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;

		internal AnimationState(AnimationClip clip, string name)
		{
			clipValue = clip;
			this.name = name;
			wrapMode = clip.wrapMode;
		}

		public AnimationClip clip { get { return clipValue; } }
		public float length { get { return clipValue.length; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// The wrap mode that applies: the state's own, else the clip's, else Once.
		internal WrapMode EffectiveWrapMode
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				return clipValue.wrapMode != WrapMode.Default ? clipValue.wrapMode : WrapMode.Once;
			}
		}

		internal void Stop()
		{
			enabled = false;
			time = 0f;
			weight = 0f;
			fadeTarget = -1f;
		}

		// Advances time by dt and applies the wrap mode; fades the weight toward its target.
		internal void Advance(float dt)
		{
			if (fadeTarget >= 0f)
			{
				weight = Mathf.MoveTowards(weight, fadeTarget, fadeSpeed * dt);
				if (weight == fadeTarget)
				{
					bool fadedOut = fadeTarget == 0f;
					fadeTarget = -1f;
					if (fadedOut) { Stop(); return; }
				}
			}
			time += dt * speed;
			WrapMode mode = EffectiveWrapMode;
			if (mode == WrapMode.Once)
			{
				if ((speed >= 0f && time >= length) || (speed < 0f && time <= 0f)) Stop();
			}
			else if (mode == WrapMode.ClampForever)
				time = Mathf.Clamp(time, 0f, length);
		}

		internal AnimationState Copy()
		{
			return (AnimationState)MemberwiseClone();
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		WrapMode wrap;
		[NonSerialized] bool ticked;

		public bool playAutomatically = true;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		/// <summary>Setting it sets the wrap mode of every state, as Unity does.</summary>
		public WrapMode wrapMode
		{
			get { return wrap; }
			set
			{
				wrap = value;
				foreach (AnimationState s in states) s.wrapMode = value;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name) return s;
				return null;
			}
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public int GetClipCount() { return states.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("AddClip: the clip is null."); return; }
			AnimationState old = this[newName];
			AnimationState state = new AnimationState(clip, newName);
			if (wrap != WrapMode.Default) state.wrapMode = wrap;
			if (old != null) states[states.IndexOf(old)] = state;
			else states.Add(state);
		}

		public void RemoveClip(string clipName)
		{
			states.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			states.RemoveAll(s => s.clipValue == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clipValue;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		AnimationState Find(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
			return s;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (defaultClip == null) return false;
			return Play(defaultClip.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		/// <summary>Plays the state at full weight, stopping the others of its layer (or all);
		/// a state already playing goes on without rewinding.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null) return false;
			foreach (AnimationState s in states)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer) && s.enabled) s.Stop();
			state.enabled = true;
			state.weight = 1f;
			state.fadeTarget = -1f;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }

		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

		/// <summary>Fades the state in and the others of its layer (or all) out over fadeLength seconds.</summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			if (fadeLength <= 0f) { Play(animation, mode); return; }
			AnimationState state = Find(animation);
			if (state == null) return;
			float rate = 1f / fadeLength;
			foreach (AnimationState s in states)
			{
				if (s == state || !s.enabled || (mode != PlayMode.StopAll && s.layer != state.layer)) continue;
				s.fadeTarget = 0f;
				s.fadeSpeed = rate;
			}
			if (!state.enabled) state.weight = 0f;
			state.enabled = true;
			if (state.weight < 1f)
			{
				state.fadeTarget = 1f;
				state.fadeSpeed = rate;
			}
		}

		public void Stop()
		{
			foreach (AnimationState s in states) s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.Stop();
		}

		public void Rewind()
		{
			foreach (AnimationState s in states) s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.time = 0f;
		}

		/// <summary>Samples the current pose: the Transform curves of the playing states.</summary>
		public void Sample()
		{
			foreach (AnimationState s in states)
				if (s.enabled && s.weight > 0f && s.clipValue.curves.Count > 0)
					s.clipValue.SamplePose(transform, s.EffectiveWrapMode == WrapMode.Loop && s.length > 0f ? Mathf.Repeat(s.time, s.length) : s.time);
		}

		/// <summary>Advances the playing states of every active, enabled Animation in the scene by
		/// Time.deltaTime times their speed. The frame loop calls it once a frame.</summary>
		internal static void TickAll()
		{
			float dt = Time.deltaTime;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					Animation a = c as Animation;
					if (a == null || a.destroyed || !a.enabledValue) continue;
					a.Tick(dt);
				}
			}
		}

		void Tick(float dt)
		{
			if (!ticked)
			{
				ticked = true;
				if (playAutomatically && defaultClip != null && !isPlaying) Play();
			}
			foreach (AnimationState s in states.ToArray())
				if (s.enabled) s.Advance(dt);
			Sample();
		}

		// A copy gets its own states, not the template's.
		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			states.Clear();
			foreach (AnimationState s in ((Animation)source).states) states.Add(s.Copy());
		}
	}
}
