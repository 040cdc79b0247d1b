// Part of the NGUI stand-in: UICamera, NGUI's event dispatcher. It keeps the selection (sending
// OnSelect), sends messages with Notify, and with the keyboard sends OnKey for the arrow keys and
// Tab and OnPress/OnClick for Return to the selected object. A touch that begins over a collider
// of the camera's layers presses it (OnPress) until it ends; mouse taps and hovering are not raycast.
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();
	static GameObject mSel;

	/// <summary>The camera and UICamera handling the current event.</summary>
	public static Camera currentCamera;
	public static UICamera current;
	/// <summary>Id of the touch behind the current event: -1 for the left mouse button.</summary>
	public static int currentTouchID = -1;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;
	/// <summary>Receives a copy of every event sent through Notify.</summary>
	public static GameObject genericEventHandler;

	public bool useKeyboard = true;

	GameObject mPressed;

	/// <summary>The object keyboard events go to; changing it sends OnSelect(false) and OnSelect(true).</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (mSel == value && value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>The UICamera that handles events: the first active and enabled one.</summary>
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam;
			return null;
		}
	}

	/// <summary>Sends a message to the object (no receiver needed), and to the generic handler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go)
			genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void Awake() { list.Add(this); }

	void OnDestroy() { list.Remove(this); }

	void Update()
	{
		if (eventHandler != this) return;
		current = this;
		currentCamera = camera;
		lastTouchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (useKeyboard) ProcessKeys();
		ProcessTouches();
		current = null;
	}

	readonly Dictionary<int, GameObject> touchPressed = new Dictionary<int, GameObject>();

	void ProcessTouches()
	{
		int mask = camera.cullingMask == -1 ? 1 << gameObject.layer : camera.cullingMask;
		foreach (Touch t in Input.touches)
		{
			currentTouchID = t.fingerId;
			GameObject pressed;
			RaycastHit hit;
			if (t.phase == TouchPhase.Began && Physics.Raycast(camera.ScreenPointToRay(t.position), out hit, camera.farClipPlane - camera.nearClipPlane, mask))
			{
				touchPressed[t.fingerId] = hit.collider.gameObject;
				Notify(hit.collider.gameObject, "OnPress", true);
			}
			else if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && touchPressed.TryGetValue(t.fingerId, out pressed))
			{
				touchPressed.Remove(t.fingerId);
				Notify(pressed, "OnPress", false);
			}
		}
		currentTouchID = -1;
	}

	void ProcessKeys()
	{
		if (mSel == null) return;
		if (Input.GetKeyDown(KeyCode.Return))
		{
			mPressed = mSel;
			Notify(mPressed, "OnPress", true);
		}
		if (Input.GetKeyUp(KeyCode.Return) && mPressed != null)
		{
			GameObject pressed = mPressed;
			mPressed = null;
			Notify(pressed, "OnPress", false);
			if (pressed == mSel) Notify(pressed, "OnClick", null);
		}
		if (mSel == null) return;
		if (Input.GetKeyDown(KeyCode.UpArrow)) Notify(mSel, "OnKey", KeyCode.UpArrow);
		else if (Input.GetKeyDown(KeyCode.DownArrow)) Notify(mSel, "OnKey", KeyCode.DownArrow);
		else if (Input.GetKeyDown(KeyCode.LeftArrow)) Notify(mSel, "OnKey", KeyCode.LeftArrow);
		else if (Input.GetKeyDown(KeyCode.RightArrow)) Notify(mSel, "OnKey", KeyCode.RightArrow);
		else if (Input.GetKeyDown(KeyCode.Tab)) Notify(mSel, "OnKey", KeyCode.Tab);
	}
}
