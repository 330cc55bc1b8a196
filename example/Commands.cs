// The player's commands: tap, click OBJECT METHOD [ARG] and show.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads one line of player input at a time and reports the screen as text; every lookup starts
/// from Engine.Roots() and walks children depth first, so the results follow creation order.
/// </summary>
public static class Commands {

	public static void Run(string line) {
		// A count of 4 keeps the rest of the line as the fourth word, so ARG may hold spaces:
		// "click Popup TappedOK a b" gives click, Popup, TappedOK and "a b".
		string[] words = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		switch (words[0]) {
		case "tap":
			Engine.Tap();
			break;
		case "click":
			// A click with no method name falls through to the unknown-command message.
			if (words.Length < 3) goto default;
			Click(words[1], words[2], words.Length > 3 ? words[3] : null);
			break;
		case "show":
			Console.Write(Show());
			break;
		default:
			Console.WriteLine("unknown command: " + line);
			break;
		}
	}

	// A button press: the method is called on the active object, as SendMessage does.
	public static void Click(string objectName, string method, string arg = null) {
		GameObject g = Find(objectName);
		if (g == null) {
			Console.WriteLine("no active object " + objectName);
			return;
		}
		g.SendMessage(method, arg);
	}

	// NAME#N is the Nth active object of that name.
	public static GameObject Find(string spec) {
		// "AlertView#2" gives name AlertView and n = 2; with no "#" the first match is taken, and
		// a part after "#" that is not a number makes int.Parse throw.
		string[] parts = spec.Split('#');
		int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject root in Engine.Roots()) Collect(root, parts[0], found);
		// Gives null when fewer than n active objects carry the name.
		return n <= found.Count ? found[n - 1] : null;
	}

	static void Collect(GameObject g, string name, List<GameObject> found) {
		// An inactive object hides its whole subtree, so nothing under an inactive holder such as
		// Prefabs can be clicked.
		if (!g.activeInHierarchy) return;
		if (g.name == name) found.Add(g);
		foreach (Transform t in g.transform) Collect(t.gameObject, name, found);
	}

	public static string Show() {
		StringBuilder screen = new StringBuilder("--- screen ---\n");
		foreach (GameObject root in Engine.Roots()) Show(root, string.Empty, screen);
		return screen.ToString();
	}

	static void Show(GameObject g, string path, StringBuilder screen) {
		if (!g.activeInHierarchy) return;
		// The path joins names from the root with "/", e.g. "TopSceneController/Top/DramaGrid";
		// inactive objects and their children are left out.
		path += g.name;
		screen.Append(path);
		Text text = g.GetComponent<Text>();
		if (text != null) screen.Append(" text=\"" + text.text + "\"");
		Image image = g.GetComponent<Image>();
		if (image != null) screen.Append(" image=" + (image.sprite == null ? "none" : image.sprite.name) + " fill=" + image.fillAmount);
		AudioSource audio = g.GetComponent<AudioSource>();
		if (audio != null) {
			// A one-shot clip is named only while the source is playing; otherwise the assigned
			// clip is shown.
			AudioClip clip = audio.oneShot != null && audio.isPlaying ? audio.oneShot : audio.clip;
			screen.Append(" audio=" + (clip == null ? "none" : clip.name) + " volume=" + audio.volume + (audio.isPlaying ? " playing" : " stopped"));
		}
		Animator animator = g.GetComponent<Animator>();
		if (animator != null) screen.Append(" speed=" + animator.speed);
		screen.Append('\n');
		foreach (Transform t in g.transform) Show(t.gameObject, path + "/", screen);
	}
}
