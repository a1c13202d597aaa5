/*
 * Lets events switch the music through a MusicController found under the audio singleton in Start.
 * Each cue passes on only the clips that are assigned. Most cues then tell the controller whether
 * to start the default track automatically.
 */
using UnityEngine;

public class MusicCue : MonoBehaviour
{
	public AudioClip musicIntro;
	public AudioClip musicIntro2;
	public AudioClip musicLoop;
	public AudioClip themeMusicLeadIn;
	public AudioClip themeMusicLoop;

	MusicController musicController;

	void Start ()
	{
		musicController = AudioControllerSingleton.GetInstance().GetComponentInChildren<MusicController>();
	}

	void WorldCompleteMusic ()
	{
		if (themeMusicLeadIn != null)
		{
			musicController.StopAndPlayOneShot(themeMusicLeadIn, 0);
		}
		
		if (themeMusicLoop != null)
		{
			// Looping is requested for the theme track, and default-track auto-start is then
			// switched off.
			musicController.CutToNewTrackEndOfLoop (themeMusicLoop, true);
		}
		
		musicController.AutoStartDefaultTrack (false);
	}

	void FadeMusic ()
	{
		musicController.FadeOut();
		musicController.AutoStartDefaultTrack(false);
	}

	void TriggerMusicCue ()
	{
		if (musicIntro != null)
		{
			musicController.CutToNewTrack(musicIntro, false);
		}
		
		if (musicIntro2 != null)
		{
			musicController.CutToNewTrackEndOfLoop (musicIntro2, false);
		}
		
		if (musicLoop != null)
		{
			// musicLoop becomes the default track. This is the only cue that switches auto-start
			// on.
			musicController.SetDefaultTrack(musicLoop);
		}
		
		musicController.AutoStartDefaultTrack(true);
	}
	
	void ResetDefaultMusicTrack ()
	{
		musicController.ResetDefaultTrackFromLevelData();
		musicController.FadeInDefaultTrack ();
	}

	void CutToNewTrackEndOfLoop(AudioClip newTrack, bool loop)
	{
		musicController.CutToNewTrackEndOfLoop (newTrack, loop);
	}
}
