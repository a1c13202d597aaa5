/*
 * Builds the between-level menus and their controllers in code, and wires each button as a list of
 * calls by method name. BuildMetaMenus is the entry point, and it must run after BuildMenus: it
 * reads the menuManager and uiRoot statics, the PauseGameControl and the TitleMenu, SettingsMenu,
 * HUD and PauseMenu menus that BuildMenus made. It also expects the save-system objects and an
 * AudioController object to exist, since it finds them by type or name. It appends its own menus
 * to menuManager.menus and hands the pieces to one another through fields. The
 * EndScreenSceneTransition, made early, is the target of the pause, tally, failed and mini-goal
 * buttons. The *Prefab methods are passed uncalled to EngineHost.Prefab, and the Meta* helpers
 * build the repeated parts and the lookups.
 */
using System;
using UnityEngine;

// The first scene's menus between levels: level select, store, achievements, mini goals, score tally, continue,
// settings, the rate prompt, leaderboards and sharing; and the music players under the AudioController. They sit on
// the objects of the save system (FirstScene.Save.cs) and are wired as the editor wires them.
public static partial class FirstScene
{
	/// <summary>
	/// The first level button's place and the step between buttons, handed to LevelSelectButtons in
	/// BuildMetaMenus; the store and achievement lists and the mini-goal slots repeat the same 2
	/// and -1.5 figures as literals.
	/// </summary>
	public static readonly Vector3 LevelButtonStart = new Vector3(0f, 2f, 0f);
	public static readonly Vector3 LevelButtonSpacing = new Vector3(0f, -1.5f, 0f);

