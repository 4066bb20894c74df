/*
 * Switches player control on and off with the game. Starting enables the listed behaviours and
 * physics at once, then after introTime sends DoHeal and enables input. Stopping cancels a pending
 * intro and disables everything again. Awake leaves the player disabled.
 */
using UnityEngine;
using System.Collections;

public class PlayerGameStateHandler : MonoBehaviour 
{
	public Behaviour[] behavioursToControl;
	public float introTime = 5f;
	public InputHandler inputHandler;
	
	public Rigidbody playerRigidbody;
	public Transform playerTransform;
	public Transform playerReferenceTransform;
	
	private void Awake ()
	{
		DeactivatePlayer();
	}
	
	private IEnumerator ActivatePlayer ()
	{
		SendMessage("DoIntroHurt", SendMessageOptions.DontRequireReceiver);
		
		foreach (Behaviour b in behavioursToControl)
			b.enabled = true;
		
		playerRigidbody.isKinematic = false;
		
		yield return new WaitForSeconds(introTime);
		
		SendMessage("DoHeal", SendMessageOptions.DontRequireReceiver);
		inputHandler.enabled = true;
	}
	
	private void DeactivatePlayer ()
	{
		foreach (Behaviour b in behavioursToControl)
			b.enabled = false;
		
		inputHandler.enabled = false;
		playerRigidbody.isKinematic = true;
	}
	
	private void DoStartGame ()
	{
		StartCoroutine(ActivatePlayer());
	}
	
	private void DoStopGame ()
	{
		// Stopping the coroutine keeps a running intro from enabling input after the stop.
		StopAllCoroutines();
		DeactivatePlayer();
	}
}
