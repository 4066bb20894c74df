/*
 * Keeps the listed renderers hidden while the object is being enabled and shows them one frame
 * after each enable; disabling hides them again.
 */
using UnityEngine;
using System.Collections;

public class DelayRendererOnEnable : MonoBehaviour {
	
	public Renderer[] renderers;

	void Awake () {
		foreach(var r in renderers) {
			r.enabled = false;
		}
	}
	
	void OnEnable () {
		foreach(var r in renderers) {
			r.enabled = false;
		}
		StartCoroutine(DelayActivateRenderer());
	}
	
	void OnDisable() {
		foreach(var r in renderers) {
			r.enabled = false;
		}
	}
	IEnumerator DelayActivateRenderer () {
		yield return null;
		foreach(var r in renderers) {
			r.enabled = true;
		}
	}
}
