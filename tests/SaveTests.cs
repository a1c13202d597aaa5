/*
 * Checks what the game saves and loads again. Each test changes state through the game's managers
 * (wallet, store, levels, achievements, statistics, review prompt), then saves, either through the
 * level-end event as EndLevel fires it or through an explicit SaveWallet. It checks the files
 * under dataFolder or the PlayerPrefs, then calls RestartGame and checks that the state came back.
 * Earlier saves are written through CRCData so that they pass the same check as the game's own
 * files, and a save with a changed byte must be refused.
 */
using System.IO;
using UnityEngine;
using Xunit;

// J02 levels, J03 modes, J10 store, J11 equipment, J12 coins, J13 store pop-ups, J17 achievements, J22 analytics,
// J23 rate prompt, J26 show-once pop-ups, J27 statistics, the level-end save (J16), and the rules they rest on.
public class SaveTests : GameTest
{
	UIMenuManager Menus { get { return UIMenuManager.GetInstance(); } }

	PersistantLevelDataManager Levels { get { return PersistantLevelDataManager.GetInstance(); } }

	/// <summary>
	/// Every save file lives directly in the per-test dataFolder.
	/// </summary>
	string SaveFile(string name) { return Path.Combine(dataFolder, name); }

	GameObject Find(string path) { return GameObject.Find("UIManager").transform.Find(path).gameObject; }

	// What ScoreTally does when its tally ends.
	static void EndLevel() { SaveGameManager.Trigger(SaveGameManager.onLevelEndedEvent, true); }

	// A save file as an earlier version of the game left it: its fields after their CRC.
	void WriteEarlierSave(string name, System.Action<BinaryWriter> write)
	{
		// The fields are written with BinaryWriter, so strings carry length prefixes and integers
		// take four bytes, as the loaders read them.
		MemoryStream data = new MemoryStream();
		write(new BinaryWriter(data));
		ulong crc = 0;
		// These saves are written before StartGame, so the folder may not exist yet;
		// CreateDirectory does nothing when it already does.
		Directory.CreateDirectory(dataFolder);
		// The fields are wrapped with their CRC so that the load accepts them instead of refusing
		// them as changed.
		File.WriteAllBytes(SaveFile(name), CRCCheckManager.CRCData(data.ToArray(), ref crc));
	}

	[Fact]
	public void ALevelsUnlockAndHighScoreAreSavedAtLevelEndAndFoundNextRun()
	{
		StartGame();
		Assert.True(Levels.LevelUnlocked(2));
		Assert.False(Levels.LevelUnlocked(3));

		Levels.SetHighscore(2, 6000, GameModes.Story);
		// Unlocking level 2 as completed unlocks level 3, the next one; level 4 stays locked.
		Levels.UnlockLevel(2);
		EndLevel();
		Assert.True(File.Exists(SaveFile("unlocked.save")));
		Assert.True(File.Exists(SaveFile("G:LocalPlayerscores.save")));

		RestartGame();
		Assert.True(Levels.LevelUnlocked(3));
		Assert.False(Levels.LevelUnlocked(4));
		Assert.Equal(6000, Levels.GetHighscore(2, GameModes.Story));
		// The saved high score of 6000 earns this level two medals by its thresholds.
		Assert.Equal(2, Levels.GetMedalEarnedCount(2, GameModes.Story));
	}

	[Fact]
	public void ACoinItemBoughtWithEnoughCoinsIsSavedReportedAndEquipped()
	{
		StartGame();
		Wallet.AddCoins(2000);
		StoreItem shotgun = Store.GetStoreItem("shotgun");

		shotgun.Selected();

		Assert.Equal(1, shotgun.GetQuantity());
		// 2000 coins minus the shotgun's 1500-coin price leaves 500; a bought item is also
		// equipped at once.
		Assert.Equal(500, Wallet.GetCoins());
		Assert.True(File.Exists(SaveFile("store.save")));
		Assert.True(shotgun.IsEquipped());
		// The purchase achievement is completed a frame or two later, not during the purchase
		// call.
		EngineHost.RunFrames(2);
		Assert.True(InGameAchievementManager.GetAchievement("armory_purchase").IsComplete());
	}

