/*
 * Holds the sprite pool that is shared across scenes and wraps two Unity calls: a reachability
 * check that is true on any connection, mobile or local network, and a scene load by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// アプリ共通の処理
/// </summary>
public static class AppUtil {

	// 読み込んだ画像のプール (ResRequest, ZipRequest が作る)
	public static Dictionary<string, Sprite> ImageDataPool;

	public static bool InternetReachability() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void LoadLevel(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}
}
