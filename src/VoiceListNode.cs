/*
 * One row of a voice list: SetData keeps the situation and voice, renames the object to the
 * voice's bundle name and shows its words; a tap hands both to the active Album to play, and
 * IsPlay shows or hides the play mark.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボイス一覧の1行。オブジェクト名はアセットバンドル名 (Album が名前で探す)。
/// </summary>
public class VoiceListNode : MonoBehaviour {

	public Text Titile;
	public GameObject PlayMark;

	//受け取った時のモデル
	TSituation situation;
	TProductVoice voice;

	public void SetData(TSituation situation_, TProductVoice voice_) {
		situation = situation_;
		voice = voice_;
		gameObject.name = voice.assete_bundle;
		Titile.text = voice.words;
	}

	public void IsPlay(bool isPlay) {
		PlayMark.SetActive(isPlay);
	}

	public void TappedThis() {
		FindObjectOfType<Album>().TappedSinglePlay(situation, voice.assete_bundle);
	}
}
