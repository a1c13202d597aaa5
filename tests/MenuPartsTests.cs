using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The menu-side parts of the first scene, reached as the player reaches them: the pause menu's and the title's ways
// out (J05), the store's main menu, confirm, pop-up and restore (J10, J13), the chapter button (J04), settings (J25,
// J26), the achievements the code reports and the armory's outfit and coin magnet (J11, J12, J17, J24), the HUD (J08).
public class MenuPartsTests : GameTest
{
	UIMenuManager Menus { get { return UIMenuManager.GetInstance(); } }

	static PersistantLevelDataManager Levels { get { return PersistantLevelDataManager.GetInstance(); } }

	/// <summary>
	/// Transform.Find takes a path and reaches inactive children too, so closed menus can be found.
	/// </summary>
	GameObject Find(string path) { return GameObject.Find("UIManager").transform.Find(path).gameObject; }

	// A tap on a button of an open menu (its path under the UIManager) once its transition is over, then time for the next.
	void TapButton(string path) { TapButton(Find(path)); }

	/// <summary>
	/// An unknown ID makes GetAchievement return nothing, and this call then throws.
	/// </summary>
	static bool Complete(string achievementID) { return InGameAchievementManager.GetAchievement(achievementID).IsComplete(); }

	// J05: the pause menu restarts the level or goes to base camp, with time running again; the title quits the game.
	[Fact]
	public void PauseRestartsOrGoesToBaseCampAndTheTitleQuits()
	{
		StartGame();
		LoadLevel(FirstScene.FirstLevelScene);
		GameObject hero = GameObject.FindWithTag("Player");
		TapButton("HUD/PauseButton");
		TapButton("PauseMenu/RestartButton");
		EngineHost.RunSeconds(2f);
		Assert.Equal(FirstScene.FirstLevelScene, Application.loadedLevel);
		// Unity's == null is true for a destroyed object, so the restart replaced the hero rather
		// than moving him.
		Assert.True(hero == null && GameObject.FindWithTag("Player") != null);
		// Leaving the pause must set the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);

		TapButton("HUD/PauseButton");
		TapButton("PauseMenu/BaseCampButton");
		EngineHost.RunSeconds(2f);
		Assert.Equal("BaseCamp", Application.loadedLevelName);
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);
		Assert.Equal(1f, Time.timeScale);

