// Part of the Unity engine stand-in: Renderer, MeshRenderer and LineRenderer. They keep their
// state (enabled, materials, line points, widths, colours) and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[0];
		bool[] owned = new bool[0];

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { SetSlot(0, value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set
			{
				shared = value == null ? new Material[0] : (Material[])value.Clone();
				owned = new bool[shared.Length];
			}
		}

		/// <summary>This renderer's own copy of its material, made from the shared one on first use (as Unity does).</summary>
		public Material material
		{
			get { return Instance(0); }
			set { SetSlot(0, value); }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++) Instance(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		void SetSlot(int i, Material m)
		{
			if (shared.Length <= i)
			{
				Array.Resize(ref shared, i + 1);
				Array.Resize(ref owned, i + 1);
			}
			shared[i] = m;
			owned[i] = false;
		}

		Material Instance(int i)
		{
			if (shared.Length <= i) SetSlot(i, null);
			if (!owned[i] || !shared[i])
			{
				Material source = shared[i];
				shared[i] = source ? new Material(source) { name = source.name + " (Instance)" } : new Material(Shader.Find("Diffuse"));
				owned[i] = true;
			}
			return shared[i];
		}

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			owned = new bool[shared.Length];
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		List<Vector3> points = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			count = Math.Max(0, count);
			if (points.Count > count) points.RemoveRange(count, points.Count - count);
			while (points.Count < count) points.Add(Vector3.zero);
		}

		public int positionCount
		{
			get { return points.Count; }
			set { SetVertexCount(value); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= points.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			points[index] = position;
		}

		public Vector3 GetPosition(int index) { return points[index]; }

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}
}
