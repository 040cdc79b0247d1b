// Part of the Unity engine stand-in: RaycastHit, LayerMask (with the project's layer names) and CollisionFlags.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider colliderValue;

		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Collider collider { get { return colliderValue; } }
		public Transform transform { get { return colliderValue == null ? null : colliderValue.transform; } }
		public Rigidbody rigidbody { get { return colliderValue == null ? null : colliderValue.attachedRigidbody; } }
	}

	/// <summary>
	/// Layer names come from the fixed table below in this stub, unlike Unity, which takes them
	/// from the project's Tags and Layers settings.
	/// </summary>
	public struct LayerMask
	{
		// Unity's built-in layers, then the project's layers from 8 on.
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Guard", "GuardDeactivate", "ThumbnailGenerator", "", "", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
}
