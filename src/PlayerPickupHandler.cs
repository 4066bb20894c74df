/*
 * Applies pickup effects and counts each collected pickup under a string key in BlackBox. A shared
 * powerUpActive flag lets only one of the magnet and air-tank power-ups run at a time; while it is
 * set, further magnet, air-tank and stop-sign pickups and pickup spawning are ignored. Each
 * power-up routine shows its tween object, enables the effect, waits its duration, disables the
 * effect, plays the tween back and hides the object once that finishes. DoStartGame and DoStopGame
 * return every piece to its idle state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerPickupHandler : MonoBehaviour {

	
	public PlayerMagnetHandler magnetPickupObject;

	public TweenPosition magnetTween;
	public TweenPosition airTankTween;
	public TweenPosition stopSignTween;
	
	public LevelBuilder levelBuilder;
	
	public float magnetPickupDuration = 5.0f;
	public float airTankPickupDuration = 5.0f;
	public float stopSignTweenDelay = 1.0f;
	float _goldThreshold = 25.0f;
	
	bool powerUpActive;
	
	GameObject magnetTweenGO;
	GameObject airTankTweenGO;
	GameObject stopSignTweenGO;
	
	void Awake() {
		magnetTweenGO = magnetTween.gameObject;
		airTankTweenGO = airTankTween.gameObject;
		stopSignTweenGO = stopSignTween.gameObject;
		
		stopSignTweenGO.SetActiveRecursively(false);
		airTankTweenGO.SetActiveRecursively(false);
		magnetTweenGO.SetActiveRecursively(false);
	}
	
	void DoStartGame() {
		powerUpActive = false;
		// SendMessage reaches components on this GameObject that define the method;
		// DontRequireReceiver lets the call pass when none does.
		SendMessage("DeactivateAirTank", SendMessageOptions.DontRequireReceiver);
		magnetPickupObject.enabled = false;
		
		stopSignTweenGO.SetActiveRecursively(false);
		airTankTweenGO.SetActiveRecursively(false);
		magnetTweenGO.SetActiveRecursively(false);
	}
	
	void DoMagnetPickup() {
		// Rejected pickups are not counted either, since this guard runs before
		// CollectPickupByType.
		if(powerUpActive) return;
		CollectPickupByType("MAGNET");
		StartCoroutine(MagnetRoutine());
	}
	
	IEnumerator MagnetRoutine() {
		magnetTweenGO.SetActiveRecursively(true);	
		magnetTween.Play(true);
		// StartCoroutine runs this routine up to its first yield at once, so the flag is already
		// set if a second pickup arrives in the same frame.
		powerUpActive = true;
		magnetPickupObject.enabled = true;
		yield return new WaitForSeconds(magnetPickupDuration);
		magnetPickupObject.enabled = false;
		powerUpActive = false;
		magnetTween.Play(false);
		// The object is hidden only after the reverse tween has had its full duration to play.
		yield return new WaitForSeconds(magnetTween.duration);
		magnetTweenGO.SetActiveRecursively(false);
	}
	
	void DoAirTankPickup() {
		if(powerUpActive) return;
		CollectPickupByType("SCUBA");
		StartCoroutine(AirTankRoutine());
	}
	
	IEnumerator AirTankRoutine() {
		airTankTweenGO.SetActiveRecursively(true);	
		airTankTween.Play(true);
		powerUpActive = true;
		SendMessage("ActivateAirTank", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(airTankPickupDuration);
		SendMessage("DeactivateAirTank", SendMessageOptions.DontRequireReceiver);
		// This call has no DontRequireReceiver, so Unity reports an error if nothing on this
		// GameObject handles DoAirTankInvulnerabilityTime.
		SendMessage("DoAirTankInvulnerabilityTime");
		powerUpActive = false;
		airTankTween.Play(false);
		yield return new WaitForSeconds(airTankTween.duration);
		airTankTweenGO.SetActiveRecursively(false);
	}
	
	void DoStopSignPickup() {
		if(powerUpActive) return;
		// The stop sign heals and shows its tween but never sets powerUpActive, so it does not
		// block other pickups.
		CollectPickupByType("HEALTH");
		SendMessage("DoHeal", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(StopSignRoutine());
	}
	
	IEnumerator StopSignRoutine() {
		stopSignTweenGO.SetActiveRecursively(true);	
		stopSignTween.Play(true);
		// The tween stays shown for its play-in time plus stopSignTweenDelay before it reverses.
		yield return new WaitForSeconds(stopSignTween.duration + stopSignTweenDelay);
		stopSignTween.Play(false);
		yield return new WaitForSeconds(stopSignTween.duration);
		stopSignTweenGO.SetActiveRecursively(false);
	}
	
	void DoScorePickup(float score) {
		// A score equal to _goldThreshold counts as gold.
		if(score >= _goldThreshold) {
			CollectPickupByType("GOLD");
		}
		else {
			CollectPickupByType("SILVER");
		}
		// SendMessageUpwards reaches handlers on this GameObject and on its parents.
		SendMessageUpwards("UpdateScore", score, SendMessageOptions.DontRequireReceiver);
	}
	
	void DoSpawnPickups() {
		if(powerUpActive) return;
		levelBuilder.PlacePickupChunk();
	}
	
	void DoStopGame() {
		// Routines are cut off mid-wait, so everything they would have undone is reset explicitly
		// below.
		StopAllCoroutines();
		SendMessage("DeactivateAirTank", SendMessageOptions.DontRequireReceiver);
		magnetPickupObject.enabled = false;
		
		stopSignTweenGO.SetActiveRecursively(false);
		airTankTweenGO.SetActiveRecursively(false);
		magnetTweenGO.SetActiveRecursively(false);
		
		powerUpActive = false;
	}
	
	void CollectPickupByType(string pID) {
		// Reads the stored count for the key, adds one and writes it back.
		BlackBox.Set<int>(pID, BlackBox.Get<int>(pID) + 1);
	}
}
