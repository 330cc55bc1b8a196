/*
 * Keeps one effect player alive across scene loads and plays one-shot or looping clips on its
 * GameObject's AudioSource, at the volume saved under the "effect" preference.
 */
using UnityEngine;

public class SoundEffectPlayer : MonoBehaviour {
	private AudioSource As;
	public static SoundEffectPlayer Instance;

	public AudioClip Ok;
	public AudioClip Cancel;

	void Awake() {
		if (Instance == null) {
			Instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        } else {
			// Later copies destroy themselves, so the first instance keeps Instance and its
			// settings.
			Destroy (gameObject);
		}
	}

	public void Init(){
		As = gameObject.GetComponent<AudioSource>();
		// A default of 0.25 is stored once, so later reads of "effect" find a value.
		if (!PlayerPrefs.HasKey("effect")) PlayerPrefs.SetFloat("effect", 0.25f);
	}

	public void PlayEffect(AudioClip clip){
		if (clip != null){
			Debug.Log ("Play Effect: " + clip);			
            // Volume is read on each play, so a changed preference applies to the next sound.
            As.volume = PlayerPrefs.GetFloat("effect");
			As.loop = false;
			As.PlayOneShot (clip);
		}
		else{
			Debug.Log ("Play Effect ERROR");
		}
	}

	public void PlayEffectLoop(AudioClip clip){
		if (clip != null){
			Debug.Log ("Play Effect Loop: " + clip);			
            As.volume = PlayerPrefs.GetFloat("effect");
            As.loop = true;
			// PlayOneShot ignores loop, so looping needs the clip assigned and Play.
			As.clip = clip;
			As.Play ();
		}
		else{
			Debug.Log ("Play Effect Loop ERROR");
		}
	}

	public void StopEffect(){
		As.Stop ();
	}

	public void PlayOk(){
		PlayEffect (Ok);
	}

	public void PlayCancel(){
		PlayEffect (Cancel);
	}
}
