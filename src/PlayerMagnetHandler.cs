/*
 * Each frame, while this component is enabled, sends DoLerpToTransform with this transform to
 * every collider within radius on layerMask; colliders lacking that handler are skipped silently.
 */
using UnityEngine;

public class PlayerMagnetHandler : MonoBehaviour {
	
	public float radius = 5.0f;
	public LayerMask layerMask;
	
	Transform ownTransform;
	
	void Awake() {
		ownTransform = transform;
	}
	
	void Update () {
		Collider[] targetColliders = Physics.OverlapSphere(ownTransform.position, radius, layerMask);
		foreach(Collider target in targetColliders) {
			target.SendMessage("DoLerpToTransform", ownTransform, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.DrawWireSphere(transform.position, radius);
	}
}
