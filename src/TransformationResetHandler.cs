/*
 * Captures world position and rotation in Awake and restores them whenever a ResetTransform
 * message arrives, such as those GameManager broadcasts at game start and stop.
 */
using UnityEngine;

public class TransformationResetHandler : MonoBehaviour
{
    private Transform ownTransform;
    private Vector3 initialPosition = Vector3.zero;
    private Quaternion initialRotation = Quaternion.identity;

    void Awake()
    {
        ownTransform = transform;
        initialPosition = ownTransform.position;
        initialRotation = ownTransform.rotation;
    }

    void ResetTransform()
    {
        ownTransform.position = initialPosition;
        ownTransform.rotation = initialRotation;
    }
}
