// Stand-in for Unity (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): time, input,
// application, PlayerPrefs, logging, math types, UI and audio components. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class Time {
		public static float time { get { return Engine.time; } }
	}

	public static class Input {
		/// <summary>
		/// Only button 0 can ever read as down here, whereas Unity also reports the other mouse
		/// buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string persistentDataPath { get { return Folder("data"); } }

		public static NetworkReachability internetReachability {
			get { return Environment.GetEnvironmentVariable("STANDIN_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		/// <summary>
		/// This only prints the address, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		static string Folder(string folderName) {
			string path = Path.Combine(Path.GetTempPath(), "unity-standin", folderName);
			Directory.CreateDirectory(path);
			return path;
		}
	}

	// Kept in a file under persistentDataPath, so a later start sees it.
	public static class PlayerPrefs {
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }

		static void Set(string key, string value) {
			Values[key] = value;
			// Every set rewrites the whole file at once, whereas Unity keeps changes in memory
			// until PlayerPrefs.Save or quit.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		static string Get(string key, string fallback) {
			string value;
			return Values.TryGetValue(key, out value) ? value : fallback;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { float v; return float.TryParse(Get(key, "0"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : 0f; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key) { return Get(key, string.Empty); }
	}

	public static class Resources {
		/// <summary>
		/// This does nothing and returns nothing, while Unity frees unreferenced assets and returns
		/// an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public static Vector2 operator *(Vector2 v, float d) { return new Vector2(v.x * d, v.y * d); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Animator : Component {
		public float speed = 1;
	}

	public class AudioClip : Object {
		public float length { get; internal set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	// isPlaying holds from Play until the clip's length has passed in Time.time, or Stop.
	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		bool playing;
		float startedAt;
		internal AudioClip oneShot;
		float oneShotAt;

		public bool isPlaying {
			get {
				bool main = playing && clip != null && (loop || Time.time < startedAt + clip.length);
				return main || (oneShot != null && Time.time < oneShotAt + oneShot.length);
			}
		}

		public void Play() {
			playing = true;
			startedAt = Time.time;
		}

		public void Stop() {
			playing = false;
			oneShot = null;
		}

		public void PlayOneShot(AudioClip shot) {
			oneShot = shot;
			oneShotAt = Time.time;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = string.Empty;
	}

	public class Image : Component {
		public Sprite sprite;
		public float fillAmount = 1;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Acts at the end of the frame. An unknown scene logs an error and changes nothing.
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform { }
}
