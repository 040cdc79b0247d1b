// Part of the NGUI stand-in: layout and panels (UIRoot, UIPanel, UIGrid, UIDraggablePanel with
// UIDragPanelContents, UICenterOnChild with the project's customOnRecenterBeginning, NGUITools helpers).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Scales the UI so that one unit is one pixel of a screen activeHeight pixels high.</summary>
public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 800;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The height the UI is laid out for: the screen's (clamped) when automatic, else manualHeight.</summary>
	public int activeHeight
	{
		get
		{
			if (!automatic) return manualHeight;
			int height = Mathf.Max(2, Screen.height);
			return Mathf.Clamp(height, minimumHeight, maximumHeight);
		}
	}

	void Start() { Update(); }

	void Update()
	{
		float height = activeHeight;
		if (height <= 0f) return;
		float size = 2f / height;
		Vector3 ls = transform.localScale;
		if (ls.x != size || ls.y != size || ls.z != size) transform.localScale = new Vector3(size, size, size);
	}
}

/// <summary>A group of widgets with an optional clip rectangle (x, y centre and width, height in local units).</summary>
public class UIPanel : MonoBehaviour
{
	[HideInInspector][SerializeField] Vector4 mClipRange = Vector4.zero;
	[HideInInspector][SerializeField] float mAlpha = 1f;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>The widgets this panel draws: those below it whose nearest panel is this one.</summary>
	public List<UIWidget> widgets
	{
		get
		{
			List<UIWidget> list = new List<UIWidget>();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
				if (w.panel == this) list.Add(w);
			return list;
		}
	}
}

/// <summary>Lays its children out in a grid of cells, on their local positions.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	/// <summary>Places the (active, unless hideInactive is off) children cell by cell, keeping their z.</summary>
	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t && (!hideInactive || t.gameObject.activeInHierarchy)) list.Add(t);
		if (sorted) list.Sort(SortByName);
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, 0f - cellHeight * y, depth)
				: new Vector3(cellWidth * y, 0f - cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>A panel whose contents move by dragging (the drag reaches it through UIDragPanelContents);
/// it moves along its scale axes by the drag, without momentum, and tells onDragFinished on release.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : IgnoreTimeScale
{
	public delegate void OnDragFinished();

	/// <summary>Which axes the contents may move along.</summary>
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;

	[NonSerialized] public Vector3 currentMomentum = Vector3.zero;
	[NonSerialized] public OnDragFinished onDragFinished;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	void Awake() { mPanel = GetComponent<UIPanel>(); }

	/// <summary>A press stops the spring that centres the panel; the release tells onDragFinished.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed)
		{
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
		}
		else if (onDragFinished != null) onDragFinished();
	}

	/// <summary>Moves the contents by a screen drag (pixels) of the current event's camera.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || UICamera.currentCamera == null) return;
		Camera cam = UICamera.currentCamera;
		Vector3 offset = cam.ScreenToWorldPoint(delta) - cam.ScreenToWorldPoint(Vector3.zero);
		offset = transform.InverseTransformPoint(offset) - transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(Vector3.Scale(offset, scale));
	}

	/// <summary>Moves the contents by the given local offset; the clip range moves the other way.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel == null) return;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}
}

/// <summary>Hands presses and drags on the object (a card with a collider) to the draggable panel above it.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnPress(bool pressed)
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}

/// <summary>Springs the draggable panel above it so that the child nearest the panel's centre sits there.</summary>
public class UICenterOnChild : MonoBehaviour
{
	/// <summary>The project's hook, told of the newly centred child (or null) when a recenter begins.</summary>
	public delegate void OnRecenterBeginning(GameObject newCenteredObject);

	public float springStrength = 8f;
	[NonSerialized] public SpringPanel.OnFinished onFinished;
	public event OnRecenterBeginning customOnRecenterBeginning;

	UIDraggablePanel mDrag;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	void OnDragFinished() { if (enabled) Recenter(); }

	/// <summary>Finds the active child nearest the panel's centre (less the momentum) and springs the panel onto it.</summary>
	public void Recenter()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object in order to work");
				enabled = false;
				return;
			}
		}
		mDrag.onDragFinished = OnDragFinished;
		UIPanel panel = mDrag.panel;
		if (panel == null) return;

		// The panel's centre in world space.
		Transform dt = panel.cachedTransform;
		Vector3 center = dt.localPosition + new Vector3(panel.clipRange.x, panel.clipRange.y, 0f);
		if (dt.parent != null) center = dt.parent.TransformPoint(center);
		Vector3 offsetCenter = center - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);
		mDrag.currentMomentum = Vector3.zero;

		float min = float.MaxValue;
		Transform closest = null;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			float sqrDist = Vector3.SqrMagnitude(t.position - offsetCenter);
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}

		mCenteredObject = closest != null ? closest.gameObject : null;
		if (customOnRecenterBeginning != null) customOnRecenterBeginning(mCenteredObject);
		if (closest == null) return;

		// Spring the panel by the chosen child's offset from the centre, along the allowed axes.
		Vector3 offset = dt.InverseTransformPoint(closest.position) - dt.InverseTransformPoint(center);
		if (mDrag.scale.x == 0f) offset.x = 0f;
		if (mDrag.scale.y == 0f) offset.y = 0f;
		if (mDrag.scale.z == 0f) offset.z = 0f;
		SpringPanel.Begin(mDrag.gameObject, dt.localPosition - offset, springStrength).onFinished = onFinished;
	}
}

public static class NGUITools
{
	/// <summary>The first component of the type on the object or up its hierarchy.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
}
