/*
 * Lets the attached particle system emit only while this object is below yThreshold in world
 * height, checked every frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleEmitYThreshold : MonoBehaviour
{
	public float yThreshold = 0.1f;
		
	private ParticleSystem particle;
	private Transform ownTransform;
	
	void Awake ()
	{
		ownTransform = transform;
		particle = particleSystem;
	}
	
	void LateUpdate () 
	{
		if(ownTransform.position.y < yThreshold)
			particle.enableEmission = true;
		else
			particle.enableEmission = false;
	}
}
