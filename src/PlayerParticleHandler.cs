/*
 * Plays the player's particle and sound feedback. LateUpdate keeps wake emission on while the body
 * is below yThreshold and bursts a dive splash when a dive crosses it. Message handlers emit
 * bursts and play clips for turns, pickups, damage, death and landing. isDead freezes the
 * per-frame logic from DoDead until DoStopGame.
 */
using UnityEngine;
using System.Collections;

public class PlayerParticleHandler : InputReciever {
	
	public float yThreshold = 0.2f;
	
	
	public ParticleSystem idleSystem;
	public ParticleSystem idle2System;
	public AudioSource idleSource;
	public float idleEmitRate = 25.0f;
	public float idle2EmitRate = 25.0f;
	
	public ParticleSystem diveSystem;
	public AudioSource diveSource;
	public AudioSource jumpLandingSource;
	public int diveEmission = 15;
	
	public ParticleSystem generalPickupSystem;
	public AudioSource magnetSource;
	public AudioSource stopSignSource;
	public int generalPickupEmission = 15;
	
	public ParticleSystem scorePickupSystem;
	public AudioSource goldAudioSource;
	public AudioSource silverAudioSource;
	public int scorePickupEmission = 15;
	public float goldThreshold = 25.0f;			// how many points counts as a gold point pickup?
	
	public ParticleSystem damageParticleSystem;
	public AudioSource damageSource;
	public int damageEmission = 15;
	
	public GameObject deathEffect;
	public AudioSource deathSource;
	
	public GameObject turnLeftEffect;
	public GameObject turnRightEffect;
	public AudioSource turnSource;
	public float turnTime = 2.0f;
	
	
	
	public PlayerJumping playerJumping;
	
	Transform ownTransform;
	
	bool isDead;
	
	float lastY;
	
	void Awake() {
		// Turn effects start hidden; TurnRoutine shows them only for turnTime seconds.
		turnLeftEffect.SetActiveRecursively(false);
		turnRightEffect.SetActiveRecursively(false);
		
		ownTransform = transform;
	}
	
	void LateUpdate () {
		if(isDead)
			return;
		float currentY = ownTransform.position.y;
		
		if(currentY < yThreshold) {
			idleSystem.emissionRate = idleEmitRate;
			idle2System.emissionRate = idle2EmitRate;
		}
		else {
			idleSystem.emissionRate = 0.0f;
			idle2System.emissionRate = 0.0f;
		}
		
		if(buttonIsPressed && playerJumping != null && playerJumping.canDive) {
			// The splash fires only on the frame y crosses from at or above yThreshold to below
			// it, so holding a dive underwater does not repeat it.
			if(currentY < yThreshold && lastY >= yThreshold) {
				diveSystem.Emit(diveEmission);
				// Skipping Play while the clip is running keeps a quick second splash from
				// restarting the sound.
				if(!diveSource.isPlaying) {
					diveSource.Play();
				}
			}
		}
		
		// Saved for the crossing test on the next frame.
		lastY = currentY;
	}
	
	void AnimateTurn(bool isLeftTurn) {
		if(isLeftTurn) {
			StartCoroutine(TurnRoutine(turnLeftEffect));
		}
		else {
			StartCoroutine(TurnRoutine(turnRightEffect));
		}
	}
	
	IEnumerator TurnRoutine(GameObject turnObject) {
		turnSource.Play();
		turnObject.SetActiveRecursively(true);
		yield return new WaitForSeconds(turnTime);
		turnObject.SetActiveRecursively(false);
	}
	
	void DoStartGame() {
		idleSource.Play();
	}
	
	void DoStopGame() {
		// StopAllCoroutines cancels any TurnRoutine mid-wait, so both effects are hidden here
		// instead of relying on that routine.
		turnLeftEffect.SetActiveRecursively(false);
		turnRightEffect.SetActiveRecursively(false);
		idleSource.Stop();
		isDead = false;
		StopAllCoroutines();
		deathEffect.SetActiveRecursively(false);
	}
	
	void DoHurtEffect() {
		damageParticleSystem.Emit(damageEmission);
		damageSource.Play();
	}
	
	void DoDead() {
		isDead = true;
		// Emission is cut directly because LateUpdate, which normally sets it, returns early once
		// isDead is set.
		idleSystem.emissionRate = 0.0f;
		idle2System.emissionRate = 0.0f;
		idleSource.Stop();
		deathSource.Play();
		deathEffect.SetActiveRecursively(true);
		
	}
	
	void DoMagnetPickup() {
		generalPickupSystem.Emit(generalPickupEmission);
		magnetSource.Play();
	}
	
	void DoStopSignPickup() {
		generalPickupSystem.Emit(generalPickupEmission);
		stopSignSource.Play();
	}
	
	void DoAirTankPickup() {
		generalPickupSystem.Emit(generalPickupEmission);
	}
	
	void DoSpawnPickups() {
		generalPickupSystem.Emit(generalPickupEmission);
	}
	
	void DoScorePickup(float score) {
		scorePickupSystem.Emit(scorePickupEmission);
		// Only scores strictly above goldThreshold get the gold clip; a score equal to it plays
		// silver.
		if(score > goldThreshold) {
			goldAudioSource.Play();
		}
		else {
			silverAudioSource.Play();
		}
	}
	
	void DoJumpCompensationEffect() {
		// Keeps the landing clip from restarting when compensation triggers again while it is
		// still playing.
		if(!jumpLandingSource.isPlaying) {
			jumpLandingSource.Play();
		}
	}
}
