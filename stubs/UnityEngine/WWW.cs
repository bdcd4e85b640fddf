// Stand-in for the Unity engine (UnityEngine): WWW, a web request (real HTTP through HttpClient, or a file:// read),
// and WWWForm. The setting UNITY_HOST_MAP ("host=http://127.0.0.1:PORT;host2=...") sends a mapped host's requests
// to the given address instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task _request;
		byte[] _bytes = new byte[0];
		string _error;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		/// <summary>Starts the request at once: a POST of the data with the headers, or a GET without data.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			_request = Task.Run(() => Fetch(MapHost(url), postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return _request.IsCompleted; } }
		/// <summary>Null on success; the HTTP status ("404 Not Found") or the failure's message otherwise. Waits for the request.</summary>
		public string error { get { WaitDone(); return _error; } }
		public byte[] bytes { get { WaitDone(); return _bytes; } }
		public string text { get { WaitDone(); return Decode(_bytes); } }

		/// <summary>Blocks (in real time) until the request has finished; it cannot take longer than the client's timeout.</summary>
		internal bool WaitDone()
		{
			try { _request.Wait(); } catch (Exception) { }
			return true;
		}

		async Task Fetch(string target, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (target.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					// A local path, however many slashes come after "file:".
					string path = Uri.UnescapeDataString(target.Substring("file:".Length).TrimStart('/'));
					_bytes = File.ReadAllBytes(Path.IsPathRooted(path) ? path : "/" + path);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
					using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
					{
						_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
		}

		/// <summary>Applies UNITY_HOST_MAP: the scheme, host and port of a mapped host are replaced by the mapped prefix.</summary>
		static string MapHost(string url)
		{
			string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
			Uri uri;
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile) return url;
			foreach (string entry in map.Split(';'))
			{
				int eq = entry.IndexOf('=');
				if (eq > 0 && string.Equals(entry.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
					return entry.Substring(eq + 1).Trim().TrimEnd('/') + uri.PathAndQuery;
			}
			return url;
		}

		/// <summary>UTF-8 text without a leading byte order mark.</summary>
		internal static string Decode(byte[] data)
		{
			string s = Encoding.UTF8.GetString(data ?? new byte[0]);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}

		/// <summary>Gives the texture the downloaded image's size (PNG or JPEG); the pixels stay blank.</summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
			int w, h;
			if ((object)tex != null && ImageSize(bytes, out w, out h)) tex.Resize(w, h);
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
				for (int i = 2; i + 9 < d.Length; )
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					if (marker == 0xFF || marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i++; continue; }
					if (marker >= 0xC0 && marker <= 0xC3) { h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8]; return true; }
					i += 2 + (d[i + 2] << 8 | d[i + 3]);
				}
			return false;
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return HttpUtility.UrlDecode(s, e); }
	}

	/// <summary>Form data for a POST. Nothing is added to it in the game, so its data is empty.</summary>
	public sealed class WWWForm
	{
		public byte[] data { get { return new byte[0]; } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}
}
