/*
 * Drives the player's vertical motion. Holding the inherited button pushes the body down into a
 * dive, and releasing it launches a jump whose speed depends on how deep the body is. Dive time is
 * a budget in diveTimer: it drains while diving, and ResetState refills it after diveCooldown,
 * with canDive gating both. While the air tank is active, a constant downward force replaces
 * diving, and releasing the button does nothing. After a jump, JumpCompensationRoutine waits for
 * the body to fall back past the water line and then pushes against the remaining downward speed.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Buoyancy))]
public class PlayerJumping : InputReciever {
	
	public float minJumpWaterYValue;
	public float minJumpFactor = 64.0f;
	public float maxJumpFactor = 198.0f;
	public float maxJumpWaterYValue = -1.0f;
	public float verticalDrag = 0.85f;
	public float minDepthDiveForce = 64.0f;
	public float maxDepthDiveForce = 6.0f;
	public float minHeight = -5.0f;
	public float maxHeight = 6.0f;
	public float diveForceMinDepth;
	public float diveForceMaxDepth = 3.0f;
	public float diveEnergy = 3.0f;
	public float airTankPickupDiveEnergy = 30.0f;
	public float diveCooldown = 0.5f;
	public float jumpCompensationForce;
	public float mediumJumpVelocity = 24.0f;
	public float bigJumpVelocity = 36.0f;
	public AudioSource smallJumpAudioSource;
	public AudioSource mediumJumpAudioSource;
	public AudioSource bigJumpAudioSource;
	public float airTankForce = 96.0f;
	
	bool airTankActive;
	
	public bool canDive {
		get; private set;
	}
	
	float diveTimer;
	
	// cached transform for effiency
	Transform ownTransform;
	Rigidbody ownRigidbody;
	
	void Awake() {
		ownTransform = transform;
		ownRigidbody = rigidbody;
		diveTimer = diveEnergy;
		canDive = true;
	}
	
	void FixedUpdate() {
		if(airTankActive) {
			rigidbody.AddForce(-Vector3.up * airTankForce);
			return;
		}
		else if(canDive && buttonIsPressed) {
			// t is clamped to 0..1, so the force is minDepthDiveForce at or below
			// diveForceMinDepth and eases toward maxDepthDiveForce near diveForceMaxDepth; with
			// the defaults and diveForceMinDepth at 0, y = 1.5 gives t = 0.5 and a force of 35.
			float diveForce = Mathf.Lerp(minDepthDiveForce, maxDepthDiveForce, (ownTransform.position.y - diveForceMinDepth) / (diveForceMaxDepth - diveForceMinDepth));
			rigidbody.AddForce(-Vector3.up * diveForce);
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so diveTimer counts seconds of
			// held dive.
			diveTimer -= Time.deltaTime;
			if(diveTimer <= 0.0f) {
				canDive = false;
				StartCoroutine(ResetState());
			}
		}
		
		// We want the vertical drag to be constant during the jump so only use it when moving up
		if(ownTransform.position.y > 0.2f) {
			if(ownRigidbody.velocity.y > 0.0f) {
				// With the default 0.85, an upward speed of 20 becomes 17 after one step and about
				// 10.4 after four; between y 0 and 0.2 neither drag block applies.
				ownRigidbody.velocity = new Vector3(
					ownRigidbody.velocity.x,
					ownRigidbody.velocity.y * verticalDrag,
					ownRigidbody.velocity.z);
			}
		}
		
		// We need to add the vertical drag as we dive
		if(ownTransform.position.y < 0) {
			if(ownRigidbody.velocity.y < 0.0f) {
				ownRigidbody.velocity = new Vector3(
					ownRigidbody.velocity.x,
					ownRigidbody.velocity.y * verticalDrag,
					ownRigidbody.velocity.z);
			}
		}
		
	}
	
	/// <summary>
	/// Runs after the frame's physics steps and Update calls, snapping y back inside
	/// minHeight..maxHeight.
	/// </summary>
	void LateUpdate() {
		// Clamp to min height so you don't go underground
		if(ownTransform.position.y < minHeight) {
			ownTransform.position = new Vector3(ownTransform.position.x, minHeight, ownTransform.position.z);
		}
		if(ownTransform.position.y > maxHeight) {
			ownTransform.position = new Vector3(ownTransform.position.x, maxHeight, ownTransform.position.z);
		}
	}
	
	public override void ButtonRelease() {
		if(airTankActive) return;
		// Jumps only start from below minJumpWaterYValue; with it at 0 and maxJumpWaterYValue at
		// -1, y = -0.5 gives t = 0.5 and a launch speed of 131, and anything at or below -1 gets
		// the full 198.
		if(ownTransform.position.y < minJumpWaterYValue) {
			float jumpFactor = Mathf.Lerp(minJumpFactor, maxJumpFactor, (ownTransform.position.y - minJumpWaterYValue) / (maxJumpWaterYValue - minJumpWaterYValue));
			// The vertical velocity is replaced rather than added to, so the launch speed does not
			// depend on how fast the body was sinking.
			ownRigidbody.velocity = new Vector3(ownRigidbody.velocity.x, jumpFactor, ownRigidbody.velocity.z);
			PlayJumpSound(jumpFactor);
			DoJumpCompensation();
		}
		// Releasing spends the rest of the dive budget and starts the cooldown, so a dive cannot
		// resume until ResetState refills it.
		if(canDive) {
			canDive = false;
			StartCoroutine(ResetState());
		}
	}
	
	void PlayJumpSound(float yVelocity) {
		// Picks one clip by launch speed: at least bigJumpVelocity plays the big clip, at least
		// mediumJumpVelocity the medium one, anything lower the small one.
		if(yVelocity >= bigJumpVelocity) {
			bigJumpAudioSource.Play();
		}
		else if(yVelocity >= mediumJumpVelocity) {
			mediumJumpAudioSource.Play();
		}
		else {
			smallJumpAudioSource.Play();
		}
	}
	
	IEnumerator ResetState() {
		yield return new WaitForSeconds(diveCooldown);
		
		// The refill amount is chosen when the cooldown ends, so an air tank active at that moment
		// grants airTankPickupDiveEnergy.
		if(airTankActive) {
			diveTimer = airTankPickupDiveEnergy;
		}
		else {
			diveTimer = diveEnergy;
		}
		canDive = true;
	}
	
	void DoJumpCompensation() {
		// Started by name so that this StopCoroutine can cancel a routine left over from an
		// earlier jump before the new one starts.
		StopCoroutine("JumpCompensationRoutine");
		StartCoroutine("JumpCompensationRoutine");
	}
	
	IEnumerator JumpCompensationRoutine() {
		// Wait until in the air before checking for below the water
		while(ownTransform.position.y <= minJumpWaterYValue) {
			yield return null;
		}
		// Wait until below the water before checking for above the water
		while(ownTransform.position.y > minJumpWaterYValue) {
			yield return null;
		}
		
		// Cannot jump if diving
		if(canDive && buttonIsPressed) {
			
		}
		else {
			// Apply more force if the fish is still going down to negate the velocity
			if(ownRigidbody.velocity.y < 0.0f) {
				// Without DontRequireReceiver, some component on this GameObject must handle
				// DoJumpCompensationEffect.
				SendMessage("DoJumpCompensationEffect");
				// The upward force scales with downward speed: at jumpCompensationForce 2 and
				// velocity.y -5, the force is 10.
				ownRigidbody.AddForce(Vector3.up * jumpCompensationForce * -ownRigidbody.velocity.y);
			}
		}
	}
	
	/// <summary>
	/// Reached by message name; while set, FixedUpdate applies only airTankForce and ButtonRelease
	/// returns at once.
	/// </summary>
	void ActivateAirTank() {
		airTankActive = true;
	}
	
	void DeactivateAirTank() {
		airTankActive = false;
	}
	
}
