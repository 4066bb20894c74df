/*
 * Sets the player's horizontal speed each physics step. The speed rises linearly from
 * startVelocity to maxVelocity over timeToMaxVelocity seconds of run time and then holds there;
 * DoStartGame restarts this ramp and SetTurning pauses it.
 */
using UnityEngine;

public class PlayerZSpeedController : MonoBehaviour
{
	public float startVelocity = 10f;
	public float maxVelocity = 20f;
	public float timeToMaxVelocity = 60f;
	public float usedVelocity;
	
	private Transform ownTransform;
	private Rigidbody ownRigidbody;
	private bool isTurning;
	private float runTime;
	
	private void Awake ()
	{
		ownTransform = transform;
		ownRigidbody = rigidbody;
		usedVelocity = startVelocity;
	}
	
	public float GetVelocity ()
	{
		return usedVelocity;
	}
	
	private void FixedUpdate ()
	{
		// PlayerDirectionHandler drives the velocity while turning.
		if(isTurning)
			return;
		
		runTime += Time.deltaTime;
		// Lerp clamps past the end: with the defaults, 30 seconds of running gives 15, and
		// anything past 60 seconds stays at 20.
		usedVelocity = Mathf.Lerp(startVelocity, maxVelocity, runTime / timeToMaxVelocity);
		
		// Along the fish's own heading, laid flat on the water, so the tilt steers it.
		float yVelocity = ownRigidbody.velocity.y;
		Vector3 heading = ownTransform.forward;
		heading.y = 0f;
		Vector3 velocity = heading.normalized * usedVelocity;
		ownRigidbody.velocity = new Vector3(velocity.x, yVelocity, velocity.z);
	}
	
	private void SetTurning (bool state)
	{
		isTurning = state;
	}
	
	private void DoStartGame ()
	{
		runTime = 0f;
		usedVelocity = startVelocity;
	}
}