	// J11: what is equipped is kept next run, with the prefabs the level loads, also for what was equipped by default.
	[Fact]
	public void EquipmentChosenInTheArmoryIsKeptNextRun()
	{
		StartGame();
		Assert.True(Store.GetStoreItem("pistol").IsEquipped());
		Wallet.AddCoins(1000);
		Store.GetStoreItem("kevlar").Selected();
		Assert.Same(Store.GetStoreItem("kevlar").equipment, Equipment.GetEquippedEquipment(Equipment.EquipmentType.Kevlar));
		Assert.False(Store.GetStoreItem("tank_top").IsEquipped());

		Store.GetStoreItem("tank_top").Selected();
		Assert.True(Store.GetStoreItem("tank_top").IsEquipped());
		// Selecting kevlar again, once it is owned, equips it in place of the tank top before the
		// level-end save.
		Store.GetStoreItem("kevlar").Selected();
		EndLevel();

		RestartGame();
		Assert.True(Store.GetStoreItem("kevlar").IsEquipped());
		Assert.Equal("Kevlar", Equipment.GetEquippedEquipment(Equipment.EquipmentType.Kevlar).prefabName);
		Assert.True(Store.GetStoreItem("pistol").IsEquipped());
		Assert.NotNull(Equipment.GetEquippedPrefab(Equipment.EquipmentType.Weapon));
		Assert.NotNull(Equipment.GetEquippedPrefab(Equipment.EquipmentType.Kevlar));
	}

