/*
 * Remembers the local position and rotation from Awake and restores them on each enable, so a
 * reactivated object starts where it was placed.
 */
using UnityEngine;

public class ResetLocalPositionOnEnable : MonoBehaviour
{
	private Transform ownTransform;
	private Vector3 initialLocalPosition = Vector3.zero;
    private Quaternion initialLocalRotation = Quaternion.identity;

	void Awake()
	{
		ownTransform = transform;
		initialLocalPosition = ownTransform.localPosition;
        initialLocalRotation = ownTransform.localRotation;
	}

	void OnEnable()
	{
		ownTransform.localPosition = initialLocalPosition;
        ownTransform.localRotation = initialLocalRotation;
	}
}
