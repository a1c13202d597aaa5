/*
 * Offers a one-time coin award to players whose saved preferences hold a legacy marker.
 * CheckShouldPrompt returns false once the award has been claimed. Otherwise it shows the prompt
 * only when the "LEGACY" value passes the CRC check against "LEGACY_CRC". ShowPrompt remembers the
 * current menu so that ReturnToMenu can go back to it. AwardCoins grants the coins under a fixed
 * award name and saves the wallet.
 */
using UnityEngine;

public class LegacyAwardPrompt : MonoBehaviour {
	public UIMenuManager uiManager;
	
	public UIMenu promptMenu;
	
	private UIMenu returnMenu;
	
	private int coinsReward = 20000;
	private string legacyAwardName = "legacyAwardName";
	public static bool testLegacyLoadAward = false;

	public static bool testLegacyLoad = false;
		
	private void AwardCoins() {
		// The award name is passed along with the coins; CheckShouldPrompt tests this same name to
		// stop the prompt from appearing again.
		Wallet.AwardCoins(legacyAwardName, coinsReward, true);
		Wallet.SaveWallet();
	}
	
	public void ShowPrompt() {
		
		returnMenu = uiManager.GetCurrentMenu();
		
		uiManager.TransitionToMenu(promptMenu,
			UIMenuManager.TransitionType.Forward,
			UIMenuManager.StackOptions.Pop,
			UIMenuManager.TransitionOptions.TransitionBoth
			);
	}
	
	public void ReturnToMenu() {
		if(returnMenu == null) {
			return;
		}
		
		uiManager.TransitionToMenu(returnMenu,
			UIMenuManager.TransitionType.Forward,
			UIMenuManager.StackOptions.Pop,
			UIMenuManager.TransitionOptions.TransitionBoth
			);
		
		// Clearing the saved menu makes a second ReturnToMenu call do nothing until ShowPrompt
		// runs again.
		returnMenu = null;
	}
	
	public bool CheckShouldPrompt() {
		
		if(Wallet.ClaimedAward(legacyAwardName)) {
			return false;
		}
		
		bool prompted = false;
		// Both keys must exist. A player with only one of them is never prompted.
		if(PlayerPrefs.HasKey("LEGACY") && PlayerPrefs.HasKey("LEGACY_CRC")) {
			string first = PlayerPrefs.GetString("LEGACY");
			string second = PlayerPrefs.GetString("LEGACY_CRC");
			
			if(CRCCheckManager.CheckCRCValid(first, second)) {
				ShowPrompt();
				prompted = true;
			}
		}
		return prompted;
	}
}
