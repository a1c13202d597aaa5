using UnityEngine;

// Plays and fades in and out music "en mass" when it receives events
// Meant to be a persistant object. It may be controlled by other objects, but it will never
// play itself, only fade itself in and out.
public class AmbientSoundController : MonoBehaviour
{
    public float fadeSpeed = 1.0f;

    float volume;
    AudioClip nextClip;
    bool activated = false;

    PersistantLevelDataManager levelDataManager;

    // If true, this music controller is actually being *used*
    public bool Activated{
        get{
            return activated;
        }
        set{
            activated = value;
            if (!activated){
                // Explicit snap off
                this.audio.Stop();
                // Fade state is left at FadeOut, so on reactivation the volume runs down to zero
                // and then starts nextClip with a fade-in.
                fadeState = FadeState.FadeOut;
            }
        }
    }
    
    enum FadeState {None, FadeOut, FadeIn};
    FadeState fadeState = FadeState.None;

    LevelData currentLevelData;

    static AmbientSoundController ambientSoundControllerInstance;
       
    /// <summary>
    /// A second instance returns before levelDataManager is set, so its OnLevelWasLoaded exits at
    /// once and it never registers for iPod events.
    /// </summary>
    void Awake(){

        // Override detection
        if (ambientSoundControllerInstance != null){
            // Soft destroy - we don't want to wreck any scripts trying to
            // reference this one when it's killed, e.g. the FiringWeapon trying to operate
            // the popup manager on start
            return;
        }

        levelDataManager = PersistantLevelDataManager.GetInstance();
        ambientSoundControllerInstance = this;
        
        // The engine does not send OnLevelWasLoaded for the scene already open at startup, so it
        // is called by hand here to pick that scene's clip.
        OnLevelWasLoaded(Application.loadedLevel);

        iPodStateManager.listeners.Add(gameObject);
    }

    void OniPodPlaybackStateChanged(bool iPodPlaying) {
        // This function will be called when the iPod changes state.
        // The player may have actually been in a game menu or have had a pause menu up before this,
        // and they will probably have moved to it at this point, but it doesn't matter - if that happened,
        // we wouldn't have needed to mute the audio. Conversely, if they were in a match before,
        // then we needed to stop the audio.
        if (iPodStateManager.iPodOverriding) {
            // iPod override in progress
            this.audio.Stop();
            this.audio.mute = true;
        }
        else {
            // End of iPod override
            PlayAmbientSound();
            // Playback resumes only if activated, but the mute is lifted either way.
            this.audio.mute = false;
        }
    }

    void PlayAmbientSound() {
        if (activated && !iPodStateManager.iPodOverriding) {
            this.audio.Play();
        }
    }

    void OnLevelWasLoaded(int levelIndex){

        if (ambientSoundControllerInstance != this || levelDataManager == null){
            return;
        }

        currentLevelData = levelDataManager.GetLevelData(levelIndex);
        if (currentLevelData == null){
            // Not in a mission (most likely just at the menus)
            nextClip = null;
            fadeState = FadeState.FadeOut;
            return;
        }

        nextClip = currentLevelData.ambientSound;
        fadeState = FadeState.FadeOut;
    }
    
    /// <summary>
    /// Every clip change goes through both legs: FadeOut to zero, swap the clip and play, then
    /// FadeIn to 1. From full volume with fadeSpeed 2, each leg takes 0.5 s.
    /// </summary>
    void Update(){
        if (!activated || fadeState == FadeState.None){
            return;
        }

        switch(fadeState){
            case FadeState.FadeIn:
                volume += Time.deltaTime*fadeSpeed;
                if (volume >= 1){
                    volume = 1;
                    fadeState = FadeState.None;
                }
                break;
                
            case FadeState.FadeOut:
                volume -= Time.deltaTime*fadeSpeed;
                if (volume <= 0){
                    volume = 0;
                    fadeState = FadeState.FadeIn;

                    // With nextClip null (no level data), the fade still completes and the clip is
                    // cleared.
                    this.audio.clip = nextClip;
                    PlayAmbientSound();
                }
                break;
                
        }

        this.audio.volume = volume;
    }
}
