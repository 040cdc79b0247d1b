// Part of the Unity engine stand-in: WWW, WWWForm and AssetBundle. A WWW makes a real HTTP
// request on a background task, to the game server setting (GAME_SERVER) with the given URL's
// path kept; scripts poll isDone each frame, and coroutines wait on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static int inFlight;

		/// <summary>Waits until no request is under way (or the time is up): frames that do not run in
		/// real time (tests) then see each answer as if the network were instant.</summary>
		public static void WaitForRequests(int milliseconds)
		{
			for (int waited = 0; Volatile.Read(ref inFlight) > 0 && waited < milliseconds; waited++) Thread.Sleep(1);
		}

		readonly string requestUrl;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly object sync = new object();
		byte[] body = new byte[0];
		string errorText;
		long received, expected = -1;
		bool sent;
		volatile bool done;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, null, headers) { }

		WWW(string url, byte[] postData, Dictionary<string, string> formHeaders, Dictionary<string, string> headers)
		{
			requestUrl = url;
			HttpRequestMessage request;
			try { request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, ServerUrlFor(url)); }
			catch (UriFormatException e)
			{
				errorText = e.Message;
				done = true;
				return;
			}
			if (postData != null)
			{
				ByteArrayContent content = new ByteArrayContent(postData);
				string type = "application/x-www-form-urlencoded";
				if (formHeaders != null && formHeaders.ContainsKey("Content-Type")) type = formHeaders["Content-Type"];
				content.Headers.TryAddWithoutValidation("Content-Type", type);
				request.Content = content;
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			Interlocked.Increment(ref inFlight);
			Task.Run(() => Run(request));
		}

		/// <summary>The server setting followed by the path and query of the given URL, which may
		/// be written with or without a scheme ("host/dir/file.php" has the path "/dir/file.php").</summary>
		internal static string ServerUrlFor(string url)
		{
			string rest = url ?? "";
			int scheme = rest.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0) rest = rest.Substring(scheme + 3);
			string path;
			if (rest.StartsWith("/")) path = rest;
			else
			{
				int slash = rest.IndexOfAny(new[] { '/', '?' });
				path = slash < 0 ? "/" : rest.Substring(slash);
				if (path.StartsWith("?")) path = "/" + path;
			}
			int hash = path.IndexOf('#');
			if (hash >= 0) path = path.Substring(0, hash);
			return Engine.ServerUrl.TrimEnd('/') + path;
		}

		async Task Run(HttpRequestMessage request)
		{
			string failure = null;
			MemoryStream memory = new MemoryStream();
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				{
					lock (sync)
					{
						sent = true;
						expected = response.Content.Headers.ContentLength ?? -1;
					}
					using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
					{
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
						{
							memory.Write(buffer, 0, n);
							lock (sync) received += n;
						}
					}
					int status = (int)response.StatusCode;
					if (status >= 400)
						failure = status + " " + (string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase);
				}
			}
			catch (OperationCanceledException)
			{
				failure = cancel.IsCancellationRequested ? "aborted" : "Request timed out";
			}
			catch (HttpRequestException e)
			{
				failure = "couldn't connect to host: " + e.Message;
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			lock (sync)
			{
				body = memory.ToArray();
				errorText = failure;
				sent = true;
			}
			done = true;
			Interlocked.Decrement(ref inFlight);
		}

		public string url { get { return requestUrl; } }

		/// <summary>True once the response, or the failure, has arrived.</summary>
		public bool isDone { get { return done; } }

		/// <summary>Null while loading and on success; "404 Not Found" and the like on an HTTP
		/// error, a message when the server could not be reached.</summary>
		public string error { get { return done ? errorText : null; } }

		public byte[] bytes { get { return done ? body : new byte[0]; } }

		/// <summary>The body as UTF-8 text (a byte order mark dropped), empty while loading.</summary>
		public string text
		{
			get
			{
				if (!done) return "";
				int skip = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(body, skip, body.Length - skip);
			}
		}

		public float progress
		{
			get
			{
				if (done) return 1f;
				lock (sync) return expected > 0 ? Math.Min(0.99f, (float)received / expected) : 0f;
			}
		}

		public float uploadProgress
		{
			get { lock (sync) return sent ? 1f : 0f; }
		}

		/// <summary>A new texture from the downloaded image (a 2×2 placeholder while loading).</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				if (done) tex.LoadImage(body);
				return tex;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!done || errorText != null) return null;
				if (bundle == null) bundle = new AssetBundle(body);
				return bundle;
			}
		}

		public void Dispose()
		{
			if (!done) cancel.Cancel();
		}
	}

	public sealed class WWWForm
	{
		struct Field
		{
			public string name, fileName, mimeType;
			public byte[] value;
			public bool binary;
		}

		readonly List<Field> fields = new List<Field>();
		readonly string boundary = "----UnityStandInBoundary" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			fields.Add(new Field { name = fieldName, value = Encoding.UTF8.GetBytes(value ?? "") });
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			fields.Add(new Field
			{
				name = fieldName, value = contents ?? new byte[0], binary = true,
				fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream"
			});
		}

		bool Multipart { get { return fields.Exists(f => f.binary); } }

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		/// <summary>The encoded body: url-encoded text fields, or multipart when binary data is held.</summary>
		public byte[] data
		{
			get
			{
				if (!Multipart)
				{
					List<string> pairs = new List<string>();
					foreach (Field f in fields)
						pairs.Add(WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.value)));
					return Encoding.UTF8.GetBytes(string.Join("&", pairs.ToArray()));
				}
				MemoryStream m = new MemoryStream();
				foreach (Field f in fields)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(boundary).Append("\r\n");
					if (f.binary)
					{
						head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append("\"; filename=\"").Append(f.fileName).Append("\"\r\n");
						head.Append("Content-Type: ").Append(f.mimeType).Append("\r\n\r\n");
					}
					else
					{
						head.Append("Content-Type: text/plain; charset=\"utf-8\"\r\n");
						head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append("\"\r\n\r\n");
					}
					byte[] h = Encoding.UTF8.GetBytes(head.ToString());
					m.Write(h, 0, h.Length);
					m.Write(f.value, 0, f.value.Length);
					m.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
				m.Write(end, 0, end.Length);
				return m.ToArray();
			}
		}
	}

	/// <summary>An asset bundle stand-in: the downloaded body is text whose first line names the
	/// Resources path (registered prefab or file) of the bundle's main asset.</summary>
	public sealed class AssetBundle : Object
	{
		readonly string mainPath;

		internal AssetBundle(byte[] data)
		{
			string text = Encoding.UTF8.GetString(data ?? new byte[0]).TrimStart('\uFEFF');
			int eol = text.IndexOfAny(new[] { '\r', '\n' });
			mainPath = (eol < 0 ? text : text.Substring(0, eol)).Trim();
		}

		public Object mainAsset
		{
			get { return mainPath.Length == 0 || mainPath.IndexOf('\0') >= 0 ? null : Resources.Load(mainPath); }
		}
	}
}
