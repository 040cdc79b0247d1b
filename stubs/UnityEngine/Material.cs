// Part of the Unity engine stand-in: Material and Shader. A material keeps its shader and named
// properties (colours, floats, textures); nothing is drawn with them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		internal Shader() { }

		/// <summary>The shader of that name (one instance per name).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			// A name seen for the first time gets a new shader here, so Find never gives null for
			// a non-null name. Unity's Shader.Find gives null when no shader of that name exists.
			if (!found.TryGetValue(name, out s) || !s) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
			if (shader != null) name = shader.name;
		}

		public Material(Material source)
		{
			CopyProperties(source);
			name = source.name;
		}

		void CopyProperties(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.CopyProperties(this);
			return copy;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		/// <summary>The colour set, else the usual default of Unity's built-in shaders for that name.</summary>
		public Color GetColor(string propertyName)
		{
			Color c;
			if (colors.TryGetValue(propertyName, out c)) return c;
			if (propertyName == "_Color") return Color.white;
			if (propertyName == "_TintColor") return new Color(0.5f, 0.5f, 0.5f, 0.5f);
			return new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}
}
