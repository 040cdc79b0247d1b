/*
 * Fades a UI panel's widgets in or out when the event hub fires UIPanel_FadeIn or UIPanel_FadeOut
 * and the event's first argument is this object's name. Init runs lazily on the first event or
 * LateUpdate, records each child widget's starting alpha and puts the panel in its start state.
 * LateUpdate then sets every widget's alpha to its stored alpha times a shared fade value, stepped
 * with real time so the fade does not depend on Time.timeScale. When a fade finishes it fires a
 * matching _Complete event and disables itself; a finished fade-out also deactivates the whole
 * hierarchy.
 */
using UnityEngine;

// This class fades itself in and out in response to messages.
public class PanelFader : MonoBehaviour, IGMEventListener {

	public float fadeSpeed = 1.0f;
	public bool beginHidden = true;
	private UIWidget[] fadingWidgets = null;
	/// <summary>
	/// Per-widget alpha captured at Init, indexed like fadingWidgets; fading scales these, so a
	/// widget authored at 0.5 alpha peaks at 0.5 rather than 1.
	/// </summary>
	private float[] originalAlpha = null;
	public UIButtonKeys selectedButton;
	
	/// <summary>
	/// 0 is fully hidden and 1 fully shown; clamped to that range on every LateUpdate.
	/// </summary>
	private float fade;
	private float fadeDir;
	private float prevRealTime;
	private bool inited = false;	// Once this has been initialised once, we know we can call GetComponentsInChildren.. for some reason we can't in Awake().

	public void Awake() {
		GameManager.Instance.RegisterIGMEventListener(this);
	}

	private void Init() {
	
		fadingWidgets = GetComponentsInChildren<UIWidget>();
		originalAlpha = new float[fadingWidgets.Length];

		for(int i=0; i<fadingWidgets.Length; i++)
			originalAlpha[i] = fadingWidgets[i].alpha;
	
		this.enabled = false;
		if(beginHidden)
			gameObject.SetActiveRecursively(false);
	
		prevRealTime = Time.realtimeSinceStartup;
		fade = beginHidden ? 0.0f : 1.0f;
		for(int i=0; i<fadingWidgets.Length; i++)
			fadingWidgets[i].alpha = beginHidden ? 0.0f : 1.0f;
	
		inited = true;
	}
	
	private void OnDestroy() {
		GameManager.DeregisterIGMEventListener(this);
	}
	
	public void EventFired(GMEvent evt) {
		if(evt.EventType == "UIPanel_FadeIn" && (string)evt.EventArgs[0] == gameObject.name) {
			
			// Run init if necessary.
			if(!inited) Init();

			// Set fade direction, start components, start receiving LateUpdate.
			fadeDir = 1.0f;
			this.enabled = true;
			gameObject.SetActiveRecursively(true);
			// Resetting the timestamp just before the immediate LateUpdate keeps the first step
			// near zero instead of spanning the whole time since the panel last ran.
			prevRealTime = Time.realtimeSinceStartup;
			LateUpdate();

			if(selectedButton != null) {
				UICamera.selectedObject = selectedButton.gameObject;
			}
			
		} else if(evt.EventType == "UIPanel_FadeOut" && (string)evt.EventArgs[0] == gameObject.name) {
		
			// Run init if necessary.
			if(!inited) Init();
		
			// Set fade direction, start receiving LateUpdate;
			fadeDir = -1.0f;
			this.enabled = true;
			gameObject.SetActiveRecursively(true);
			prevRealTime = Time.realtimeSinceStartup;
			LateUpdate();
		}
	}
	
	private void LateUpdate() {
	
		if(!inited) Init();
	
		// Update fade amount.
		float dt = Time.realtimeSinceStartup - prevRealTime;
		prevRealTime = Time.realtimeSinceStartup;
		// Example: with fadeSpeed 1, a 0.05 s gap moves fade by 0.05, so a full fade takes about 1
		// / fadeSpeed seconds; a gap over 0.1 s counts as 0.05 s.
		if(dt > 0.1f)
			dt = 0.05f;
		fade += fadeDir * dt * fadeSpeed;
		fade = Mathf.Clamp01(fade);
		for(int i=0; i<fadingWidgets.Length; i++)
			fadingWidgets[i].alpha = originalAlpha[i] * fade;
	
		// Stop receiving LateUpdate if we've finished fading.
		if(fadeDir > 0.0f && fade >= 1.0f) {
			GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeIn_Complete", gameObject.name));
        	this.enabled = false;
		} else if(fadeDir < 0.0f && fade <= 0.0f) {
			GameManager.Instance.FireEvent(new GMEvent("UIPanel_FadeOut_Complete", gameObject.name));
			this.enabled = false;
			gameObject.SetActiveRecursively(false);
		}
	}
}
