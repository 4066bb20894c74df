/*
 * On DoLerpToTransform, moves this object to the target's current position over about 0.2 s,
 * following it if it moves. isActive lets only the first request per enable run.
 */
using UnityEngine;
using System.Collections;

public class LerpToTransform : MonoBehaviour
{
	private bool isActive;
	private Transform ownTransform;

	void Awake()
	{
		ownTransform = transform;
	}

	void OnEnable()
	{
		isActive = false;
	}
	
	void DoLerpToTransform(Transform targetTransform)
	{
		if (isActive)
		{
			return;
		}
		
		isActive = true;
		StartCoroutine(LerpPositionRoutine(targetTransform));
	}
	
	IEnumerator LerpPositionRoutine(Transform targetTransform)
	{
		float lerpValue = 0f;
		Vector3 initialPosition = ownTransform.position;
	
		while (lerpValue < 1f)
		{
			// Rate 5 per second: at 30 fps lerpValue passes 1 after 6 frames.
			lerpValue += Time.deltaTime * 5f;
			ownTransform.position = Vector3.Lerp(initialPosition, targetTransform.position, lerpValue);
			yield return null;
		}
		
		ownTransform.position = targetTransform.position;
	}
}
