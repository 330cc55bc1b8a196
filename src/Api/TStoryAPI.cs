/*
 * Posts the device uuid and a situation id to the story endpoint and hands the parsed TStory array
 * to the callback. The request runs as a coroutine on this component, and a network error yields
 * false and null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


namespace Api {
	public class TStoryAPI : MonoBehaviour {

		/**
		 * コールバック
		 */
		public delegate void CallBack (bool isSuccess);
		public delegate void CallBackObjects(bool isSuccess, TStory[] storys);

		public void Request(string situation_id,  CallBackObjects callback) {
			
			StartCoroutine( RequestProgress (situation_id, callback));
		}

		private IEnumerator RequestProgress (string situation_id ,CallBackObjects callback) {

			WWWForm form = new WWWForm ();
			form.AddField("uuid", Me.instance.getUuId());
			form.AddField ("situation_id", situation_id);
			Debug.Log("TStoryAPI: situation_id :: " + situation_id);
			WWW www = new WWW ("https://app-server.example/api/1.0/t_story.php", form);
			yield return www;
			if (www.error == null) {
				Debug.Log ("TStoryAPI: " + www.url);
				Debug.Log ("TStoryAPI: " + www.text);
				// The body has to be a JSON array; its entries map to TStory by field name.
				TStory[] storys = JsonMapper.ToObject<TStory[]>(www.text);
				callback.Invoke(true, storys);
			} else {
				callback.Invoke (false, null);
			}
		}
	}
}
