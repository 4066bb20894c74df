/*
 * Keeps a legacy ParticleEmitter under the target horizontally, at its own fixed height and with
 * matching yaw, emitting 75 particles per second only while the target is below y 0.75. With no
 * target assigned, Awake falls back to the GameObject tagged Player.
 */
using UnityEngine;

[RequireComponent (typeof(ParticleEmitter))]
public class WaterEffectConstraint : MonoBehaviour
{
    public Transform targetTransform;
    private Transform ownTransform;
    private ParticleEmitter emitter;

    void Awake()
    {
        emitter = GetComponent<ParticleEmitter>();
        ownTransform = transform;
        
        if (targetTransform == null)
        {
            targetTransform = GameObject.FindGameObjectWithTag("Player").transform;
        }
    }

    void LateUpdate()
    {
        ownTransform.position = new Vector3(targetTransform.position.x, ownTransform.position.y, targetTransform.position.z);
        ownTransform.rotation = Quaternion.Euler(0f, targetTransform.eulerAngles.y, 0f);
        
        if (targetTransform.position.y < 0.75f)
        {
            emitter.minEmission = 75f;
            emitter.maxEmission = 75f;
        }
        else
        {
            emitter.minEmission = 0f;
            emitter.maxEmission = 0f;
        }
    }
}
