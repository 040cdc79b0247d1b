// Part of the NGUI stand-in: UICamera, NGUI's event dispatcher. It keeps the selection (sending
// OnSelect), sends messages with Notify, and with the keyboard sends OnKey for the arrow keys and
// Tab and OnPress/OnClick for Return to the selected object. A left mouse press (off phones, where
// the mouse comes as a touch) or a touch that begins over a collider of the camera's layers presses
// it (OnPress) and sends it OnDrag (the move since last frame) while held; the release sends
// OnPress(false), and OnClick when over the same object and not dragged past NGUI's threshold.
// Hovering is not raycast.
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
	public float mouseDragThreshold = 4f;
	public float touchDragThreshold = 40f;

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

	class Pointer
	{
		public GameObject pressed;
		public Vector2 pos;
		public Vector2 totalDelta;
	}

	readonly Dictionary<int, Pointer> pointers = new Dictionary<int, Pointer>();

	void ProcessTouches()
	{
		bool phone = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		if (!phone)
		{
			Vector2 mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			ProcessPointer(-1, mouse, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), mouseDragThreshold);
		}
		foreach (Touch t in Input.touches)
			ProcessPointer(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled, touchDragThreshold);
		currentTouchID = -1;
	}

	GameObject Raycast(Vector2 pos)
	{
		int mask = camera.cullingMask == -1 ? 1 << gameObject.layer : camera.cullingMask;
		RaycastHit hit;
		return Physics.Raycast(camera.ScreenPointToRay(pos), out hit, camera.farClipPlane - camera.nearClipPlane, mask) ? hit.collider.gameObject : null;
	}

	void ProcessPointer(int id, Vector2 pos, bool began, bool ended, float dragThreshold)
	{
		currentTouchID = id;
		lastTouchPosition = pos;
		Pointer p;
		if (began)
		{
			p = pointers[id] = new Pointer { pressed = Raycast(pos), pos = pos };
			if (p.pressed != null) Notify(p.pressed, "OnPress", true);
		}
		if (!pointers.TryGetValue(id, out p)) return;
		Vector2 delta = pos - p.pos;
		p.pos = pos;
		if (p.pressed != null && delta.sqrMagnitude > 0f)
		{
			p.totalDelta += delta;
			Notify(p.pressed, "OnDrag", delta);
		}
		if (!ended) return;
		pointers.Remove(id);
		if (p.pressed == null) return;
		Notify(p.pressed, "OnPress", false);
		if (p.totalDelta.magnitude <= dragThreshold && Raycast(pos) == p.pressed) Notify(p.pressed, "OnClick", null);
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
