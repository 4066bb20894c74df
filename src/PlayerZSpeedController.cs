using UnityEngine;

public class PlayerZSpeedController : MonoBehaviour
{
	public Transform referenceTransform;
	public float startVelocity = 10f;
	public float maxVelocity = 20f;
	public float timeToMaxVelocity = 60f;
	public float usedVelocity;
	
	private Rigidbody ownRigidbody;
	private bool isTurning;
	private float runTime;
	
	private void Awake ()
	{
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
		usedVelocity = Mathf.Lerp(startVelocity, maxVelocity, runTime / timeToMaxVelocity);
		
		float yVelocity = ownRigidbody.velocity.y;
		Vector3 velocity = referenceTransform.forward * usedVelocity;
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
