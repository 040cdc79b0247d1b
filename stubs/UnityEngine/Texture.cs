// Part of the Unity engine stand-in: Texture and Texture2D. A Texture2D keeps its pixels (RGBA
// bytes, first row at the bottom as in Unity), decodes PNG/JPG with StbImageSharp and encodes PNG
// with StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		byte[] pixels;
		TextureFormat textureFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			textureFormat = format;
			Allocate(width, height);
		}

		public TextureFormat format { get { return textureFormat; } }

		// New pixels are transparent black, or opaque black in a format without alpha.
		void Allocate(int width, int height)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			pixels = new byte[w * h * 4];
			bool alpha = textureFormat == TextureFormat.ARGB32 || textureFormat == TextureFormat.RGBA32 || textureFormat == TextureFormat.Alpha8;
			if (!alpha)
				for (int i = 3; i < pixels.Length; i += 4) pixels[i] = 255;
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.pixels = (byte[])pixels.Clone();
			return copy;
		}

		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			textureFormat = format;
			Allocate(width, height);
			return true;
		}

		/// <summary>The pixel at (x, y), y counted from the bottom; coordinates are clamped.</summary>
		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0) return new Color(0f, 0f, 0f, 0f);
			int i = (Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)) * 4;
			return new Color32(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			Color32 c = color;
			int i = (y * w + x) * 4;
			pixels[i] = c.r;
			pixels[i + 1] = c.g;
			pixels[i + 2] = c.b;
			pixels[i + 3] = c.a;
		}

		/// <summary>All pixels, row by row from the bottom.</summary>
		public Color[] GetPixels()
		{
			Color[] result = new Color[w * h];
			for (int i = 0; i < result.Length; i++)
				result[i] = new Color32(pixels[i * 4], pixels[i * 4 + 1], pixels[i * 4 + 2], pixels[i * 4 + 3]);
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != w * h) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < colors.Length; i++) SetPixel(i % w, i / w, colors[i]);
		}

		/// <summary>Unity uploads the pixels to the graphics card here; the stand-in keeps them as they are.</summary>
		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>Reads the screen into the texture at (destX, destY): the stand-in's screen is black.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		/// <summary>Replaces size and pixels by a decoded PNG or JPG; false, leaving the texture as it is, on bad data.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			StbImageSharp.ImageResult image;
			try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (image == null || image.Data == null) return false;
			textureFormat = TextureFormat.ARGB32;
			w = image.Width;
			h = image.Height;
			pixels = FlipRows(image.Data, w, h);
			return true;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(FlipRows(pixels, w, h), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		// Image files store the top row first; Unity's textures the bottom row.
		static byte[] FlipRows(byte[] data, int width, int height)
		{
			byte[] flipped = new byte[width * height * 4];
			int row = width * 4;
			for (int y = 0; y < height; y++) Buffer.BlockCopy(data, y * row, flipped, (height - 1 - y) * row, row);
			return flipped;
		}
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp }
}
