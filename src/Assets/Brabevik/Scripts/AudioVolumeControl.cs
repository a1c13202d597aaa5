using UnityEngine;

public class AudioVolumeControl : MonoBehaviour {
	private MusicController musicSource;
	private AmbientSoundController ambientSource;
	
	/// <summary>
	/// The tag of the music source.
	/// </summary>
	public string musicSourceTag = "MusicController";
	
	/// <summary>
	/// The tag of the ambient source.
	/// </summary>
	public string ambientSourceTag = "AmbientConroller";
	
	/// <summary>
	/// Current volume on a scale of 0..1.
	/// </summary>
	private float volume = 1.0f;	
	
	/// <summary>
	/// Determines whether or not all audio is being muted.
	/// </summary>
	private bool muteAllSound = false;
	
	/// <summary>
	/// Determines whether or not music is muted.
	/// </summary>
	private bool muteMusic = false;
	
	void Start() {
		if(musicSource == null && musicSourceTag != null && musicSourceTag != string.Empty) {
			musicSource = AudioControllerSingleton.GetInstance().GetComponentInChildren<MusicController>();
		}
		
		if(ambientSource == null && ambientSourceTag != null && ambientSourceTag != string.Empty) {
			ambientSource = AudioControllerSingleton.GetInstance().GetComponentInChildren<AmbientSoundController>();
		}	
		
		if(PlayerPrefs.HasKey("MuteMusic")) {
			this.MuteMusic(PlayerPrefs.GetInt("MuteMusic") == 1);
		}
		
		if(PlayerPrefs.HasKey("MuteAllSound")) {
			this.MuteAllSound(PlayerPrefs.GetInt("MuteAllSound") == 1);
		}
		
		if(PlayerPrefs.HasKey("Volume")) {
			this.SetVolume(PlayerPrefs.GetFloat("Volume"));
		}
	}
	
	private void ToggleMusicMute() {
		MuteMusic(!muteMusic);	
	}
	
	private void MuteMusic(bool mute) {
		if(musicSource != null && mute == true && musicSource.Activated == true) {
			// Swith to ambient if active
			musicSource.Activated = false;
			if(ambientSource != null) {
				ambientSource.Activated = true;
			}
		} else if(musicSource != null && mute == false && musicSource.Activated == false) {
			// Music is no longer muted, stop any ambient and start music again if it was active
			musicSource.Activated = true;
			if(ambientSource != null) {
				ambientSource.Activated = false;
			}
		}
		
		muteMusic = mute;
		
		int muteMusicValue = 0;
		if(mute == true) {
			muteMusicValue = 1;
		}
			
		PlayerPrefs.SetInt("MuteMusic", muteMusicValue);
	}
	
	private void ToggleAllSoundMute() {
		MuteAllSound(!muteAllSound);	
	}
	
	private void MuteAllSound(bool mute) {
		muteAllSound = mute;
		if(mute == true) {
			AudioListener.volume = 0.0f;
		} else {
			AudioListener.volume = this.volume;
		}
		
		int muteAllSoundValue = 0;
		if(mute == true) {
			muteAllSoundValue = 1;
		}
			
		PlayerPrefs.SetInt("MuteAllSound", muteAllSoundValue);
	}
	
	private void SetVolume(float volume) {
		this.volume = volume;
		
		// Only change the volume if we are not muting all sound
		if(muteAllSound == false) {
			AudioListener.volume = volume;
		}
		
		PlayerPrefs.SetFloat("Volume", volume);
	}
	
	private float GetVolume() {
		return this.volume;
	}
	
	private bool GetMuteAllSound() {
		return this.muteAllSound;
	}
	
	private bool GetMuteMusic() {
		return this.muteMusic;
	}
}
