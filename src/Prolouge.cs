/*
 * Plays a prologue: on each enable it resets its state, loads the current drama's background
 * image, then the current situation's story lines, and shows them one by one with a typewriter
 * effect. Update adds one character per delay interval; a tap while typing shows the whole line,
 * and a tap after that moves to the next line and sets the speaker name plate. After the last line
 * it asks TopSceneController for the story scene, once. OnDisable clears the line counters so the
 * next enable starts from the first line.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  プロローグシーン
/// </summary>
public class Prolouge : MonoBehaviour {

	Api.TStoryAPI tStoryAPI;
	Api.ResRequest resR;

	public Image backGroundImage;
	public Text Story;
	public GameObject CharaNamePlate;
	public Text CharaName;

	bool isStoryDownLoad;
	/// <summary>
	/// Seconds between characters; 0.03 gives about 33 characters a second.
	/// </summary>
	float delay = 0.03f;

	public int lineNumber ;
	TStory[] arrayStory;

	bool isNextStory;
	bool isPrintStoryNow;
	bool isNextScene;

	float nextTime;
	int length ;
	int tmpLineNumber ;

	//受け取った時のモデル
	TDrama drama;
	TSituation situation;
	 
	void Awake()
	{
		Loading.instance.ViewLoading();
		tStoryAPI = gameObject.AddComponent<Api.TStoryAPI>();
		resR = gameObject.AddComponent<Api.ResRequest>();
	}

	void OnEnable () {
		// The previous story is dropped until the new one arrives.
		isStoryDownLoad = false;
		isNextStory =false;
		isNextScene = false;
		nextTime = 0;
		delay = 0.03f;
		Story.text = string.Empty;
		backGroundImage.sprite = null;

		//BGM再生
		BgmPlayer.instance.SetBGM("Top");

		Loading.instance.ViewLoading();

		//モデルの取得
		drama = TDramaManager.instance.GetCurrent();
		situation = TDramaManager.instance.GetCurrentSituation();

		resR.GetThumbnailImage("prologue/voice_"+ drama.drama_id +"_bg.png",(isSuccess,sp)=>{
			if(isSuccess){
				backGroundImage.sprite = sp;
				// The story is requested only after the background image has loaded. A failed
				// request shows the network error, as a failed image does.
				tStoryAPI.Request(situation.situation_id,(isStoryLoaded,storys_)=>{
					if(isStoryLoaded){
						arrayStory = storys_ ;
						isStoryDownLoad = true;
						Loading.instance.HiddenLoading();
					} else {
						ErrProgress();
					}
				});
			} else {
				ErrProgress();
			}
		});
	}

	void OnDisable(){
		length = 0;
		lineNumber = 0;
		tmpLineNumber = 0;
		CharaNamePlate.SetActive(false);
	}

	void ErrProgress()
	{
		PopupManager.instance.ShowNetWorkErrDialog();
	}
		
	void Update () {
		if (isStoryDownLoad) {
			if (lineNumber < arrayStory.Length) {
				if (isNextStory && !isPrintStoryNow) {
					if (Input.GetMouseButtonDown (0)) {
						isNextStory = false;
						nextStory ();
						isPrintStoryNow = false;
					}
				} else {
					if (!isNextStory) {
						typewriter ();
					}
					if (Input.GetMouseButtonDown (0)) {
						typewriterEnd ();
					}
				}
			}
		}
		// isNextScene keeps the scene change from being requested again on every later frame once
		// all lines are done.
		if (isStoryDownLoad && !isNextScene && lineNumber >= arrayStory.Length) {
			isNextScene = true;
			FindObjectOfType<TopSceneController> ().TappedStory();
		}
	}

	private void typewriter(){
		// nextTime == 0 lets the first character appear at once after a reset. A line of 5
		// characters takes 6 ticks: five add a character and the sixth sets isNextStory.
		if(Time.time > nextTime || nextTime == 0){

			if (length < arrayStory [lineNumber].words.Length) {
				length++;
			} else {
				isNextStory = true;
			}

			Story.text = arrayStory [lineNumber].words.Substring (0, length);
			nextTime = Time.time + delay;
		}
	}

	void nextStory(){
		length = 0;

		isNextStory =false;
		tmpLineNumber++;

		lineNumber = tmpLineNumber;

		if (lineNumber < arrayStory.Length) {
			//名前があったらプレート表示
			if (arrayStory [lineNumber].name.Length < 1) {
				CharaNamePlate.SetActive (false);
				CharaName.text = string.Empty;
			} else {
				CharaNamePlate.SetActive (true);
				try{
					CharaName.text = arrayStory [lineNumber].name;
				}catch {
				}
			}
		}

	}

	private void typewriterEnd(){
		isNextStory = true;
		Story.text = arrayStory [lineNumber].words;
	}

	public void tappedTopScene()
	{
		AppUtil.LoadLevel("Top");
	}

	public void tappedKabedonScene()
	{
		AppUtil.LoadLevel("KabedonScene");
	}
}
