/*
 * Plays one random clip from hitSounds on the attached AudioSource, at a random pitch between
 * minPitch and maxPitch. playWhen chooses the single trigger that plays it: Start, an OnShot
 * message or an OnSpawn message. A new clip is skipped while the source is still playing.
 */
using System;
using UnityEngine;

public class PlaySingleRandomSound : MonoBehaviour
{
	public AudioClip[] hitSounds;

	public float minPitch = 1.0f;
	public float maxPitch = 1.0f;

	public PlayWhen playWhen = PlayWhen.OnShot;
	
	public enum PlayWhen
	{
		Start = 0,
		OnShot = 1,
		OnSpawn = 2,
	};
	
	void PlayRandomSound()
	{
		if(audio == null || hitSounds == null || hitSounds.Length == 0)
        {
			return;
		}
		
		if(audio.isPlaying)
		{
			return;
		}
	
		int randomIndex = Mathf.Min(hitSounds.Length - 1, UnityEngine.Random.Range(0, hitSounds.Length));
		AudioClip nextClip = hitSounds[randomIndex];
		
		audio.clip = nextClip;
		// With both bounds left at their 1.0 defaults, the pitch stays at 1.
		audio.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
	    audio.Play();
	}
	
	void OnShot(Shootable.OnShotParameters shotParameters)
	{
		if(playWhen == PlayWhen.OnShot)
		{
			PlayRandomSound();
		}
	}

	void OnSpawn()
	{
		if(playWhen == PlayWhen.OnSpawn)
		{
			PlayRandomSound();
		}
	}
	
	void Start()
	{
		if(playWhen == PlayWhen.Start)
			PlayRandomSound();
	}
}
