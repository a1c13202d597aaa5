/*
 * Keeps one persistent background-music player that cuts, crossfades and schedules tracks for each
 * level. The first instance survives and later ones destroy themselves; on each level load it
 * takes the theme from that level's data and schedules when it starts and fades. A track change
 * sets nextTrack and loopNext and then cuts, fades or schedules a named Invoke. Update moves
 * fadeState along through InternalFadeIn and InternalFadeOut, which step fadeScale between 0 and 1
 * and apply it as the volume. A one-shot source can mute the music for a while, and iPod playback
 * or deactivation silences it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MusicController : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later instance finds it non-null and destroys its own game
	/// object.
	/// </summary>
	static MusicController musicControllerInstance = null;

	enum FadeState
	{
		None,
		FadeOut,
		FadeIn,
		FadeOutIn
	};
	
	public AudioClip defaultTrack;
	public float fadeInLength = 0.0f;
	public float fadeOutLength = 5.0f;
	public float startLevelFadeOutDelay = 10.0f;
	
	public AudioClip[] ignoreActivatedClips;

	public AudioSource musicSource;
	public AudioSource oneShotSoundSource;
	
	List<AudioClip> ignoreActivatedList = new List<AudioClip>(5);

	bool activated = true;
	
	/// <summary>
	/// Setting it also clears leaderboardsActivated. Setting it false stops the music at once, and
	/// since Update returns early while it is false, pending fades stay frozen.
	/// </summary>
	public bool Activated
	{
		get { return activated; }
		set { 
			activated = value;
			leaderboardsActivated = false;
			if (!activated)
			{
				musicSource.Stop ();
			}
		}
	}

	/// <summary>
	/// Hold the durations in seconds of the fade now running. nextInternalFadeInLength is a
	/// one-time override that FadeInNextTrack, FadeIn and ResumeTrack copy into
	/// internalFadeInLength before resetting it to fadeInLength.
	/// </summary>
	float internalFadeInLength;
	float internalFadeOutLength;
	bool loopNext = true;
	/// <summary>
	/// Nothing in this class changes musicVolume, so the source volume equals fadeScale, from 0
	/// (silent) to 1.
	/// </summary>
	float musicVolume = 1.0f;
	float fadeScale = 1.0f;
	AudioClip nextTrack = null;
	float nextInternalFadeInLength;
	bool autoStartDefaultTrack = true;
	LevelData currentLevelData;
	FadeState fadeState = FadeState.None;
	bool musicMuted = false;

	PersistantLevelDataManager levelDataManager;
	PauseGameControl pauseController;

	private void OnEnable()
	{


	}
	
	void Awake ()
	{
		if (musicControllerInstance == null)
		{
			if (ignoreActivatedClips != null && ignoreActivatedClips.Length > 0)
			{
				ignoreActivatedList.AddRange(ignoreActivatedClips);
			}

			if (musicSource == null)
				musicSource = audio;
						
			if (defaultTrack != null)
			{
				musicSource.clip = defaultTrack;
				PlayMusic();
			}

			levelDataManager = PersistantLevelDataManager.GetInstance();

			internalFadeInLength = fadeInLength;
			internalFadeOutLength = fadeOutLength;

			musicControllerInstance = this;

			// Runs the per-level setup for the scene already open, since Unity sends
			// OnLevelWasLoaded only for later loads.
			OnLevelWasLoaded(Application.loadedLevel);
		}
		else
		{
			DestroyImmediate(gameObject);
		}

		iPodStateManager.listeners.Add(gameObject);
	}

	void OniPodPlaybackStateChanged ( bool iPodPlaying )
	{
		if ( iPodStateManager.iPodOverriding )
		{
			musicSource.Stop (); 
			musicSource.mute = true;
			oneShotSoundSource.mute = true;
		}
		else
		{	
			PlayMusic();
			UnMuteMusic();
			oneShotSoundSource.mute = false;
		}
	}
	
	bool leaderboardsActivated = false;
	
	bool CanPlayMusic ()
	{
		// Clips in ignoreActivatedClips may play while deactivated; nothing plays while the iPod
		// overrides.
		return (activated || ignoreActivatedList.Contains (musicSource.clip)) && !iPodStateManager.iPodOverriding;
	}

	void PlayMusic()
	{
		if ( CanPlayMusic () )
			musicSource.Play();
	}

	void OnLevelWasLoaded(int index)
	{
		if (musicControllerInstance == this)
		{
			autoStartDefaultTrack = true;
			leaderboardsActivated = false;
			UIMenuManager menuManager = UIMenuManager.GetInstance();
			if (menuManager != null)
				pauseController = menuManager.GetComponent<PauseGameControl>();

			// if the music is already playing, then we are restarting the level
			if (currentLevelData != null && currentLevelData.SceneIndex == index)
			{
				autoStartDefaultTrack = true;
				// On a restart the current music keeps going; only a playing clip other than the
				// default is crossfaded to nextTrack after startLevelFadeOutDelay.
				if (defaultTrack != musicSource.clip && musicSource.isPlaying)
				{
					FadeInNewTrackDelayed(nextTrack, startLevelFadeOutDelay, true);
				}

				return;
			}
			
			// setup new default track and start it playing if it isn't already
			currentLevelData = levelDataManager.GetLevelData(index);

			// A scene without level data gets no default track and no automatic restart of one.
			if (currentLevelData == null)
			{
				defaultTrack = null;
				autoStartDefaultTrack = false;
				return;
			}
			
			defaultTrack = currentLevelData.themeMusicLoop;
			nextTrack = defaultTrack;
			
			// A nonzero musicPlayTime plays the theme. A different playing clip is crossfaded
			// after the delay, silence cuts straight to the theme, and the same clip already
			// playing simply continues.
			if (nextTrack != null && currentLevelData.musicPlayTime != 0)
			{
				if (nextTrack != musicSource.clip && musicSource.isPlaying)
				{
					FadeInNewTrackDelayed (nextTrack, startLevelFadeOutDelay, true);
				}
				else if (!musicSource.isPlaying)
				{
					CutToNewTrack(nextTrack, true);
				}
				
				// Only a positive play time ends the theme: with startLevelFadeOutDelay 10 and
				// musicPlayTime 30, FadeOut runs 40 seconds after load. A negative value schedules
				// no fade.
				if (currentLevelData.musicPlayTime > 0)
				{
					Invoke ("FadeOut", startLevelFadeOutDelay + currentLevelData.musicPlayTime);
				}
			}
			else if (musicSource.clip != nextTrack || currentLevelData.fadeOnStartIfDefaultTrackPlaying)
			{
				// With no theme to play, other music fades out after the delay, and
				// autoStartDefaultTrack is turned off so Update won't restart a default.
				Invoke ("FadeOut", startLevelFadeOutDelay);
				autoStartDefaultTrack = false;
			}
		}
	}

	/// <summary>
	/// Expects currentLevelData to be set; it stays null until a scene with level data loads.
	/// </summary>
	public void ResetDefaultTrackFromLevelData()
	{
		defaultTrack = currentLevelData.themeMusicLoop;
	}
	
	public void PlayDefaultTrack()
	{
		CutToNewTrack(defaultTrack, true);
	}
	
	public void FadeInDefaultTrackImediate ()
	{
		// Stopping and clearing the clip sends FadeInNextTrack down its start-from-silence branch
		// instead of a crossfade.
		fadeScale = 0f;
		musicSource.Stop ();
		musicSource.clip = null;
		FadeInNewTrack (defaultTrack, true);
	}
	
	public void SetDefaultTrack (AudioClip newTrack)
	{
		defaultTrack = newTrack;
	}

	public void FadeInDefaultTrack()
	{
		FadeInNewTrack(defaultTrack, true);
	}

	public void StopAndPlayOneShot(AudioClip newTrack, float resumeFadeLength)
	{
		MuteMusic ();
		// Music keeps running muted under the one-shot, so ResumeTrack fades it back in from
		// wherever it has reached. CancelInvoke first drops any scheduled fade or track change.
		CancelInvoke();

		oneShotSoundSource.clip = newTrack;
		oneShotSoundSource.Play();
		nextInternalFadeInLength = resumeFadeLength;

		Invoke("ResumeTrack", newTrack.length);
	}

	void MuteMusic ()
	{
		musicMuted = true;
		musicSource.mute = true;
	}

	void UnMuteMusic ()
	{
		musicMuted = false;
		// The mute stays on while the iPod overrides, even after the flag is cleared.
		musicSource.mute = (musicMuted) || iPodStateManager.iPodOverriding;
	}

	public void ResumeTrack ()
	{
		fadeState = FadeState.FadeIn;
		fadeScale = 0f;
		SetMusicVolume();
		UnMuteMusic();
		internalFadeInLength = nextInternalFadeInLength;
		nextInternalFadeInLength = fadeInLength;
	}

	public void FadeInNewTrackDelayed(AudioClip newTrack, float delay, bool loop)
	{
		// CancelInvoke with no argument cancels every pending Invoke on this component, including
		// a level's scheduled FadeOut.
		CancelInvoke();
		
		nextTrack = newTrack;
		loopNext = loop;
			
		Invoke("FadeInNextTrack", delay);
	}

	public void FadeInNewTrack(AudioClip newTrack, bool loop)
	{
		CancelInvoke();
		
		nextTrack = newTrack;
		loopNext = loop;
		
		FadeInNextTrack();
	}
	
	void FadeInNextTrack()
	{
		CancelInvoke();
		// If nothing is playing, nextTrack starts at once and fades in from 0. If a different clip
		// is playing, the state becomes FadeOutIn, and Update fades out and then cuts to
		// nextTrack. If the same clip is playing, only the loop setting changes.
		if (musicSource.clip == null || !musicSource.isPlaying)
		{
			musicSource.clip = nextTrack;
			musicSource.loop = loopNext;
			PlayMusic();
			
			fadeState = FadeState.FadeIn;
			fadeScale = 0f;

			nextTrack = null;
		}
		else if (musicSource.clip != nextTrack)
		{
			fadeState = FadeState.FadeOutIn;
		}
		else if (musicSource.loop != loopNext)
		{
			musicSource.loop = loopNext;
		}
		// Uses up the one-time fade-in override and restores the default fade-out length.
		internalFadeInLength = nextInternalFadeInLength;
		nextInternalFadeInLength = fadeInLength;
		
		internalFadeOutLength = fadeOutLength;
	}
	
	public void CutToNewTrack(AudioClip newTrack, bool loop)
	{
		CutToNewTrack(newTrack, loop, false);
	}
	
	public void CutToNewTrack(AudioClip newTrack, bool loop, bool ignoreIfTrackIsAlreadyPlaying)
	{
		// Returns early only when all three hold: the clip is the same, the music is not muted by
		// a one-shot, and the caller asked to skip.
		if (newTrack == musicSource.clip && !musicMuted && ignoreIfTrackIsAlreadyPlaying)
		{
			return;
		}

		CancelInvoke();
		nextTrack = newTrack;
		loopNext = loop;
		
		CutToNextTrack();
	}
				
	void CutToNextTrack()
	{
		musicSource.Stop();
		// With a null nextTrack the source is only stopped.
		if (nextTrack != null)
		{
			UnMuteMusic();
			
		 	musicSource.clip = nextTrack;
			musicSource.loop = loopNext;
			PlayMusic();
			// A cut starts at full volume and ends any fade in progress.
			fadeScale = 1f;
			fadeState = FadeState.None;
			SetMusicVolume();
			
			nextTrack = null;
		}
	}

	public void FadeIn(AudioClip newTrack)
	{
		// Uses the current loopNext; with a null track the state still becomes FadeIn while the
		// source stays stopped.
		fadeState = FadeState.FadeIn;
		musicSource.Stop();

		internalFadeInLength = nextInternalFadeInLength;
		nextInternalFadeInLength = fadeInLength;
		
		if (newTrack != null)
		{
		 	musicSource.clip = newTrack;
			musicSource.loop = loopNext;
			PlayMusic();
			fadeScale = 0f;
		}
	}

	public void LeaderboardsActivated(bool leaderboardsActive)
	{
		leaderboardsActivated = leaderboardsActive;
	}
	
	public void AutoStartDefaultTrack (bool autoStart)
	{
		autoStartDefaultTrack = autoStart;
	}

	public void FadeOut()
	{
		fadeState = FadeState.FadeOut;
		// With nextTrack cleared, once the fade ends Update can fall back to the default track if
		// autoStartDefaultTrack is set and leaderboards are off.
		nextTrack = null;
		internalFadeOutLength = fadeOutLength;
	}

	// treat the next track as the default track and start playing at the end of this track ( in case a custom track is playing )
	public void FadeInDefaultTrackEndOfLoop( float fadeLegnth )
	{
		nextTrack = defaultTrack;
		loopNext = true;
		// This fade length is used once, by the fade-in that FadeInDefaultTrackImediate triggers.
		nextInternalFadeInLength = fadeLegnth;
		
		// Waits out the rest of the current clip: a 60-second clip at 45 seconds gives 15; with
		// nothing playing the delay is 0.
		float afterTimeToPlay = 0f;
		if (musicSource.clip != null && musicSource.isPlaying)
			afterTimeToPlay = musicSource.clip.length - musicSource.time ;
		
		Invoke ( "FadeInDefaultTrackImediate", afterTimeToPlay );
	}

	// treat the next track as the default track and cut to it at the end of this track ( in case a custom track is playing )
	public void CutToDefaultTrackEndOfLoop()
	{
		nextTrack = defaultTrack;
		loopNext = true;
		
		float afterTimeToPlay = 0f;
		if (musicSource.clip != null && musicSource.isPlaying)
			afterTimeToPlay = musicSource.clip.length - musicSource.time ;
		
		Invoke ( "PlayDefaultTrack", afterTimeToPlay );
	}

	

	// cut to the new track at the end of the track or one shot currently playing
	public void CutToNewTrackEndOfLoop(AudioClip newTrack, bool loop)
	{
		CancelInvoke();
		nextTrack = newTrack;
		loopNext = loop;

		// While the music is muted for a one-shot, the wait becomes the one-shot's remaining time.
		float afterTimeToPlay = 0f;
		if (musicSource.clip != null && musicSource.isPlaying && !musicMuted)
			afterTimeToPlay = musicSource.clip.length - musicSource.time ;
		else if (oneShotSoundSource.clip != null && oneShotSoundSource.isPlaying)
			afterTimeToPlay = oneShotSoundSource.clip.length - oneShotSoundSource.time;
			
		Invoke ( "CutToNextTrack", afterTimeToPlay);
	}

	void Update()
	{
		// don't do anything if we are paused or not activated
		if ((pauseController && pauseController.Paused) || !activated)
			return;

		// These are separate ifs, so when FadeOutIn turns into FadeIn, the first fade-in step runs
		// in the same frame.
		if (fadeState == FadeState.FadeOutIn)
		{
			if (InternalFadeOut ())
			{
				// InternalFadeOut has already stopped and cleared the source. CutToNextTrack
				// starts nextTrack at full scale, and resetting fadeScale to 0 before
				// SetMusicVolume makes it start silent.
				CutToNextTrack();
				fadeState = FadeState.FadeIn;
				fadeScale = 0f;
			}
			SetMusicVolume();
		}
		
		if (fadeState == FadeState.FadeOut)
		{
			if (InternalFadeOut())
			{
				fadeState = FadeState.None;

				if (autoStartDefaultTrack && !leaderboardsActivated)
				{
					FadeInDefaultTrack();
				}
			}
			SetMusicVolume();
		}
		
		if (fadeState == FadeState.FadeIn)
		{
			if (InternalFadeIn())
			{
				fadeState = FadeState.None;
			}
			SetMusicVolume();
		}

		if (!musicSource.isPlaying && defaultTrack != null && autoStartDefaultTrack && !leaderboardsActivated)
		{
			// A pending CutToNextTrack with a nextTrack is left alone, because the CancelInvoke
			// inside FadeInDefaultTrack would cancel it.
			if (!(nextTrack != null && IsInvoking ("CutToNextTrack")))
				FadeInDefaultTrack();
		}
	}
	
	void SetMusicVolume()
	{
		musicSource.volume = fadeScale * musicVolume;
	}
	
	bool InternalFadeIn()
	{
		if (internalFadeInLength > 0f)
		{
			// Linear ramp: a 2-second fade with 0.02-second frames adds 0.01 per frame and reaches
			// 1 after 100 frames; a length of 0 or less jumps straight to 1.
			fadeScale += Time.deltaTime / (internalFadeInLength);
		}
		else
		{
			fadeScale = 1.0f;
		}
		
		if (fadeScale >= 1f)
		{
			fadeScale = 1f;
			return true;
		}
		
		return false;
	}
	
	bool InternalFadeOut()
	{
		if (internalFadeOutLength > 0f)
		{
			fadeScale -= Time.deltaTime / (internalFadeOutLength);
		}
		else
		{
			fadeScale = 0.0f;
		}
		
		// On reaching silence it also stops the source and clears its clip, which lets
		// FadeInNextTrack and Update treat the source as free.
		if (fadeScale <= 0f)
		{
			fadeScale = 0f;
			musicSource.Stop();
			musicSource.clip = null;
			return true;
		}
		
		return false;
	}
}