	/// <summary>
	/// Needs BuildMenus to have run, and needs the save system's objects and an object named
	/// AudioController in the scene. Only reviewApp is checked for null. A missing
	/// StatisticsManager throws at .transform, and a missing AudioController throws at
	/// AddComponent. A missing level-data or notification manager is just stored as null in the
	/// fields that take it.
	/// </summary>
	static void BuildMetaMenus()
	{
		PersistantLevelDataManager levelData = MetaFind<PersistantLevelDataManager>();
		NotificationManager notifications = MetaFind<NotificationManager>();
		ReviewApp reviewApp = MetaFind<ReviewApp>();
		// The same PauseGameControl that BuildMenus added and that the HUD and pause-menu buttons
		// call, so the restart and base-camp buttons below unpause that one instance.
		PauseGameControl pause = menuManager.GetComponent<PauseGameControl>();
		// FindMenu matches on object name, so these strings must equal the names BuildMenus gave
		// to Menu. A mismatch yields null, and hud's first use through hud.gameObject then throws.
		UIMenu title = FindMenu("TitleMenu"), settings = FindMenu("SettingsMenu"), hud = FindMenu("HUD");

		// Each Menu call gives the menu an Animation, its three transitions and its analytics
		// detail, but does not put it in menuManager.menus; the Append below does that for these
		// thirteen.
		UIMenu background = Menu("StartScreenBackground");
		UIMenu loading = Menu("LoadingMenu");
		UIMenu levelSelect = Menu("LevelSelectMenu");
		UIMenu lockedMessage = Menu("LockedMessageMenu");
		UIMenu storeMain = Menu("StoreMainMenu");
		UIMenu store = Menu("StoreMenu");
		UIMenu achievements = Menu("AchievementsMenu");
		UIMenu miniGoals = Menu("MiniGoalsMenu");
		UIMenu tally = Menu("ScoreTallyMenu");
		UIMenu failed = Menu("MissionFailedMenu");
		UIMenu continueMenu = Menu("ContinueMenu");
		UIMenu rateIt = Menu("RateItMenu");
		UIMenu tweet = Menu("TweetMessageMenu");
		UIMenu[] metaMenus = { background, loading, levelSelect, lockedMessage, storeMain, store, achievements, miniGoals, tally, failed, continueMenu, rateIt, tweet };
		// BuildMenus' five menus stay in front. Any menu made after this line, such as the
		// frame-rate prompt, needs its own Append to be listed and found by FindMenu.
		menuManager.menus = Append(menuManager.menus, metaMenus);

		// The HUD's counters, which the tally reads and the scene transitions reset.
		StatCounter score = Child<StatCounter>(hud.gameObject, "ScoreCounter");
		score.tag = "ScoreCounter";
		score.hudElement = Text(score.gameObject, "ScoreText");
		// This ScoreCounter controller, on the same object as the score StatCounter, is what the
		// end-screen transition and the tally receive as scoreCounterController.
		ScoreCounter scoreController = score.gameObject.AddComponent<ScoreCounter>();
		StatCounter accuracy = Child<StatCounter>(hud.gameObject, "AccuracyCounter");
		accuracy.tag = "AccuracyCounter";
		AccuracyCounter accuracyController = accuracy.gameObject.AddComponent<AccuracyCounter>();
		Transform statistics = MetaFind<StatisticsManager>().transform;
		// The totals come from StatisticsManager's children by name. Transform.Find returns null
		// for a missing child, and the GetComponent on that null throws.
		accuracyController.totalShotsCounter = statistics.Find("TotalShotsCounter").GetComponent<StatCounter>();
		accuracyController.totalHitsCounter = statistics.Find("TotalHitsCounter").GetComponent<StatCounter>();

		// Scene flow: MissionControl with its EndScreenSceneTransition.
		MissionControl missionControl = Child<MissionControl>(uiRoot, "MissionControl");
		// MissionControl gets the menu manager, the title as base-camp menu and the level select;
		// baseCamp takes the scene name at index 1 of SceneNames.
		missionControl.uiManager = menuManager;
		missionControl.baseCampMenu = title;
		missionControl.baseCamp = SceneNames[1];
		missionControl.nextLevel = string.Empty;
		missionControl.levelSelect = levelSelect;
		// GetComponentInChildren searches uiRoot and everything under it, so this picks up the
		// banner that BuildInfoMessage made there.
		missionControl.infoMessage = uiRoot.GetComponentInChildren<InfoMessage>();
		// Made before any button that calls it: the restart, base-camp, retry, next-level and
		// mini-goal buttons below all target this transition.
		EndScreenSceneTransition transition = missionControl.gameObject.AddComponent<EndScreenSceneTransition>();
		transition.menuManager = menuManager;
		transition.loadingMenu = loading;
		transition.missionControl = missionControl;
		transition.scoreCounterController = scoreController;
		UIMenu pauseMenu = FindMenu("PauseMenu");
		// The loading menu is a UnityEngine.Object, so CallWith stores it in the Object branch.
		// The calls are listed unpause first, then the transition.
		Button(pauseMenu, "RestartButton", new Vector3(0f, -1.5f, 0f), Call(pause, "Unpause"), CallWith(transition, "StartTransitionToRestart", loading));
		Button(pauseMenu, "BaseCampButton", new Vector3(0f, -3f, 0f), Call(pause, "Unpause"), Call(transition, "StartTransitionToBaseCamp"));
		// Shares the menu manager's object and is handed the menu manager and the pause menu built
		// in BuildMenus.
		AutoPauseOnFocusLost autoPause = menuManager.gameObject.AddComponent<AutoPauseOnFocusLost>();
		autoPause.menuManager = menuManager;
		autoPause.pauseMenu = pauseMenu;

		// Store menu: its generator (on an object that stays active: its coroutines run while the menu is off) makes a
		// StoreMenuItem per store item when the menu opens.
		StoreMenu storeMenu = Child<StoreMenu>(uiRoot, "StoreMenuGenerator");
		// The generator's list is the StoreMenu menu named store, not storeMain; its start is (0,
		// 2, 0) and its step (0, -1.5, 0).
		storeMenu.storeMenu = store;
		storeMenu.uiManager = menuManager;
		storeMenu.loadingMenu = loading;
		storeMenu.displayCategory = StoreItem.Category.All;
		storeMenu.startPosition = new Vector3(0f, 2f, 0f);
		storeMenu.itemSpacing = new Vector3(0f, -1.5f, 0f);
		storeMenu.scroller = MetaList(store.gameObject, "StoreItems");
		// The item parent is the scroller's own transform, so the generated items are put under
		// the drag-scroll list.
		storeMenu.storeItemParent = storeMenu.scroller.transform;
		storeMenu.coinsDisplay = Text(store.gameObject, "Coins");
		// The factory method is passed as a method group, not called here.
		storeMenu.storeMenuItem = EngineHost.Prefab(StoreMenuItemPrefab);
		// The store pop-up opens the item list at its item (every category is in the one list), or is dismissed.
		storeItemNotification.storeMainMenu = storeMain;
		// All four categories map to the same menu and generator, in line with displayCategory All
		// above, so whatever category an item has, the pop-up opens the one store list.
		storeItemNotification.menuMapDef = Array.ConvertAll(new StoreItem.Category[] { StoreItem.Category.Weapons, StoreItem.Category.Clothes, StoreItem.Category.Supplies, StoreItem.Category.Coins },
			category => new StoreItemNotificationUI.CategoryMenuMap { category = category, menu = store, scroller = storeMenu });
		// The pop-up's two buttons sit either side of its centre, at x = -1.5 and x = 1.5.
		Button(storeItemNotification.gameObject, "OpenButton", new Vector3(-1.5f, 0f, 0f), Call(storeItemNotification, "Pressed"));
		Button(storeItemNotification.gameObject, "DismissButton", new Vector3(1.5f, 0f, 0f), Call(storeItemNotification, "Dismiss"));
		// MetaInvoker puts a fresh InvokerComponent on the store object whose one call is
		// UpdateStoreItems; assigning it replaces any OnActivate set earlier.
		store.OnActivate = MetaInvoker(store.gameObject, "OnActivate", Call(storeMenu, "UpdateStoreItems"));
		Button(store, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));
		// The store's main menu: the way to its items, and the restore of earlier purchases (its tap counted by analytics).
		StoreHelper storeHelper = storeMain.gameObject.AddComponent<StoreHelper>();
		Button(storeMain, "ArmoryButton", new Vector3(0f, 1f, 0f), Show("StoreMenu", UIMenuManager.StackOptions.Push));
		// Button returns the button's GameObject, so the analytics trigger shares the object that
		// holds the UIElement and UIButton, and it fires on input up.
		AnalyticsEventTrigger restoreEvent = Button(storeMain, "RestorePurchasesButton", new Vector3(0f, -1f, 0f), Call(storeHelper, "RestoreCompletedTransactions")).AddComponent<AnalyticsEventTrigger>();
		restoreEvent.eventName = "Store_Event";
		restoreEvent.eventDetail = "Restore Purchases";
		restoreEvent.eventTriggerWhen = AnalyticsEventTrigger.TriggerWhen.OnInputUp;
		Button(storeMain, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));

		// Level select: LevelSelectButtons makes a button per level of the chapter; a locked one leads to the store.
		MessageCallback lockedCallback = lockedMessage.gameObject.AddComponent<MessageCallback>();
		Button(lockedMessage, "ProceedButton", new Vector3(1.5f, -1f, 0f), Call(lockedCallback, "FireCallback"));
		Button(lockedMessage, "CancelButton", new Vector3(-1.5f, -1f, 0f), Call(menuManager, "PopTransitionMenu"));
		// The generator hangs off uiRoot, not the menu; only its scroller, the Levels list, lives
		// inside the level-select menu.
		LevelSelectButtons levelButtons = Child<LevelSelectButtons>(uiRoot, "LevelSelectButtonGenerator");
		levelButtons.tag = "LevelSelectButtonGenerator";
		levelButtons.scroller = MetaList(levelSelect.gameObject, "Levels");
		levelButtons.levelButtonParent = levelButtons.scroller.transform;
		levelButtons.LevelButtonPrefab = EngineHost.Prefab(LevelButtonPrefab);
		levelButtons.startPosition = LevelButtonStart;
		levelButtons.levelButtonSpacing = LevelButtonSpacing;
		levelButtons.uiMenuManager = menuManager;
		levelButtons.startScreenBackgroundMenu = background;
		levelButtons.storeMainMenu = storeMain;
		levelButtons.lockedMessage = lockedMessage;
		levelButtons.lockedMessageCallBack = lockedCallback;
		levelButtons.storeUnlockMenu = store;
		levelButtons.storeMenuGenerator = storeMenu;
		// OnLevelDataLoaded is the level-select menu's activation call; the
		// LevelDataLoadedListener added further down sits on the same generator object.
		levelSelect.OnActivate = MetaInvoker(levelSelect.gameObject, "OnActivate", Call(levelButtons, "OnLevelDataLoaded"));
		// The chapter's button, or (chapter locked) its way to the store item that unlocks it.
		ChapterUnlock chapter = Button(levelSelect, "ChapterButton", new Vector3(0f, 3.5f, 0f)).AddComponent<ChapterUnlock>();
		chapter.lockedUIElement = Button(levelSelect, "ChapterLockedButton", new Vector3(0f, 3.5f, 0f), Call(chapter, "PressedLocked")).GetComponent<UIElement>();
		chapter.startScreenBackgroundMenu = background;
		chapter.storeMainMenu = storeMain;
		chapter.lockedMessage = lockedMessage;
		chapter.lockedMessageCallBack = lockedCallback;
		chapter.storeMenuGenerator = storeMenu;
		Button(levelSelect, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));
		levelButtons.gameObject.AddComponent<LevelDataLoadedListener>();
		TieModeSelect(background, storeMain, store, storeMenu);

		// Achievements list, made when the menu first opens and refreshed by the achievement manager's messages.
		InGameAchievementMenu achievementMenu = achievements.gameObject.AddComponent<InGameAchievementMenu>();
		achievements.gameObject.AddComponent<InGameAchievementDataLoadedListener>();
		achievementMenu.displayType = InGameAchievement.AchievementType.All;
		achievementMenu.startPosition = new Vector3(0f, 2f, 0f);
		achievementMenu.itemSpacing = new Vector3(0f, -1.5f, 0f);
		achievementMenu.scroller = MetaList(achievements.gameObject, "AchievementItems");
		achievementMenu.achievementItemParent = achievementMenu.scroller.transform;
		achievementMenu.achievementMenuItem = EngineHost.Prefab(AchievementMenuItemPrefab);
		achievements.OnActivate = MetaInvoker(achievements.gameObject, "OnActivate", Call(achievementMenu, "UpdateAchievementItems"));
		Button(achievements, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));

		// Mini goals: three goal slots, the rank bar and the popups.
		InGameMiniGoalMenu miniGoalMenu = BuildMiniGoalMenu(miniGoals, pause, notifications, transition);
		transition.miniGoalMenuControl = miniGoalMenu;

		// Sharing lives on the UIMenuManager object; the Facebook and Twitter managers answer for the networks.
		SocialNetworkSharing sharing = menuManager.gameObject.AddComponent<SocialNetworkSharing>();
		sharing.tweetMessageMenu = tweet;
		sharing.tweetMessageText = Text(tweet.gameObject, "TweetText");
		Button(tweet, "SendButton", new Vector3(1.5f, -2f, 0f), Call(sharing, "PostScoreTweet"), Call(menuManager, "PopTransitionMenu"));
		Button(tweet, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));
		// A new GameObject has no parent, so the social object is put under uiRoot by hand.
		GameObject social = new GameObject("SocialNetworking");
		social.transform.parent = uiRoot.transform;
		social.AddComponent<RJFacebookManager>();
		social.AddComponent<RJTwitterManager>();

		// Score tally, shown when a level ends.
		BuildScoreTally(tally, score, accuracy, scoreController, notifications, sharing, reviewApp, transition);

		// Mission failed: the medal modes' screen after the continue screen runs out.
		Button(failed, "RetryButton", new Vector3(1.5f, -2f, 0f), Call(transition, "StartTransitionToRetryResetAll"));
		Button(failed, "BaseCampButton", new Vector3(-1.5f, -2f, 0f), Call(transition, "StartTransitionToBaseCamp"));

		// Continue screen: the heartbeat count down after the hero dies.
		ContinueScreen continueScreen = continueMenu.gameObject.AddComponent<ContinueScreen>();
		continueMenu.gameObject.AddComponent<AudioSource>();
		continueScreen.counterNormal = MetaMaterial("CounterNormal");
		continueScreen.counterRunningLow = MetaMaterial("CounterRunningLow");
		continueScreen.counterText = Text(continueMenu.gameObject, "Counter");
		continueScreen.counterAnimation = continueScreen.counterText.gameObject.AddComponent<Animation>();
		continueScreen.counterAnimation.clip = new AnimationClip { name = "CounterBeat", length = 0.5f };
		continueScreen.continuesDisplayText = Text(continueMenu.gameObject, "Continues");
		continueScreen.missionControl = missionControl;
		continueScreen.uiMenuManager = menuManager;
		continueScreen.hud = hud;
		continueScreen.scoreTally = tally;
		continueScreen.missionFailedScreen = failed;
		continueScreen.heartBeat = Sound("HeartBeat", 0.3f);
		continueScreen.continueSound = Sound("Continue", 1f);
		GameObject continueButton = Button(continueMenu, "ContinueButton", new Vector3(0f, -1f, 0f), Call(continueScreen, "ContinuePressed"));
		// The continue button's label is a Text child of that button, kept as continueButtonText.
		continueScreen.continueButtonText = Text(continueButton, "Text");
		// ResetScreen is the continue menu's activation call.
		continueMenu.OnActivate = MetaInvoker(continueMenu.gameObject, "OnActivate", Call(continueScreen, "ResetScreen"));

		// Rate prompt.
		if(reviewApp != null)
		{
			reviewApp.rateItMenu = rateIt;
			reviewApp.uiManager = menuManager;
			// Each choice runs its own call and then ReturnToMenu.
			Button(rateIt, "RateNowButton", new Vector3(0f, 1f, 0f), Call(reviewApp, "RateItNow"), Call(reviewApp, "ReturnToMenu"));
			Button(rateIt, "RemindLaterButton", new Vector3(0f, -0.5f, 0f), Call(reviewApp, "RemindMeLater"), Call(reviewApp, "ReturnToMenu"));
			Button(rateIt, "NeverButton", new Vector3(0f, -2f, 0f), Call(reviewApp, "NeverPromptRateAgain"), Call(reviewApp, "ReturnToMenu"));
		}

		// Leaderboards: the manager (GameCenter behind it) and the buttons' launcher.
		LeaderboardManager leaderboards = Child<LeaderboardManager>(uiRoot, "LeaderboardManager");
		// levelData may be null here, as MetaFind returns null when no such object exists.
		leaderboards.levelData = levelData;
		LeaderboardLauncher leaderboardLauncher = Child<LeaderboardLauncher>(uiRoot, "LeaderboardLauncher");

		// Music and ambient sound under the AudioController; the volume settings beside them.
		GameObject audioController = GameObject.Find("AudioController");
		MusicController music = Child<MusicController>(audioController, "MusicController");
		music.tag = "MusicController";
		// The music source sits on the controller's own object; the one-shot source is a separate
		// child.
		music.musicSource = music.gameObject.AddComponent<AudioSource>();
		music.oneShotSoundSource = Child<AudioSource>(music.gameObject, "OneShot");
		AmbientSoundController ambient = Child<AmbientSoundController>(audioController, "AmbientSoundController");
		ambient.tag = "AmbientConroller";
		ambient.gameObject.AddComponent<AudioSource>();
		// The volume control sits on AudioController itself and is the target of the settings
		// buttons below.
		AudioVolumeControl volume = audioController.AddComponent<AudioVolumeControl>();

		// Settings: music and sound mute, the custom cursor.
		PCCustomCursor cursor = BuildCursor();
		Button(settings, "MusicButton", new Vector3(-2f, 2f, 0f), Call(volume, "ToggleMusicMute"));
		Button(settings, "SoundButton", new Vector3(2f, 2f, 0f), Call(volume, "ToggleAllSoundMute"));
		// A boxed true takes CallWith's Bool branch.
		Button(settings, "CursorOnButton", new Vector3(-2f, 0.5f, 0f), CallWith(cursor, "TurnOnCursor", true));
		Button(settings, "CursorOffButton", new Vector3(2f, 0.5f, 0f), CallWith(cursor, "TurnOffCursor", true));
		// The volume, the crosshair toggle (state 0 on, 1 off), the tutorials reset; the frame rate and its one-time prompt.
		Button(settings, "VolumeHalfButton", new Vector3(-2f, -1f, 0f), CallWith(volume, "SetVolume", 0.5f));
		Button(settings, "VolumeFullButton", new Vector3(2f, -1f, 0f), CallWith(volume, "SetVolume", 1f));
		// Two calls make two states: State0 calls TurnOnCursor and State1 TurnOffCursor. The
		// toggle's button itself is built with no calls.
		cursor.crosshairToggles = new UIToggle[] { MetaToggle(Button(settings, "CrosshairToggle", new Vector3(0f, -2.25f, 0f)),
			CallWith(cursor, "TurnOnCursor", true), CallWith(cursor, "TurnOffCursor", true)) };
		ResetTutorials resetTutorials = settings.gameObject.AddComponent<ResetTutorials>();
		Button(settings, "ResetTutorialsButton", new Vector3(3f, -3f, 0f), Call(resetTutorials, "ResetSaveData"));
		Child<PlatformQualityControls>(uiRoot, "PlatformQualityControls");
		// Needs menuManager and the title menu; the prompt it builds joins the menu list there.
		BuildFrameRatePrompt(title);

		// The title menu's ways in, and the web pages.
		LaunchWebPages webPages = title.gameObject.AddComponent<LaunchWebPages>();
		// The three menu-opening buttons go through Show, which adds one more ShowMenu to the menu
		// manager's object per call; the other title buttons call their targets directly.
		Button(title, "PlayButton", new Vector3(0f, 2f, 0f), Show("LevelSelectMenu", UIMenuManager.StackOptions.Push));
		Button(title, "StoreButton", new Vector3(-3f, 0.5f, 0f), Show("StoreMainMenu", UIMenuManager.StackOptions.Push));
		Button(title, "AchievementsButton", new Vector3(0f, 0.5f, 0f), Show("AchievementsMenu", UIMenuManager.StackOptions.Push));
		Button(title, "MiniGoalsButton", new Vector3(3f, 0.5f, 0f), Call(miniGoalMenu, "ShowMiniGoalsMain"));
		Button(title, "LeaderboardsButton", new Vector3(-3f, -0.75f, 0f), Call(leaderboardLauncher, "LaunchLeaderboards"));
		Button(title, "GameCenterButton", new Vector3(3f, -0.75f, 0f), Call(leaderboardLauncher, "LaunchAchievements"));
		Button(title, "FacebookPageButton", new Vector3(-3f, -3.25f, 0f), Call(webPages, "LaunchFacebookPage"));
		Button(title, "TwitterFeedButton", new Vector3(3f, -3.25f, 0f), Call(webPages, "LaunchTwitterFeed"));
		Button(title, "MoreGamesButton", new Vector3(-3f, -2f, 0f), Call(webPages, "LaunchLanriVikMoreGames"));
		Button(title, "GreenlightButton", new Vector3(3f, -2f, 0f), Call(webPages, "LaunchSteamGreenlight"));
		Button(title, "QuitButton", new Vector3(0f, -3.25f, 0f), Call(missionControl, "QuitGame"));

		// Last, so the HUD parts can take the cursor built above.
		BuildHudParts(hud, cursor);
	}

	/// <summary>
	/// Puts a ScoreTally on the tally menu with its displays, sounds and five end-of-level buttons,
	/// and returns it. Its counters, controller, sharing and transition must already be built.
	/// </summary>
	static ScoreTally BuildScoreTally(UIMenu tally, StatCounter score, StatCounter accuracy, ScoreCounter scoreController,
		NotificationManager notifications, SocialNetworkSharing sharing, ReviewApp reviewApp, EndScreenSceneTransition transition)
	{
		ScoreTally scoreTally = tally.gameObject.AddComponent<ScoreTally>();
		// The tally's own AudioSource takes the Tick clip.
		tally.gameObject.AddComponent<AudioSource>().clip = Sound("Tick", 0.05f);
		scoreTally.scoreCounter = score;
		scoreTally.accuracyCounter = accuracy;
		scoreTally.scoreCounterController = scoreController;
		// MetaMedals returns the display it was given, so adding and laying out happen in one
		// step; the medal row sits 2.5 above the menu's centre.
		scoreTally.medalDisplay = MetaMedals(tally.gameObject.AddComponent<MedalDisplay>(), tally.gameObject, new Vector3(0f, 2.5f, 0f));
		scoreTally.headingTop = Text(tally.gameObject, "HeadingTop");
		scoreTally.headingBottom = Text(tally.gameObject, "HeadingBottom");
		// Seven digits: MetaDigits makes 7 FastDigit children holding 10 TextMeshes each, 70 in
		// all.
		scoreTally.totalScoreGUI = MetaDigits(tally.gameObject, "TotalScore", 7);
		scoreTally.highscoreGUI = Text(tally.gameObject, "Highscore");
		// The highscore, aggregate score and aggregate ranking texts each get their own
		// BlinkerParameters.
		scoreTally.highscoreBlinkerParameters = MetaBlinker(scoreTally.highscoreGUI);
		scoreTally.aggregateNameGUI = Text(tally.gameObject, "AggregateName");
		scoreTally.aggregateScoreGUI = Text(tally.gameObject, "AggregateScore");
		scoreTally.aggregateScoreBlinkerParameters = MetaBlinker(scoreTally.aggregateScoreGUI);
		scoreTally.aggregateRankingGUI = Text(tally.gameObject, "AggregateRanking");
		scoreTally.aggregateRankingBlinkerParameters = MetaBlinker(scoreTally.aggregateRankingGUI);
		scoreTally.newHighScoreSound = Sound("NewHighScore", 1f);
		scoreTally.notificationManager = notifications;
		scoreTally.socialNetworkSharing = sharing;
		scoreTally.reviewApp = reviewApp;
		scoreTally.mayhemCoinsBonus = EngineHost.Prefab(CoinsBonusPrefab);
		scoreTally.mayhenCoinBonusSpawn = Child<Transform>(tally.gameObject, "CoinBonusSpawn");
		scoreTally.mayhenCoinsSpawn = Child<Transform>(tally.gameObject, "CoinsSpawn");
		scoreTally.coinsManySound = Sound("CoinsMany", 1f);

		// The three flow buttons share y = -3, at x = 3, 0 and -3, and call the WithMiniGoals
		// transitions; the two share buttons sit at y = -1.5.
		GameObject next = Button(tally, "NextButton", new Vector3(3f, -3f, 0f), Call(transition, "StartTransitionToNextLevelWithMiniGoals"));
		GameObject retry = Button(tally, "RetryButton", new Vector3(0f, -3f, 0f), Call(transition, "StartTransitionToRetryWithMiniGoals"));
		GameObject baseCamp = Button(tally, "BaseCampButton", new Vector3(-3f, -3f, 0f), Call(transition, "StartTransitionToBaseCampWithMiniGoals"));
		GameObject facebook = Button(tally, "FacebookShareButton", new Vector3(-3f, -1.5f, 0f), Call(scoreTally, "ShareScoreOnFacebook"));
		GameObject twitter = Button(tally, "TwitterShareButton", new Vector3(3f, -1.5f, 0f), Call(scoreTally, "ShareScoreOnTwitter"));
		// The retry object is both restartButton and one of the five UIElements in enableElements.
		scoreTally.restartButton = retry;
		scoreTally.enableElements = new UIElement[] { next.GetComponent<UIElement>(), retry.GetComponent<UIElement>(),
			baseCamp.GetComponent<UIElement>(), facebook.GetComponent<UIElement>(), twitter.GetComponent<UIElement>() };
		// Tallies as the menu comes on forward (the level's end, the continue screen's give up), not on the way back from the tweet menu.
		tally.transitions[0].OnTransitionOn = MetaInvoker(tally.gameObject, "OnTransitionOn", Call(scoreTally, "TallyScore"));
		return scoreTally;
	}

	/// <summary>
	/// Builds the mini-goal menu's component, sounds, goal slots, rank bar, popups and three bottom
	/// buttons, and returns the component. Needs menuManager set.
	/// </summary>
	static InGameMiniGoalMenu BuildMiniGoalMenu(UIMenu miniGoals, PauseGameControl pause, NotificationManager notifications, EndScreenSceneTransition transition)
	{
		InGameMiniGoalMenu menu = miniGoals.gameObject.AddComponent<InGameMiniGoalMenu>();
		menu.miniGoalsMenu = miniGoals;
		menu.menuManager = menuManager;
		menu.pauseGameControl = pause;
		menu.notificationManager = notifications;
		menu.audioNode = miniGoals.gameObject.AddComponent<AudioSource>();
		menu.slideOnSound = Sound("GoalSlideOn", 0.3f);
		menu.slideOffSound = Sound("GoalSlideOff", 0.3f);
		menu.shuffleSound = Sound("GoalShuffle", 0.3f);
		menu.goalsCompleteSound = Sound("GoalsComplete", 1f);
		menu.itemPositions = new Transform[3];
		for(int i = 0; i < 3; i++)
		{
			menu.itemPositions[i] = Child<Transform>(miniGoals.gameObject, "GoalSlot" + i);
			// The slots step down from y = 2 by 1.5: i = 0, 1, 2 give y = 2, 0.5 and -1.
			menu.itemPositions[i].localPosition = new Vector3(0f, 2f - 1.5f * i, 0f);
		}
		// This shares the array itself, not a copy, so changing an element through either field
		// changes both.
		menu.shuffleTransforms = menu.itemPositions;
		menu.menuItemPrefab = EngineHost.Prefab(MiniGoalMenuItemPrefab);
		menu.xpBarPosition = Child<Transform>(miniGoals.gameObject, "XPBarPosition");
		menu.xpBarPosition.localPosition = new Vector3(0f, -2f, 0f);
		menu.xpBarPrefab = EngineHost.Prefab(RankXPBarPrefab);
		// The promotion popup and reward roulette are added with no fields set here.
		menu.promotionPopup = Child<PromotionPopup>(miniGoals.gameObject, "PromotionPopup");
		menu.rewardRoulette = Child<RewardRoulette>(miniGoals.gameObject, "RewardRoulette");
		menu.miniGoalsCompletePopup = Child<MiniGoalsComplete>(miniGoals.gameObject, "MiniGoalsComplete");
		menu.miniGoalsCompletePopup.rankText = Text(menu.miniGoalsCompletePopup.gameObject, "Rank");
		menu.miniGoalsCompletePopup.showAnimation = Clip(menu.miniGoalsCompletePopup.gameObject.AddComponent<Animation>(), "MiniGoalsCompleteShow", 1f);
		menu.minigoalCounter = Child<AchievementCounter>(miniGoals.gameObject, "MiniGoalCounter");
		menu.minigoalCounter.counterText = Text(menu.minigoalCounter.gameObject, "Text");
		// Back pops the menu, Menu goes to base camp through the transition, and Next calls
		// NextPressed. They sit at x = -3, 0, 3 on y = -3, and the menu keeps each one's
		// UIElement.
		menu.uiElementBack = Button(miniGoals, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu")).GetComponent<UIElement>();
		menu.uiElementMenu = Button(miniGoals, "MenuButton", new Vector3(0f, -3f, 0f), Call(transition, "StartTransitionToBaseCamp")).GetComponent<UIElement>();
		menu.uiElementNext = Button(miniGoals, "NextButton", new Vector3(3f, -3f, 0f), Call(menu, "NextPressed")).GetComponent<UIElement>();
		return menu;
	}

	/// <summary>
	/// Needs uiRoot's UIElementManager from BuildMenus; its uiCameras[0] is the one UI camera made
	/// there.
	/// </summary>
	static PCCustomCursor BuildCursor()
	{
		GameObject cursorObject = new GameObject("CustomCursor");
		cursorObject.transform.parent = uiRoot.transform;
		PCCustomCursor cursor = cursorObject.AddComponent<PCCustomCursor>();
		cursor.uiCamera = uiRoot.GetComponent<UIElementManager>().uiCameras[0];
		cursor.pointer = MetaQuad(cursorObject, "Pointer").transform;
		cursor.crosshair = MetaQuad(cursorObject, "Crosshair").transform;
		cursor.cursorPosition = cursorObject.transform;
		// The shoot clip plays on an Animation on the crosshair quad, not on the cursor object.
		cursor.crosshairAnimationNode = cursor.crosshair.gameObject.AddComponent<Animation>();
		cursor.shootAnimation = Clip(cursor.crosshairAnimationNode, "CrosshairShoot", 0.2f);
		return cursor;
	}

	// A toggle button of two states, each a label that the toggle greys out (the disabled UI layer) while the other is on.
	static UIToggle MetaToggle(GameObject button, params Invoker.Listener[] stateCalls)
	{
		UIToggle toggle = button.AddComponent<UIToggle>();
		// One state per call, in the order given; with no calls the array is empty and the toggle
		// has no states.
		toggle.toggleStates = new UIToggle.ToggleState[stateCalls.Length];
		for(int i = 0; i < stateCalls.Length; i++)
		{
			UIToggle.ToggleState state = toggle.toggleStates[i] = new UIToggle.ToggleState();
			state.name = "State" + i;
			// Each state's label is a Text child of the button named State0, State1 and so on.
			state.toggleStateObject = Text(button, state.name).gameObject;
			// 1 << 30 is 1073741824, the mask bit of layer 30, which BuildMenus names
			// DisabledUILayer.
			state.deactivatedLayerMask = 1 << DisabledUILayer;
			// Each state's invoker is a separate InvokerComponent on the button, named after its
			// state.
			state.onActivatedEvent = MetaInvoker(button, state.name, stateCalls[i]);
		}
		return toggle;
	}

	// The one-time prompt that the frame-rate monitor brings up on the title after a slow stretch; the monitor starts
	// with the title (EnableScripts) and the prompt's button takes taps a second after it shows (ActivateUIElement).
	static void BuildFrameRatePrompt(UIMenu title)
	{
		// Made after the bulk Append in BuildMetaMenus, so it is appended on its own below.
		UIMenu prompt = Menu("LowFrameRatePrompt");
		Text(prompt.gameObject, "Message").text = "Low frame rate: try a smaller window.";
		Button(prompt, "OKButton", new Vector3(0f, -1.5f, 0f), Call(menuManager, "PopTransitionMenu")).AddComponent<ActivateUIElement>();
		menuManager.menus = Append(menuManager.menus, prompt);
		PCFrameRateMonitor monitor = Child<PCFrameRateMonitor>(uiRoot, "PCFrameRateMonitor");
		monitor.lowFrameRatePrompt = prompt;
		// Only the title is listed as a menu the prompt can come up on.
		monitor.proptMenus = new UIMenu[] { title };
		monitor.enabled = false;
		title.gameObject.AddComponent<EnableScripts>().enableScripts = new MonoBehaviour[] { monitor };
	}

	// The HUD's float counter, the screen kept awake while it shows, and the crosshair cursor while it is up
	// (AutomaticInvoke). Its target score is each level's own (LevelScene.BuildHUD).
	static void BuildHudParts(UIMenu hud, PCCustomCursor cursor)
	{
		StatCounterFloat floatCounter = Child<StatCounterFloat>(hud.gameObject, "FloatCounter");
		floatCounter.hudElement = Text(floatCounter.gameObject, "FloatCounterText");
		hud.gameObject.AddComponent<SleepTimeoutOff>();
		AutomaticInvoke crosshair = hud.gameObject.AddComponent<AutomaticInvoke>();
		// onStart and onEnabled hold the one same InvokerComponent. The enum is cast to int so
		// CallWith takes its Int branch; a boxed enum fails `is int` and would reach the Object
		// cast, which throws.
		crosshair.onStart = crosshair.onEnabled = MetaInvoker(hud.gameObject, "Crosshair", CallWith(cursor, "SetCursorState", (int)PCCustomCursor.CursorState.Crosshair));
		crosshair.onDisabled = MetaInvoker(hud.gameObject, "Pointer", CallWith(cursor, "SetCursorState", (int)PCCustomCursor.CursorState.Pointer));
	}

	// A level button: LevelLauncher launches its level, or (locked) leads to the store; MedalDisplay shows its medals.
	static GameObject LevelButtonPrefab()
	{
		GameObject root = new GameObject("LevelButton");
		LevelLauncher launcher = root.AddComponent<LevelLauncher>();
		GameObject position = new GameObject("Position");
		position.transform.parent = root.transform;
		// The live and locked buttons both sit at zero under Position, on top of each other;
		// LevelLauncher gets both UIElements.
		GameObject button = Button(position, "LevelButton", Vector3.zero, Call(launcher, "LaunchLevel"));
		Text(button, "LevelButtonText");
		GameObject locked = Button(position, "LockedButton", Vector3.zero, Call(launcher, "PressedLocked"));
		MetaQuad(locked, "Padlock");
		launcher.uiElement = button.GetComponent<UIElement>();
		launcher.lockedUIElement = locked.GetComponent<UIElement>();
		// The MedalDisplay is on the root, but its row hangs under Position at x = 2, beside the
		// buttons.
		MetaMedals(root.AddComponent<MedalDisplay>(), position, new Vector3(2f, 0f, 0f));
		return root;
	}

	/// <summary>
	/// A store list item: its texts and icons are children of the item's button, so they sit at the
	/// button's place.
	/// </summary>
	static GameObject StoreMenuItemPrefab()
	{
		GameObject root = new GameObject("StoreMenuItem");
		StoreMenuItem item = root.AddComponent<StoreMenuItem>();
		item.positionNode = Child<Transform>(root, "Position");
		GameObject element = Button(item.positionNode.gameObject, "Button", Vector3.zero, Call(item, "Pressed"));
		item.uiElement = element.GetComponent<UIElement>();
		item.heading = Text(element, "Heading");
		item.description1 = Text(element, "Description1");
		item.description2 = Text(element, "Description2");
		// Each of the three item factories drops description2 by 0.3 below the other texts.
		item.description2.transform.localPosition = new Vector3(0f, -0.3f, 0f);
		item.costText = Text(element, "Cost");
		item.appStoreCostText = Text(element, "AppStoreCost");
		item.quantityDisplay = Text(element, "Quantity");
		item.icon = MetaQuad(element, "Icon");
		item.purchasedIcon = MetaQuad(element, "Purchased");
		item.canAffordMaterial = MetaMaterial("CanAfford");
		item.cantAffordMaterial = MetaMaterial("CantAfford");
		item.equippedMaterial = MetaMaterial("Equipped");
		GameObject confirm = new GameObject("Confirm");
		confirm.transform.parent = element.transform;
		Animation confirmAnimation = confirm.AddComponent<Animation>();
		// The Confirm child carries its own Animation and SlideOnOff, apart from the button; its
		// slide-off is not automatic.
		item.confirmOnOff = confirm.AddComponent<SlideOnOff>();
		item.confirmOnOff.slideOn = Clip(confirmAnimation, "ConfirmOn", 0.2f, WrapMode.ClampForever);
		item.confirmOnOff.slideOff = Clip(confirmAnimation, "ConfirmOff", 0.2f);
		item.confirmOnOff.automaticSlideOff = false;
		item.confirmRenderers = new Renderer[] { MetaQuad(confirm, "ConfirmText") };
		return root;
	}

	/// <summary>
	/// An achievement item has no button; its texts and quads hang directly off the Position node.
	/// </summary>
	static GameObject AchievementMenuItemPrefab()
	{
		GameObject root = new GameObject("AchievementMenuItem");
		InGameAchievementMenuItem item = root.AddComponent<InGameAchievementMenuItem>();
		item.positionNode = Child<Transform>(root, "Position");
		GameObject node = item.positionNode.gameObject;
		item.heading = Text(node, "Heading");
		item.description1 = Text(node, "Description1");
		item.description2 = Text(node, "Description2");
		item.description2.transform.localPosition = new Vector3(0f, -0.3f, 0f);
		item.description3 = Text(node, "Description3");
		item.percentage = Text(node, "Percentage");
		item.medal = MetaQuad(node, "Medal");
		item.background = MetaQuad(node, "Background");
		return root;
	}

	static GameObject MiniGoalMenuItemPrefab()
	{
		GameObject root = new GameObject("MiniGoalMenuItem");
		Animation animation = root.AddComponent<Animation>();
		root.AddComponent<AudioSource>();
		InGameMiniGoalMenuItem item = root.AddComponent<InGameMiniGoalMenuItem>();
		item.description1 = Text(root, "Description1");
		item.description2 = Text(root, "Description2");
		item.description2.transform.localPosition = new Vector3(0f, -0.3f, 0f);
		item.description3 = Text(root, "Description3");
		item.completion = Text(root, "Completion");
		item.reward = Text(root, "Reward");
		item.greyIcon = MetaQuad(root, "GreyIcon");
		item.icon = MetaQuad(root, "Icon");
		item.background = MetaQuad(root, "Background");
		item.defaultBackgroundTexture = new Texture { name = "MiniGoalBackground" };
		item.medalAwardedSound = Sound("MedalStamp", 0.5f);
		item.medalAwardedAnimation = Clip(animation, "MedalAwarded", 0.5f);
		item.medalOffAnimation = Clip(animation, "MedalOff", 0.1f);
		// The slide clips play on a separate Slide child, apart from the medal clips on the root's
		// Animation.
		GameObject slide = new GameObject("Slide");
		slide.transform.parent = root.transform;
		Animation slideAnimation = slide.AddComponent<Animation>();
		item.slideOnOff = slide.AddComponent<SlideOnOff>();
		item.slideOnOff.slideOn = Clip(slideAnimation, "GoalSlideOn", 0.3f);
		item.slideOnOff.slideOff = Clip(slideAnimation, "GoalSlideOff", 0.3f);
		item.slideOnOff.automaticSlideOff = false;
		return root;
	}

	static GameObject RankXPBarPrefab()
	{
		GameObject root = new GameObject("RankXPBar");
		RankXPBar bar = root.AddComponent<RankXPBar>();
		bar.rankText = Text(root, "Rank");
		bar.fillBar = MetaQuad(root, "Fill").transform;
		return root;
	}

	// The tally's coin bonus: a callout that sends out coins which pick themselves up and pay the wallet.
	public static GameObject CoinsBonusPrefab()
	{
		// The effect is made first because the coin's pickupEffect refers to it; the coin's lambda
		// captures it.
		GameObject effect = EngineHost.Prefab(() => new GameObject("CoinPickedUpEffect", typeof(CoinPickedUp)));
		GameObject coin = EngineHost.Prefab(() =>
		{
			GameObject go = new GameObject("BonusCoin");
			PickupBonusCoinSingle pickup = go.AddComponent<PickupBonusCoinSingle>();
			pickup.autoPickup = true;
			pickup.PickupOnlyIfAlive = false;
			pickup.pickupEffect = effect;
			pickup.renderers = new Renderer[] { MetaQuad(go, "Coin") };
			return go;
		});
		GameObject root = new GameObject("MayhemCoinsBonus");
		root.AddComponent<AudioSource>();
		BonusCoinsRewardCallout callout = root.AddComponent<BonusCoinsRewardCallout>();
		callout.coinValueText = Text(root, "CoinValue");
		callout.spawnObject = coin;
		callout.maxCount = 5;
		return root;
	}

	// Three medal slots and their medals in a row under parent.
	static MedalDisplay MetaMedals(MedalDisplay display, GameObject parent, Vector3 position)
	{
		// Three slots and three medals; slot i and medal i share the x position 0.5 * i, which is
		// 0, 0.5 and 1.0.
		GameObject row = new GameObject("Medals");
		row.transform.parent = parent.transform;
		row.transform.localPosition = position;
		display.medals = new Renderer[3];
		display.medalSlots = new Renderer[3];
		for(int i = 0; i < 3; i++)
		{
			display.medalSlots[i] = MetaQuad(row, "MedalSlot" + i);
			display.medals[i] = MetaQuad(row, "Medal" + i);
			display.medalSlots[i].transform.localPosition = display.medals[i].transform.localPosition = new Vector3(0.5f * i, 0f, 0f);
		}
		return display;
	}

	/// <summary>
	/// Builds count FastDigit children, each holding ten TextMeshes whose name and text are "0"
	/// through "9".
	/// </summary>
	static FastDigits MetaDigits(GameObject parent, string name, int count)
	{
		FastDigits digits = Child<FastDigits>(parent, name);
		digits.digits = new FastDigit[count];
		for(int i = 0; i < count; i++)
		{
			FastDigit digit = digits.digits[i] = Child<FastDigit>(digits.gameObject, "Digit" + i);
			digit.digits = new TextMesh[10];
			for(int n = 0; n < 10; n++)
			{
				digit.digits[n] = Text(digit.gameObject, n.ToString());
				digit.digits[n].text = n.ToString();
			}
		}
		return digits;
	}

	static BlinkerParameters MetaBlinker(TextMesh target)
	{
		// The Blink clip is set before the factory is handed over, and the lambda captures blink,
		// so the Blinker's Animation gets this same clip under the name Blink.
		BlinkerParameters blink = target.gameObject.AddComponent<BlinkerParameters>();
		blink.targets = new Renderer[] { target.renderer };
		blink.pooled = false;
		blink.animationClip = new AnimationClip { name = "Blink", length = 1f };
		blink.blinker = EngineHost.Prefab(() =>
		{
			GameObject go = new GameObject("Blinker", typeof(Blinker));
			go.AddComponent<Animation>().AddClip(blink.animationClip, blink.animationClip.name);
			return go;
		});
		return blink;
	}

	// A scrolling list under a menu.
	static UIDragScroll MetaList(GameObject menu, string name)
	{
		UIDragScroll scroll = Child<UIDragScroll>(menu, name);
		// Each list made here has a visibleLength of 5.
		scroll.visibleLength = 5f;
		return scroll;
	}

	/// <summary>
	/// The same Invoker set-up that Button builds for its pressed event, but on any object and
	/// returned for a field such as OnActivate or onEnabled. Each call adds a new, separate
	/// component.
	/// </summary>
	public static InvokerComponent MetaInvoker(GameObject target, string name, params Invoker.Listener[] calls)
	{
		InvokerComponent invoker = target.AddComponent<InvokerComponent>();
		invoker.invoker = new Invoker(name, false);
		invoker.invoker.listeners = calls;
		return invoker;
	}

	// An editor-wired call with a bool, int, float, string or object argument.
	public static Invoker.Listener CallWith(Component target, string methodName, object argument)
	{
		Invoker.Listener call = Call(target, methodName);
		if(argument is bool)
		{
			call.argumentType = Invoker.Listener.ArgumentType.Bool;
			call.boolArgument = (bool)argument;
		}
		else if(argument is int)
		{
			call.argumentType = Invoker.Listener.ArgumentType.Int;
			call.intArgument = (int)argument;
		}
		else if(argument is float)
		{
			call.argumentType = Invoker.Listener.ArgumentType.Float;
			call.floatArgument = (float)argument;
		}
		else if(argument is string)
		{
			call.argumentType = Invoker.Listener.ArgumentType.String;
			call.stringArgument = (string)argument;
		}
		else
		{
			// Anything that reaches here must be a UnityEngine.Object or null, or the cast throws
			// InvalidCastException.
			call.argumentType = Invoker.Listener.ArgumentType.Object;
			call.objectArgument = (UnityEngine.Object)argument;
		}
		return call;
	}

	/// <summary>
	/// Each quad gets a fresh material named after the quad.
	/// </summary>
	static Renderer MetaQuad(GameObject parent, string name)
	{
		Renderer renderer = Child<Renderer>(parent, name);
		renderer.material = MetaMaterial(name);
		return renderer;
	}

	static Material MetaMaterial(string name)
	{
		// A new Material on each call, even for a name used before, so no two quads share one.
		Material material = new Material(Shader.Find("Unlit/Transparent"));
		material.name = name;
		return material;
	}

	static UIMenu FindMenu(string name)
	{
		// Matches the menu's GameObject name. The first match wins among duplicates, and no match
		// returns null.
		return Array.Find(menuManager.menus, m => m.name == name);
	}

	static T MetaFind<T>() where T : UnityEngine.Object
	{
		// FindObjectOfType returns null when no such object exists; casting that null to T does
		// not throw.
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}
}
