// The scenes of the game, built in code as the Unity scenes would hold them: only the objects the
// scripts find, look up or need, named as the scripts name them, with their public fields wired
// as the inspector would.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Intro", Intro);
		Engine.RegisterScene("MenuExperiment", MenuExperiment);
		Engine.RegisterScene("LevelPlayer_Promo", LevelPlayerPromo);
		Engine.RegisterScene("MainMenu", MainMenuScene);
		Engine.RegisterScene("LevelPlayer", LevelPlayerScene);
		Engine.RegisterScene("LevelEditor", LevelEditorScene);
		Engine.RegisterScene("DevLevelMenu", DevLevelMenu);
		Engine.RegisterScene("DevPrototypes", DevPrototypes);
	}

	/// <summary>A new object under a parent (or at the root), with the given components.</summary>
	public static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.layer = parent.gameObject.layer;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>The NGUI root with its orthographic UI camera, which sees in front of and behind its plane
	/// (near -10, far 10, as NGUI's 2D camera has) so that presses reach the widgets; widgets go under "Camera/Anchor".</summary>
	public static Transform UIRootWithAnchor()
	{
		GameObject root = Make("UI Root (2D)", null, typeof(UIRoot));
		root.layer = LayerMask.NameToLayer("UI");
		GameObject cam = Make("Camera", root.transform, typeof(Camera), typeof(UICamera));
		cam.camera.orthographic = true;
		cam.camera.orthographicSize = 1f;
		cam.camera.depth = 1;
		cam.camera.nearClipPlane = -10f;
		cam.camera.farClipPlane = 10f;
		return Make("Anchor", cam.transform).transform;
	}

	public static UILabel Label(Transform parent, string name, string text)
	{
		UILabel label = Make(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static UISprite Sprite(Transform parent, string name, string spriteName)
	{
		UISprite sprite = Make(name, parent).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>An NGUI button: a collider (200 by 50), UIButton, its label, and the script that handles OnClick.</summary>
	public static GameObject Button(Transform parent, string name, string text, params Type[] handlers)
	{
		GameObject go = Make(name, parent, typeof(BoxCollider), typeof(UIButton));
		((BoxCollider)go.collider).size = new Vector3(200f, 50f, 1f);
		Sprite(go.transform, "Background", "button");
		Label(go.transform, "Label", text);
		foreach (Type t in handlers) go.AddComponent(t);
		return go;
	}

	/// <summary>A panel that PanelFader fades under its own name.</summary>
	public static GameObject FadedPanel(Transform parent, string name, bool beginHidden)
	{
		GameObject go = Make(name, parent, typeof(UIPanel));
		go.AddComponent<PanelFader>().beginHidden = beginHidden;
		return go;
	}
}
