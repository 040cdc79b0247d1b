// Part of the NGUI stand-in: widgets (UIWidget, UILabel, UISprite, UITexture). They keep their
// state (color, alpha, depth, pivot, text, sprite name, texture) and draw nothing.
using System;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[HideInInspector][SerializeField] protected Material mMat;
	[HideInInspector][SerializeField] protected Texture mTex;
	[HideInInspector][SerializeField] Color mColor = Color.white;
	[HideInInspector][SerializeField] Pivot mPivot = Pivot.Center;
	[HideInInspector][SerializeField] int mDepth = 0;

	protected bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; mChanged = true; } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; mChanged = true; } }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { if (mMat != value) { mMat = value; mChanged = true; } }
	}

	public virtual Texture mainTexture
	{
		get { return mTex; }
		set { if (mTex != value) { mTex = value; mChanged = true; } }
	}

	/// <summary>The panel this widget belongs to: the nearest UIPanel up the hierarchy.</summary>
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	/// <summary>Whether the widget changed since its geometry was last built (nothing is built here).</summary>
	public bool hasChanged { get { return mChanged; } }

	public void MarkAsChanged() { mChanged = true; }
}

public class UILabel : UIWidget
{
	[HideInInspector][SerializeField] string mText = "";

	/// <summary>The label's text; as in NGUI, setting null leaves it unchanged.</summary>
	public string text
	{
		get { return mText; }
		set { if (value != null && mText != value) { mText = value; mChanged = true; } }
	}
}

public class UISprite : UIWidget
{
	[HideInInspector][SerializeField] string mSpriteName = "";
	[HideInInspector][SerializeField] float mFillAmount = 1f;

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (value != null && mSpriteName != value) { mSpriteName = value; mChanged = true; } }
	}

	/// <summary>Part of a filled sprite that is shown, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; mChanged = true; } }
	}
}

public class UITexture : UIWidget
{
	/// <summary>The texture shown: its own when set, else its material's (the material is left alone).</summary>
	public override Texture mainTexture
	{
		get { return mTex != null ? mTex : (mMat != null ? mMat.mainTexture : null); }
		set { if (mTex != value) { mTex = value; mChanged = true; } }
	}
}
