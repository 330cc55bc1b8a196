/*
 * The object survives scene loads, so every scene shows the indicator, gauge and text through
 * Loading.instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ローディング表示 (LoadingView) とダウンロードのゲージ表示 (LoadingView2)
/// </summary>
public class Loading : MonoBehaviour {

	public static Loading instance;

	public GameObject LoadingView;
	public GameObject LoadingView2;
	public Image Gauge;
	public Text GaugeText;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void ViewLoading() {
		LoadingView.SetActive(true);
	}

	public void HiddenLoading() {
		LoadingView.SetActive(false);
	}

	public void ViewLoading2() {
		LoadingView2.SetActive(true);
	}

	public void HiddenLoading2() {
		LoadingView2.SetActive(false);
	}

	/// <summary>
	/// fillAmount is clamped by Unity to 0..1, so 0.5 fills half the gauge and values outside that
	/// range show as empty or full.
	/// </summary>
	public void GaugeUpDate(float per) {
		Gauge.fillAmount = per;
	}

	public void SetText(string text) {
		GaugeText.text = text;
	}
}