	[Fact]
	public void CoinsShowOnTheTitleAndAreKeptWithTheStore()
	{
		StartGame();
		Wallet.AddCoins(300);
		EngineHost.RunFrames(1);
		Assert.Equal("r300", Find("TitleMenu/Coins/CoinsText").GetComponent<TextMesh>().text);
		// Nothing here fires the level-end event, so the wallet must be saved explicitly to be
		// found after the restart.
		Wallet.SaveWallet();

		RestartGame();
		Assert.Equal(300, Wallet.GetCoins());
		Assert.Equal("r300", Find("TitleMenu/Coins/CoinsText").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void NewCoinsBringUpAGunTheyCanBuy()
	{
		StartGame();
		Wallet.AddCoins(2000);
		// Two frames let the new total bring up the notification for the first gun it can pay for,
		// the 1500-coin shotgun.
		EngineHost.RunFrames(2);

		GameObject popup = Find("Notifications/StoreItemNotification");
		Assert.True(popup.animation.isPlaying);
		Assert.Equal("Shotgun", popup.transform.Find("Title").GetComponent<TextMesh>().text);
		Assert.Equal("r1500", popup.transform.Find("CoinPrice").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void AnAchievementCompletesOncePaysOnceShowsAndIsSaved()
	{
		StartGame();
		InGameAchievement barrels = InGameAchievementManager.GetAchievement("destroy_barrel");
		// Nine reports leave the achievement incomplete and unpaid; the tenth completes it, and
		// completion pays 500 coins.
		for(int i = 0; i < 9; i++) InGameAchievementManager.ReportAchievement("destroy_barrel", 1);
		EngineHost.RunFrames(1);
		Assert.False(barrels.IsComplete());
		Assert.Equal(0, Wallet.GetCoins());

		InGameAchievementManager.ReportAchievement("destroy_barrel", 1);
		EngineHost.RunFrames(2);
		Assert.True(barrels.IsComplete());
		Assert.Equal(500, Wallet.GetCoins());
		Assert.Equal("Barrel Buster", Find("Notifications/AchievementNotification/Title").GetComponent<TextMesh>().text);
		Assert.Equal("r500", Find("Notifications/AchievementNotification/Coins").GetComponent<TextMesh>().text);
		Assert.True(File.Exists(SaveFile("G:LocalPlayerachievements.save")));

		// A report after completion pays nothing more.
		InGameAchievementManager.ReportAchievement("destroy_barrel", 1);
		EngineHost.RunFrames(2);
		Assert.Equal(500, Wallet.GetCoins());

		RestartGame();
		Assert.True(InGameAchievementManager.GetAchievement("destroy_barrel").IsComplete());
		Assert.Equal(500, Wallet.GetCoins());
	}

	[Fact]
	public void AnalyticsTakeTheSessionsPagesAndStoreEvents()
	{
		StartGame();
		Assert.True(AnalyticsManager.InstanceExists());
		Wallet.AddCoins(500);
		Store.GetStoreItem("air_strike").Selected();
		Menus.ShowMenu("SettingsMenu", UIMenuManager.StackOptions.Push);
		EngineHost.RunFrames(2);
		// The analytics hooks run on the session, the store purchase and the menu change; the test
		// passes only if no errors were logged.
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ARateAnswerOfNeverIsKeptAcrossRuns()
	{
		// The rate prompt is checked on Android, so the platform is set again after the restart as
		// well.
		Platforms.platform = Platform.Android;
		StartGame();
		ReviewApp review = (ReviewApp)Object.FindObjectOfType(typeof(ReviewApp));
		// Thirty completed levels make the prompt due in both runs; only the saved "never" answer
		// keeps it away the second time.
		for(int i = 0; i < 30; i++) review.LevelCompleted();

		Assert.True(review.CheckShouldPrompt());
		Assert.Equal("RateItMenu", Menus.GetCurrentMenu().name);
		EngineHost.RunSeconds(FirstScene.TransitionLength + 0.1f);
		Tap(FirstScene.ScreenPosition(Find("RateItMenu/NeverButton")));

		RestartGame();
		Platforms.platform = Platform.Android;
		review = (ReviewApp)Object.FindObjectOfType(typeof(ReviewApp));
		for(int i = 0; i < 30; i++) review.LevelCompleted();
		Assert.False(review.CheckShouldPrompt());
	}

	// J23: a rating of the version before an update does not rate the new one, which is asked for again.
	[Fact]
	public void AfterAnUpdateTheNewVersionIsAskedToBeRated()
	{
		WriteEarlierSave("review.save", save =>
		{
			// The earlier save records 0.9 as both the last version and the rated version, in the
			// state RatedThisVersion; the running version differs, so the prompt is due again.
			foreach(string field in new string[] { "ID_LAST_VERSION", "0.9", "ID_RATED_VERSIONS", "0.9", "ID_RATE_STATE", "RatedThisVersion", "ID_REVIEW_APP_END" })
				save.Write(field);
		});
		Platforms.platform = Platform.Android;
		StartGame();
		ReviewApp review = (ReviewApp)Object.FindObjectOfType(typeof(ReviewApp));
		for(int i = 0; i < 30; i++) review.LevelCompleted();

		Assert.True(review.CheckShouldPrompt());
	}

	// J27: a stat that an update took out of the game is passed over in its save; the others load.
	[Fact]
	public void AStatNoLongerInTheGameIsPassedOverInItsSave()
	{
		WriteEarlierSave("statistics.save", save =>
		{
			// The loader must skip Grenades together with its value 4 so that the next record,
			// TotalShots, reads as 9.
			save.Write("ID_COUNTER"); save.Write("Grenades"); save.Write(4);
			save.Write("ID_COUNTER"); save.Write("TotalShots"); save.Write(9);
			save.Write("ID_STATS_MANAGER_END");
		});
		StartGame();

		Assert.Equal(9, GameObject.Find("TotalShotsCounter").GetComponent<StatCounter>().Count);
	}

	[Fact]
	public void AShownHelpPopupIsRememberedAfterTheLevelEnds()
	{
		StartGame();
		PersistentShowOncePopupData shown = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistentShowOncePopupData>();
		shown.MarkPopupAsShown("HelpFirstHit");
		EndLevel();
		// The show-once list is stored as the marker, a count of 1, then each name, each followed
		// by a comma.
		Assert.Equal("ID_POPUPS_SHOWN,1,HelpFirstHit,", PlayerPrefs.GetString("SHOW_ONCE"));

		RestartGame();
		shown = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistentShowOncePopupData>();
		Assert.True(shown.HasShownPopup("HelpFirstHit"));
		Assert.False(shown.HasShownPopup("HelpLastHealth"));
	}

	// J03, J27: each enemy shot dead adds one to the body count, which mode select counts down to a mode's unlock; the kills,
	// shots and hits are saved when the level ends in the tally, and found next run. A tap on a button is not a shot.
	[Fact]
	public void KillsShotsAndHitsAreCountedSavedAtLevelEndAndCountTowardsTheModes()
	{
		StartGame();
		PlayFirstLevel();
		// The taps on pause and resume must not count as shots: the six shots and six hits checked
		// below come from the enemies alone.
		TapButton("HUD", "PauseButton");
		TapButton("PauseMenu", "ResumeButton");
		ShootTheEnemiesAndReachTheChopper();
		Assert.True(File.Exists(SaveFile("statistics.save")));
		TapTallyButton("NextButton");
		Assert.Equal(6, GameObject.Find("TotalShotsCounter").GetComponent<StatCounter>().Count);

		RestartGame();
		Assert.Equal(3, GameObject.FindWithTag("BodyCounter").GetComponent<StatCounter>().Count);
		Assert.Equal(6, GameObject.Find("TotalShotsCounter").GetComponent<StatCounter>().Count);
		Assert.Equal(6, GameObject.Find("TotalHitsCounter").GetComponent<StatCounter>().Count);
		EngineHost.RunSeconds(FirstScene.TransitionLength);
		Tap(FirstScene.ScreenPosition(Find("TitleMenu/ModesButton")));
		// Three kills are counted, so 247 remain before Timebomb unlocks at 250, and its button
		// stays disabled.
		Assert.Equal("247 kills to unlock", Find("ModeSelectMenu/TimebombMode/UnlockText").GetComponent<TextMesh>().text);
		Assert.Equal(UIElement.UIElementState.Disabled, Find("ModeSelectMenu/TimebombMode/TimebombButton").GetComponent<UIElement>().State);
	}

	[Fact]
	public void AChangedSaveIsRefused()
	{
		StartGame();
		Wallet.AddCoins(2000);
		Levels.UnlockLevel(2);
		EndLevel();
		foreach(string file in new string[] { "store.save", "unlocked.save" })
		{
			byte[] bytes = File.ReadAllBytes(SaveFile(file));
			// Flipping one bit in each file makes the CRC check fail on load, so both saves are
			// refused: no coins, and level 3 stays locked.
			bytes[12] ^= 0x20;
			File.WriteAllBytes(SaveFile(file), bytes);
		}

		RestartGame();
		Assert.Equal(0, Wallet.GetCoins());
		Assert.False(Levels.LevelUnlocked(3));
	}

	// J12: the title asks for the legacy award, which a new player has not; an award pays once, also after a restart.
	[Fact]
	public void AnAwardPaysOnceAcrossRuns()
	{
		StartGame();
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);
		Assert.False(Find("LegacyAwardMenu").activeSelf);
		Assert.Equal(0, Wallet.GetCoins());
		// Awards are keyed by name: the second "share" award pays nothing, and the same holds
		// after the restart, as the saved wallet remembers the claim.
		Wallet.AwardCoins("share", 100);
		Wallet.AwardCoins("share", 100);
		Assert.Equal(100, Wallet.GetCoins());
		Wallet.SaveWallet();

		RestartGame();
		Wallet.AwardCoins("share", 100);
		Assert.Equal(100, Wallet.GetCoins());
		Assert.True(Wallet.ClaimedAward("share"));
	}

	[Fact]
	public void WithoutPaymentNothingIsGiven()
	{
		StartGame();
		Wallet.AddCoins(1000);
		StoreItem machineGun = Store.GetStoreItem("machine_gun");
		// The machine gun costs more than 1000 coins, so nothing is bought, no coins are spent,
		// the not-enough-coins menu opens and the pistol stays equipped.
		machineGun.Selected();
		Assert.Equal(0, machineGun.GetQuantity());
		Assert.Equal(1000, Wallet.GetCoins());
		Assert.Equal("NotEnoughCoins", Menus.GetCurrentMenu().name);
		Assert.True(Store.GetStoreItem("pistol").IsEquipped());

		StoreItem coinPack = Store.GetStoreItem("coins_10000");
		// The coin pack is bought with payment, not coins; with no payment made, the purchase does
		// not start and nothing is granted.
		Assert.False(coinPack.StartPurchase());
		Assert.Equal(0, coinPack.GetQuantity());

		Wallet.SpendCoins(900);
		StoreItem continues = Store.GetStoreItem("continues_1");
		// No continue is owned, so using one fails; and since nothing was bought, no store save is
		// written.
		Assert.False(continues.UseItem());
		Assert.Equal(0, continues.GetQuantity());
		Assert.Equal(100, Wallet.GetCoins());
		Assert.False(File.Exists(SaveFile("store.save")));
	}

	[Fact]
	public void ALevelUnlocksTheNextAndTheChapterItemUnlocksTheChapter()
	{
		StartGame();
		Assert.True(Levels.LevelUnlocked(0) && Levels.LevelUnlocked(1) && Levels.LevelUnlocked(2));
		Levels.UnlockLevel(2);
		Assert.True(Levels.LevelUnlocked(3));
		Assert.False(Levels.LevelUnlocked(4));

		Wallet.AddCoins(5000);
		// The chapter item opens level 4 too, leaving chapter index 0 completely unlocked.
		Store.GetStoreItem("unlock_chapter_1").Selected();
		Assert.True(Levels.LevelUnlocked(4));
		Assert.True(Levels.ChapterCompletelyUnlocked(0));
	}
}
