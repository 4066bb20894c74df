using UnityEngine;

public class Buoyancy : MonoBehaviour
{
	public float buoyancyFactor = 20f;
	
	private Transform ownTransform;
	private Rigidbody ownRigidbody;
	
	private void Awake ()
	{
		ownTransform = transform;
		ownRigidbody = rigidbody;
	}
	
	private void FixedUpdate ()
	{
		// Below the water line (y = 0) the push grows with the depth.
		float depth = -ownTransform.position.y;
		if(depth > 0f)
			ownRigidbody.AddForce(Vector3.up * depth * buoyancyFactor);
	}
}
