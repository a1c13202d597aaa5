/*
 * Runs a timed invincibility power-up for the player. Awake registers with UISpawner, and
 * OnPostLoad caches the player, its model, armour controller and animation. OnUseItem turns on the
 * armour, blink effect and music, and Update counts timer up to roboInvincibilityTime. Near the
 * end, RoboWarnTimeout switches to the timeout blink and default music, and RoboInvincibilityOver
 * removes the armour and sends OnItemUseOver.
 */
using UnityEngine;

public class RoboInvicibility : MonoBehaviour , UISpawner.PostLoadMessage
{
	private float roboInvincibilityTime = 20f;

	private InfoMessage message;
	private PlayerArmourController armourController;
	private PlayerAnimation playerAnimation;

	public BlinkerParameters invincibilityEffect;
	public AnimationClip roboFlashOn;
	public AnimationClip roboFlashTimeout;
	private GameObject playerObject;	
	private GameObject playerModelObject;

	public AudioClip roboMusic;
	private MusicController musicController;

	public ConsumableItemHUDButton hudButton;		//Link to the HUD Button

	public GameObject playerPowerUpEffect;

	private float timer;
	private bool roboOn = false;
	private bool warnStarted = false;
	private float timeoutAnimationLength;

	void Start()
	{
		message = InfoMessage.GetInstance();
		musicController = AudioControllerSingleton.GetInstance().GetComponentInChildren<MusicController>();
	}

	void Awake()
	{
		UISpawner.RegisterPostLoadMessageObject( this );
	}

	void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject( this );
	}

	public void OnPostLoad()
	{
		// The warning starts this long before the end, with 0.1 s trimmed off the clip length.
		// Example: a 3.1 s clip makes the warning start after 17 of the 20 seconds.
		timeoutAnimationLength = roboFlashTimeout.length - .1f;

		playerObject = CachedUniqueTagObjectMap.GetObject( "Player" );
		playerModelObject = CachedUniqueTagObjectMap.GetObject( "HeroModel" );

		armourController = playerObject.GetComponent<PlayerArmourController>();

		playerAnimation = playerObject.GetComponent<PlayerAnimation>();
	}

	public void ResetPowerUp()
	{
		// This only clears roboOn; it does not deactivate the armour or send OnItemUseOver.
		roboOn = false;
	}

	void Update()
	{
		if( roboOn ) {
			timer += Time.deltaTime;

			if( timer > roboInvincibilityTime - timeoutAnimationLength && !warnStarted ) {
				RoboWarnTimeout();
			}
            
            if ( timer > roboInvincibilityTime ) 
				RoboInvincibilityOver();
			
			hudButton.SetTimer( roboInvincibilityTime - timer );
		}
    }
    
	void OnUseItem() 
	{
		// Full activation runs when the power-up is idle or already in the warning phase; a use
		// mid-effect, before the warning, only restarts the timer below.
		if ( !roboOn || warnStarted ) {
			armourController.ActivateRoboKevlar();
			if( !playerAnimation.Blocking ) {
				playerAnimation.PlayAnimation( PlayerAnimation.PlayerAnimationType.NewWeapon , false );
			}

			if( playerPowerUpEffect != null ) {
				ObjectPoolManager.InstantiatePooled( playerPowerUpEffect , armourController.KevlarParticlesSpawn.position , armourController.KevlarParticlesSpawn.rotation );
			}
			invincibilityEffect.animationClip = roboFlashOn;
			invincibilityEffect.targets = playerModelObject.GetComponentsInChildren< Renderer >();
            invincibilityEffect.StartBlink();
			musicController.CutToNewTrack( roboMusic, true );
			warnStarted = false;
		}

		InGameAchievementManager.ReportAchievement( "robo_mayhem" , 1 );
		roboOn = true;
		timer = 0;
		hudButton.SetTimer( roboInvincibilityTime - timer );
		message.Display( "ROBO MAYHEM" , true , true );
	}
    
	private void RoboWarnTimeout()
	{
		// warnStarted is set even when no blink is shown, so the warning runs once per use.
		warnStarted = true;
		if( invincibilityEffect != null && armourController != null && armourController.RoboKevlarActive() ) {
			invincibilityEffect.animationClip = roboFlashTimeout;
			invincibilityEffect.targets = playerModelObject.GetComponentsInChildren< Renderer >();
			invincibilityEffect.StartBlink();
			musicController.FadeInDefaultTrack();
		}
	}

	private void RoboInvincibilityOver() 
	{
		armourController.DeactiveRoboKevlar();
		this.SendMessage( "OnItemUseOver" , SendMessageOptions.DontRequireReceiver );
		roboOn = false;
	}
}
