// Part of the Unity engine stand-in: Mesh and MeshFilter. A mesh keeps its vertex data and bounds.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];

		public Bounds bounds;

		/// <summary>The mesh of a primitive made by GameObject.CreatePrimitive: its name and Unity's size for it.</summary>
		internal static Mesh Primitive(PrimitiveType type)
		{
			Vector3 size = Vector3.one;
			if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) size = new Vector3(1f, 2f, 1f);
			else if (type == PrimitiveType.Plane) size = new Vector3(10f, 0f, 10f);
			else if (type == PrimitiveType.Quad) size = new Vector3(1f, 1f, 0f);
			return new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, size) };
		}

		// Unity hands out and takes copies of the arrays.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = Copy(value); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
		public int vertexCount { get { return verts.Length; } }

		/// <summary>Assigning triangles recalculates the bounds, as in Unity.</summary>
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				tris = Copy(value);
				RecalculateBounds();
			}
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void Clear()
		{
			verts = new Vector3[0];
			norms = new Vector3[0];
			uvs = new Vector2[0];
			cols = new Color[0];
			tris = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Vertex normals as the normalized sum of the normals of the triangles around each vertex.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				Vector3 face = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]).normalized;
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool owned;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; owned = false; }
		}

		/// <summary>This filter's own mesh: a copy of the shared one on first use, or a new empty mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (!owned || !shared)
				{
					shared = shared ? (Mesh)Instantiate(shared) : new Mesh();
					owned = true;
				}
				return shared;
			}
			set { shared = value; owned = true; }
		}

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			owned = false;
		}
	}
}
