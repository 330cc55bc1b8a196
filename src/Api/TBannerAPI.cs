/*
 * Posts the device uuid to the banner endpoint and maps the JSON array reply into TBanner objects
 * for the callback, which gets null on any request error. RequestAll sets url before starting the
 * coroutine that reads it.
 */
using UnityEngine;
using System.Collections;
using LitJson;

namespace Api{
	public class TBannerAPI : MonoBehaviour
	{
		public delegate void CallBackObject(bool isSuccess, TBanner[] banners);

		private string url;

		//全取得
		public void RequestAll(CallBackObject callback){
			WWWForm form = new WWWForm();
			form.AddField("uuid",Me.instance.getUuId());

			url="https://app.example/api/1.0/t_banner.php";
			StartCoroutine(RequestProgress(form,callback));
		}
		//通信
		private IEnumerator RequestProgress(WWWForm form,CallBackObject callback){
			WWW www = new WWW(url,form);
			yield return www;

			if (www.error == null) {
				Debug.Log (www.text);

				TBanner[] objects=JsonMapper.ToObject<TBanner[]>(www.text);

				callback.Invoke(true,objects);
			}else{
				Debug.Log ("ERROR :: " + www.ToString() + " URL: " + www.url);
				Debug.Log ("ERROR :: " + www.error);
				callback.Invoke(false,null);
			}
			www.Dispose();
			yield break;
		}


	}
}
