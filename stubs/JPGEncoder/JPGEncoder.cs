// Stand-in for the JPGEncoder script the game used to turn a Texture2D into JPEG bytes; the
// encoding is handed on to StbImageWriteSharp. Unity keeps rows bottom-up, JPEG top-down: the rows
// are flipped on the way.
using System;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
	readonly Texture2D texture;
	readonly int quality;
	byte[] bytes;

	/// <summary>quality from 1 (smallest) to 100 (best), as Unity's encoders take it.</summary>
	public JPGEncoder(Texture2D texture, float quality)
	{
		if (texture == null) throw new ArgumentNullException("texture");
		this.texture = texture;
		this.quality = Mathf.Clamp(Mathf.RoundToInt(quality), 1, 100);
	}

	public void doEncoding()
	{
		int w = texture.width, h = texture.height;
		Color[] pixels = texture.GetPixels();
		byte[] rgb = new byte[w * h * 3];
		for (int y = 0; y < h; y++)
		{
			int source = (h - 1 - y) * w;
			for (int x = 0; x < w; x++)
			{
				Color c = pixels[source + x];
				int i = (y * w + x) * 3;
				rgb[i] = ToByte(c.r);
				rgb[i + 1] = ToByte(c.g);
				rgb[i + 2] = ToByte(c.b);
			}
		}
		using (MemoryStream stream = new MemoryStream())
		{
			new ImageWriter().WriteJpg(rgb, w, h, ColorComponents.RedGreenBlue, stream, quality);
			bytes = stream.ToArray();
		}
	}

	/// <summary>The JPEG file's bytes; encodes first when doEncoding was not called.</summary>
	public byte[] GetBytes()
	{
		if (bytes == null) doEncoding();
		return bytes;
	}

	static byte ToByte(float v)
	{
		return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
	}
}
