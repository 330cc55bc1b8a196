/*
 * Drives the album screen for one drama: it builds one list row per situation, shows a detail
 * popup with a free, read or buy button, runs an in-app purchase and reports it to the server, and
 * plays a situation's voice clips. Playback loads each voice's asset bundle through
 * CachingLoadAssetBundle, counts finished loads, then starts either sequential auto play or one
 * chosen clip. The clips and bundles arrays, the loaded situation id and the playing file name are
 * shared by these steps. While a clip plays, its list cell is flagged and its title scrolls, then
 * the title is restored.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Api;

public class Album : MonoBehaviour {


	TDrama drama;

	public GameObject Grid;

	public GameObject AlbumList;
	public GameObject AlbumSpace;

	/// <summary>
	/// Slot i holds the clip of voice i of the loaded situation, and bundles holds its bundle. Both
	/// are resized per situation, and a failed load leaves the clip slot null.
	/// </summary>
	public AudioClip [] clips;

	public AssetBundle [] bundles;	

	ResRequest resR;
	CachingLoadAssetBundle cachingLoadAssetBundle;

	TSituation situation;

	/// <summary>
	/// Name of the last started clip; SinglePlay compares against it, so a second tap on the
	/// playing voice only stops it.
	/// </summary>
	string nowPlayingfileName = string.Empty;
	/// <summary>
	/// Id of the situation whose bundles are loaded. An equal id skips reloading, and a failed
	/// bundle load resets it to empty so the next tap loads again.
	/// </summary>
	string nowPlayingSituationId = string.Empty;
	/// <summary>
	/// Counts finished bundle-load callbacks, failures included; checkDownLoading waits until it
	/// reaches the voice count.
	/// </summary>
	int downloaded_file;

	bool IsAutoPlay;
	string selectVoice = string.Empty;

	GameObject CurrentVoiceCell;
	
	/// <summary>
	/// Unscrolled title of the playing cell, saved by voicePlaying and written back by every stop
	/// path.
	/// </summary>
	private string tmpVoiceText = string.Empty;


	//詳細ポップアップ
	public GameObject Popup;
	public Text StoryTitile;
	public Text StoryDetail;
	public Image StoryThum;
	public GameObject FreeReadBtn;
	public GameObject ReadBtn;

	public GameObject BuyBtn;
	public Text BuyBtnText;
	public GameObject MiniLoading;

	TPaymentAPI tPaymentAPI;

	/// <summary>
	/// Reads the situation that TappedDetailPopUP stored in TDramaManager, so the popup must be
	/// opened first. The store purchase must succeed and then SendPayment must report it sent; only
	/// then does the read button replace buy and the situation get marked purchased. A failure at
	/// either stage hides the loading view and shows the same failure alert.
	/// </summary>
	public void TappedBuy()
	{
		Loading.instance.ViewLoading();
		NativeReciver nReceiver = FindObjectOfType<NativeReciver>();
		TSituation situation = TDramaManager.instance.GetCurrentSituation();
		TProduct product = nReceiver.GetProductById(situation.product_id);
		nReceiver.PurchaseByProductId(product.identity_product, (bool isSuccess, string SKU, string orderId, string signature, string receipt, string json_data) => {

			if (isSuccess) {

				tPaymentAPI.SendPayment(situation.product_id, SKU, orderId, signature, receipt, json_data, (bool isSent, PaymentStatus paymentStatus)=> {

					if (isSent) { 
						BuyBtn.SetActive(false);
						ReadBtn.SetActive(true);

						// situation情報を更新し、ロードもしなおしておく
						TDramaManager.instance.UpDateIsPurchased(situation.situation_id);
						situation.is_purchased = "1";
						TDramaManager.instance.SetCurrentSituation(situation);

						// ロードしなおしておく
						ReLoad();

						PopupManager.instance.ShowAlert("購入完了！", "人気モデル「佐藤あかり」と本作だけのドキドキのストーリーを楽しんでね！", "OK", (bool isOk) => {
						});

						Loading.instance.HiddenLoading();

					} else {
						Loading.instance.HiddenLoading();
						PopupManager.instance.ShowAlert(string.Empty, "購入に失敗しました", "OK", (bool isOk) => {
						});
					}

				});

			} else {
				Loading.instance.HiddenLoading();
				PopupManager.instance.ShowAlert(string.Empty, "購入に失敗しました", "OK", (bool isOk) => {
				});
			}
			
		});
	}
	/// <summary>
	/// Refetches the drama and rebuilds every row so the new purchased state shows in the list.
	/// </summary>
	private void ReLoad()
	{
		drama = TDramaManager.instance.GetCurrent ();
		SetScroll ();
	}

	
	public void TappedCloseDetailPopUP() {
		Popup.SetActive (false);
	}

	/* 
	 * 詳細をポップアップする
	 */
	public void TappedDetailPopUP (TSituation situation) {

		Debug.Log ("TappedDetailPopUP :: is_purchased :: " + situation.is_purchased);
		TDramaManager.instance.SetCurrentSituation (situation);
		MiniLoading.SetActive (true);
		StoryThum.sprite = null;
		Popup.SetActive (true);
		StoryTitile.text = situation.title;
		StoryDetail.text = situation.description;

		FreeReadBtn.SetActive (false);
		ReadBtn.SetActive (false);
		BuyBtn.SetActive (false);

		// Exactly one button ends up visible. Product id "0" means free, is_purchased "1" means
		// bought, and anything else shows the buy button labelled with the product price; both
		// flags are compared as strings.
		if (situation.product_id.Equals ("0")) {
			FreeReadBtn.SetActive (true);
		} else if (situation.is_purchased.Equals("1")) {
			ReadBtn.SetActive (true);
		} else {
			NativeReciver nReceiver = FindObjectOfType<NativeReciver>();
			TProduct product = nReceiver.GetProductById (situation.product_id);
			BuyBtnText.text = product.price + "円で購入";
			BuyBtn.SetActive (true);
		}
		

		// Loads asynchronously; MiniLoading stays visible when the load fails.
		resR.GetThumbnailImage("product_thum_big/product_thum_big_" + situation.situation_id + ".png", (bool isSuccess,Sprite  sp) => {
			if (isSuccess) {
				StoryThum.sprite = sp;
				MiniLoading.SetActive (false);
			}else{
				Debug.Log("読み込み失敗");
			}
		});
	}

	/**
	 * 何も残っていなかったら正常終了しておわる
	 */
	public void tappedAutoStop () {

		Debug.Log ("MemorialScene tappedAutoStop");

		// Restores the scrolled title here, because stopping voicePlaying below keeps its own
		// restore step from running.
		if (gameObject.GetComponent<AudioSource >().isPlaying) {

			CurrentVoiceCell.transform.FindChild ("Titile").GetComponent<Text> ().text = tmpVoiceText;
			CurrentVoiceCell.GetComponent<VoiceListNode> ().IsPlay (false);
			gameObject.GetComponent<AudioSource >().Stop ();
		}

		// Stopping by name reaches only coroutines started with a string, which is how all three
		// are started in this class.
		StopCoroutine ("voicePlayingText");
		StopCoroutine ("voiceAutoPlaying");
		StopCoroutine ("voicePlaying");

	}

	/// <summary>
	/// Ignored while audio plays, and for a situation that is neither free nor purchased.
	/// </summary>
	public void TappedAutoPlay (TSituation situation_) {

		if (!gameObject.GetComponent<AudioSource >().isPlaying) {
			if (situation_.is_purchased.Equals ("1") || situation_.product_id.Equals ("0")) {
				IsAutoPlay = true;
				SetCurrentSituation (situation_);
			} else {
				// ここには来ない
			}
		}
	}
	/**
	 * 自動で単体再生
	 */
	public void TappedSinglePlay (TSituation situation_, string selectVoice_) {
		selectVoice = selectVoice_;
		IsAutoPlay = false;
		SetCurrentSituation (situation_);
	}
	/// <summary>
	/// When a different situation was loaded, its bundles are unloaded together with their assets
	/// before the arrays are resized to the new voice count. For the same situation the bundles are
	/// kept and DownLoadVoices skips loading. Array.Resize keeps existing entries and fills new
	/// slots with null.
	/// </summary>
	private void SetCurrentSituation (TSituation situation_) {

		if (situation != null && !nowPlayingSituationId.Equals (situation_.situation_id)) {

			for (int i = 0; i < situation.voices.Length ; i++) {
				if (bundles [i] != null) {
					bundles [i].Unload (true);
				}
			}
		}
		// セットしたらロード
		situation = situation_;
		Array.Resize(ref clips, situation.voices.Length);
		Array.Resize(ref bundles, situation.voices.Length);
		DownLoadVoices ();
	}

	private void DownLoadVoices () {

		downloaded_file = 0;
		Loading.instance.ViewLoading ();

		if (!nowPlayingSituationId.Equals (situation.situation_id)) {

			for (int i = 0; i < situation.voices.Length; i++) {
				// Copy of i so that each callback writes its own slot; a lambda capturing i itself
				// would see the value left after the loop.
				int index = i;
				cachingLoadAssetBundle.LoadAssetBundle(situation.voices[i].assete_bundle,2, (bool isSuccess, AssetBundle bundle) => {
					
					Debug.Log("ASSETBUNDLE LOADED!! :: " + situation.voices[index].assete_bundle);

					// The asset name equals the bundle name. A failed load leaves both slots null,
					// shows the network error and clears nowPlayingSituationId so that the next tap
					// loads again.
					clips[index] = isSuccess ? bundle.LoadAsset<AudioClip>(situation.voices[index].assete_bundle) : null;
					bundles[index] = bundle;
					if (!isSuccess) {
						nowPlayingSituationId = string.Empty;
						PopupManager.instance.ShowNetWorkErrDialog ();
					}

					downloaded_file++;
				});
			}
		} else {
			// Same situation: counts every file as done so checkDownLoading ends at once.
			downloaded_file = situation.voices.Length;
		}
		nowPlayingSituationId = situation.situation_id;
		
		StartCoroutine ("checkDownLoading");

	}

	/// <summary>
	/// Polls once a frame until every voice has reported; with 3 voices it waits for
	/// downloaded_file to reach 3. It then hides the loading view and starts sequential play or the
	/// single chosen voice, depending on IsAutoPlay.
	/// </summary>
	public IEnumerator checkDownLoading () {

		while (situation.voices.Length > downloaded_file) {
			yield return null;
		}
		Debug.Log ("COMPLATE checkDownLoading");
		Loading.instance.HiddenLoading ();

		if (IsAutoPlay) {
			StartCoroutine ("voiceAutoPlaying");
		} else {
			StartCoroutine ("SinglePlay", selectVoice);
		}
	}

	/**
 * 順番に喋る
 */
	public IEnumerator voiceAutoPlaying () {

		Debug.Log ("MemorialScene voiceAutoPlaying");


		// Plays the voices in array order, each after the previous clip stops. A voice whose clip
		// failed to load starts nothing, so isPlaying is false at once and the loop moves on
		// within the same frame.
		for (int i = 0; i < situation.voices.Length; i++) {
			SinglePlay (situation.voices [i].assete_bundle);

			while (gameObject.GetComponent<AudioSource >().isPlaying) {
				yield return null;
			}
		}

		yield return null;
	}

	/**
	 * 単体再生
	 */
	public void SinglePlay (string fileName) {
		Debug.Log ("MemorialScene SinglePlay");
		if (gameObject.GetComponent<AudioSource >().isPlaying) {

			gameObject.GetComponent<AudioSource >().Stop ();
			CurrentVoiceCell.GetComponent<VoiceListNode> ().IsPlay (false);
			CurrentVoiceCell.transform.FindChild ("Titile").GetComponent<Text> ().text = tmpVoiceText;
			StopCoroutine ("voicePlaying");
			StopCoroutine ("voiceAutoPlaying");

			StopCoroutine ("voicePlayingText");
		
		} else {
			nowPlayingfileName = string.Empty;
		}

		if (!nowPlayingfileName.Equals (fileName)  ) {
			if (CurrentVoiceCell != null ) {
				CurrentVoiceCell.GetComponent<VoiceListNode> ().IsPlay (false);
				CurrentVoiceCell.transform.FindChild ("Titile").GetComponent<Text> ().text = tmpVoiceText;
			}
			nowPlayingfileName = fileName;

			for (int i = 0; i < clips.Length; i++) {
				// Clips are matched by name, which equals the bundle name they were loaded with;
				// null slots from failed loads are skipped.
				if (clips [i] != null && clips [i].name.Equals (fileName)) {
					gameObject.GetComponent<AudioSource > ().clip = clips [i];
					gameObject.GetComponent<AudioSource >().volume = 1f;
					gameObject.GetComponent<AudioSource > ().Play ();

					// The list cell has to be a GameObject named exactly like the clip.
					GameObject cell = GameObject.Find (fileName);
					cell.GetComponent<VoiceListNode> ().IsPlay (true);
					StartCoroutine ("voicePlaying", cell);
					break;
				}
			}
		}
	}

	public IEnumerator voicePlaying ( GameObject cell) {
		// The started coroutine runs to its first yield now, and Substring(0) is the whole title,
		// so the text saved next is unscrolled.
		StartCoroutine ("voicePlayingText", cell);
		Text voiceText = cell.transform.FindChild ("Titile").GetComponent<Text> ();
		tmpVoiceText = voiceText.text;
		
		while (gameObject.GetComponent<AudioSource >().isPlaying) {
			yield return null;
		}

		cell.GetComponent<VoiceListNode> ().IsPlay (false);
		StopCoroutine ("voicePlayingText");
		voiceText.text = tmpVoiceText;
		yield return null;

	}

	/// <summary>
	/// Scrolls the title by dropping one leading character every 0.2 s, so "ABC" shows "ABC", "BC",
	/// "C" and then starts over while audio plays. It also records the cell that the stop paths
	/// use. The local tmpVoiceText hides the field of the same name.
	/// </summary>
	public IEnumerator voicePlayingText ( GameObject cell) {

		CurrentVoiceCell = cell;

		Text voiceText = cell.transform.FindChild ("Titile").GetComponent<Text> ();
		string tmpVoiceText = voiceText.text;
		while (gameObject.GetComponent<AudioSource >().isPlaying) {

			for (int i = 0; i < tmpVoiceText.Length; i++) {
				voiceText.text = tmpVoiceText.Substring (i);
				yield return new WaitForSeconds (0.2f);
			}
			yield return null;
		}
		yield return null;
	}

	void OnEnable()
	{
		BgmPlayer.instance.SetBGM ("Top");

		drama = TDramaManager.instance.GetCurrent ();

		SetScroll ();


	}

	private void SetScroll () {
		
		// Clears the rows of the previous build; Destroy takes effect at the end of the frame.
		foreach (Transform t in Grid.transform) {
			Destroy (t.gameObject);
		}

		// Each situation gets a spacer followed by its row. Scale is reset after SetParent, which
		// keeps world scale and can therefore change local scale.
		for (int i = 0; i < drama.situations.Length ; i++) {

			GameObject space = Instantiate (AlbumSpace);
			space.transform.SetParent(Grid.transform);
			space.GetComponent<RectTransform>().localScale = new Vector3 (1 , 1 , 1);

			GameObject gameObj = Instantiate (AlbumList);
			gameObj.GetComponent<AlbumListNode> ().SetData (i, drama.situations [i], resR);
			gameObj.transform.SetParent(Grid.transform);
			gameObj.GetComponent<RectTransform>().localScale = new Vector3 (1 , 1 , 1);
		}
	}
	
	
	/// <summary>
	/// Unity runs Awake before OnEnable, so resR exists by the time SetScroll hands it to the rows.
	/// </summary>
	void Awake () {
		resR = gameObject.AddComponent<ResRequest> ();
		cachingLoadAssetBundle = gameObject.AddComponent<CachingLoadAssetBundle>();
		tPaymentAPI = gameObject.AddComponent<TPaymentAPI>();
	}

	void Update () {
	}

	// シーンを離れる時に、読み込んだバンドルを解放
	void OnDestroy () {
		if (situation != null) {
			// Uses the voice count of the last loaded situation, which matches the arrays' length
			// after the resize.
			for (int i = 0; i < situation.voices.Length; i++) {
				if (bundles [i] != null) {
					bundles [i].Unload (true);
				}
			}
		}
	}
}
