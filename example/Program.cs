// The player: does Unity's part here. It builds the scene "Splash", runs frames at about 60 a
// second, and reads commands from standard input (tap, click, wait, show) until its end.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {

	public static void Main() {
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		bool ended = false;
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
			ended = true;
		}) { IsBackground = true }.Start();

		Scenes.Register();
		SceneManager.LoadScene("Splash");
		Stopwatch clock = Stopwatch.StartNew();
		double waitUntil = 0;
		while (true) {
			string command;
			while (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryDequeue(out command)) {
				string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 2 && words[0] == "wait") {
					waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
				} else {
					Commands.Run(command);
					// One tap a frame
					if (words.Length > 0 && words[0] == "tap") break;
				}
			}
			if (ended && lines.IsEmpty && clock.Elapsed.TotalSeconds >= waitUntil) break;
			Engine.RunFrame();
			Thread.Sleep(16);
		}
	}
}
