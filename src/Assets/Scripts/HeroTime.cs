/*
 * Runs a timed "hero time" power-up. OnUseItem starts it by slowing the time scale, switching
 * music and putting player animation and shooting into hero mode. Update counts the timer up to
 * heroTimeDuration and updates the HUD countdown. When time runs out, HeroTimeOver undoes each
 * effect and tells this object the item use is over. Player component references come from
 * OnPostLoad, which must run before the item is used. OnEnable and OnDisable reapply or drop the
 * slowdown while the power-up is active.
 */
using UnityEngine;

public class HeroTime : MonoBehaviour, UISpawner.PostLoadMessage {
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one GetInstance returns.
	/// </summary>
	private static HeroTime instance;
	public TimebombTimer timebombTimer;
	public float timeScale = 0.2f;
	public float slowDownTime = 0.3f;
	public float speedUpTime = 0.3f;
	public ComboCounter comboCounter;

    private SlowTimeController slowTimeController;
    private PlayerAnimation playerAnimation;
    private PlayerShooting playerShooting;
    private PlayerArmourController playerArmourController;
    private InfoMessage message;

    public GameObject playerPowerUpEffect;
    public AudioClip heroMusic;
    private MusicController musicController;
    public ConsumableItemHUDButton hudButton;
    
    /// <summary>
    /// Elapsed seconds of the current hero time. OnUseItem resets it, and Update advances it with
    /// DeltaRealtime.deltaRealtimeCapped.
    /// </summary>
    private float timer = 0f;
	private bool heroTimeActive;
    private float heroTimeDuration = 20.0f;

	public static HeroTime GetInstance(){
		return instance;
	}

	void Start(){
        message = InfoMessage.GetInstance();
        slowTimeController = SlowTimeController.GetInstance();
        musicController = AudioControllerSingleton.GetInstance().GetComponentInChildren<MusicController>();
    }

	void Awake () {
		instance = this;
        UISpawner.RegisterPostLoadMessageObject(this);
	}

	public bool Active(){
		return heroTimeActive;
	}
	
	void OnDestroy(){
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	public void OnPostLoad(){
        GameObject player = CachedUniqueTagObjectMap.GetObject("Player");
        playerAnimation = player.GetComponent<PlayerAnimation>();
        playerShooting = player.GetComponent<PlayerShooting>();
        playerArmourController = player.GetComponent<PlayerArmourController>();
	}

    /// <summary>
    /// Only clears the flag. It does not reverse slowdown, music or player state.
    /// </summary>
    public void ResetPowerUp () {
        heroTimeActive = false;
    }

    void Update () {
        if(heroTimeActive){
            timer += DeltaRealtime.deltaRealtimeCapped;
            if (timer > heroTimeDuration)
            {
                HeroTimeOver();
            }
            // Shows remaining time. For example, with a timer of 12 against 20, the button shows
            // 8.
            hudButton.SetTimer(heroTimeDuration-timer);
        }
    }

    void OnEnable () {

        if(heroTimeActive)
        {
            StartHeroTimeEffects();
        }
    }

    /// <summary>
    /// Resets the time scale instantly (duration 0) so the slowdown doesn't outlive the disabled
    /// component.
    /// </summary>
    void OnDisable () {
        if(heroTimeActive)
        {
            slowTimeController.ReturnToDefaultTimeScale( 0, false );
        }
    }

    void OnUseItem()
    {
        // Using the item again while active skips setup. The code after this block still resets
        // the timer, reports the achievement and shows the message.
        if(!heroTimeActive)
        {
            heroTimeActive = true;

            if (playerPowerUpEffect != null)
            {
                ObjectPoolManager.InstantiatePooled(playerPowerUpEffect, playerArmourController.KevlarParticlesSpawn.position, playerArmourController.KevlarParticlesSpawn.rotation);
            }
            StartHeroTimeEffects();
            
            if (!playerAnimation.Blocking)
            {
                playerAnimation.PlayAnimation(PlayerAnimation.PlayerAnimationType.NewWeapon, false);
            }
            if(comboCounter!=null){
            	// Halves the combo timeout speed for the duration; HeroTimeOver restores it to 1.
            	comboCounter.SetTimeOutSpeed(0.5f);
            }
        }

        InGameAchievementManager.ReportAchievement ("hero_time",1);
        timer = 0.0f;
        hudButton.SetTimer(heroTimeDuration-timer);
        message.Display("HERO TIME", true, true);
    }

    private void StartHeroTimeEffects()
    {
        slowTimeController.SetTargetTimeScale( timeScale, slowDownTime );
        musicController.CutToNewTrack (heroMusic, true);
        playerAnimation.ActivateHeroTime();
        playerShooting.ActivateHeroTime();
    }
    
    private void HeroTimeOver () {
    	if(comboCounter!=null){
        	comboCounter.SetTimeOutSpeed (1.0f);
        }
        heroTimeActive = false;
        playerAnimation.DeactivateHeroTime();
        playerShooting.DeactivateHeroTime();
        // Eases back over speedUpTime, unlike the instant reset in OnDisable.
        slowTimeController.ReturnToDefaultTimeScale( speedUpTime, false );
        musicController.FadeInDefaultTrack();

        SendMessage("OnItemUseOver", SendMessageOptions.DontRequireReceiver);
    }
}
