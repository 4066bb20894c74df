/*
 * Animates a rope as a detached transform whose z scale is the rope length. ShootRopeRoutine
 * stretches it from the player to a target over shootLerpTime while thinning it, and keeps it
 * spanning the two each frame while isShooting holds. It then collapses the rope toward the target
 * over releaseLerpTime. SetTurning(false) ends the hold phase, and DoStopGame cancels the routine
 * and parks the rope.
 */
using UnityEngine;
using System.Collections;

public class PlayerRopeHandler : MonoBehaviour {
	
	public Transform ropeTransform;
	
	public float shootLerpTime = 1.0f;
	public float releaseLerpTime = 1.0f;
	
	public float minXYSize = 0.5f;
	public float maxXYSize = 1.5f;
	
	// For getting my local transform
	private Transform ownTransform;
	
	private bool isShooting;
	
	void Awake() {
		ownTransform = transform;
		// Unparenting keeps the player's own movement and scale from carrying the rope; its world
		// pose is set explicitly every frame.
		ropeTransform.parent = null;
		ResetRope();
	}
	
	void ResetRope() {
		ropeTransform.position = Vector3.zero;
		// A z scale of zero gives the parked rope zero length.
		ropeTransform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
		ropeTransform.forward = ownTransform.forward;
	}
	
	void DoShootRope(Transform targetTransform) {
		StartCoroutine(ShootRopeRoutine(targetTransform));
	}
	
	IEnumerator ShootRopeRoutine(Transform targetTransform) {
		isShooting = true;
		// Set up
		// Position to my position
		// facing towards target
		// shrink on all axis
		float lerpValue = 0.0f;
		float xyScale;
		
		while(lerpValue < 1.0f) {
			// Position and aim are recomputed each frame, so the rope follows both ends if they
			// move.
			ropeTransform.position = ownTransform.position;
			ropeTransform.rotation = Quaternion.LookRotation((targetTransform.position - ownTransform.position), Vector3.up);
			xyScale = Mathf.Lerp(maxXYSize, minXYSize, lerpValue);
			ropeTransform.localScale = new Vector3(
				xyScale,
				xyScale,
				Mathf.Lerp(0.0f, Vector3.Distance(targetTransform.position, ownTransform.position), lerpValue)
				);
			
			lerpValue += Time.deltaTime / shootLerpTime;
			yield return null;
		}
		
		// Persist until client disengages
		while(isShooting) {
			ropeTransform.position = ownTransform.position;
			ropeTransform.rotation = Quaternion.LookRotation((targetTransform.position - ownTransform.position), Vector3.up);
			ropeTransform.localScale = new Vector3(
				minXYSize,
				minXYSize,
				Vector3.Distance(targetTransform.position, ownTransform.position)
				);
			yield return null;
		}
		
		// Retract
		// Position to player
		// facing away towards us
		// grow on all axis
		lerpValue = 0.0f;
		while(lerpValue < 1.0f) {
			// The retracting rope is anchored at the target and points back at the player, so it
			// shrinks toward the target end.
			ropeTransform.position = targetTransform.position;
			ropeTransform.rotation = Quaternion.LookRotation((ownTransform.position - targetTransform.position), Vector3.up);
			xyScale = Mathf.Lerp(minXYSize, maxXYSize, lerpValue);
			ropeTransform.localScale = new Vector3(
				xyScale,
				xyScale,
				Mathf.Lerp(Vector3.Distance(targetTransform.position, ownTransform.position), 0.0f, lerpValue)
				);
			
			lerpValue += Time.deltaTime / releaseLerpTime;
			yield return null;
		}
		
		ResetRope();
	}
	
	void SetTurning(bool state) {
		// Only a false state ends the hold; true has no effect here.
		if(!state) {
			isShooting = false;
		}
	}
	
	void DoStopGame() {
		StopAllCoroutines();
		ResetRope();
	}
}
