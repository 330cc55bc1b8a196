/*
 * One alert shared across scenes through the static instance: ShowAlert fills the three texts,
 * keeps the callback and shows the view, and TappedOK hides it and calls that callback with true.
 * A second ShowAlert before OK replaces the first callback, so only the last caller hears back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アラートの表示。OK ボタンで閉じてコールバックを呼ぶ。
/// </summary>
public class PopupManager : MonoBehaviour {

	public static PopupManager instance;

	public delegate void CallBack(bool isSuccess);

	public GameObject AlertView;
	public Text TitleText;
	public Text MessageText;
	public Text ButtonText;

	CallBack callback;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void ShowAlert(string title, string message, string button, CallBack callback_) {
		TitleText.text = title;
		MessageText.text = message;
		ButtonText.text = button;
		callback = callback_;
		AlertView.SetActive(true);
	}

	public void ShowNetWorkErrDialog() {
		ShowAlert("通信エラー", "通信環境の良い場所で再度お試しください", "OK", (bool isSuccess) => {
		});
	}

	// OKボタン
	public void TappedOK() {
		AlertView.SetActive(false);
		if (callback != null) {
			callback(true);
		}
	}
}