		TapButton("TitleMenu/QuitButton");
		Assert.True(EngineHost.QuitRequested);
	}

	// J04, J10: a locked level leads to its unlock item: a tap shows the confirm, a tap while it stays up buys; with too
	// few coins the store says so and nothing is bought. Back goes to the store's main menu in one tap.
	[Fact]
	public void TheUnlockItemAsksForCoinsThenBuysOnTheSecondTapOfTheConfirm()
	{
		StartGame();
		TapButton("TitleMenu/PlayButton");
		// In a fresh game the second launcher is a locked one.
		LevelLauncher locked = Find("LevelSelectMenu/Levels").GetComponentsInChildren<LevelLauncher>()[1];
		TapButton(locked.lockedUIElement.gameObject);
		TapButton("LockedMessageMenu/ProceedButton");
		StoreItem unlock = Levels.GetUnlockItemForChapter(0);
		GameObject item = Find("StoreMenu").GetComponentsInChildren<StoreMenuItem>().First(i => i.StoreItem == unlock).uiElement.gameObject;

		TapButton(item);
		// The first tap only brings up the confirm, so no purchase is made yet.
		Assert.Equal("StoreMenu", Menus.GetCurrentMenu().name);
		TapButton(item);
		Assert.Equal("NotEnoughCoins", Menus.GetCurrentMenu().name);
		Assert.Equal(0, unlock.GetQuantity());
		TapButton("NotEnoughCoins/OKButton");

		// Exactly the cost is added, so the purchase is just affordable.
		Wallet.AddCoins(unlock.GetCost());
		TapButton(item);
		TapButton(item);
		Assert.Equal(1, unlock.GetQuantity());
		Assert.True(Levels.LevelUnlocked(locked.levelIndex));

		TapButton("StoreMenu/BackButton");
		Assert.Equal("StoreMainMenu", Menus.GetCurrentMenu().name);
	}

	// J13: a dismissed pop-up goes at once; the pop-up of an item the coins now buy opens the store at it, on top of
	// the store's main menu.
	[Fact]
	public void TheStorePopUpIsDismissedOrOpensItsItem()
	{
		StartGame();
		GameObject popup = Find("Notifications/StoreItemNotification");
		// The coins must make an item affordable for the pop-up to show.
		Wallet.AddCoins(2000);
		EngineHost.RunSeconds(0.5f);
		Assert.True(popup.animation.isPlaying);
		Tap(FirstScene.ScreenPosition(popup.transform.Find("DismissButton").gameObject));
		EngineHost.RunSeconds(0.5f);
		Assert.False(popup.animation.isPlaying);

		Wallet.AddCoins(2000);
		EngineHost.RunSeconds(0.5f);
		Tap(FirstScene.ScreenPosition(popup.transform.Find("OpenButton").gameObject));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("StoreMenu", Menus.GetCurrentMenu().name);
		Assert.Contains(Find("StoreMenu").GetComponentsInChildren<StoreMenuItem>(), i => i.StoreItem == Store.GetStoreItem("machine_gun"));
		TapButton("StoreMenu/BackButton");
		Assert.Equal("StoreMainMenu", Menus.GetCurrentMenu().name);
	}

	// J10, J22: the store's main menu leads to the items and restores earlier purchases through the vendor, the tap
	// counted by its analytics trigger (which logs that it may be out of date).
	[Fact]
	public void TheStoreMainMenuRestoresPurchasesAndLeadsToTheItems()
	{
		StartGame();
		TapButton("TitleMenu/StoreButton");
		Assert.Equal("StoreMainMenu", Menus.GetCurrentMenu().name);
		// The vendor stub reports the restore on the console, which is captured here.
		string log = ConsoleOutputOf(() => TapButton("StoreMainMenu/RestorePurchasesButton"));
		Assert.Contains("InAppVendorStub.RestoreTransactions()", log);
		Assert.Contains("TriggerAnalyticsEvent this could be out of date", EngineHost.Errors);

		TapButton("StoreMainMenu/ArmoryButton");
		Assert.Equal("StoreMenu", Menus.GetCurrentMenu().name);
	}

	// J04: the level data found at start reaches the level list before it opens (LevelDataLoadedListener); the
	// chapter's button shows open and its locked way to the store does not.
	[Fact]
	public void LevelSelectHasTheLoadedLevelsAndTheOpenChapter()
	{
		StartGame();
		Levels.UnlockLevel(FirstScene.FirstLevelScene);
		// The unlock is saved before the restart so that the restart reads it back.
		SaveGameManager.Trigger(SaveGameManager.onLevelEndedEvent, true);
		RestartGame();
		// Passing true includes inactive texts; index 1 is the button of the level after the
		// first.
		Assert.Equal(Levels.GetFullLevelName(FirstScene.FirstLevelScene + 1), Find("LevelSelectMenu/Levels").GetComponentsInChildren<TextMesh>(true).Where(t => t.name == "LevelButtonText").ElementAt(1).text);

		TapButton("TitleMenu/PlayButton");
		Assert.Equal(UIElement.UIElementState.Normal, Find("LevelSelectMenu/ChapterButton").GetComponent<UIElement>().State);
		Assert.Equal(UIElement.UIElementState.Disabled, Find("LevelSelectMenu/ChapterLockedButton").GetComponent<UIElement>().State);
	}

	// J25, J08: the volume and the crosshair toggle are kept for the next run; the frame rate is set to 60.
	[Fact]
	public void VolumeAndCrosshairToggleAreKeptNextRun()
	{
		StartGame();
		Assert.Equal(60, Application.targetFrameRate);
		TapButton("TitleMenu/SettingsButton");
		TapButton("SettingsMenu/VolumeHalfButton");
		Assert.Equal(0.5f, AudioListener.volume);
		TapButton("SettingsMenu/CrosshairToggle");
		PCCustomCursor cursor = GameObject.Find("CustomCursor").GetComponent<PCCustomCursor>();
		Assert.False(cursor.useCustomCursor);
		// Toggle state 1 is the crosshair turned off.
		Assert.Equal(1, Find("SettingsMenu/CrosshairToggle").GetComponent<UIToggle>().CurrentToggleStateIndex);

		RestartGame();
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(1, Find("SettingsMenu/CrosshairToggle").GetComponent<UIToggle>().CurrentToggleStateIndex);
		TapButton("TitleMenu/SettingsButton");
		TapButton("SettingsMenu/CrosshairToggle");
		Assert.True(GameObject.Find("CustomCursor").GetComponent<PCCustomCursor>().useCustomCursor);
	}

	// J25, J07: after 300 slow frames on the title the low-frame-rate prompt comes up once ever; its button takes taps
	// only after a second.
	[Fact]
	public void ASlowTitleBringsUpTheFrameRatePromptOnce()
	{
		StartGame();
		// 301 frames of 0.05 seconds run at 20 frames per second, one frame past the 300 that
		// count.
		EngineHost.RunFrames(301, 0.05f);
		Assert.Equal("LowFrameRatePrompt", Menus.GetCurrentMenu().name);
		EngineHost.RunSeconds(0.3f);
		Tap(FirstScene.ScreenPosition(Find("LowFrameRatePrompt/OKButton")));
		// A tap 0.3 seconds in is ignored and the prompt stays up.
		Assert.Equal("LowFrameRatePrompt", Menus.GetCurrentMenu().name);
		EngineHost.RunSeconds(1f);
		TapButton("LowFrameRatePrompt/OKButton");
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);

		RestartGame();
		EngineHost.RunFrames(301, 0.05f);
		// The prompt was saved as shown, so a slow second run does not bring it back.
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);
	}

	// J26: the settings' reset brings back the help pop-ups a run has shown.
	[Fact]
	public void ResetTutorialsForgetsTheShownPopUps()
	{
		StartGame();
		PersistentShowOncePopupData shown = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistentShowOncePopupData>();
		shown.MarkPopupAsShown("HelpFirstHit");
		TapButton("TitleMenu/SettingsButton");
		TapButton("SettingsMenu/ResetTutorialsButton");
		Assert.False(shown.HasShownPopup("HelpFirstHit"));
		// The reset is also written to PlayerPrefs in this form.
		Assert.Equal("ID_POPUPS_SHOWN,0,", PlayerPrefs.GetString("SHOW_ONCE"));
	}

	// J08, J07, J25, J16: when a level starts the HUD shows that level's high score as its target, switches the cursor to
	// the crosshair (AutomaticInvoke), whose shoot clip each shot plays, and keeps the screen awake for 10 minutes, 2 once
	// it goes.
	[Fact]
	public void TheHUDShowsTheTargetScoreTheCrosshairAndKeepsTheScreenAwake()
	{
		StartGame();
		Levels.SetHighscore(FirstScene.FirstLevelScene, 6000, GameModes.Story);
		Levels.SetHighscore(FirstScene.FirstLevelScene + 2, 7000, GameModes.Story);
		LoadLevel(FirstScene.FirstLevelScene);
		// Loading another level first shows that the target comes from the level loaded last:
		// 7000, not 6000.
		LoadLevel(FirstScene.FirstLevelScene + 2);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("7000", GameObject.Find("LevelHUD").transform.Find("TargetScore/TargetScoreText").GetComponent<TextMesh>().text);
		Assert.True(Find("CustomCursor/Crosshair").renderer.enabled);
		Assert.False(Find("CustomCursor/Pointer").renderer.enabled);
		Tap(Camera.main.WorldToScreenPoint(LevelScene.EnemyPosition));
		Assert.True(Find("CustomCursor/Crosshair").animation.IsPlaying("CrosshairShoot"));
		// 600 seconds is 10 minutes; 120 below is 2.
		Assert.Equal(600, Screen.sleepTimeout);

		TapButton("HUD/PauseButton");
		Assert.Equal(120, Screen.sleepTimeout);
	}

	// J16: a tap while the tally counts up hurries it: the score and the new high score are up at once.
	[Fact]
	public void ATapHurriesTheTally()
	{
		StartGame();
		PlayFirstLevel();
		ShootTheEnemiesAndReachTheChopper(0.5f);
		// A tap anywhere counts, so a corner pixel is used.
		Tap(new Vector3(5f, 5f, 0f));
		EngineHost.RunSeconds(2f);
		Assert.Equal(Levels.GetHighscore(FirstScene.FirstLevelScene, GameModes.Story).ToString(), Find("ScoreTallyMenu/Highscore").GetComponent<TextMesh>().text);
	}

	// J03: each level ended at the chopper in Arcade, a mode that grows harder, adds a whole level of difficulty.
	[Fact]
	public void ArcadeGrowsHarderAtEachLevelEnd()
	{
		StartGame();
		Wallet.AddCoins(10000);
		Store.GetStoreItem("unlock_modes").Selected();
		TapButton("TitleMenu/ModesButton");
		TapButton("ModeSelectMenu/ArcadeMode/ArcadeButton");
		LaunchFirstLevel();
		Enter("Chopper");
		// One level end adds exactly one level of difficulty.
		Assert.Equal(1, GameModeManager.GetDifficultyCount());
	}

	// J28: the first scene loaded again leaves the one audio controller, which holds the music that plays.
	[Fact]
	public void TheFirstSceneLoadedAgainKeepsOneAudioController()
	{
		StartGame();
		// Scene 0 loaded again must not leave a second controller behind.
		LoadLevel(0);
		LoadLevel(FirstScene.FirstLevelScene);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AudioControllerSingleton)));
		Assert.True(AudioControllerSingleton.GetInstance().GetComponentInChildren<MusicController>().musicSource.isPlaying);
	}

	// J28: when the next level's theme takes over, the old one fades out and the new one fades in from silence (with a
	// fade-in length of 2 seconds set on the music controller, as the editor may set it).
	[Fact]
	public void TheNextLevelsThemeFadesIn()
	{
		StartGame();
		MusicController music = GameObject.FindWithTag("MusicController").GetComponent<MusicController>();
		// The fade length is set before the load so that the new theme uses it.
		music.fadeInLength = 2f;
		LoadLevel(FirstScene.FirstLevelScene);
		EngineHost.RunSeconds(16f);
		LoadLevel(FirstScene.FirstLevelScene + 1);
		EngineHost.RunSeconds(15.5f);
		Assert.Same(Levels.GetLevelData(FirstScene.FirstLevelScene + 1).themeMusicLoop, music.musicSource.clip);
		// Partway through the 2 second fade from silence the volume is still low; two seconds
		// later it is at 1.
		Assert.InRange(music.musicSource.volume, 0.1f, 0.5f);
		EngineHost.RunSeconds(2f);
		Assert.Equal(1f, music.musicSource.volume);
	}

	// J17: every achievement ID that a ReportAchievement call of the game names is in the list.
	[Fact]
	public void EveryReportedAchievementIsInTheList()
	{
		StartGame();
		// The path climbs four directories from the test output to the source tree, so it depends
		// on that layout.
		string src = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "src");
		// Only literal first arguments of lowercase letters and underscores are found; IDs passed
		// in variables escape the scan.
		string[] ids = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
			.SelectMany(file => Regex.Matches(File.ReadAllText(file), "ReportAchievement\\s*\\(\\s*\"([a-z_]+)\"").Select(m => m.Groups[1].Value))
			.Distinct().ToArray();
		// An ID known to be reported shows the scan found something. With no IDs, Assert.All would
		// pass on an empty array.
		Assert.Contains("share", ids);
		Assert.All(ids, id => Assert.NotNull(InGameAchievementManager.GetAchievement(id)));
	}

	// J24, J17: the title's more-games and Greenlight pages count towards their achievements.
	[Fact]
	public void TheTitlesWebPagesCompleteTheirAchievements()
	{
		StartGame();
		string log = ConsoleOutputOf(() =>
		{
			TapButton("TitleMenu/MoreGamesButton");
			TapButton("TitleMenu/GreenlightButton");
		});
		Assert.Contains("OpenURL: http://community.example/sharedfiles/filedetails/?id=0", log);
		Assert.True(Complete("avid_gamer") && Complete("greenlight"));
	}

	// J17, J07: a day played counts once towards playing three days in a row, on a restart or a regained focus (which
	// the old auto pause only logs).
	[Fact]
	public void ADayPlayedCountsOnceTowardsRepeatOffender()
	{
		StartGame();
		EngineHost.RunSeconds(0.5f);
		// 33 is one day of three, compared after rounding to whole numbers.
		Assert.Equal(33f, InGameAchievementManager.GetAchievement("repeating_offender").GetCompletionPercentage(), 0);
		// The day is saved so the restart reads it back.
		SaveGameManager.Trigger(SaveGameManager.onLevelEndedEvent, true);

		RestartGame();
		string log = ConsoleOutputOf(() =>
		{
			EngineHost.SendToAll("OnApplicationFocus", true);
			EngineHost.RunSeconds(0.5f);
		});
		// Neither the restart nor the regained focus counts the same day again.
		Assert.Equal(33f, InGameAchievementManager.GetAchievement("repeating_offender").GetCompletionPercentage(), 0);
		Assert.Contains("AutoPauseOnFocusLost.OnApplicationFocus() is obsolete", log);
	}

	// J11, J17: the outfit achievement completes only while helmet, kevlar and machine gun are all worn.
	[Fact]
	public void TheOutfitAchievementNeedsTheWholeOutfit()
	{
		StartGame();
		// The coins cover the helmet, the machine gun and later the kevlar.
		Wallet.AddCoins(5750);
		Store.GetStoreItem("helmet").Selected();
		Store.GetStoreItem("machine_gun").Selected();
		EngineHost.RunSeconds(1.5f);
		Assert.False(Complete("commando"));

		Store.GetStoreItem("kevlar").Selected();
		EngineHost.RunSeconds(1.5f);
		Assert.True(Complete("commando"));
	}

	// J11, J12: the helmet collects coins once its coin magnet is bought, and after a restart: an enemy's dropped coins
	// fly to the wallet.
	[Fact]
	public void TheCoinMagnetMakesTheHelmetCollectCoins()
	{
		StartGame();
		EquipmentAutoCoinCollector collector = Store.GetStoreItem("helmet").GetComponent<EquipmentAutoCoinCollector>();
		Wallet.AddCoins(2750);
		Store.GetStoreItem("helmet").Selected();
		Assert.False(collector.AutoCollects());
		Store.GetStoreItem("coin_magnet").Selected();
		Assert.True(collector.AutoCollects());

		RestartGame();
		// The component is read again because the restart gives new objects; the magnet must have
		// been saved.
		Assert.True(Store.GetStoreItem("helmet").GetComponent<EquipmentAutoCoinCollector>().AutoCollects());
		LoadLevel(4);
		int coins = Wallet.GetCoins();
		Vector3 purser = GameObject.Find("Purser").transform.position;
		Shoot(purser);
		Shoot(purser);
		EngineHost.RunSeconds(1f);
		// The coins are never shot, so only the magnet can bring them in: 10 coins at the mint
		// value each.
		Assert.Equal(coins + 10 * Wallet.GetCoinMintValue(), Wallet.GetCoins());
	}
}
