// Part of the NGUI stand-in: controls (UIButton, UIButtonKeys, UISlider). A button's enabled
// state lives in its collider as in NGUI; keys move the selection; a slider scales its foreground
// and notifies its receiver when its value changes.
using System;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The object whose widget takes the button's colours (this object when not set).</summary>
	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;

	/// <summary>Enabled state kept when the button has no collider to hold it.</summary>
	[HideInInspector][SerializeField] bool mEnabled = true;
	Color mColor;
	bool mInitDone;

	void Init()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		mColor = widget != null ? widget.color : Color.white;
	}

	/// <summary>The colour of the target widget when the button is enabled and idle.</summary>
	public Color defaultColor
	{
		get { if (!mInitDone) Init(); return mColor; }
		set { if (!mInitDone) Init(); mColor = value; }
	}

	/// <summary>Whether the button takes clicks: its collider's enabled state, as in NGUI.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = collider;
			bool was = isEnabled;
			mEnabled = value;
			if (col != null) col.enabled = value;
			if (was != value) UpdateColor(value);
		}
	}

	void OnEnable()
	{
		if (!isEnabled) UpdateColor(false);
	}

	/// <summary>Gives the target widget the default or the disabled colour (at once; nothing is drawn).</summary>
	public void UpdateColor(bool shouldBeEnabled)
	{
		if (!mInitDone) Init();
		if (tweenTarget == null) return;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) widget.color = shouldBeEnabled ? mColor : disabledColor;
	}
}

/// <summary>Keyboard navigation between buttons: arrow keys (sent as OnKey by UICamera) move the selection.</summary>
public class UIButtonKeys : MonoBehaviour
{
	public bool startsSelected = false;
	public UIButtonKeys selectOnClick;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;

	void Start()
	{
		if (startsSelected && !NGUITools.GetActive(UICamera.selectedObject)) UICamera.selectedObject = gameObject;
	}

	void OnKey(KeyCode key)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		UIButtonKeys next = null;
		if (key == KeyCode.LeftArrow) next = selectOnLeft;
		else if (key == KeyCode.RightArrow) next = selectOnRight;
		else if (key == KeyCode.UpArrow) next = selectOnUp;
		else if (key == KeyCode.DownArrow) next = selectOnDown;
		else if (key == KeyCode.Tab)
		{
			bool back = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
			next = back ? (selectOnLeft ?? selectOnUp) : (selectOnRight ?? selectOnDown);
		}
		if (next != null) UICamera.selectedObject = next.gameObject;
	}

	void OnClick()
	{
		if (enabled && selectOnClick != null) UICamera.selectedObject = selectOnClick.gameObject;
	}
}

public class UISlider : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }

	public delegate void OnValueChange(float val);

	/// <summary>The slider sending its change message, while it is sent.</summary>
	public static UISlider current;

	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[NonSerialized] public OnValueChange onValueChange;
	public int numberOfSteps = 0;
	/// <summary>The foreground's scale at full value (taken from the foreground when left zero).</summary>
	public Vector2 fullSize = Vector2.zero;

	[HideInInspector][SerializeField] float rawValue = 1f;
	bool mInitDone;

	/// <summary>The value, 0 to 1 (snapped to steps when numberOfSteps > 1); setting it updates and notifies.</summary>
	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, false); }
	}

	void Init()
	{
		mInitDone = true;
		if (foreground != null && fullSize == Vector2.zero) fullSize = foreground.localScale;
	}

	void Start() { Set(rawValue, true); }

	void Set(float input, bool force)
	{
		if (!mInitDone) Init();
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float prevStep = sliderValue;
		rawValue = val;
		float nextStep = sliderValue;
		if (!force && prevStep == nextStep) return;

		Vector3 scale = new Vector3(fullSize.x, fullSize.y, 1f);
		if (direction == Direction.Horizontal) scale.x *= nextStep;
		else scale.y *= nextStep;
		if (foreground != null)
		{
			foreground.localScale = scale;
			UIWidget widget = foreground.GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.enabled = nextStep > 0.001f;
				widget.MarkAsChanged();
			}
		}
		if (thumb != null)
		{
			Vector3 pos = thumb.localPosition;
			Vector3 start = foreground != null ? foreground.localPosition : Vector3.zero;
			if (direction == Direction.Horizontal) pos.x = start.x + scale.x;
			else pos.y = start.y + scale.y;
			thumb.localPosition = pos;
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			current = this;
			eventReceiver.SendMessage(functionName, nextStep, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
		if (onValueChange != null) onValueChange(nextStep);
	}

	/// <summary>Re-applies the current value to the foreground and thumb and notifies again.</summary>
	public void ForceUpdate() { Set(rawValue, true); }
}
