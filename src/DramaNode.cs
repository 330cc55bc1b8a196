/*
 * Shows one drama banner loaded from top_banner_<drama_id>.png, frozen until the image loads and
 * then animated after index/5 seconds; a tap makes this drama current in TDramaManager and then
 * asks TopSceneController for the story list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DramaNode : MonoBehaviour {

	public GameObject MiniLoading;
	TDrama drama;//受け取った時のモデル

	public void SetData(int index,TDrama drama_ , Api.ResRequest resR){
		GetComponent<Animator> ().speed = 0;
		drama = drama_;
		resR.GetThumbnailImage("top_banner/top_banner_"+drama.drama_id+".png",(isSuccess,sp)=>{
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
		TDramaManager.instance.SetCurrent(drama);
		FindObjectOfType<TopSceneController> ().TappedStroyList ();
	}

	void Start () {	}
	
	void Update () {	}

}
