/*
 * Re-enables every listed behaviour whenever this object is enabled.
 */
using UnityEngine;

public class DisableGameObjectOnWebPlayer : MonoBehaviour {
	public Behaviour[] behavioursToDisable;

	void OnEnable () {
		foreach(var b in behavioursToDisable) {
			b.enabled = true;
		}
	}
}
