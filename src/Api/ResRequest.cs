/*
 * Loads images by name as sprites, answering from the shared AppUtil.ImageDataPool when the name
 * is already there and otherwise through a coroutine that reads a copy cached on disk or downloads
 * the image and saves its bytes. Awake must run before GetThumbnailImage, since it creates the
 * pool. Each folder and file path is checked to stay under the temporary cache directory before
 * anything is created or written. A failed check reports false with a null sprite, the same as a
 * failed download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;

namespace Api{
	public class ResRequest : MonoBehaviour {
		public delegate void CallBackSprite(bool isSuccess, Sprite sp);
		public delegate void CallBackString(bool isSuccess, string str);


		void Awake(){
			if(AppUtil.ImageDataPool==null) AppUtil.ImageDataPool=new Dictionary<string,Sprite>();
		}

		public void GetThumbnailImage(string thumImageName,CallBackSprite callback){
			if(AppUtil.ImageDataPool.ContainsKey(thumImageName)){
				// A pooled hit invokes the callback at once, before GetThumbnailImage returns.
				callback.Invoke(true,AppUtil.ImageDataPool[thumImageName]);
			}else{
				StartCoroutine ( this.GetImageProgress( "https://app.example/assets/img/" , thumImageName,callback));
			}
		}

		private IEnumerator GetImageProgress(string url,string thumImageName,CallBackSprite callback) {
			//キャッシュしているか
			bool isSaved = false;
			//ディレクトリを含むパス
			string fullPath = url+thumImageName;

			//キャッシュ用
			string[] dir = fullPath.Split ("/" [0]);
			string savePath = Application.temporaryCachePath + "/";
			for(int i=0; i<dir.Length - 1; i++){
				if(i >= 4 && dir[i].CompareTo(String.Empty)!=0){
					savePath = savePath + "/" + dir [i];
					if (!IsUnderCacheDir (savePath)){
						Debug.Log ("wwwErr: invalid image path -- " + thumImageName);
						callback.Invoke(false,null);
						yield break;
					}
					// フォルダがなければ作る
					if (!Directory.Exists (savePath)){
						Directory.CreateDirectory (savePath);
					}
				}
			}
			//urlからファイル名を抽出
			string fileName = Path.GetFileName(fullPath);
			string path = string.Format("{0}/{1}", savePath, fileName);
			if (!IsUnderCacheDir (path)){
				Debug.Log ("wwwErr: invalid image path -- " + thumImageName);
				callback.Invoke(false,null);
				yield break;
			}

			//キャッシュページに同名のファイルが存在する場合
			if (File.Exists (path)) {
				isSaved=true;
				fullPath = "file://"+path;
			}
			using (WWW www = new WWW(fullPath)) {
				yield return www;
				if (www.error == null) {
					Texture2D texture = www.texture;
					//スプライト生成
					Sprite sprite = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), Vector2.one * 0.5f);
					sprite.name=thumImageName;

					//キャッシュに保存
					if(!isSaved){
						File.WriteAllBytes(path,www.bytes);
					}
					// Another request for the same name may have finished while this one waited.
					// In that case the pooled sprite wins, so callers share one instance.
					if(AppUtil.ImageDataPool.ContainsKey(thumImageName)){
						callback.Invoke(true,AppUtil.ImageDataPool[thumImageName]);
					}else{
						AppUtil.ImageDataPool.Add(thumImageName,sprite);
						callback.Invoke(true,sprite);
					}
				} else {
					Debug.Log ("wwwErr: " + www.error+" -- "+www.url);
					callback.Invoke(false,null);
				}
			}

			yield break;
		}
			

		/// <summary>
		/// Both paths go through GetFullPath so dot segments collapse. It then accepts the base
		/// itself or anything starting with the base plus a separator, so a sibling folder whose
		/// name merely begins with the cache folder's name does not match.
		/// </summary>
		private static bool IsUnderCacheDir(string path) {
			string basePath = Path.GetFullPath(Application.temporaryCachePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return fullPath == basePath || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
		}

		private IEnumerator GetTextProgress(string url,CallBackString callback) {
			using (WWW www = new WWW(url)) {
				yield return www;
				if (www.error == null) {
					callback.Invoke(true, www.text);
				} else {
					Debug.Log ("err " + www.error);
					Debug.Log ("err " + www.url);
					callback.Invoke(false,string.Empty);
				}
			}
			yield break;
		}

	}
}
