/*
 * Plays a sound when something collides with this object or enters its trigger, and can pause it
 * again on exit. OnPostLoad, run after a scene load, picks the audio source: the assigned one,
 * else the audio of the object cached under audioTag, else this object's own. Every callback first
 * checks activated, and all of them skip the source when none was found.
 */
using UnityEngine;

public class PlaySoundOnEnter : MonoBehaviour, UISpawner.PostLoadMessage
{
    public bool activated = true;
    public AudioSource targetAudio;
    public AudioClip sound;
    public bool playOneShot = true;
    public bool playIfIsPlaying = true;
    public string audioTag = "Player";
    public bool stopOnExit = false;
	
	void Awake()
	{
		//Register for post load callback.
		UISpawner.RegisterPostLoadMessageObject(this);
	}
	
	void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	public void OnPostLoad()
	{
		if(targetAudio == null && CachedUniqueTagObjectMap.GetObject(audioTag) != null)
			targetAudio = CachedUniqueTagObjectMap.GetObject(audioTag).audio;
		
		if(targetAudio == null)
			targetAudio = audio;
	}
	
	void OnCollisionEnter()
	{
        if (!activated) return;

		// With playIfIsPlaying off, a new contact is ignored while the source is still playing.
		if(!playIfIsPlaying && targetAudio != null && targetAudio.isPlaying)
			return;
		
		if(targetAudio != null)
		{
			// PlayOneShot plays the sound field over whatever is playing; Play starts the source's
			// own clip and ignores sound.
			if(playOneShot)
			{
				targetAudio.PlayOneShot(sound);
			}
			else
			{
				targetAudio.Play();
			}
		}
	}
	
	void OnTriggerEnter()
	{
        if (!activated) return;

		if(!playIfIsPlaying && targetAudio != null && targetAudio.isPlaying)
			return;
		
		if(targetAudio != null)
		{
			if(playOneShot)
			{
				targetAudio.PlayOneShot(sound);
			}
			else
			{
				targetAudio.Play();
			}
		}
	}
	
	void OnCollisionExit()
	{
        if (!activated) return;

		if(stopOnExit && targetAudio != null)
			targetAudio.Pause();
	}
	
	void OnTriggerExit()
	{
        if (!activated) return;

		if(stopOnExit && targetAudio != null)
			targetAudio.Pause();
	}
}
