/*
 * Keeps one of several music tracks playing, switching either at once or by crossfade.
 * currentIndex names the track meant to be heard; it starts at 0, the track started in Awake.
 */
using UnityEngine;
using System.Collections;

public class MusicHandler : MonoBehaviour 
{
	public AudioSource[] musicSources;
	public float crossFadeTime = 0.5f;
	
	private int currentIndex;

	void Awake ()
	{
		musicSources[0].Play();
	}
	
	public void PlayMusic (int musicSourceIndex, bool instant)
	{
		if(musicSourceIndex == currentIndex)
			return;
		
		StopAllCoroutines();
		if(instant)
		{
			foreach(AudioSource a in musicSources)
				a.Stop();
			
			musicSources[musicSourceIndex].volume = 1f;
			musicSources[musicSourceIndex].Play();
			currentIndex = musicSourceIndex;
		}
		else
			StartCoroutine (CrossFadeRoutine(musicSourceIndex));
	}
	
	IEnumerator CrossFadeRoutine (int targetIndex)
	{
		int fromIndex = currentIndex;
		currentIndex = targetIndex;
		float lerpValue = 0f;
		musicSources[targetIndex].volume = 0f;
		musicSources[targetIndex].Play();
		
		// Uses real time, so the fade runs even when timeScale is zero. With crossFadeTime 0.5,
		// the volumes are 0.5 and 0.5 after 0.25 s.
		float startTime = Time.realtimeSinceStartup;
		while(lerpValue <= 1f)
		{			
			musicSources[targetIndex].volume = Mathf.Lerp(0f, 1f, lerpValue);
			musicSources[fromIndex].volume = Mathf.Lerp(1f, 0f, lerpValue);
			
			lerpValue = (Time.realtimeSinceStartup - startTime) / crossFadeTime;
			yield return null;
		}
		
		musicSources[fromIndex].Stop();
		musicSources[targetIndex].volume = 1f;
	}
}
