/*
 * Plays the idle clip from the start whenever enabled, then plays the trigger clip when a collider
 * enters.
 */
using UnityEngine;

public class OnTriggerPlayAnimation : MonoBehaviour 
{
	public Animation targetAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip animationToTrigger;

	void OnEnable()
	{
		targetAnimation.Rewind();
		targetAnimation.Stop();
		targetAnimation.Play(idleAnimation.name);
	}

	void OnTriggerEnter()
	{
		targetAnimation.Play(animationToTrigger.name);
	}
}
