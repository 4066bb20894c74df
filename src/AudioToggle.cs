/*
 * Shows one of two button objects for the saved audio on/off flag and flips that flag on toggle,
 * storing it in PlayerPrefs and applying it to the global listener volume. A static standard
 * volume is kept so that turning audio back on restores that level instead of full volume.
 */
using UnityEngine;
using System.Collections;

//Script is used to toggle all audio in the game, and display/handle the button used to change it
public class AudioToggle : MonoBehaviour {
	
	public GameObject audioActiveGameObject;
	public GameObject audioInactiveGameObject;
	private static float onActiveVolume = 1f;

	new void OnEnable () {
		StartCoroutine(EnableRoutine());
	}
	IEnumerator EnableRoutine() {
		// Defers the button switch by one frame after enabling.
		yield return null;
		if(PlayerPrefs.GetInt("AudioToggle", 1) == 1) {
			audioActiveGameObject.SetActiveRecursively(true);
			audioInactiveGameObject.SetActiveRecursively(false);
		}
		else {
			audioActiveGameObject.SetActiveRecursively(false);
			audioInactiveGameObject.SetActiveRecursively(true);
		}
	}
	
	void OnToggle(object e) {
		// Reads the stored flag and switches to the opposite state; any value other than 1 counts
		// as off, so a toggle then turns audio on.
		if(PlayerPrefs.GetInt("AudioToggle", 1) == 1) {
			audioActiveGameObject.SetActiveRecursively(false);
			audioInactiveGameObject.SetActiveRecursively(true);
			SetVolume(0);
		}
		else {
			audioActiveGameObject.SetActiveRecursively(true);
			audioInactiveGameObject.SetActiveRecursively(false);
			SetVolume(1);
		}
		
	}
	void SetVolume(int vol) {
		PlayerPrefs.SetInt("AudioToggle", vol);
		// Mutes on 0; otherwise it uses the standard volume, so SetStandardVolume(0.5f) followed
		// by turning audio on gives 0.5.
		AudioListener.volume = vol == 0 ? 0f : onActiveVolume;
		
	}

	public static void SetStandardVolume(float volume) {
		onActiveVolume = volume;
		// Applies at once only while audio is on; while muted, the new level takes effect on the
		// next toggle.
		if(PlayerPrefs.GetInt("AudioToggle", 1) == 1) {
			AudioListener.volume = onActiveVolume;
		}
	}
	
	public static float GetStandardVolume() {
		return onActiveVolume;
	}
}
