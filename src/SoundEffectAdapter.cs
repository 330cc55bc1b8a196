/*
 * Forwards OK and cancel sounds to the shared SoundEffectPlayer singleton.
 */
using UnityEngine;

public class SoundEffectAdapter : MonoBehaviour {
    public void PlayOk() {
		SoundEffectPlayer.Instance.PlayOk ();
	}

	public void PlayCancel() {
		SoundEffectPlayer.Instance.PlayCancel ();
	}
}
