/*
 * On trigger entry, sends DoShootRope with the target transform to the entering collider.
 */
using UnityEngine;

public class OnTriggerShootRope : MonoBehaviour 
{
	public Transform targetTransform;

	void OnTriggerEnter( Collider other )
	{
		other.SendMessage("DoShootRope", targetTransform);
	}
}
