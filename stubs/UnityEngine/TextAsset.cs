// Part of the Unity engine stand-in: a text file loaded from the Resources folder.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

		public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public byte[] bytes { get { return data; } }

		public override string ToString() { return text; }
	}
}
