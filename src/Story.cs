/*
 * Plays one drama situation as a series of voiced lines. When the view is enabled it requests one
 * still image and one audio asset bundle per voice, and shows a loading gauge until every request
 * has reported back, whether it succeeded or failed. It then steps through the voices on each
 * screen tap. The clips, sprites and bundles arrays share one slot per voice, are sized in
 * OnEnable and are emptied in OnDisable. After the last voice, tappedScreen picks a follow-up
 * situation from TDramaManager, makes it current and shows a finish popup with a thumbnail.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Api;

/// <summary>
/// Needs an AudioSource on the same GameObject. It is fetched with GetComponent at each use rather
/// than cached.
/// </summary>
public class Story : MonoBehaviour {

	/// <summary>
	/// Static, so every Story instance shares it. In this class it is assigned in OnEnable, and
	/// OnDisable and the end-of-story lookup read it. Choosing a follow-up situation changes
	/// TDramaManager's current situation, not this field.
	/// </summary>
	public static TSituation situation;
	/// <summary>
	/// Added in Awake. It serves both the per-voice stills and the finish-popup thumbnails, and
	/// reports each result through a callback.
	/// </summary>
	private ResRequest resR;
	public Image backGroundImage;
	public Text StoryText;
	/// <summary>
	/// FreeFinishPopUp is shown after a situation with product_id "0" ends. FreeFinishPopUp2 is
	/// shown after any other product_id that tappedScreen handles.
	/// </summary>
	public GameObject FreeFinishPopUp;
	public GameObject FreeFinishPopUp2;
	public GameObject FreeFinishPopUp3;
	public GameObject FreeFinishPopUp4;
	/// <summary>
	/// Every finish branch clears StoryThum, but only the product_id "0" branch loads a sprite into
	/// it. The purchased branches load theirs into StoryThum2.
	/// </summary>
	public Image StoryThum;
	public Image StoryThum2;
	/// <summary>
	/// Each is hidden only when its thumbnail loads successfully. After a failure it keeps its
	/// current state.
	/// </summary>
	public GameObject MiniLoading;
	public GameObject MiniLoading2;
	
	/// <summary>
	/// Whether TextArea is active decides what a tap does in tappedScreen. While it is inactive, a
	/// tap only shows it again.
	/// </summary>
	public GameObject TextArea;
	public GameObject CloseButton;
	public GameObject CommonButton;
	private bool isStoryDownLoad = false;

	private CachingLoadAssetBundle cachingLoadAssetBundle;

	// 次のボイスを読み込むための配列
	public AudioClip[] clips;
	/// <summary>
	/// Indexed by voice position, like clips and bundles. A slot whose load failed stays null.
	/// </summary>
	public Sprite[] sprites;
	public AssetBundle[] bundles;
	/// <summary>
	/// Index of the next voice that tappedScreen will play, not the one now playing. It is
	/// incremented right after a voice starts.
	/// </summary>
	int current_voice_num = 0;

	// 読み込んだファイルカウントする変数
	int downloaded_file = 0;
	/// <summary>
	/// Counts finished still requests, successful or not. checkDownLoading compares it with the
	/// voice count.
	/// </summary>
	int downloaded_still_file = 0;
	/// <summary>
	/// Two downloads per voice: a still and a bundle. This is the denominator for the loading text
	/// and gauge.
	/// </summary>
	int total_download_file = 0;
	int rp;

	/// <summary>
	/// After this, the next tappedScreen call only brings the text area back instead of advancing.
	/// </summary>
	public void HideTextArea(){
		TextArea.SetActive (false);
		CloseButton.SetActive (false);
	}

	/// <summary>
	/// By the time this popup is up, tappedScreen has reset current_voice_num to 0 and this
	/// instance still holds the clips it loaded. So if the text area is showing, this tap plays the
	/// first of those voices again.
	/// </summary>
	public void ClosePopUP(){
		FreeFinishPopUp2.SetActive (false);
		tappedScreen ();
	}

	/// <summary>
	/// TappedStoryList and TappedStoryList4 close the first popup, and TappedStoryList2 and
	/// TappedStoryList3 close the second. Variants 2 and 4 call the ForPro method on
	/// TopSceneController. Only this variant checks that a TopSceneController exists before calling
	/// it.
	/// </summary>
	public void TappedStoryList(){
		FreeFinishPopUp.SetActive (false);
		if (FindObjectOfType<TopSceneController> () != null) {
			FindObjectOfType<TopSceneController> ().TappedStroyList ();
		}
	}
		


	public void TappedStoryList2(){
		FreeFinishPopUp2.SetActive (false);
		FindObjectOfType<TopSceneController> ().TappedStroyListForPro ();
	}

	public void TappedStoryList3(){
		FreeFinishPopUp2.SetActive (false);
		FindObjectOfType<TopSceneController> ().TappedStroyList ();
	}
	public void TappedStoryList4(){
		FreeFinishPopUp.SetActive (false);
		FindObjectOfType<TopSceneController> ().TappedStroyListForPro ();
	}



	// Use this for initialization
	void Awake () {
		// Unity runs Awake before the first OnEnable, so both helpers exist by the time OnEnable
		// starts the downloads.
		resR = gameObject.AddComponent<ResRequest> ();
		cachingLoadAssetBundle = gameObject.AddComponent<CachingLoadAssetBundle> ();
	}

	// 削除時
	void OnDisable () {
		Debug.Log ("OnDisable :: ");
		// Loops over the same length the arrays were resized to in OnEnable, because this class
		// does not reassign situation in between.
		for (int i = 0; i < situation.voices.Length; i++) {
			if (bundles [i] != null) {
				// Unload(true) also destroys assets loaded from the bundle, so the AudioClip taken
				// from it goes too.
				bundles [i].Unload (true);
			}
			clips [i] = null;
			sprites [i] = null;
		}
		// Asks Unity to free assets that nothing references any more, now that the slots above are
		// cleared.
		Resources.UnloadUnusedAssets ();
	}
		

	// Viewが表示状態になった時
	void OnEnable () {
		// Each enable restarts the story BGM and the loading view. checkDownLoading updates that
		// view and later hides it with HiddenLoading2.
		BgmPlayer.instance.SetBGM ("Story");
		Loading.instance.ViewLoading2 ();
		StoryText.text = string.Empty;

		Debug.Log ("Story ::::::::: OnEnable ()");
		// The current situation is read fresh on every enable. This is how a follow-up chosen by a
		// finish popup becomes what the next enable plays.
		situation = TDramaManager.instance.GetCurrentSituation ();




		// Resize keeps existing entries up to the new length, and downloads overwrite the slots as
		// they arrive. Example: 3 voices gives 3 slots in each array and a total_download_file of
		// 6.
		System.Array.Resize (ref clips, situation.voices.Length);
		System.Array.Resize (ref sprites, situation.voices.Length);
		System.Array.Resize (ref bundles, situation.voices.Length);
		// 総ダウンロード数
		total_download_file = situation.voices.Length  * 2 ;
		// 再生中のボイス番号
		current_voice_num = 0;
		// ダウンロード済みボイス数
		downloaded_file = 0;
		// ダウンロード済みの背景画像の数
		downloaded_still_file = 0;


		// Starts every still request, which in turn starts every bundle request and the polling
		// coroutine. Nothing in this chain waits for a result.
		DownLoadStillImage ();

	}

	void DownLoadStillImage () {

		// Shows 0 of the total before any callback can report.
		Loading.instance.GaugeUpDate (0);

		Loading.instance.SetText (0+"/"+total_download_file);


		for(int voice = 0; voice < situation.voices.Length; voice++){
			// A for-loop variable is shared across iterations, so the callback captures this
			// per-iteration copy. Capturing voice itself would give each callback whatever value
			// voice holds when that callback runs.
			int index = voice;
			// The path is the voice's still_file with a .png suffix under still/.
			resR.GetThumbnailImage ("still/" + situation.voices [voice].still_file + ".png", delegate(bool isSuccess, Sprite sp) {

				if (isSuccess) {
					
					if (index == 0) {
						// Voice 0's still goes straight to the background, so the screen has an
						// image before the first voice plays.
						backGroundImage.sprite = sp;
					}
					sprites [index] = sp;

				} else {
					Debug.Log ("読み込み失敗");
				}
				// A failed still is counted too, and its slot stays null. checkDownLoading waits
				// for this count to reach the voice count before it moves on.
				downloaded_still_file++;
			});

		}

		// Called right after the still requests are queued, so stills and bundles download at the
		// same time.
		DownLoadVoices ();
	}


	void DownLoadVoices() {

		for(int voice = 0; voice < situation.voices.Length; voice++){
			// Per-iteration copy for the callback, for the same reason as in DownLoadStillImage.
			int index = voice;
			// The callback fills its slot with no regard for order. downloaded_file counts
			// arrivals, failures included, not positions.
			cachingLoadAssetBundle.LoadAssetBundle (situation.voices [voice].assete_bundle, 2, delegate(bool isSuccess, AssetBundle bundle) {
				// The clip inside each bundle is loaded under the same name as the bundle itself.
				// A failed load leaves both slots null and shows the network error.
				clips [index] = isSuccess ? bundle.LoadAsset<AudioClip> (situation.voices [index].assete_bundle) : null;
				// Stored even after a failed load so OnDisable handles every slot. OnDisable
				// checks for null before calling Unload.
				bundles [index] = bundle;
				if (!isSuccess) {
					// Called once for each failed bundle.
					ErrProgress ();
				}
				downloaded_file++;
			});
		}



		// Started by name. It takes over from here and polls the two counters every frame.
		StartCoroutine ("checkDownLoading");
	}


	/// <summary>
	/// Waits first for all stills and then for all bundles, yielding one frame per pass. Both loops
	/// display the combined count, so the gauge keeps moving whichever kind arrives first. There is
	/// no timeout: it yields until both counters reach the voice count.
	/// </summary>
	public IEnumerator checkDownLoading() {
		var downloaded = 0;
		var per = 0f;

		// Example: with 3 voices, 2 stills and 1 bundle reported, the text is 3/6 and the gauge
		// 0.5.
		while (situation.voices.Length  > downloaded_still_file) {
			downloaded = downloaded_still_file + downloaded_file;
			Loading.instance.SetText (downloaded + "/" + total_download_file);
			// The cast makes the division fractional. Integer division would show 0 until
			// everything is done.
			per = (float)downloaded / total_download_file;
			Loading.instance.GaugeUpDate (per);
			yield return null;
		}

		// Stills are done by now, but bundles may still be arriving. With zero voices both loops
		// are skipped and the method finishes at once.
		while (situation.voices.Length > downloaded_file) {
			downloaded = downloaded_still_file + downloaded_file;
			Loading.instance.SetText (downloaded + "/" + total_download_file);
			per = (float)downloaded / total_download_file;
			Loading.instance.GaugeUpDate (per);
			yield return null;
		}

		Debug.Log ("COMPLATE checkDownLoading");
		// Loading ends, then the first tap is made automatically. If TextArea is inactive, this
		// only shows it. Otherwise it plays voice 0, or, with zero voices, goes straight to the
		// end-of-story handling.
		Loading.instance.HiddenLoading2 ();

		tappedScreen ();
	}



	/// <summary>
	/// Shown through PopupManager.
	/// </summary>
	void ErrProgress() {
		PopupManager.instance.ShowNetWorkErrDialog ();
	}

	// Update is called once per frame
	void Update () {
		if (gameObject.GetComponent<AudioSource>().isPlaying) {
			// 再生中
		}
	}




	// 画面タップ
	public void tappedScreen() {

		// Each tap takes one of three paths: show the hidden text area, cut the playing voice
		// short, or advance. isShowPop is local, so it only stops playback within the call that
		// opened a finish popup.
		var isShowPop = false;
		if (!TextArea.activeInHierarchy) {
			TextArea.SetActive (true);
			CloseButton.SetActive (true);
		} else if (gameObject.GetComponent<AudioSource> ().isPlaying) {
			// isPlaying becomes false after Stop, so the recursive call takes the advance branch.
			// One tap therefore skips the rest of the current line and starts the next.
			gameObject.GetComponent<AudioSource> ().Stop ();
			StopCoroutine ("TypeWriter");
			tappedScreen ();
		} else {

			// clips.Length equals the voice count, so this means every voice has played. If no
			// product_id branch below picks a follow-up, isShowPop stays false, the counter is
			// reset and voice 0 plays again.
			if (current_voice_num >= clips.Length) {

				//無料作品ドラマ一巻を見終わった時の処理
				if (situation.product_id.Equals ("0")) {
					// Scans every drama's situations in array order and takes the first whose
					// numeric situation_id is greater than the current one. Example: current id 7
					// with ids 3, 8, 9 in that order picks 8; with the order 9, 8 it picks 9.
					// int.Parse throws FormatException for an id that is not a whole number.
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								// Cleared so the old thumbnail does not show while the new one
								// loads.
								StoryThum.sprite = null;


								FreeFinishPopUp.SetActive (true);

								//スイッチとかでストーリーリストに行ったときにポップアップ表示しないようにする
								PlayerPrefs.SetInt ("FreeFinishPop", 1);

								// The next OnEnable reads this. The static situation field here
								// still holds the finished situation, so this instance's arrays
								// stay consistent until OnDisable.
								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								// The free branch names the thumbnail after the chosen situation's
								// id. The purchased branches each load a fixed file per
								// product_id.
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_"
								+ tDramas [i].situations [j].situation_id + ".png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										StoryThum.sprite = sp;
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										MiniLoading.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// The free branch stores 0 under situation and leaves CommonButton
								// as it was.
								PlayerPrefs.SetInt ("situation", 0);
								// goto leaves both loops at the first match, which a break could
								// not do. It also skips every later product_id check.
								goto loopout;
							}

						}
					}
				}
				//購入作品ドラマ１巻を見終わった時の処理
				if (situation.product_id.Equals ("1")) {
					// Same search as the free branch. This branch shows FreeFinishPopUp2 instead,
					// loads a fixed thumbnail into StoryThum2 and also sets CommonButton and the
					// situation preference. The branches for product_ids 2 to 21 repeat it with
					// their own thumbnail file.
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								// FreeFinishPopUp2 is set to 1 in every purchased branch, while
								// the free branch sets FreeFinishPop instead.
								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_2.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// This branch shows CommonButton and stores 0 under situation.
								// Product_ids 2, 6, 10, 14, 18 and 22 instead hide CommonButton
								// and store 1.
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}				

				//購入作品ドラマ２巻を見終わった時の処理
				if (situation.product_id.Equals ("2")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_3.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// One of the branches that hide CommonButton and store 1 under
								// situation.
								CommonButton.SetActive (false);
								PlayerPrefs.SetInt ("situation", 1);
								goto loopout;
							}

						}
					}
				}		

				//購入作品ドラマ3巻を見終わった時の処理
				if (situation.product_id.Equals ("3")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_5.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}	


				//購入作品ドラマ4巻を見終わった時の処理
				if (situation.product_id.Equals ("4")) {
					// Differs from the product_id 1 branch only in its thumbnail file.
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_6.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}	


				//購入作品ドラマ5巻を見終わった時の処理
				if (situation.product_id.Equals ("5")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_7.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}	


				//購入作品ドラマ6巻を見終わった時の処理
				if (situation.product_id.Equals ("6")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_8.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// Hides CommonButton and stores 1, as the product_id 2 branch
								// does.
								CommonButton.SetActive (false);
								PlayerPrefs.SetInt ("situation", 1);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ7巻を見終わった時の処理
				if (situation.product_id.Equals ("7")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_10.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ8巻を見終わった時の処理
				if (situation.product_id.Equals ("8")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_11.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ9巻を見終わった時の処理
				if (situation.product_id.Equals ("9")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_12.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ10巻を見終わった時の処理
				if (situation.product_id.Equals ("10")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_13.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// Hides CommonButton and stores 1, as the product_id 2 branch
								// does.
								CommonButton.SetActive (false);
								PlayerPrefs.SetInt ("situation", 1);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ11巻を見終わった時の処理
				if (situation.product_id.Equals ("11")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_15.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ12巻を見終わった時の処理
				if (situation.product_id.Equals ("12")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_16.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ13巻を見終わった時の処理
				if (situation.product_id.Equals ("13")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_17.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ14巻を見終わった時の処理
				if (situation.product_id.Equals ("14")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_18.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// Hides CommonButton and stores 1, as the product_id 2 branch
								// does.
								CommonButton.SetActive (false);
								PlayerPrefs.SetInt ("situation", 1);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ15巻を見終わった時の処理
				if (situation.product_id.Equals ("15")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_20.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ16巻を見終わった時の処理
				if (situation.product_id.Equals ("16")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_21.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ17巻を見終わった時の処理
				if (situation.product_id.Equals ("17")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_22.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ18巻を見終わった時の処理
				if (situation.product_id.Equals ("18")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_23.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								// Hides CommonButton and stores 1, as the product_id 2 branch
								// does.
								CommonButton.SetActive (false);
								PlayerPrefs.SetInt ("situation", 1);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ19巻を見終わった時の処理
				if (situation.product_id.Equals ("19")) {
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_25.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}	

				//購入作品ドラマ20巻を見終わった時の処理
				if (situation.product_id.Equals ("20")) {
					// Same search as product_id 1; only the thumbnail file differs.
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_26.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}

				//購入作品ドラマ21巻を見終わった時の処理
				if (situation.product_id.Equals ("21")) {
					// The last branch that searches by situation_id.
					TDrama[] tDramas = TDramaManager.instance.get ();
					for (var i = 0; i < tDramas.Length; i++) {
						for (var j = 0; j < tDramas [i].situations.Length; j++) {

							if (int.Parse (situation.situation_id) < int.Parse (tDramas [i].situations [j].situation_id)) {
								Debug.Log ("NEXT ID IS " + tDramas [i].situations [j].situation_id);
								isShowPop = true;
								StoryThum.sprite = null;


								FreeFinishPopUp2.SetActive (true);

								PlayerPrefs.SetInt ("FreeFinishPop2", 1);

								TDramaManager.instance.SetCurrentSituation (tDramas [i].situations [j]);
								resR.GetThumbnailImage ("product_thum_big/product_thum_big_27.png", delegate(bool isSuccess, Sprite sp) {
									if (isSuccess) {
										Debug.Log ("サムネイル読み込みしてる");
										Debug.Log (sp);
										StoryThum2.sprite = sp;
										MiniLoading2.SetActive (false);
									} else {

										Debug.Log ("読み込み失敗");
									}

								});
								CommonButton.SetActive (true);
								PlayerPrefs.SetInt ("situation", 0);
								goto loopout;
							}

						}
					}
				}	

				//購入作品ドラマ22巻を見終わった時の処理
				if (situation.product_id.Equals ("22")) {
					Debug.Log ("22番目のやつきてる");
					// This branch does no search and always shows the popup.
					TDrama[] tDramas = TDramaManager.instance.get ();
					isShowPop = true;
					StoryThum.sprite = null;


					FreeFinishPopUp2.SetActive (true);

					PlayerPrefs.SetInt ("FreeFinishPop2", 1);

					// Always moves to the fifth situation of the sixth drama. That needs at least
					// six dramas in TDramaManager and at least five situations in the sixth one.
					TDramaManager.instance.SetCurrentSituation (tDramas [5].situations [4]);
					resR.GetThumbnailImage ("product_thum_big/product_thum_big_28.png", delegate(bool isSuccess, Sprite sp) {
						if (isSuccess) {
							Debug.Log ("サムネイル読み込みしてる");
							Debug.Log (sp);
							StoryThum2.sprite = sp;
							MiniLoading2.SetActive (false);
						} else {

							Debug.Log ("読み込み失敗");
						}

					});
					// Hides CommonButton and stores 1, like the other branches in that group. With
					// no goto, it falls through to loopout.
					CommonButton.SetActive (false);
					PlayerPrefs.SetInt ("situation", 1);
				}	


// Every branch that chose a follow-up jumps here, and control also reaches this point when none
// did. The counter is reset in both cases.
loopout:
				;

				current_voice_num = 0;
			} 

			// Skipped on the tap that opened a finish popup, so no voice starts behind the popup.
			if (!isShowPop) {

				//シェイクする
				if (situation.voices [current_voice_num].is_shake.Equals ("1")) {
				}
				// Swaps in this voice's still. A still that failed to load leaves the background
				// empty.
				backGroundImage.sprite = sprites [current_voice_num];


				Debug.Log ("current_voice_num :: " + current_voice_num);

				// Stores 1 under the voice's asset bundle name each time that voice plays.
				PlayerPrefs.SetInt (situation.voices [current_voice_num].assete_bundle, 1);


				// A failed bundle left this slot null, so the source plays nothing but the text
				// still types.
				gameObject.GetComponent<AudioSource> ().clip = clips [current_voice_num];
				gameObject.GetComponent<AudioSource> ().volume = 1f;
				gameObject.GetComponent<AudioSource> ().Play ();
				// Text and audio start together but run independently. Only isPlaying decides
				// which branch the next tap takes.
				StartCoroutine ("TypeWriter", situation.voices [current_voice_num].words);
				// Now points at the next voice. When it reaches clips.Length, the next tap runs
				// the end-of-story branch.
				current_voice_num++;

			}

		}
	}

	/// <summary>
	/// Typing coroutine for one line. It adds one character every 0.1 s. It is started by name in
	/// tappedScreen so that StopCoroutine("TypeWriter") there can stop it, because stopping by
	/// string only reaches coroutines that were started by string.
	/// </summary>
	public IEnumerator TypeWriter(string storyText) {
		// Runs to Length inclusive, so the last step shows the whole line. Example: "abc" shows
		// "", "a", "ab" and "abc": four steps, about 0.4 s.
		for (int i = 0; i <= storyText.Length; i++) {
			StoryText.text = storyText.Substring (0, i);
			yield return new WaitForSeconds (0.1f);
		}
	}

	void ToStoryList() {

	}
}
