/*
 * Shows one campaign banner whose image comes from top_banner/ plus image_url, frozen until the
 * image loads and then animated after index/5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CampaignBannerNode : MonoBehaviour {

	public GameObject MiniLoading;
	TBanner banner;

	public void SetData(int index,TBanner banner_ , Api.ResRequest resR){
		GetComponent<Animator> ().speed = 0;
		banner = banner_;
		resR.GetThumbnailImage("top_banner/"+ banner.image_url,(isSuccess,sp)=>{
			if(isSuccess){
				GetComponent<Image>().sprite = sp;
				MiniLoading.SetActive(false);
				StartCoroutine(startAnime(index));
			} else {
				Debug.Log("読み込み失敗");
			}
		});
	}

	public IEnumerator startAnime(int index)
	{
		float delay = (index ) / 5f ;
		yield return new WaitForSeconds(delay);

		GetComponent<Animator> ().speed = 1;

		yield return null;
	}
		
	public void TappedThis(){

		string uId = Me.instance.getUuId();

		Debug.Log(banner.url_android);
		Debug.Log(banner.url_android + "?" +uId);
		// The URL gets the user's UUID appended as a bare query string after "?".
		Application.OpenURL(banner.url_android + "?" +uId);
		Debug.Log(banner.url_android + "?" +uId);
	}

	void Start () {	}
	
	void Update () {	}

}
