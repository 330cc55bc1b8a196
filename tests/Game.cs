// Test helpers: the drama server stand-in on a free port, the player's scene builders, and frames
// run until a condition holds or a time limit passes.
global using Object = UnityEngine.Object;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game {
	/// <summary>
	/// The static constructor also puts this address in STANDIN_SERVER, so the stub WWW sends the
	/// program's http requests here.
	/// </summary>
	public static readonly string Server;
	/// <summary>
	/// Every Start replaces this and points Console output at it, so a test's log holds only what
	/// was written since its last Start.
	/// </summary>
	public static StringWriter Log = new StringWriter();
	static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });

	static Game() {
		string temp = Path.Combine(Path.GetTempPath(), "standin-tests");
		if (Directory.Exists(temp)) Directory.Delete(temp, true);
		Directory.CreateDirectory(temp);
		Environment.SetEnvironmentVariable("TMPDIR", temp);
		// Binding port 0 lets the OS pick a free port, and the probe is stopped so the drama
		// server can bind the same number.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		new DramaServer(AppContext.BaseDirectory).Start(port);
		Server = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("STANDIN_SERVER", Server);
		Scenes.Register();
	}

	// Starts the program from Splash, as the player does; a new device has no PlayerPrefs.
	public static void Start(bool newDevice = true) {
		if (newDevice) File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
		Engine.Reset();
		Log = new StringWriter();
		// The log is redirected after Engine.Reset and before the scene loads, so the splash's own
		// output lands in the fresh Log.
		Console.SetOut(Log);
		SceneManager.LoadScene("Splash");
		Engine.RunFrame();
	}

	public static void ToTop(bool newDevice = true) {
		Start(newDevice);
		// The log is passed as the failure message, so a start that never reaches the top shows
		// what the program printed.
		Assert.True(Until(() => Find("DramaNode(Clone)#2") != null && Find("CampaignBannerNode(Clone)") != null), Log.ToString());
	}

	// Opens the first drama's story list.
	public static void ToList() {
		ToTop();
		Click("DramaNode(Clone)", "TappedThis");
		Assert.True(Until(() => Find("voice_2_4") != null));
	}

	public static bool Until(Func<bool> condition, double seconds = 10) {
		DateTime end = DateTime.Now.AddSeconds(seconds);
		// This runs a frame about every 2 ms, and the final check decides the result, so a
		// condition met on the last frame still counts; Until(() => false, s) is a plain wait of s
		// seconds of frames.
		while (!condition() && DateTime.Now < end) {
			Engine.RunFrame();
			Thread.Sleep(2);
		}
		return condition();
	}

	public static void Tap() {
		Engine.Tap();
		Engine.RunFrame();
	}

	public static GameObject Find(string name) { return Commands.Find(name); }
	public static void Click(string name, string method, string arg = null) { Commands.Click(name, method, arg); }
	public static string Text(string name) { return Find(name).GetComponent<Text>().text; }
	public static AudioSource Audio(string name) { return Find(name).GetComponent<AudioSource>(); }

	public static JsonNode Post(string api, params string[] fields) {
		// Each field is split at its first '=', so a value may contain '=', while a field with no
		// '=' throws on kv[1].
		FormUrlEncodedContent form = new FormUrlEncodedContent(fields.Select(f => f.Split('=', 2)).Select(kv => new KeyValuePair<string, string>(kv[0], kv[1])));
		return JsonNode.Parse(http.PostAsync(Server + "/api/1.0/" + api, form).Result.Content.ReadAsStringAsync().Result);
	}

	public static string Purchased(string situationId) {
		JsonNode dramas = Post("t_drama.php", "uuid=" + Me.instance.getUuId());
		// First throws when no drama lists the situation.
		return (string)dramas.AsArray().SelectMany(d => d["situations"].AsArray()).First(s => (string)s["situation_id"] == situationId)["is_purchased"];
	}
}
