// Stand-in for Unity (UnityEngine): WWW, WWWForm and the assets that a download gives (textures,
// sprites, asset bundles). With STANDIN_SERVER set, every http(s) request goes to that server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
		readonly Task<byte[]> task;
		string failure;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form) {
			this.url = url;
			task = Task.Run(() => Fetch(url, form));
		}

		/// <summary>
		/// The version is ignored and nothing is cached, so every call downloads again, unlike
		/// Unity, which keeps bundles by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// This is only ever 0 or 1, while Unity reports partial progress during a download.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return new Texture2D(bytes); } }
		public AssetBundle assetBundle { get { return isDone && failure == null ? new AssetBundle(bytes) : null; } }

		/// <summary>
		/// This does nothing, while Unity's Dispose aborts a running download.
		/// </summary>
		public void Dispose() { }

		byte[] Fetch(string address, WWWForm form) {
			try {
				if (address.StartsWith("file://")) return File.ReadAllBytes(address.Substring("file://".Length));
				string server = Environment.GetEnvironmentVariable("STANDIN_SERVER");
				if (!string.IsNullOrEmpty(server) && (address.StartsWith("http://") || address.StartsWith("https://"))) {
					address = server.TrimEnd('/') + new Uri(address).PathAndQuery;
				}
				HttpResponseMessage response = form == null ? client.GetAsync(address).Result : client.PostAsync(address, new FormUrlEncodedContent(form.fields)).Result;
				byte[] body = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				return body;
			} catch (Exception e) {
				failure = e.GetBaseException().Message;
				return new byte[0];
			}
		}
	}

	public class Texture2D : Object {
		public int width { get; private set; }
		public int height { get; private set; }

		// The size comes from the PNG header; anything else gives Unity's 8x8 "?" texture.
		internal Texture2D(byte[] png) {
			bool isPng = png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G';
			width = isPng ? BigEndian(png, 16) : 8;
			height = isPng ? BigEndian(png, 20) : 8;
		}

		static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			return sprite;
		}
	}

	// A downloaded bundle holds one WAV file.
	public class AssetBundle : Object {
		readonly byte[] wav;
		readonly List<Object> loaded = new List<Object>();

		internal AssetBundle(byte[] wav) { this.wav = wav; }

		public T LoadAsset<T>(string assetName) where T : Object {
			AudioClip clip = new AudioClip();
			clip.name = assetName;
			clip.length = WavSeconds(wav);
			loaded.Add(clip);
			return clip as T;
		}

		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) {
				foreach (Object o in loaded) o.destroyed = true;
			}
			destroyed = true;
		}

		// Seconds of sound: the data chunk's size over the fmt chunk's byte rate.
		static float WavSeconds(byte[] b) {
			int byteRate = 0;
			for (int at = 12; at + 8 <= b.Length; ) {
				string id = Encoding.ASCII.GetString(b, at, 4);
				int size = BitConverter.ToInt32(b, at + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(b, at + 16);
				if (id == "data" && byteRate > 0) return (float)size / byteRate;
				at += 8 + size + (size & 1);
			}
			return 0;
		}
	}
}
