using UnityEngine;

public class ActivateOnHealth : MonoBehaviour
{
	public PlayerStateHandler playerStateHandler;
	public Transform damagedObject;
	public Transform undamagedObject;

	void OnEnable()
	{
		// Do a sanity-check to see if life should be shown or not
		if (playerStateHandler.IsHurt())
		{
			// Hidden by moving it 1000 units up rather than deactivating it; the shown one goes
			// back to the local origin.
			undamagedObject.localPosition = Vector3.up * 1000f;
			damagedObject.localPosition = Vector3.zero;
		}
		else
		{
			damagedObject.localPosition = Vector3.up * 1000f;
			undamagedObject.localPosition = Vector3.zero;
		}
	}
}
