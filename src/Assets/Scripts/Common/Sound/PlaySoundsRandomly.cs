/*
 * Plays a random clip from randomSounds as a one-shot, then waits a random time between minWait
 * and MaxWait seconds before the next one. initialAdditionalWait delays only the first play.
 * OnKill disables the component when stopOnKilled is set, which stops Update from scheduling
 * anything more.
 */
using UnityEngine;

public class PlaySoundsRandomly : MonoBehaviour
{
	public float initialAdditionalWait = 0;
	
	public float minWait = 0;
	public float MaxWait = 0;
	public AudioClip[] randomSounds;
	
	float nextPlayTime = 0;
	
	public Renderer mainRenderer;
	
	public bool playOnlyWhenVisible = true;
	public bool stopOnKilled = true;

    void Start ()
    {	
		PickNextPlayTime();
		
		nextPlayTime += initialAdditionalWait;
	}
	
	void PickNextPlayTime()
	{	
		nextPlayTime = Time.time + UnityEngine.Random.Range(minWait, MaxWait);
	}
	
	void Update()
    {
		if(Time.time >= nextPlayTime)
			PlaySound();
	}
	
	void PlaySound()
	{
		// Returning here skips PickNextPlayTime, so nextPlayTime stays in the past and Update
		// retries every frame until the renderer is visible.
		if(playOnlyWhenVisible && mainRenderer != null && !mainRenderer.isVisible)
			return;
		
		if(audio != null && randomSounds != null && randomSounds.Length > 0)
		{
			int randomIndex = Mathf.Min(randomSounds.Length - 1, UnityEngine.Random.Range(0, randomSounds.Length));
	        audio.PlayOneShot(randomSounds[randomIndex]);
		}
		
		PickNextPlayTime();
	}
	
	void OnKill(bool gameOver)
    {
		if(stopOnKilled)
			enabled = false;	
	}
}
