/*
 * Plays the AudioSource's own clip once each time a camera starts rendering this object.
 */
using UnityEngine;

public class PlaySoundWhenVisible : MonoBehaviour
{	
	void OnBecameVisible()
	{
		if(audio != null)
		{
			audio.PlayOneShot(audio.clip);
		}
	}
}
