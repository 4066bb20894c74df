/*
 * Turns the player to a new heading when ChangePlayerDirection arrives. It waits until the player
 * is not vulnerable, then notifies the camera rig and other components. Over
 * changePlayerDirectionTime it eases the body rotation, the referenceTransform heading and the
 * velocity together. referenceTransform defines forward for movement, and PlayerLookRotation's
 * yOffset follows it.
 */
using UnityEngine;
using System.Collections;

public class PlayerDirectionHandler : MonoBehaviour 
{
	public Transform referenceTransform;
	public float xRotationSpeed = 2f;
	public float yRotationSpeed = 3f;
	public float zRotationSpeed = 4f;
	public float maxZRotation = 30f;
	public float changePlayerDirectionTime;
	public float targetXRotation;
	public PlayerTurnVulnerability playerTurnVulnerability;
	
	private Transform ownTransform;
	private Rigidbody ownRigidbody;
	private Transform cameraParent;
	private PlayerLookRotation ownPlayerLookRotation;
	private PlayerZSpeedController ownPlayerZSpeedController;
	
	private void Awake ()
	{
		cameraParent = Camera.main.transform.parent;
		ownTransform = transform;
		ownPlayerLookRotation = GetComponent<PlayerLookRotation>();
		ownPlayerZSpeedController = GetComponent<PlayerZSpeedController>();
		ownRigidbody = rigidbody;
	}
	
	private void ChangePlayerDirection (float eulerY)
	{
		StartCoroutine(ChangePlayerDirectionRoutine(eulerY));
	}
	
	private IEnumerator ChangePlayerDirectionRoutine (float eulerY)
	{
		while(playerTurnVulnerability.IsVulnerable())
			yield return null;
		
		cameraParent.SendMessage("DoTurn", eulerY);
		SendMessage("SetTurning", true);
		
		// Sampled after the turn messages are sent, and decides which speed curve the whole turn
		// uses.
		bool vulnerable = playerTurnVulnerability.IsVulnerable();
		
		float initialEulerAnglesY = referenceTransform.eulerAngles.y;
		// The reference is turned to the target heading only long enough to read its forward, then
		// restored. The body starts at half speed along that direction and keeps its vertical
		// velocity.
		referenceTransform.eulerAngles = new Vector3(0f , eulerY, 0f);
		
		float initialVelocity = ownPlayerZSpeedController.GetVelocity();
		float yVelocity = ownRigidbody.velocity.y;
		Vector3 referenceForward = referenceTransform.forward;
		
		ownRigidbody.velocity = referenceForward * initialVelocity * 0.5f;
		ownRigidbody.velocity = new Vector3(ownRigidbody.velocity.x, yVelocity, ownRigidbody.velocity.z);
		
		referenceTransform.eulerAngles = new Vector3(0f , initialEulerAnglesY, 0f);
		
		ownPlayerLookRotation.yOffset = eulerY;
		
		float lerpValue = 0f;
		
		while(lerpValue < 1)
		{
			// The sign of the shortest angle to the target sets the bank direction: z eases toward
			// -maxZRotation for a positive turn and +maxZRotation otherwise. The bank shrinks to
			// zero as lerpValue reaches 1.
			if(Mathf.DeltaAngle(initialEulerAnglesY, eulerY) > 0)
				ownTransform.localRotation = Quaternion.Euler(
					Mathf.LerpAngle(ownTransform.localEulerAngles.x, targetXRotation, Time.deltaTime * xRotationSpeed),
					Mathf.LerpAngle(ownTransform.localEulerAngles.y, eulerY, Time.deltaTime * yRotationSpeed),
					Mathf.LerpAngle(ownTransform.localEulerAngles.z, Mathf.Abs(lerpValue - 1) * -maxZRotation, Time.deltaTime * zRotationSpeed));
			else
				ownTransform.localRotation = Quaternion.Euler(
					Mathf.LerpAngle(ownTransform.localEulerAngles.x, targetXRotation, Time.deltaTime * xRotationSpeed),
					Mathf.LerpAngle(ownTransform.localEulerAngles.y, eulerY, Time.deltaTime * yRotationSpeed),
					Mathf.LerpAngle(ownTransform.localEulerAngles.z, Mathf.Abs(lerpValue - 1) * maxZRotation, Time.deltaTime * zRotationSpeed));
			
			// With changePlayerDirectionTime 0.5 at 60 frames per second, lerpValue gains about
			// 0.033 per frame, so the turn lasts about 30 frames.
			lerpValue += Time.deltaTime / changePlayerDirectionTime;
			
			float lerpedEulerY = Mathf.LerpAngle(initialEulerAnglesY, eulerY, lerpValue);
			
			referenceTransform.eulerAngles = new Vector3(0f, lerpedEulerY, 0f);
			
			ownPlayerLookRotation.yOffset = lerpedEulerY;
			
			yVelocity = ownRigidbody.velocity.y;
			
			// When vulnerable, speed along the new forward ramps from 0 to 75% of the start speed;
			// otherwise it ramps from 50% to full. Vertical velocity is kept either way.
			if(vulnerable)
				ownRigidbody.velocity = referenceForward * Mathf.Lerp(0f, initialVelocity * 0.75f, lerpValue);
			else
				ownRigidbody.velocity = referenceForward * Mathf.Lerp(initialVelocity * 0.5f, initialVelocity, lerpValue);
				
			ownRigidbody.velocity = new Vector3(ownRigidbody.velocity.x, yVelocity, ownRigidbody.velocity.z);
				
			yield return null;
		}
		
		// Ends on the exact heading and the full starting speed, whatever step the last frame
		// took.
		referenceTransform.eulerAngles = new Vector3(0f , eulerY, 0f);
		
		ownPlayerLookRotation.yOffset = eulerY;
		
		yVelocity = ownRigidbody.velocity.y;
		ownRigidbody.velocity = referenceTransform.forward * initialVelocity;
		ownRigidbody.velocity = new Vector3(ownRigidbody.velocity.x, yVelocity, ownRigidbody.velocity.z);
		
		SendMessage("SetTurning", false);
	}
	
	private void DoStopGame ()
	{
		StopAllCoroutines();
		SendMessage("SetTurning", false);
	}
	
	void DoStartGame ()
	{
		StopAllCoroutines();
		SendMessage("SetTurning", false);
	}
}
