/*
 * On enable, when no user is logged in, deactivates the whole object and its listed behaviours;
 * otherwise it enables those behaviours.
 */
using UnityEngine;

public class DisableGameObjectOnLoggedOut : MonoBehaviour {
	public Behaviour[] behavioursToDisable;

	void OnEnable () {
		if(FacebookLoginManager._user == null) {
			gameObject.SetActiveRecursively(false);
			foreach(var b in behavioursToDisable) {
				b.enabled = false;
			}
		}
		else {
			foreach(var b in behavioursToDisable) {
				b.enabled = true;
			}
		}
	}
}
