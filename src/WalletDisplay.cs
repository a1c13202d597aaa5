/*
 * Shows the wallet's coin total on optional digit and text displays, redrawing lazily: start,
 * enable, level loads and coin add or spend events set a dirty flag, and Update clears it by
 * reading Wallet again.
 */
using UnityEngine;

public class WalletDisplay : MonoBehaviour {
	
	public SlideOnOff slideOnOff;
	public FastDigits fastDigits;
	public TextMesh text;
	
	private bool displayDirty = true;
	
	void Start () {
		Wallet.AddListener(gameObject);		
		displayDirty = true;
	}
	
	void OnEnable() {
		displayDirty = true;
	}
	
	
	void OnLevelWasLoaded(int levelIndex) {
		displayDirty = true;
	}
	
	void SetValues () {
		displayDirty = false;
		int coins = Wallet.GetCoins();
		
		if(fastDigits) {
			fastDigits.SetDigits(coins);
		}
		
		if(text) {
			text.text = "r" + coins.ToString ();
		}
	}
		
	public void CoinsAdded (int totalCoins) {
		if (slideOnOff != null) {
			// Only additions slide the panel on; spending just marks the display for a redraw.
			slideOnOff.SlideOn ();
		}
		displayDirty = true;
	}
	
	public void CoinsSpent (int totalCoins) {
		displayDirty = true;
	}
	
	void Update () {
		if(displayDirty) {
			SetValues ();
		}
	}
}
