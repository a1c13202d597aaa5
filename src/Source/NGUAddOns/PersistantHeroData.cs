/*
 * Handles messages sent by the scene-transfer singleton on the same GameObject. A retain message
 * records the player's armour state and sets persist. The do-not-retain message clears persist and
 * resets the power-up HUD buttons. After a level load, OnPersistData reapplies the recorded armour
 * to the new scene's player.
 */
using UnityEngine;

public class PersistantHeroData : MonoBehaviour 
{

	/// <summary>
	/// Set by either retain message and cleared by OnDoNotRetainData and at the end of every
	/// OnPersistData, so recorded armour carries over only one level load.
	/// </summary>
	private bool persist = false;
	private bool hasHelmet = false;
	private bool hasKelar = false;
	private bool roboKevlarActive = false;
	
	void OnRetainData() {
		GameObject player = CachedUniqueTagObjectMap.GetObject ("Player");
		PlayerArmourController armourPlayerController = player.GetComponent<PlayerArmourController> ();
		hasHelmet = armourPlayerController.HasHelmet ();
		hasKelar = armourPlayerController.HasKevlar ();
		roboKevlarActive = armourPlayerController.RoboKevlarActive ();
		persist = true;
    }
	
	void OnRetainPowerupsOnlyData() {
		GameObject player = CachedUniqueTagObjectMap.GetObject ("Player");
		PlayerArmourController armourPlayerController = player.GetComponent<PlayerArmourController> ();
		// Helmet and kevlar are granted here whatever the player currently wears; only the robo
		// kevlar state is read from the player.
		hasHelmet = true;
		hasKelar = true;
		roboKevlarActive = armourPlayerController.RoboKevlarActive ();
		persist = true;
    }
	
    void OnDoNotRetainData() {
        persist = false;
		
		// Each button is found by tag and skipped if absent. Its logic and HUD components are
		// reset together so the power-up state and its display stay in step.
		GameObject heroTimeButton = CachedUniqueTagObjectMap.GetObject ("HeroTimeButton");
		if (heroTimeButton != null) {
			HeroTime timeButtonLogic = heroTimeButton.GetComponent<HeroTime>();
			ConsumableItemHUDButton timeButtonVisual = heroTimeButton.GetComponent<ConsumableItemHUDButton>();
			timeButtonLogic.ResetPowerUp();
			timeButtonVisual.ResetButton();
		}

		GameObject airstrikeButton = CachedUniqueTagObjectMap.GetObject ("AirStrikeButton");
		if (airstrikeButton != null) {
			AirStrike airStrikeButtonLogic = airstrikeButton.GetComponent<AirStrike>();
			ConsumableItemHUDButton airStrikeButtonVisual = airstrikeButton.GetComponent<ConsumableItemHUDButton>();
			airStrikeButtonLogic.ResetPowerUp();
			airStrikeButtonVisual.ResetButton();
		}

		GameObject roboInvincibilityButton = CachedUniqueTagObjectMap.GetObject ("RoboMayhemButton");
		if (roboInvincibilityButton != null) {
			RoboInvicibility roboInvincibilityButtonLogic = roboInvincibilityButton.GetComponent<RoboInvicibility>();
			ConsumableItemHUDButton roboInvincibilityButtonVisual = roboInvincibilityButton.GetComponent<ConsumableItemHUDButton>();
			roboInvincibilityButtonLogic.ResetPowerUp();
			roboInvincibilityButtonVisual.ResetButton();
		}

		GameObject superAmmoButton = CachedUniqueTagObjectMap.GetObject ("SuperAmmoButton");
		if (superAmmoButton != null) {
			BonusBullets superAmmoButtonLogic = superAmmoButton.GetComponent<BonusBullets>();
			ConsumableItemHUDButton superAmmoButtonVisual = superAmmoButton.GetComponent<ConsumableItemHUDButton>();
			superAmmoButtonLogic.ResetPowerUp();
			superAmmoButtonVisual.ResetButton();
		}		
    }

    void OnPersistData() {
        if (persist) {
        	GameObject player = CachedUniqueTagObjectMap.GetObject ("Player");
			PlayerArmourController armourPlayerController = player.GetComponent<PlayerArmourController> ();
			Health playerHealth = player.GetComponent<Health> ();
			armourPlayerController.Initialise ();
			if (hasHelmet){
				armourPlayerController.PutOnHelmet ();
				// Each retained armour piece adds one to startingHealth, so a retained helmet plus
				// kevlar raises it by two.
				playerHealth.startingHealth ++;
			}
			if (hasKelar){
				armourPlayerController.PutOnKevlar ();
				playerHealth.startingHealth ++;
			}
			if (roboKevlarActive) {
				armourPlayerController.ActivateRoboKevlar();
			}

			armourPlayerController.useStartingArmour = false;

        }
        // Cleared even when nothing was applied, so a later load without a fresh retain call
        // leaves the new player untouched.
        persist = false;
    }
}
