/*
 * Switches between two background sprites. The incoming sprite is enabled first and the outgoing
 * one is disabled a frame later, so both show for that frame. Enabling the object resets the view
 * to the default background.
 */
using UnityEngine;
using System.Collections;

public class GUIBackgroundSwitcher : MonoBehaviour {
	
	public UISprite defaultBackground;
	public UISprite otherBackground;

	new void OnEnable () {
		ActivateDefaultBackground();
	}
	void ActivateDefaultBackground() {
		StartCoroutine(DefaultRoutine());
	}

	IEnumerator DefaultRoutine() {
		defaultBackground.enabled = true;
		yield return null;
		otherBackground.enabled = false;
	}

	void ActivateOtherBackground() {
		StartCoroutine(OtherRoutine());
	}
	IEnumerator OtherRoutine() {
		otherBackground.enabled = true;
		yield return null;
		defaultBackground.enabled = false;
	}
}
