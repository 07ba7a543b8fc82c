// Stand-in for Unity's UnityEngine.WWW: loads local files (plain paths and file:// URLs) at once; other hosts fail unless on this machine.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static HttpClient http;
		byte[] data;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }

		public WWW(string url)
		{
			this.url = url;
			try { data = Fetch(url); }
			catch (Exception e) { error = e.Message; }
		}

		/// <summary>
		/// The version is ignored and nothing is cached in this stub, unlike Unity, which caches
		/// downloads by URL and version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		static byte[] Fetch(string url)
		{
			if (url == null) throw new Exception("URL is null");
			if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) throw new Exception("Unsupported URL: jar: is only readable on a device");
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Uri uri = new Uri(url);
				if (uri.Host != "localhost" && uri.Host != "127.0.0.1") throw new Exception("Could not resolve host: " + uri.Host);
				if (http == null) http = new HttpClient();
				HttpResponseMessage response = http.GetAsync(uri).GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) throw new Exception((int)response.StatusCode + " " + response.ReasonPhrase);
				return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			}
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
			if (!File.Exists(path)) throw new Exception("Couldn't open file " + path);
			return File.ReadAllBytes(path);
		}

		public byte[] bytes { get { return data ?? new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>A new texture with the decoded image; an 8x8 texture when the data is no image, as in Unity.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(8, 8);
				tex.LoadImage(bytes);
				tex.name = Path.GetFileNameWithoutExtension(url ?? "");
				return tex;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public AudioClip audioClip { get { return GetAudioClip(false); } }
		public AudioClip GetAudioClip(bool threeD) { return AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(url ?? "")); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD); }
		/// <summary>
		/// stream and audioType are ignored in this stub, unlike Unity, which uses audioType to
		/// choose the decoder.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(threeD); }

		public void Dispose() { }
	}
}
