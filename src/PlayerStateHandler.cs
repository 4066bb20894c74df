/*
 * Gives the player two hits. The first DoHurt marks the player hurt and sends a hurt effect and a
 * camera shake; a second hit while still hurt kills the player and stops the game. Hits are
 * ignored while dead, during the intro, or inside the air-tank invulnerability window, and DoHeal
 * clears the hurt state.
 */
using UnityEngine;
using System.Collections;

public class PlayerStateHandler : MonoBehaviour
{
	public float airTankInvulnerabilityTime = 2f;
	
	private bool isHurt;
	private bool isDead;
	private bool isIntro;
	private bool isInvulnerable;
	
	public bool IsHurt ()
	{
		return isHurt;
	}
	
	// Sent by PlayerGameStateHandler as the intro begins; the intro ends with DoHeal.
	private void DoIntroHurt ()
	{
		isHurt = true;
		isIntro = true;
	}
	
	private void DoHeal ()
	{
		isHurt = false;
		isIntro = false;
	}
	
	private void DoAirTankInvulnerabilityTime ()
	{
		// Stopping first restarts the window, so a second pickup gives a full
		// airTankInvulnerabilityTime from now rather than ending when the first one would.
		StopCoroutine("InvulnerabilityRoutine");
		StartCoroutine("InvulnerabilityRoutine");
	}
	
	private IEnumerator InvulnerabilityRoutine ()
	{
		isInvulnerable = true;
		yield return new WaitForSeconds(airTankInvulnerabilityTime);
		isInvulnerable = false;
	}
	
	private void DoHurt ()
	{
		if(isDead || isIntro || isInvulnerable)
			return;
		
		if(!isHurt)
		{
			isHurt = true;
			SendMessage("DoHurtEffect", SendMessageOptions.DontRequireReceiver);
			transform.root.BroadcastMessage("DoCameraShake", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			isDead = true;
			transform.root.BroadcastMessage("DoDead", SendMessageOptions.DontRequireReceiver);
			SendMessageUpwards("StopGame");
		}
	}
	
	// Reset here, not on DoStartGame, which may arrive after the intro's DoIntroHurt.
	private void DoStopGame ()
	{
		StopAllCoroutines();
		isHurt = false;
		isDead = false;
		isIntro = false;
		isInvulnerable = false;
	}
}
