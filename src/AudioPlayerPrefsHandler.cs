/*
 * Applies the saved audio flag at startup: a missing key counts as on, and any stored value other
 * than 1 mutes.
 */
using UnityEngine;

public class AudioPlayerPrefsHandler : MonoBehaviour {
	void Awake() {
		bool audioActive = PlayerPrefs.GetInt("AudioToggle", 1) == 1;
		if(audioActive) {
			AudioListener.volume = 1f;
		}
		else {
			AudioListener.volume = 0f;
		}
	}
}
