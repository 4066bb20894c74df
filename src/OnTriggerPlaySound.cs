using UnityEngine;

public class OnTriggerPlaySound : MonoBehaviour 
{
	public AudioSource targetAudio;

	// if clip is true the sound is restarted
	// even when it is already playing.
	public bool clip = false;

	void OnTriggerEnter()
	{
		if ( targetAudio.isPlaying && !clip )
			return;

		targetAudio.Play();
	}
}
