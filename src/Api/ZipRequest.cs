/*
 * Fetches a named zip from the AppConfig resource URL into a cache folder that mirrors the URL
 * path, and skips the download when the file is already there. In both cases the callback gets the
 * file path and its folder. A download error gives false and nulls, and getProgress exposes the
 * download fraction while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace Api {
	public class ZipRequest : MonoBehaviour {

		/**
       * コールバック
       */
		public delegate void CallBack(bool isSuccess,string savedPath,string  savedPathDir);
		private float progress;

		void Awake()
		{
			if (AppUtil.ImageDataPool == null) AppUtil.ImageDataPool = new Dictionary<string, Sprite>();
		}

		public  void SaveZipFile (string zipName , CallBack callback) {
			StartCoroutine (SaveZipProgress (AppConfig.API_RES_ASSETE_URL, zipName, callback));
		}

		public float getProgress () {
			return progress;
		}

		private IEnumerator SaveZipProgress(string url, string zipName, CallBack callback) {

			bool isSaved = false;

			string[] dir = url.Split ("/" [ 0 ]);
			string savePath = Application.temporaryCachePath + "/";
			for (int i = 0 ; i < dir.Length ; i ++) {
				// Starts at index 4: from segments "scheme:", "", host, "p1", "p2", "" only "p2"
				// becomes a folder. Empty segments are skipped, and each level is created if
				// missing.
				if (i >= 4 && dir [i].CompareTo (string.Empty) != 0) {
					savePath = savePath + "/" + dir [i];

					if (!Directory.Exists (savePath)) {
						Directory.CreateDirectory (savePath);
					}
				}
			}
			string path = string.Format("{0}/{1}", savePath  ,  zipName);
			string uri = url;
			if (File.Exists (path)) {
				isSaved = true;
				uri = "file://" + savePath + "/";
				callback.Invoke (true, path, savePath );

			} else {

				Debug.Log ("SAVED ZIP PATH :: " + path );
				using (WWW www = new WWW(uri + zipName)) {

					while(!www.isDone) {
						progress = www.progress;
						yield return null;
					}

					yield return www;

					if(www.error == null) {

						if (!isSaved) {
							File.WriteAllBytes(path, www.bytes );
						}
						callback.Invoke (true, path , savePath );

					} else {
						Debug.Log("wwwErr: " + www.error + " -- " + www.url);
						callback.Invoke(false , null , null );
					}
				}
			}
		}
	}
}
