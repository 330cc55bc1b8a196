/*
 * Starts a coroutine that fetches the bundle from AppConfig.API_RES_ASSETE_URL plus its name,
 * using the cached copy of that version when there is one. LoadAssetBundle returns at once; the
 * callback runs only after the request completes, with the bundle on success, or with false and
 * null after the error is logged.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ボイスのアセットバンドルをキャッシュから、なければダウンロードして読み込む
/// </summary>
public class CachingLoadAssetBundle : MonoBehaviour {

	public delegate void CallBack(bool isSuccess, AssetBundle bundle);

	public void LoadAssetBundle(string bundleName, int version, CallBack callback) {
		StartCoroutine(LoadProgress(bundleName, version, callback));
	}

	private IEnumerator LoadProgress(string bundleName, int version, CallBack callback) {
		using (WWW www = WWW.LoadFromCacheOrDownload(AppConfig.API_RES_ASSETE_URL + bundleName, version)) {
			yield return www;
			if (www.error == null) {
				callback.Invoke(true, www.assetBundle);
			} else {
				Debug.Log("wwwErr: " + www.error + " -- " + www.url);
				callback.Invoke(false, null);
			}
		}
	}
}
