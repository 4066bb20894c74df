/*
 * Steers the model's local rotation and blends its looping animation clips each frame from the
 * player's input and vertical motion. Awake gives every clip its own layer and starts the looping
 * ones together, so all later blending is done by changing weights rather than starting clips.
 * LateUpdate eases pitch, yaw and roll toward targets derived from inputVector, the body's
 * vertical speed and the dive state read from PlayerJumping. HandleAnimation then fades the jump,
 * dive and turn weights to match. Sharp turns, damage and death are driven by message handlers,
 * and SetTurning suspends the rotation logic while set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Animation))]
public class PlayerLookRotation : InputReciever {
	
	[HideInInspector]
	public float yOffset;				// Target rotation along Y axis
	public float yRotationFactor = 15.0f;
	
	// Note for the xRotation:
	//		At Idle: This angle represents going straight forward
	//		At Jump: This angle represents the height of the jump
	//			Higher velocity === more downward tilting
	public float xRotationFactor = 15.0f;
	public float xRotationOffset = 20;			// Original target angle for idle test
	public float xRotationMinClamp = -5;
	public float xRotationMaxClamp = 50;
	
	public float zRotationFactor = 15.0f;
	public float xRotationSpeed = 1.0f;
	public float xDiveSpeed = 8.0f;
	public float yRotationSpeed = 1;
	public float zRotationSpeed = 1;
	
	public float animationLerpWeightSpeed = 3.0f;
	public float sharpTurnAnimationLerpWeightSpeed = 10.0f;
	public float sharpTurnAnimationIntroTime = 0.5f;
	public float sharpTurnAnimationResetTime = 0.25f;
	
	public PlayerJumping playerJumping;
	public Transform referenceTransform;
	
	public AnimationClip idleAnimation;
	public AnimationClip turnLeftAnimation;
	public AnimationClip turnRightAnimation;
	public AnimationClip diveIdleAnimation;
	public AnimationClip jumpIdleAnimation;
	public AnimationClip deathAnimation;
	public AnimationClip turnSharpLeftAnimation;
	public AnimationClip turnSharpRightAnimation;
	public AnimationClip damageAnimation;
	
	public Animation targetAnimation;
	
	// cached transform for effiency
	Transform ownTransform;
	
	Rigidbody ownRigidbody;
	
	bool isTurning;
	
	bool airTankActive;
	
	void Awake() {
		ownTransform = transform;
		
		ownRigidbody = rigidbody;
		
		// In the legacy Animation system, higher layers receive blend weight first, so damage on 7
		// and death on 8 take precedence over the movement clips while they play.
		targetAnimation[idleAnimation.name].layer = 0;
		targetAnimation[turnLeftAnimation.name].layer = 1;
		targetAnimation[turnRightAnimation.name].layer = 2;
		targetAnimation[diveIdleAnimation.name].layer = 3;
		targetAnimation[jumpIdleAnimation.name].layer = 4;
		targetAnimation[turnSharpLeftAnimation.name].layer = 5;
		targetAnimation[turnSharpRightAnimation.name].layer = 6;
		targetAnimation[damageAnimation.name].layer = 7;
		targetAnimation[deathAnimation.name].layer = 8;
		
		// Playing clips on different layers does not stop the others, so all seven run at once and
		// only their weights decide what shows; damage and death stay unplayed until their
		// handlers cross-fade them.
		targetAnimation.Play(idleAnimation.name);
		targetAnimation.Play(turnLeftAnimation.name);
		targetAnimation.Play(turnRightAnimation.name);
		targetAnimation.Play(diveIdleAnimation.name);
		targetAnimation.Play(jumpIdleAnimation.name);
		targetAnimation.Play(turnSharpLeftAnimation.name);
		targetAnimation.Play(turnSharpRightAnimation.name);
		
		// Idle starts as the only visible clip, and HandleAnimation never changes its weight, so
		// it fills whatever the upper layers leave.
		targetAnimation[idleAnimation.name].weight = 1;
		targetAnimation[turnLeftAnimation.name].weight = 0;
		targetAnimation[turnRightAnimation.name].weight = 0;
		targetAnimation[diveIdleAnimation.name].weight = 0;
		targetAnimation[jumpIdleAnimation.name].weight = 0;
		targetAnimation[turnSharpLeftAnimation.name].weight = 0;
		targetAnimation[turnSharpRightAnimation.name].weight = 0;
		
		targetAnimation[idleAnimation.name].wrapMode = WrapMode.Loop;
		targetAnimation[turnLeftAnimation.name].wrapMode = WrapMode.Loop;
		targetAnimation[turnRightAnimation.name].wrapMode = WrapMode.Loop;
		targetAnimation[diveIdleAnimation.name].wrapMode = WrapMode.Loop;
		targetAnimation[jumpIdleAnimation.name].wrapMode = WrapMode.Loop;
		targetAnimation[turnSharpLeftAnimation.name].wrapMode = WrapMode.Loop;
		targetAnimation[turnSharpRightAnimation.name].wrapMode = WrapMode.Loop;
		
		// Damage plays once, while death holds its last frame until DoStopGame stops it.
		targetAnimation[damageAnimation.name].wrapMode = WrapMode.Once;
		targetAnimation[deathAnimation.name].wrapMode = WrapMode.ClampForever;
	}
	
	void LateUpdate() {
		// While a turn is in progress, the rotation and weights are left untouched.
		if(isTurning) return;
		
		// A dive needs the button held and PlayerJumping still allowing a dive; without a
		// PlayerJumping reference, only the air tank selects this branch.
		if(airTankActive || (buttonIsPressed && playerJumping != null && playerJumping.canDive)) {
			// LerpAngle takes the short way round, which matters because localEulerAngles reports
			// 0..360, so -5 degrees reads as 355. Each call closes a Time.deltaTime * speed share
			// of the gap, giving an ease-out rather than a fixed-time move.
			ownTransform.localRotation = Quaternion.Euler(
				Mathf.LerpAngle(ownTransform.localEulerAngles.x, xRotationMaxClamp, Time.deltaTime * xDiveSpeed),
				Mathf.LerpAngle(ownTransform.localEulerAngles.y, yOffset + inputVector.x * yRotationFactor , Time.deltaTime * yRotationSpeed),
				Mathf.LerpAngle(ownTransform.localEulerAngles.z, -inputVector.x * zRotationFactor , Time.deltaTime * zRotationSpeed)
				);
			HandleAnimation(true);
		}
		else {
			// Pitch follows vertical speed: with the defaults, velocity.y 0 gives 20 and falling
			// at 2 gives 50, while rising at 2 gives -10, which is clamped to -5.
			ownTransform.localRotation = Quaternion.Euler(
				Mathf.LerpAngle(ownTransform.localEulerAngles.x, Mathf.Clamp(-ownRigidbody.velocity.y * xRotationFactor + xRotationOffset, xRotationMinClamp, xRotationMaxClamp), Time.deltaTime * xRotationSpeed),
				Mathf.LerpAngle(ownTransform.localEulerAngles.y, yOffset + inputVector.x * yRotationFactor , Time.deltaTime * yRotationSpeed),
				Mathf.LerpAngle(ownTransform.localEulerAngles.z, -inputVector.x * zRotationFactor , Time.deltaTime * zRotationSpeed)
				);
			HandleAnimation(false);
		}
	}
	
	/// <summary>
	/// Public, and it also matches the SetTurning message name; a true state suspends LateUpdate
	/// entirely until it is called with false.
	/// </summary>
	public void SetTurning(bool state) {
		isTurning = state;
	}
	
	void DoStopGame() {
		// Clears the held death pose and recentres the yaw target for the next run.
		targetAnimation.Stop(deathAnimation.name);
		yOffset = 0;
	}
	
	void HandleAnimation(bool isDiving) {
		// Set jump and diveIdleAnimation
		if(!isDiving) {
			// Rising faster than 1 unit per second blends toward the jump pose and fades out the
			// turn and dive clips.
			if(ownRigidbody.velocity.y > 1.0f) {
				targetAnimation[diveIdleAnimation.name].weight = Mathf.Lerp(targetAnimation[diveIdleAnimation.name].weight, 0.0f, Time.deltaTime * animationLerpWeightSpeed);
				targetAnimation[turnLeftAnimation.name].weight = Mathf.Lerp(targetAnimation[turnLeftAnimation.name].weight, 0.0f, Time.deltaTime * animationLerpWeightSpeed);
				targetAnimation[turnRightAnimation.name].weight = Mathf.Lerp(targetAnimation[turnRightAnimation.name].weight, 0.0f, Time.deltaTime * animationLerpWeightSpeed);
				targetAnimation[jumpIdleAnimation.name].weight = Mathf.Lerp(targetAnimation[jumpIdleAnimation.name].weight, 1.0f, Time.deltaTime * animationLerpWeightSpeed);
				
			}
			else {
				targetAnimation[jumpIdleAnimation.name].weight = Mathf.Lerp(targetAnimation[jumpIdleAnimation.name].weight, 0.0f, Time.deltaTime * animationLerpWeightSpeed);
				targetAnimation[diveIdleAnimation.name].weight = Mathf.Lerp(targetAnimation[diveIdleAnimation.name].weight, 0.0f, Time.deltaTime * animationLerpWeightSpeed);
				// Turn weights track the input: an inputVector.x of -0.6 targets 0.6 on the left
				// clip and 0 on the right.
				targetAnimation[turnLeftAnimation.name].weight = Mathf.Lerp(targetAnimation[turnLeftAnimation.name].weight, Mathf.Clamp(-inputVector.x, 0.0f, 1.0f), Time.deltaTime * animationLerpWeightSpeed);
				targetAnimation[turnRightAnimation.name].weight = Mathf.Lerp(targetAnimation[turnRightAnimation.name].weight, Mathf.Clamp(inputVector.x, 0.0f, 1.0f), Time.deltaTime * animationLerpWeightSpeed);
			}
		}
		else {
			// While diving, only the jump and dive weights move; the turn weights keep whatever
			// values they had.
			targetAnimation[jumpIdleAnimation.name].weight = Mathf.Lerp(targetAnimation[jumpIdleAnimation.name].weight, 0.0f, Time.deltaTime * animationLerpWeightSpeed);
			targetAnimation[diveIdleAnimation.name].weight = Mathf.Lerp(targetAnimation[diveIdleAnimation.name].weight, 1.0f, Time.deltaTime * animationLerpWeightSpeed);
		}
	}
	
	void AnimateTurn(bool isLeftTurn) {
		StartCoroutine(TurnRoutine(isLeftTurn));
	}
	
	IEnumerator TurnRoutine(bool isLeftTurn) {
		string targetAnimationClip = isLeftTurn ? turnSharpLeftAnimation.name : turnSharpRightAnimation.name;
		
		float lerpValue = 0.0f;
		// The intro phase lasts sharpTurnAnimationIntroTime seconds; the weight eases toward 1 and
		// need not reach it before the phase ends.
		while(lerpValue < 1.0f) {
			targetAnimation[targetAnimationClip].weight = Mathf.Lerp(targetAnimation[targetAnimationClip].weight, 1.0f, Time.deltaTime * sharpTurnAnimationLerpWeightSpeed);
			lerpValue += Time.deltaTime / sharpTurnAnimationIntroTime;
			yield return null;
		}
		
		lerpValue = 0.0f;
		while(lerpValue < 1.0f) {
			// The reset phase ramps linearly from 1 to 0 over sharpTurnAnimationResetTime, so the
			// weight jumps to 1 on its first frame.
			targetAnimation[targetAnimationClip].weight = Mathf.Lerp(1.0f, 0.0f, lerpValue);
			lerpValue += Time.deltaTime / sharpTurnAnimationResetTime;
			yield return null;
		}
		
		// The last loop step leaves a small positive weight, so it is zeroed here.
		targetAnimation[targetAnimationClip].weight = 0.0f;
	}
	
	void DoDead() {
		// Death has a layer of its own, so CrossFade's default stop-same-layer mode leaves the
		// movement clips playing beneath it.
		targetAnimation.CrossFade(deathAnimation.name);
	}
	
	void DoHurtEffect() {
		// The damage clip likewise fades in over 0.2 seconds on its own layer.
		targetAnimation.CrossFade(damageAnimation.name, 0.2f);
	}
	
	/// <summary>
	/// Reached by message; the dive pose is forced for as long as this stays set.
	/// </summary>
	void ActivateAirTank() {
		airTankActive = true;
	}
	
	void DeactivateAirTank() {
		airTankActive = false;
	}
	
}
