/*
 * Runs the timed super-ammo consumable. Using the item turns on the player's bonus bullets. Update
 * then counts elapsed time and shows the remaining seconds on the HUD button until 20 seconds
 * pass. BonusOver then turns the bullets off and sends OnItemUseOver. After a load, OnPostLoad
 * fetches the player's components again and reapplies the bullets if the bonus is still on.
 */
using UnityEngine;

public class BonusBullets : MonoBehaviour, UISpawner.PostLoadMessage
{
    private float bonusBulletTime = 20.0f;
    private PlayerShooting playerShooting = null;
    private PlayerAnimation playerAnimation = null;

    public ConsumableItemHUDButton hudButton = null;

    private float timer = 0.0f;
    private bool bonusBulletsOn = false;

    public GameObject playerPowerUpEffect;
    private InfoMessage message;
	
	void Start ()
    {
        message = InfoMessage.GetInstance();
	}

    void Awake()
    {
        UISpawner.RegisterPostLoadMessageObject(this);
    }

    void OnDestroy()
    {
        UISpawner.UnregisterPostLoadMessageObject(this);
    }

    public void OnPostLoad()
    {
        GameObject playerObject = CachedUniqueTagObjectMap.GetObject("Player");
        playerShooting = playerObject.GetComponent<PlayerShooting>();
        playerAnimation = playerObject.GetComponent<PlayerAnimation>();

        if (bonusBulletsOn == true)
        {
            playerShooting.ActivateBonusBullets();
        }
        
    }

    public void ResetPowerUp()
    {
        bonusBulletsOn = false;
    }

    void Update ()
    {
        if (bonusBulletsOn == true)
        {
            timer += Time.deltaTime;
            // SetTimer still runs on the frame the bonus ends, e.g. a timer of 20.01 passes -0.01.
            if (timer > bonusBulletTime)
            {
                BonusOver();
            }
            hudButton.SetTimer(bonusBulletTime - timer);
        }   
	}


    //recieved from ConsumableItemHUDButton.OnTouchDown
    private void OnUseItem()
    {
        // Using the item again while it is active only resets the timer to the full 20 seconds; it
        // does not activate the bullets again or spawn the effect again.
        if (bonusBulletsOn == false)
        {
            playerShooting.ActivateBonusBullets();
           
            if (playerPowerUpEffect != null)
            {
                ObjectPoolManager.InstantiatePooled(playerPowerUpEffect, playerShooting.CurrentGun.transform.position, playerShooting.CurrentGun.transform.rotation);
            }

            bonusBulletsOn = true;
        }

        if (playerAnimation.Blocking == false)
        {
            playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.NewWeapon, false);
        }

        timer = 0.0f;
        hudButton.SetTimer(bonusBulletTime - timer);

        message.Display("SUPER AMMO", true, true);
        InGameAchievementManager.ReportAchievement("super_ammo", 1);
    }

    private void BonusOver()
    {
        if (playerShooting != null)
        {
            playerShooting.DeactivateBonusBullets();
        }        
        bonusBulletsOn = false;
        // DontRequireReceiver stops SendMessage from logging an error when no component on this
        // object handles OnItemUseOver.
        SendMessage("OnItemUseOver", SendMessageOptions.DontRequireReceiver);
    }
}
