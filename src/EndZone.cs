/*
 * A trigger zone that fires a Triggered_EndZone game event when a PlayerCharacter enters it. It
 * also fades a quad's tint in or out at one unit per second. MakeVisible and MakeInvisible only
 * set the fade direction. Update moves the fade and clamps it, stopping at either end. Reset snaps
 * the fade to invisible at once.
 */
using UnityEngine;

public class EndZone : MonoBehaviour, IResettable 
{
	public GameObject quad;
	public Color color;

	private Renderer quadRenderer;
	private float lerpFade;
	private float lerpDeltaPerSec;

	public void Awake()	
	{
		quadRenderer = quad.renderer;
	}
	
	public void OnTriggerEnter(Collider other)
	{
		PlayerCharacter pc = other.gameObject.GetComponent<PlayerCharacter>();
		if (pc == null)
		{
			return;
		}

		GameManager.Instance.FireEvent(new GMEvent("Triggered_EndZone"));
	}

	public void Update()
	{
		// At a rate of 1 per second, a full fade from 0 to 1 takes one second.
		lerpFade += lerpDeltaPerSec * Time.deltaTime;
		if (lerpFade >= 1.0f)
		{
			lerpFade = 1.0f;
			lerpDeltaPerSec = 0.0f;
		}
		else if (lerpFade <= 0.0f)
		{
			lerpFade = 0.0f;
			lerpDeltaPerSec = 0.0f;
		}

		UpdateMaterialColor();
	}

	private void UpdateMaterialColor()
	{
		if (quadRenderer != null)
		{
			// Only RGB is scaled by the fade and alpha stays at 1, so a fade of 0 gives a black
			// tint.
			quadRenderer.material.SetColor("_TintColor", new Color(color.r * lerpFade, color.g * lerpFade, color.b * lerpFade, 1.0f)); 
		}
	}

	public void MakeVisible()
	{
		lerpDeltaPerSec = 1.0f;
	}

	public void MakeInvisible()
	{
		lerpDeltaPerSec = -1.0f;
	}

	public void MakeInvisibleImmediately()
	{
		lerpFade = 0.0f;
		lerpDeltaPerSec = 0.0f;
		UpdateMaterialColor();
	}
	
	public void Reset()
	{
		MakeInvisibleImmediately();
	}
}
