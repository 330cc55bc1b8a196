/*
 * Plays one looping track on this object's AudioSource, chosen by clip name from the clips array;
 * a call for the track already playing leaves it running, and the static instance survives scene
 * loads.
 */
using UnityEngine;

/// <summary>
/// BGM を名前で切り替える。同じ BGM が鳴っていればそのまま続ける。
/// </summary>
public class BgmPlayer : MonoBehaviour {

	public static BgmPlayer instance;

	public AudioClip[] clips;
	private AudioSource As;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
		As = GetComponent<AudioSource>();
	}

	public void SetBGM(string bgmName) {
		if (As.isPlaying && As.clip.name.Equals(bgmName)) {
			return;
		}
		foreach (AudioClip clip in clips) {
			if (clip.name.Equals(bgmName)) {
				As.clip = clip;
				As.loop = true;
				As.Play();
			}
		}
	}
}
