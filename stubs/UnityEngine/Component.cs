// Part of the Unity engine stand-in: Component, Behaviour and MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue == null ? null : gameObjectValue.transform; } }

		public override string name
		{
			get { return gameObjectValue != null ? gameObjectValue.name : base.name; }
			set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		/// <summary>
		/// An undefined tag only gives false in this stub, where Unity reports the tag as not
		/// defined.
		/// </summary>
		public bool CompareTag(string tag) { return gameObject.tag == tag; }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Camera camera { get { return gameObject.camera; } }
		public Animation animation { get { return gameObject.animation; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Light light { get { return gameObject.light; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			// Destroying a Transform here destroys its whole GameObject, where Unity refuses and
			// logs an error instead.
			if (this is Transform) { gameObject.DestroyNow(); return; }
			Engine.ComponentDestroyed(this, gameObject.activeInHierarchy);
			gameObject.components.Remove(this);
			destroyed = true;
		}

		// Engine components copy their state member-wise; MonoBehaviours copy serialized fields.
		internal virtual void CopyFrom(Component source, Func<object, object> remap)
		{
			Cloner.CopyFields(source, this, remap, true);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Engine.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<CoroutineState> coroutines = new List<CoroutineState>();

		public bool useGUILayout = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// This stub returns null for a null routine and starts coroutines on an inactive
			// GameObject too, where Unity throws for null and refuses an inactive object.
			if (routine == null) return null;
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			IEnumerator e = result as IEnumerator;
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopCoroutine(string methodName)
		{
			foreach (CoroutineState c in coroutines.ToArray())
				if (c.methodName == methodName) c.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (CoroutineState c in coroutines.ToArray())
				if (c.Holds(routine)) c.Stop();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.state != null) routine.state.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (CoroutineState c in coroutines.ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			// Invoke runs as a coroutine here, so StopAllCoroutines also cancels it, which it does
			// not in Unity.
			StartCoroutine(InvokeLater(methodName, time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			StartCoroutine(InvokeLater(methodName, time, repeatRate));
		}

		IEnumerator InvokeLater(string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			do
			{
				Engine.Call(this, methodName, null, false);
				if (repeatRate >= 0f) yield return new WaitForSeconds(repeatRate);
			} while (repeatRate >= 0f);
		}

		/// <summary>
		/// Stops every coroutine as well as pending invokes, unlike Unity, which cancels only
		/// invokes.
		/// </summary>
		public void CancelInvoke() { StopAllCoroutines(); }

		/// <summary>
		/// Ignores methodName: every invoke and coroutine on this behaviour stops, unlike Unity,
		/// which cancels only the invokes of that method.
		/// </summary>
		public void CancelInvoke(string methodName) { StopAllCoroutines(); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal CoroutineState state;
	}

	// A running coroutine: a stack of enumerators, so that a yielded IEnumerator runs nested.
	internal sealed class CoroutineState
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly Coroutine handle = new Coroutine();
		internal object waitingOn;
		internal float resumeTime;
		internal int lastFrame;
		internal bool finished;

		internal CoroutineState(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
			handle.state = this;
		}

		internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }

		internal void Stop()
		{
			finished = true;
			owner.coroutines.Remove(this);
		}

		// Whether the thing yielded last still holds this coroutine back in the given phase.
		internal bool IsWaiting(bool endOfFrame)
		{
			if (waitingOn is WaitForEndOfFrame) return !endOfFrame;
			if (endOfFrame) return true;
			if (waitingOn is WaitForSeconds) return Time.time < resumeTime;
			if (waitingOn is Coroutine) return !((Coroutine)waitingOn).state.finished;
			if (waitingOn is WWW) return !((WWW)waitingOn).isDone;
			if (waitingOn is AsyncOperation) return !((AsyncOperation)waitingOn).isDone;
			return false;
		}

		// Runs the coroutine to its next yield. Returns false once it has finished.
		internal void Step()
		{
			while (!finished && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.ReportException(e); Stop(); return; }
				if (finished) return;
				if (!more) { stack.Pop(); waitingOn = null; continue; }
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				waitingOn = y;
				if (y is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			Stop();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress jumps from 0 to 1 in this stub; Unity reports values in between while loading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped here; Unity keeps it as the attribute's componentMenu.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
