/*
 * Fills one album row from a TSituation: the titles, the buy button, the thumbnail and one
 * VoiceList child under Grid for each voice. The row's Animator is held at speed 0 until the
 * thumbnail loads, then resumed after a delay that grows with the row index. Each tap handler
 * passes the stored situation on to the scene's Album, so SetData must run before a tap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


/// <summary>
///  AlbumListを管理する
/// </summary>
public class AlbumListNode : MonoBehaviour {
	
	public GameObject BuyButton;
	public GameObject Grid;
	public GameObject VoiceList;
	public Text Titile;
	public Text Title_Text;
	public Image Thum;
	public GameObject MiniLoading;

	private Api.TPaymentAPI tPaymentAPI;
	private Api.ResRequest resR;

	//受け取った時のモデル
	private TSituation situation;

	public void TappedBuy()
	{
		FindObjectOfType<Album>().TappedDetailPopUP(situation);
	}

	public void TappedStop()
	{
		FindObjectOfType<Album>().tappedAutoStop();
	}

	public void TappedAutoPlay()
	{
		Debug.Log("AlbumListNode :: TappedAutoPlay");
		FindObjectOfType<Album>().TappedAutoPlay(situation);
	}
	public void TappedSinglePlay(string bundleName)
	{
		FindObjectOfType<Album>().TappedSinglePlay(situation,bundleName);
	}

	public void SetData(int index,TSituation situation_, Api.ResRequest resR_){
		GetComponent<Animator> ().speed = 0;
		situation = situation_;
		resR = resR_;

		Titile.text = situation.title;
		Title_Text.text = situation.title_text;

		//購入チェック
		if(situation.is_purchased.Equals("1") || situation.product_id.Equals("0")){
			BuyButton.SetActive(false);
		} else {
			BuyButton.SetActive(true);
		}

		// On failure only a log line is written, so the mini loading indicator stays visible and
		// the animation stays frozen.
		resR.GetThumbnailImage("product_thum/product_thum_"+situation.situation_id+".png",(isSuccess,sp)=>{
			if(isSuccess){
				Thum.sprite = sp;
				MiniLoading.SetActive(false);
				StartCoroutine(startAnime(index));
			} else {
				Debug.Log("読み込み失敗");
			}
		});
		SetScroll();
	}

	public IEnumerator startAnime(int index)
	{
		// Index 0 starts at once; index 3 waits 0.6 seconds.
		float delay = (index ) / 5f ;
		yield return new WaitForSeconds(delay);

		GetComponent<Animator> ().speed = 1;
			
		yield return null;
	}

	void SetScroll()
	{
		foreach (Transform n in Grid.transform) {
			Destroy(n.gameObject);
		}

		for (int i = 0; i < situation.voices.Length; i++) {
			GameObject g = Instantiate (VoiceList);
			g.GetComponent<VoiceListNode> ().SetData (situation,situation.voices[i]);
			g.transform.SetParent (Grid.transform);
			g.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);
		}

	}


	// Use this for initialization
	void Start () {	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
