/*
 * Builds the objects that keep and show saved progress: a SaveGameManager, the mode and level
 * catalogue on an existing SceneTransferData object, a persistent managers object with store,
 * statistics, achievements and services, and then the store messages, mode select, coin displays
 * and legacy prompt in the UI. BuildSaveSystem is the entry point, and its order matters:
 * BuildModeSelect takes the body counter that BuildStatistics returns and looks up the
 * GameModeManager that BuildLevelsAndModes added. Two static fields hand objects built here to
 * TieModeSelect and the later store-menu wiring. Many string IDs must agree across methods, such
 * as store item IDs, equipment prefab names and menu names.
 */
using System;
using UnityEngine;

// The first scene's save system and the data the editor gave it: SaveGameManager; on the SceneTransferData object the
// level catalogue (one LevelData per scene), the game modes, the hero's and the show-once pop-ups' persistent data; under
// "PersistentManagers" (kept across loads) the store and its items, the achievements and mini goals, the statistics,
// analytics and the rate prompt; under the UIManager the pop-up notifications, the store's messages, the mode select
// menu, the coin displays and the legacy award prompt.
public static partial class FirstScene
{
	// Scenes 0 and 1 are the title and the base camp; one chapter of three levels fills scenes 2 to 4.
	public const int FirstLevelScene = 2;
	/// <summary>
	/// With FirstLevelScene 2, the last level scene is 2 + 3 × 1 − 1 = 4, which matches the last
	/// Level call in BuildLevelsAndModes.
	/// </summary>
	public const int ChapterLevelCount = 3;
	public const int ChapterCount = 1;

	// Made here; their store menus (StoreItemNotificationUI.storeMainMenu, menuMapDef; ModeSelectUnlockItem.
	// startScreenBackgroundMenu, storeMainMenu, storeUnlockMenu, lockedMessage, storeMenuGenerator) are the ones built
	// after this in FirstScene.Meta.cs, which ties them in.
	static StoreItemNotificationUI storeItemNotification;
	/// <summary>
	/// Null until BuildModeSelect fills it with the Timebomb, Arcade and Survival items.
	/// TieModeSelect reads it, so it must run afterwards.
	/// </summary>
	static ModeSelectUnlockItem[] modeUnlockItems;

	/// <summary>
	/// Depends on uiRoot, menuManager and the TitleMenu, HUD and PauseMenu menus already existing,
	/// because the notification, message, mode-select and wallet builders look them up or attach to
	/// them.
	/// </summary>
	static void BuildSaveSystem()
	{
		new GameObject("SaveGameManager").AddComponent<SaveGameManager>();

		// Expects an object named SceneTransferData to exist already. The mode and level
		// components go onto it rather than onto a new object.
		BuildLevelsAndModes(GameObject.Find("SceneTransferData"));

		GameObject managers = new GameObject("PersistentManagers");
		managers.AddComponent<DontDestroyOnLoad>();
		BuildStore(managers);
		// The body counter is kept here so that BuildModeSelect can give it to each mode unlock
		// item.
		StatCounter bodyCounter = BuildStatistics(managers);
		BuildNotifications();
		BuildAchievements(managers);
		Child<AnalyticsManager>(managers, "AnalyticsManager");
		Child<ReviewApp>(managers, "ReviewApp");

		// These UI builders come after the managers: BuildModeSelect needs the body counter and
		// the GameModeManager added earlier.
		BuildStoreMessages();
		BuildModeSelect(bodyCounter);
		BuildWalletDisplays();
		BuildLegacyAward();
	}

	static void BuildLevelsAndModes(GameObject sceneTransferData)
	{
		GameModeManager modes = sceneTransferData.AddComponent<GameModeManager>();
		// Story is the mode selected before the player picks one.
		modes.gameMode = GameModes.Story;
		// One entry per GameModes value, None included. Flags not set keep their defaults. For
		// example, Survival turns off continues and armour drops, while Arcade and Timebomb raise
		// difficulty and drop weapons. Story is the only playable mode without a leaderboard
		// suffix.
		modes.modeSettings = new GameModeSettings[]
		{
			new GameModeSettings { mode = GameModes.None, displayName = "None", displayNameLower = "none" },
			new GameModeSettings { mode = GameModes.Story, levels = GameModeSettings.LevelsType.Standard, tallyScreenType = GameModeSettings.TallyScreenType.Medal,
				buyContinues = true, displayName = "Story", displayNameLower = "story", modeLeaderboardID = "story_mode" },
			new GameModeSettings { mode = GameModes.Arcade, levels = GameModeSettings.LevelsType.Arcade, tallyScreenEvent = GameModeSettings.TallyScreenEvent.OnDeath,
				increaseDifficulty = true, buyContinues = true, weaponDrops = true, displayName = "Arcade", displayNameLower = "arcade",
				modeLeaderboardID = "arcade_mode", modeLeaderboardSuffix = "_arcade" },
			new GameModeSettings { mode = GameModes.Precision, levels = GameModeSettings.LevelsType.Standard, scoringType = GameModeSettings.ScoringType.Accuracy,
				tallyScreenType = GameModeSettings.TallyScreenType.Medal, buyContinues = true, displayName = "Precision", displayNameLower = "precision",
				modeLeaderboardID = "precision_mode", modeLeaderboardSuffix = "_precision" },
			new GameModeSettings { mode = GameModes.Survival, levels = GameModeSettings.LevelsType.Standard, tallyScreenEvent = GameModeSettings.TallyScreenEvent.OnDeath,
				enableContinues = false, enableArmourDrops = false, displayName = "Survival", displayNameLower = "survival",
				modeLeaderboardID = "survival_mode", modeLeaderboardSuffix = "_survival" },
			new GameModeSettings { mode = GameModes.Timebomb, levels = GameModeSettings.LevelsType.Arena, tallyScreenEvent = GameModeSettings.TallyScreenEvent.OnDeath,
				increaseDifficulty = true, weaponDrops = true, displayName = "Timebomb", displayNameLower = "timebomb",
				modeLeaderboardID = "timebomb_mode", modeLeaderboardSuffix = "_timebomb" }
		};

		PersistantLevelDataManager levels = sceneTransferData.AddComponent<PersistantLevelDataManager>();
		levels.firstLevelSceneIndex = FirstLevelScene;
		levels.chapterLevelCount = ChapterLevelCount;
		levels.chapterCount = ChapterCount;
		levels.chapterNames = new string[] { "Jungle" };
		// This ID must equal the store item ID "unlock_chapter_1" created in BuildStore.
		levels.chapterUnlockStoreItemIDs = new string[] { "unlock_chapter_1" };
		// An empty array rather than null, so the manager is given a list with no listeners.
		levels.levelDataLoadedListeners = new GameObject[0];

		// Named so that sorting by name gives the scene order.
		Level(levels, 0, "title", "Title", false, "TitleTheme");
		Level(levels, 1, "base_camp", "Base Camp", false, "BaseCampTheme");
		// The three values are the medal thresholds, in ascending order. Scenes 0 and 1 pass none
		// and get an empty array.
		Level(levels, 2, "jungle_drop", "Jungle Drop", true, "JungleTheme", 2000, 5000, 9000);
		Level(levels, 3, "river_run", "River Run", true, "JungleTheme", 2500, 6000, 10000);
		Level(levels, 4, "temple_siege", "Temple Siege", true, "JungleBossTheme", 3000, 7000, 12000);

		sceneTransferData.AddComponent<PersistantHeroData>();
		sceneTransferData.AddComponent<PersistentShowOncePopupData>();
	}

	/// <summary>
	/// Each call creates a LevelData child named from the two-digit scene index, for example 2
	/// gives "Level02". Playable levels get precision thresholds of 60, 75 and 90, arcade and
	/// timebomb membership, the Tropics location and a jungle ambience clip. Non-playable ones get
	/// empty precision values, no location and a null ambient sound.
	/// </summary>
	static LevelData Level(PersistantLevelDataManager levels, int sceneIndex, string levelID, string displayName, bool playable, string music, params int[] medals)
	{
		LevelData level = Child<LevelData>(levels.gameObject, "Level" + sceneIndex.ToString("00"));
		level.levelID = levelID;
		level.displayName = displayName;
		level.medalAwardValues = medals;
		level.precisionAwardValues = playable ? new int[] { 60, 75, 90 } : new int[0];
		level.isInArcadeMode = playable;
		level.isInTimebombMode = playable;
		level.missionLocation = playable ? MissionLocation.Tropics : MissionLocation.None;
		level.themeMusicLoop = new AudioClip { name = music, length = 60f };
		level.ambientSound = playable ? new AudioClip { name = "JungleAmbience", length = 30f } : null;
		return level;
	}

	static void BuildStore(GameObject managers)
	{
		Store store = Child<Store>(managers, "Store");
		// The tag is set on the store component's object, alongside the AudioSource that plays
		// purchase sounds.
		store.tag = "StoreItemManager";
		store.gameObject.AddComponent<AudioSource>();
		// One purchase clip is shared by every item built below.
		AudioClip kaching = new AudioClip { name = "Purchase", length = 1f };

		// Each equipment slot has one free, Owned item equipped by default: the pistol for Weapon,
		// the cap for Helmet and the tank top for Kevlar. The bought alternatives start
		// unequipped.
		Equip(Item(store, "pistol", "Pistol", StoreItem.Category.Weapons, StoreItem.PurchaseType.Owned, 0, kaching), Equipment.EquipmentType.Weapon, "Pistol", true);
		Equip(Item(store, "shotgun", "Shotgun", StoreItem.Category.Weapons, StoreItem.PurchaseType.OnceOff, 1500, kaching), Equipment.EquipmentType.Weapon, "Shotgun", false);
		Equip(Item(store, "machine_gun", "Machine Gun", StoreItem.Category.Weapons, StoreItem.PurchaseType.OnceOff, 4000, kaching), Equipment.EquipmentType.Weapon, "MachineGun", false);
		Equip(Item(store, "cap", "Army Cap", StoreItem.Category.Clothes, StoreItem.PurchaseType.Owned, 0, kaching), Equipment.EquipmentType.Helmet, "Cap", true);
		// The helmet is kept in a variable because the coin magnet lists it as a prerequisite and
		// its object receives the coin-collector components.
		StoreItem helmet = Item(store, "helmet", "Helmet", StoreItem.Category.Clothes, StoreItem.PurchaseType.OnceOff, 750, kaching);
		Equip(helmet, Equipment.EquipmentType.Helmet, "Helmet", false);
		Equip(Item(store, "tank_top", "Tank Top", StoreItem.Category.Clothes, StoreItem.PurchaseType.Owned, 0, kaching), Equipment.EquipmentType.Kevlar, "TankTop", true);
		Equip(Item(store, "kevlar", "Kevlar Vest", StoreItem.Category.Clothes, StoreItem.PurchaseType.OnceOff, 1000, kaching), Equipment.EquipmentType.Kevlar, "Kevlar", false);

		// These Consumable items get showConsumableQuantity set by Item, so the store shows how
		// many are held.
		Item(store, "continues_1", "Continue", StoreItem.Category.Supplies, StoreItem.PurchaseType.Consumable, 250, kaching);
		Item(store, "air_strike", "Air Strike", StoreItem.Category.Supplies, StoreItem.PurchaseType.Consumable, 500, kaching);
		Item(store, "hero_time", "Hero Time", StoreItem.Category.Supplies, StoreItem.PurchaseType.Consumable, 500, kaching);
		Item(store, "robo_mayhem", "Robo Mayhem", StoreItem.Category.Supplies, StoreItem.PurchaseType.Consumable, 750, kaching);
		Item(store, "super_ammo", "Super Ammo", StoreItem.Category.Supplies, StoreItem.PurchaseType.Consumable, 400, kaching);
		// "unlock_chapter_1" is referenced by the level manager's chapter unlock list, and
		// "unlock_modes" by the mode-select unlock flow.
		Item(store, "unlock_chapter_1", "Unlock Jungle", StoreItem.Category.Supplies, StoreItem.PurchaseType.OnceOff, 5000, kaching);
		Item(store, "unlock_modes", "Unlock All Modes", StoreItem.Category.Supplies, StoreItem.PurchaseType.OnceOff, 10000, kaching);
		// The helmet's upgrade: with it the helmet, when worn, collects the coins that kills drop.
		Item(store, "coin_magnet", "Coin Magnet", StoreItem.Category.Clothes, StoreItem.PurchaseType.OnceOff, 2000, kaching).prerequisites = new StoreItem[] { helmet };
		// autoCoinCollectorItemID must match the coin magnet's ID "coin_magnet" created above.
		helmet.gameObject.AddComponent<EquipmentAutoCoinCollector>().autoCoinCollectorItemID = "coin_magnet";
		helmet.gameObject.AddComponent<StoreItemDataLoadedListener>();

		// Built with an in-game cost of 0, then switched to real-world currency with a dollar
		// symbol, so its price comes from outside the coin economy.
		StoreItem coins = Item(store, "coins_10000", "10,000 Coins", StoreItem.Category.Coins, StoreItem.PurchaseType.Consumable, 0, kaching);
		coins.currencyType = StoreItem.CurrencyType.RealWorld;
		coins.currencySymbol = "$";
	}

	/// <summary>
	/// Creates a StoreItem child named by its ID and fills it in. The title doubles as the first
	/// description line. Every item starts in in-game currency with the same paid-version cost. The
	/// icon asset name equals the ID, and a texture is registered at "StoreIcons/" + id, for
	/// example "StoreIcons/shotgun".
	/// </summary>
	static StoreItem Item(Store store, string id, string title, StoreItem.Category category, StoreItem.PurchaseType purchaseType, int cost, AudioClip purchaseSound)
	{
		StoreItem item = Child<StoreItem>(store.gameObject, id);
		item.storeItemID = id;
		item.displayTitle = title;
		item.description1 = title;
		item.category = category;
		item.purchaseType = purchaseType;
		item.currencyType = StoreItem.CurrencyType.InGame;
		item.cost = cost;
		item.costPaidVersion = cost;
		// Only Consumable items show a quantity.
		item.showConsumableQuantity = purchaseType == StoreItem.PurchaseType.Consumable;
		item.iconAsset = id;
		item.purchaseSound = purchaseSound;
		Resources.Register("StoreIcons/" + id, new Texture { name = id });
		return item;
	}

	// The prefab names are the Resources paths the level's player loads its gun, helmet and kevlar from.
	static void Equip(StoreItem item, Equipment.EquipmentType type, string prefabName, bool equippedByDefault)
	{
		// The Equipment component lives on the item's own object and is also linked back through
		// item.equipment.
		Equipment equipment = item.gameObject.AddComponent<Equipment>();
		equipment.equipementType = type;
		equipment.prefabName = prefabName;
		equipment.equippedByDefault = equippedByDefault;
		item.equipment = equipment;
	}

	/// <summary>
	/// Returns the body counter so it can be passed on to the mode unlock items. The stats array
	/// holds all four counters: body count, rank XP, shots and hits.
	/// </summary>
	static StatCounter BuildStatistics(GameObject managers)
	{
		StatisticsManager statistics = Child<StatisticsManager>(managers, "StatisticsManager");
		StatCounter bodyCount = Stat(statistics, "BodyCounter", "Body Count", StatisticsManager.StatID.BodyCount);
		// Only the body and XP counters get tags.
		bodyCount.tag = "BodyCounter";
		StatCounter rankXP = Stat(statistics, "XPCounter", "Rank XP", StatisticsManager.StatID.RankXP);
		rankXP.tag = "XPCounter";
		statistics.stats = new StatCounter[]
		{
			bodyCount, rankXP,
			Stat(statistics, "TotalShotsCounter", "Total Shots", StatisticsManager.StatID.TotalShots),
			Stat(statistics, "TotalHitsCounter", "Total Hits", StatisticsManager.StatID.TotalHits)
		};
		return bodyCount;
	}

	/// <summary>
	/// Creates a counter child on the statistics object, named by name, with the display name and
	/// ID given.
	/// </summary>
	static StatCounter Stat(StatisticsManager statistics, string name, string statName, StatisticsManager.StatID statID)
	{
		StatCounter counter = Child<StatCounter>(statistics.gameObject, name);
		counter.statName = statName;
		counter.statID = statID;
		return counter;
	}

	// The pop-ups: achievement, mini goal and affordable store item, queued by the NotificationManager (tag "Notifications").
	static void BuildNotifications()
	{
		GameObject root = new GameObject("Notifications");
		// Parented under the UI root, so the pop-ups sit in the UI hierarchy rather than under the
		// persistent managers.
		root.transform.parent = uiRoot.transform;
		root.tag = "Notifications";
		NotificationManager notifications = root.AddComponent<NotificationManager>();
		StoreNotificationManager storeNotifications = root.AddComponent<StoreNotificationManager>();
		root.AddComponent<StoreItemDataLoadedListener>();
		storeNotifications.notificationManager = notifications;
		// The store notifications are tied to the TitleMenu and HUD menus, so both must already
		// exist.
		storeNotifications.notificationMenus = new UIMenu[] { FindMenu("TitleMenu"), FindMenu("HUD") };

		InGameAchievementNotificationUI achievement = Popup<InGameAchievementNotificationUI>(root, "AchievementNotification", 3f);
		// animationNode points at the Animation that Popup added to the same object.
		achievement.animationNode = achievement.animation;
		achievement.uiAchievementTitle = Text(achievement.gameObject, "Title");
		achievement.uiAchievementCoins = Text(achievement.gameObject, "Coins");
		achievement.uiAchievementCoinsReward = Text(achievement.gameObject, "CoinsReward");
		achievement.uiAchievementIcon = Child<Renderer>(achievement.gameObject, "Icon");
		achievement.awardSound = new AudioClip { name = "Award", length = 1f };
		achievement.medalStampSound = new AudioClip { name = "MedalStamp", length = 0.5f };
		achievement.coinRewardSound = new AudioClip { name = "CoinReward", length = 0.5f };
		// The medal stamp plays 0.5 s in and the coin reward at 1 s, both inside the pop-up's 3 s
		// show clip.
		achievement.medalStampTime = 0.5f;
		achievement.coinRewardTime = 1f;
		notifications.achievementNotification = achievement;

		InGameMiniGoalNotificationUI miniGoal = Popup<InGameMiniGoalNotificationUI>(root, "MiniGoalNotification", 3f);
		miniGoal.animationNode = miniGoal.animation;
		miniGoal.uiAchievementDescription1 = Text(miniGoal.gameObject, "Description1");
		miniGoal.uiAchievementDescription2 = Text(miniGoal.gameObject, "Description2");
		// The three description lines stack downward at y 0, −0.3 and −0.6.
		miniGoal.uiAchievementDescription2.transform.localPosition = new Vector3(0f, -0.3f, 0f);
		miniGoal.uiAchievementDescription3 = Text(miniGoal.gameObject, "Description3");
		miniGoal.uiAchievementDescription3.transform.localPosition = new Vector3(0f, -0.6f, 0f);
		miniGoal.uiAchievementCoins = Text(miniGoal.gameObject, "Coins");
		miniGoal.uiAchievementCoinsReward = Text(miniGoal.gameObject, "CoinsReward");
		miniGoal.uiAchievementIcon = Child<Renderer>(miniGoal.gameObject, "Icon");
		miniGoal.uiAchievementGreyIcon = Child<Renderer>(miniGoal.gameObject, "GreyIcon");
		miniGoal.uiAchievementBackground = Child<Renderer>(miniGoal.gameObject, "Background");
		miniGoal.defaultBackground = new Texture { name = "MiniGoalBackground" };
		// The mini goal reuses the achievement pop-up's three clip objects instead of creating new
		// ones.
		miniGoal.awardSound = achievement.awardSound;
		miniGoal.medalStampSound = achievement.medalStampSound;
		miniGoal.coinRewardSound = achievement.coinRewardSound;
		miniGoal.medalStampTime = 0.5f;
		miniGoal.coinRewardTime = 1f;
		notifications.miniGoalNotification = miniGoal;

		// Its show clip lasts 4 s and dismissal starts at 3.5 s, 0.5 s before the clip ends.
		StoreItemNotificationUI storeItem = Popup<StoreItemNotificationUI>(root, "StoreItemNotification", 4f);
		storeItem.animationNode = storeItem.animation;
		storeItem.dismissAnimationeTime = 3.5f;
		storeItem.uiMenuManager = menuManager;
		storeItem.uiTitle = Text(storeItem.gameObject, "Title");
		storeItem.uiCoinPrice = Text(storeItem.gameObject, "CoinPrice");
		storeItem.uiRealPrice = Text(storeItem.gameObject, "RealPrice");
		storeItem.uiIcon = Child<Renderer>(storeItem.gameObject, "Icon");
		storeItem.description1 = Text(storeItem.gameObject, "Description1");
		storeItem.description2 = Text(storeItem.gameObject, "Description2");
		storeItem.description3 = Text(storeItem.gameObject, "Description3");
		// There is one text set for each of the four categories used in BuildStore: weapons,
		// clothes, supplies and coins.
		storeItem.descriptionsText = new StoreItemNotificationUI.CategoryDescriptionText[]
		{
			StoreDescription(StoreItem.Category.Weapons, "NEW WEAPON", "You can afford", "this gun now!"),
			StoreDescription(StoreItem.Category.Clothes, "NEW GEAR", "You can afford", "this armour now!"),
			StoreDescription(StoreItem.Category.Supplies, "SUPPLIES", "Stock up on", "power-ups!"),
			StoreDescription(StoreItem.Category.Coins, "COINS", "Get more coins", "for the armory!")
		};
		storeItem.pauseMenu = FindMenu("PauseMenu");
		storeItem.pushPauseMenus = new UIMenu[] { FindMenu("HUD") };
		// Left empty here. The category-to-menu map is filled in once the store menus exist.
		storeItem.menuMapDef = new StoreItemNotificationUI.CategoryMenuMap[0];
		// Kept in a static field so the later store-menu wiring can reach this pop-up.
		storeItemNotification = storeItem;
		notifications.storeItemNotification = storeItem;
	}

	/// <summary>
	/// Creates a child of type T named name, places it at y 3.6 under its parent, and gives it an
	/// AudioSource and an Animation that does not play on its own. Its clip is named name + "Show"
	/// and lasts length seconds, for example "AchievementNotificationShow" at 3 s.
	/// </summary>
	static T Popup<T>(GameObject parent, string name, float length) where T : MonoBehaviour
	{
		T popup = Child<T>(parent, name);
		popup.transform.localPosition = new Vector3(0f, 3.6f, 0f);
		popup.gameObject.AddComponent<AudioSource>();
		Animation animation = popup.gameObject.AddComponent<Animation>();
		animation.playAutomatically = false;
		animation.clip = Clip(animation, name + "Show", length);
		return popup;
	}

	/// <summary>
	/// Bundles one category's three description lines for the store item pop-up.
	/// </summary>
	static StoreItemNotificationUI.CategoryDescriptionText StoreDescription(StoreItem.Category category, string description1, string description2, string description3)
	{
		StoreItemNotificationUI.CategoryDescriptionText text = new StoreItemNotificationUI.CategoryDescriptionText();
		text.category = category;
		text.description1 = description1;
		text.description2 = description2;
		text.description3 = description3;
		return text;
	}

	static void BuildAchievements(GameObject managers)
	{
		InGameAchievementManager manager = Child<InGameAchievementManager>(managers, "AchievementManager");
		manager.tag = "AchievementManager";
		manager.gameObject.AddComponent<StoreItemDataLoadedListener>();
		// The mini goal manager is a child of the achievement manager's object.
		manager.miniGoalManager = Child<InGameAchievementMiniGoalManager>(manager.gameObject, "MiniGoalManager");
		// Gold, silver and bronze rewards: coins, mini goal coins and mini goal XP, for example
		// 1000, 500 and 300 for gold.
		manager.achievementDifficultySettings = new InGameAchievementManager.AchievementDifficultySettings[]
		{
			Difficulty(InGameAchievement.AchievementDifficulty.Gold, 1000, 500, 300),
			Difficulty(InGameAchievement.AchievementDifficulty.Silver, 500, 250, 200),
			Difficulty(InGameAchievement.AchievementDifficulty.Bronze, 250, 100, 100)
		};

		// Local constants that keep the long list of Achievement calls below short.
		const InGameAchievement.AchievementType big = InGameAchievement.AchievementType.BigAchievement;
		const InGameAchievement.AchievementDifficulty gold = InGameAchievement.AchievementDifficulty.Gold;
		const InGameAchievement.AchievementDifficulty silver = InGameAchievement.AchievementDifficulty.Silver;
		const InGameAchievement.AchievementDifficulty bronze = InGameAchievement.AchievementDifficulty.Bronze;
		const InGameAchievement.AchievementCategory weapon = InGameAchievement.AchievementCategory.Weapon;
		const InGameAchievement.AchievementCategory gameMode = InGameAchievement.AchievementCategory.GameMode;
		const InGameAchievement.AchievementCategory armory = InGameAchievement.AchievementCategory.Armory;
		const InGameAchievement.CompletionType onceOff = InGameAchievement.CompletionType.OnceOff;
		const InGameAchievement.CompletionType counter = InGameAchievement.CompletionType.Counter;
		const InGameAchievement.CompletionType overLimit = InGameAchievement.CompletionType.OverLimit;

		// With overLimit, countLimit is the target to reach. Here 5 mini goals complete it.
		Achievement(manager, "accomplished", "Accomplished", "Complete 5 mini goals", big, gold, InGameAchievement.AchievementCategory.Objective, overLimit, 5);
		Achievement(manager, "addict", "Addict", "Finish an arcade level", big, bronze, gameMode, onceOff, 1);
		// References to some achievements are kept so the mini goals at the end can ride on them.
		InGameAchievement airStrike = Achievement(manager, "air_strike", "Bombs Away", "Call in 3 air strikes", big, bronze, weapon, counter, 3);
		Achievement(manager, "armory_purchase", "Shopper", "Buy something in the armory", big, bronze, armory, onceOff, 1);
		// 9 is the full set of medals in the Jungle chapter: 3 playable levels × 3 medal
		// thresholds each.
		Achievement(manager, "banana_boat", "Banana Boat", "Earn every medal in the jungle", big, gold, gameMode, overLimit, 9);
		Achievement(manager, "clothes", "Dressed To Kill", "Put on new kevlar", big, bronze, armory, onceOff, 1);
		Achievement(manager, "completionist", "Completionist", "Complete 10 achievements", big, gold, InGameAchievement.AchievementCategory.All, overLimit, 10);
		InGameAchievement continued = Achievement(manager, "continue", "Never Say Die", "Continue after dying", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "destroy_barrel", "Barrel Buster", "Destroy 10 barrels", big, silver, weapon, counter, 10);
		Achievement(manager, "helmet", "Hard Head", "Put on a new helmet", big, bronze, armory, onceOff, 1);
		InGameAchievement heroTime = Achievement(manager, "hero_time", "Hero", "Use hero time 3 times", big, bronze, weapon, counter, 3);
		// The limit of 3 equals the number of lockable modes built in BuildModeSelect: Timebomb,
		// Arcade and Survival.
		Achievement(manager, "mode_mad", "Mode Mad", "Unlock every game mode", big, silver, gameMode, InGameAchievement.CompletionType.CollectionUnique, 3);
		Achievement(manager, "new_gun", "Gun Nut", "Equip a new gun", big, bronze, armory, onceOff, 1);
		InGameAchievement highScore = Achievement(manager, "new_high_score", "High Scorer", "Beat a high score", big, bronze, gameMode, onceOff, 1);
		InGameAchievement roboMayhem = Achievement(manager, "robo_mayhem", "Robo Major", "Use robo mayhem 3 times", big, bronze, weapon, counter, 3);
		InGameAchievement superAmmo = Achievement(manager, "super_ammo", "Lead Rain", "Use super ammo 3 times", big, bronze, weapon, counter, 3);
		Achievement(manager, "timebomber", "Timebomber", "Finish a timebomb level", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "armour_pickup", "Tin Man", "Pick up 10 armour", big, bronze, armory, counter, 10);
		Achievement(manager, "avid_gamer", "Avid Gamer", "Look at more games", big, bronze, InGameAchievement.AchievementCategory.All, onceOff, 1);
		Achievement(manager, "blade_death", "Cut Short", "Die on a blade", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "boulder_kill", "Flattened", "Die under a boulder", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "bunny_hop", "Bunny Hop", "Jump 50 times", big, bronze, gameMode, counter, 50);
		Achievement(manager, "city_slicker", "City Slicker", "Earn every medal in the city", big, gold, gameMode, overLimit, 9);
		Achievement(manager, "community", "Community", "Visit our Facebook page or Twitter feed", big, bronze, InGameAchievement.AchievementCategory.All, onceOff, 1);
		Achievement(manager, "fall_death", "Long Way Down", "Fall to your death", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "golden_shower", "Golden Shower", "Earn every medal in the desert", big, gold, gameMode, overLimit, 9);
		Achievement(manager, "greenlight", "Greenlight", "Visit the Greenlight page", big, bronze, InGameAchievement.AchievementCategory.All, onceOff, 1);
		Achievement(manager, "impale", "Impaled", "Die on spikes", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "mummy_touch", "Mummified", "Die to a mummy's touch", big, bronze, gameMode, onceOff, 1);
		Achievement(manager, "repeating_offender", "Repeat Offender", "Play on 3 days in a row", big, silver, gameMode, InGameAchievement.CompletionType.CollectionConsecutiveRecordProgress, 3);
		Achievement(manager, "rolly_poley", "Rolly Poley", "Roll 20 times", big, bronze, gameMode, counter, 20);
		Achievement(manager, "running_man", "Running Man", "Run 100 m without stopping", big, bronze, gameMode, overLimit, 100);
		Achievement(manager, "share", "Sharer", "Share 5 scores", big, bronze, InGameAchievement.AchievementCategory.All, counter, 5);
		Achievement(manager, "splash_around", "Splash Around", "Splash through water 10 times", big, bronze, gameMode, counter, 10);
		// This component goes on the manager object itself, not on a single achievement's child.
		manager.gameObject.AddComponent<RepeatOffenderAchievement>();

		// The armory's outfit: open while helmet, kevlar and machine gun are all worn, reported each second so that it
		// completes as the outfit comes together.
		InGameAchievement commando = Achievement(manager, "commando", "Commando", "Wear helmet and kevlar with the machine gun", big, silver, armory, onceOff, 1);
		commando.defaultState = InGameAchievement.AchievementState.Dormant;
		commando.gameObject.AddComponent<EquipmentListener>();
		ArmoryAchievementTrigger outfit = commando.gameObject.AddComponent<ArmoryAchievementTrigger>();
		// These strings must equal the prefab names given in Equip for the helmet, kevlar and
		// machine gun items, or the outfit never matches.
		outfit.requiredHelmet = "Helmet";
		outfit.requiredKevlar = "Kevlar";
		outfit.requireWeapon = "MachineGun";
		// The trigger and the awarder both carry the commando's ID, so they act on the same
		// achievement.
		outfit.achievementID = commando.achievementID;
		InGameAchievementAwarder award = commando.gameObject.AddComponent<InGameAchievementAwarder>();
		award.awardWhen = InGameAchievementAwarder.AwardWhen.Periodicly;
		award.periodicInterval = 1;
		award.achievementID = commando.achievementID;

		// The order numbers 1 to 6 set the sequence in which the mini goals come up. Each one
		// rides on the achievement kept above.
		MiniGoal(manager, "goal_air_strike", "Call in", "an air strike", airStrike, 1);
		MiniGoal(manager, "goal_hero_time", "Use", "hero time", heroTime, 2);
		MiniGoal(manager, "goal_super_ammo", "Fire", "super ammo", superAmmo, 3);
		MiniGoal(manager, "goal_robo_mayhem", "Go", "robo mayhem", roboMayhem, 4);
		MiniGoal(manager, "goal_high_score", "Beat a", "high score", highScore, 5);
		MiniGoal(manager, "goal_continue", "Continue", "after dying", continued, 6);
	}

	/// <summary>
	/// Builds one difficulty's settings with a coloured icon and a grey icon for each category. The
	/// array index i is cast to the category, so slot i holds the category whose value is i. For
	/// Gold and Weapon the paths are "AchievementIcons/GoldWeapon" and
	/// "AchievementIcons/GreyWeapon". The background texture name is, for example,
	/// "GoldBackground".
	/// </summary>
	static InGameAchievementManager.AchievementDifficultySettings Difficulty(InGameAchievement.AchievementDifficulty difficulty, int coins, int miniCoins, int miniGoalXP)
	{
		int categories = Enum.GetValues(typeof(InGameAchievement.AchievementCategory)).Length;
		InGameAchievementManager.AchievementDisplayIcon[] icons = new InGameAchievementManager.AchievementDisplayIcon[categories];
		InGameAchievementManager.AchievementDisplayIcon[] greyIcons = new InGameAchievementManager.AchievementDisplayIcon[categories];
		for(int i = 0; i < categories; i++)
		{
			icons[i] = AchievementIcon((InGameAchievement.AchievementCategory)i, "AchievementIcons/" + difficulty + (InGameAchievement.AchievementCategory)i);
			greyIcons[i] = AchievementIcon((InGameAchievement.AchievementCategory)i, "AchievementIcons/Grey" + (InGameAchievement.AchievementCategory)i);
		}
		// The constructor takes the grey icons before the coloured ones.
		return new InGameAchievementManager.AchievementDifficultySettings(greyIcons, icons, difficulty, coins, miniCoins, miniGoalXP, new Texture { name = difficulty + "Background" });
	}

	/// <summary>
	/// Registers a texture at the icon path and an unlit transparent material at the same path plus
	/// "Material", for example "AchievementIcons/GoldWeaponMaterial".
	/// </summary>
	static InGameAchievementManager.AchievementDisplayIcon AchievementIcon(InGameAchievement.AchievementCategory category, string iconAsset)
	{
		InGameAchievementManager.AchievementDisplayIcon icon = new InGameAchievementManager.AchievementDisplayIcon();
		icon.category = category;
		icon.iconAsset = iconAsset;
		Resources.Register(iconAsset, new Texture { name = iconAsset });
		Resources.Register(iconAsset + "Material", new Material(Shader.Find("Unlit/Transparent")) { name = iconAsset + "Material" });
		return icon;
	}

	/// <summary>
	/// Creates an achievement child named by its ID. Only the first description line is set. The
	/// second and third lines and the piggyback and specific-mode lists start empty rather than
	/// null, so the caller can overwrite them, as MiniGoal does.
	/// </summary>
	static InGameAchievement Achievement(InGameAchievementManager manager, string id, string title, string description,
		InGameAchievement.AchievementType type, InGameAchievement.AchievementDifficulty difficulty, InGameAchievement.AchievementCategory category,
		InGameAchievement.CompletionType completionType, int countLimit)
	{
		InGameAchievement achievement = Child<InGameAchievement>(manager.gameObject, id);
		achievement.achievementID = id;
		achievement.displayTitle = title;
		achievement.description1 = description;
		achievement.description2 = string.Empty;
		achievement.description3 = string.Empty;
		achievement.achievementType = type;
		achievement.difficulty = difficulty;
		achievement.category = category;
		achievement.completionType = completionType;
		achievement.countLimit = countLimit;
		achievement.piggybackAchievements = new InGameAchievement[0];
		achievement.specificMode = new GameModes[0];
		return achievement;
	}

	// A mini goal is done by the same reports as the achievement it rides on.
	static void MiniGoal(InGameAchievementManager manager, string id, string description1, string description2, InGameAchievement ridesOn, int order)
	{
		// The title joins both parts, for example "Call in" and "an air strike" give "Call in an
		// air strike". Description1 is set to the first part only. Each mini goal is a once-off
		// bronze objective with a limit of 1.
		InGameAchievement goal = Achievement(manager, id, description1 + " " + description2, description1, InGameAchievement.AchievementType.MiniGoal,
			InGameAchievement.AchievementDifficulty.Bronze, InGameAchievement.AchievementCategory.Objective, InGameAchievement.CompletionType.OnceOff, 1);
		goal.description2 = description2;
		// Mini goals start dormant.
		goal.defaultState = InGameAchievement.AchievementState.Dormant;
		goal.miniGoalOrder = order;
		goal.piggybackAchievements = new InGameAchievement[] { ridesOn };
	}

	// The store's messages (StoreItem and Store open them by name) and the dark overlay shown while a real-money purchase runs.
	static void BuildStoreMessages()
	{
		// Each of the three messages has one text line and an OK button that pops the current
		// transition menu.
		UIMenu notEnoughCoins = Menu("NotEnoughCoins");
		Text(notEnoughCoins.gameObject, "Message").text = "Not enough coins!";
		Button(notEnoughCoins, "OKButton", new Vector3(0f, -1.5f, 0f), Call(menuManager, "PopTransitionMenu"));

		UIMenu purchaseFailed = Menu("InAppPurchaseFailedMessage");
		Text(purchaseFailed.gameObject, "Message").text = "Purchase failed.";
		Button(purchaseFailed, "OKButton", new Vector3(0f, -1.5f, 0f), Call(menuManager, "PopTransitionMenu"));

		UIMenu noConnection = Menu("iTunesConnectionMessage");
		Text(noConnection.gameObject, "Message").text = "Cannot connect to the store.";
		Button(noConnection, "OKButton", new Vector3(0f, -1.5f, 0f), Call(menuManager, "PopTransitionMenu"));

		// All three are registered with the menu manager in one append, after they are built.
		menuManager.menus = Append(menuManager.menus, notEnoughCoins, purchaseFailed, noConnection);

		GameObject darken = new GameObject("IAPDarken");
		darken.transform.parent = uiRoot.transform;
		darken.tag = "IAPDarken";
		Animation animation = darken.AddComponent<Animation>();
		animation.playAutomatically = false;
		SlideOnOff slide = darken.AddComponent<SlideOnOff>();
		// ClampForever holds the darkened final frame after the on-slide ends. Because
		// automaticSlideOff is false, the overlay stays until its off-slide is played.
		slide.slideOn = Clip(animation, "IAPDarkenOn", 0.25f, WrapMode.ClampForever);
		slide.slideOff = Clip(animation, "IAPDarkenOff", 0.25f);
		slide.automaticSlideOff = false;
		// A 20 × 12 collider set 1 unit behind the overlay's origin, on the disabled UI layer.
		BoxCollider blockInput = Child<BoxCollider>(darken, "BlockInput");
		blockInput.size = new Vector3(20f, 12f, 1f);
		blockInput.transform.localPosition = new Vector3(0f, 0f, 1f);
		blockInput.gameObject.layer = DisabledUILayer;
	}

	// Story is always open; the other modes open at their kill counts or with the "unlock_modes" item. A mode's button sets
	// the mode, then opens level select.
	static void BuildModeSelect(StatCounter bodyCounter)
	{
		UIMenu modeSelect = Menu("ModeSelectMenu");
		// This lookup finds the GameModeManager that BuildLevelsAndModes put on SceneTransferData,
		// so that step must come first.
		GameModeManager modes = MetaFind<GameModeManager>();
		// Pressing the button first selects Story and then pushes level select, in that order.
		Button(modeSelect, "StoryButton", new Vector3(0f, 2.25f, 0f), CallWith(modes, "SelectGameMode", "Story"), Show("LevelSelectMenu", UIMenuManager.StackOptions.Push));
		// The buttons sit 1.5 apart vertically: Story at 2.25, then 0.75, −0.75 and −2.25. Each
		// unlock item gets a distinct achievement value, 1 to 3.
		modeUnlockItems = new ModeSelectUnlockItem[]
		{
			ModeUnlock(modeSelect, "Timebomb", ModeSelectUnlockItem.UnlockModeKills.Timebomb, 1, new Vector3(0f, 0.75f, 0f), bodyCounter, modes),
			ModeUnlock(modeSelect, "Arcade", ModeSelectUnlockItem.UnlockModeKills.Arcade, 2, new Vector3(0f, -0.75f, 0f), bodyCounter, modes),
			ModeUnlock(modeSelect, "Survival", ModeSelectUnlockItem.UnlockModeKills.Survival, 3, new Vector3(0f, -2.25f, 0f), bodyCounter, modes)
		};
		Button(modeSelect, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));
		menuManager.menus = Append(menuManager.menus, modeSelect);

		// The entry point to mode select is added to the existing TitleMenu, which pushes the menu
		// built above.
		Button(FindMenu("TitleMenu"), "ModesButton", new Vector3(0f, -0.75f, 0f), Show("ModeSelectMenu", UIMenuManager.StackOptions.Push));
	}

	/// <summary>
	/// Creates the item as a child named mode + "Mode", for example "TimebombMode". It holds an
	/// open button, which selects the mode and pushes level select, and a locked button, which
	/// calls PressedLocked, both at the item's origin. The mode string is passed to SelectGameMode,
	/// so it must match the mode's name there.
	/// </summary>
	static ModeSelectUnlockItem ModeUnlock(UIMenu menu, string mode, ModeSelectUnlockItem.UnlockModeKills kills, int achievementValue, Vector3 position, StatCounter bodyCounter, GameModeManager modes)
	{
		ModeSelectUnlockItem item = Child<ModeSelectUnlockItem>(menu.gameObject, mode + "Mode");
		item.transform.localPosition = position;
		item.unlockKills = kills;
		item.achievementValue = achievementValue;
		item.bodyCounter = bodyCounter;
		item.uiElement = Button(item.gameObject, mode + "Button", Vector3.zero, CallWith(modes, "SelectGameMode", mode), Show("LevelSelectMenu", UIMenuManager.StackOptions.Push)).GetComponent<UIElement>();
		item.lockedUIIElement = Button(item.gameObject, mode + "LockedButton", Vector3.zero, Call(item, "PressedLocked")).GetComponent<UIElement>();
		item.unlockText = Text(item.gameObject, "UnlockText");
		item.scoreText = Child<Renderer>(item.gameObject, "Score");
		return item;
	}

	// A locked mode leads, through its locked message, to the store's "unlock_modes" item.
	static void TieModeSelect(UIMenu background, UIMenu storeMain, UIMenu store, StoreMenu storeMenu)
	{
		// Must run after BuildModeSelect. Otherwise modeUnlockItems is null and both the index
		// below and the loop throw.
		UIMenu lockedMessage = Menu("ModeLockedMessageMenu");
		// The proceed button is wired to the first unlock item (Timebomb), whichever mode's locked
		// button opened the message.
		Button(lockedMessage, "ProceedButton", new Vector3(1.5f, -1f, 0f), Call(modeUnlockItems[0], "ProceedToStore"));
		Button(lockedMessage, "CancelButton", new Vector3(-1.5f, -1f, 0f), Call(menuManager, "PopTransitionMenu"));
		menuManager.menus = Append(menuManager.menus, lockedMessage);
		// Every unlock item receives the same background, store and locked-message menus and the
		// same store menu generator.
		foreach(ModeSelectUnlockItem item in modeUnlockItems)
		{
			item.startScreenBackgroundMenu = background;
			item.storeMainMenu = storeMain;
			item.storeUnlockMenu = store;
			item.lockedMessage = lockedMessage;
			item.storeMenuGenerator = storeMenu;
		}
	}

	// The coins the player has: on the title menu, and on the HUD where it slides on when coins come in.
	static void BuildWalletDisplays()
	{
		// The title display sits in the top right at (3.5, 3.5) and the HUD display in the top
		// left at (−3.5, 3.5). Both are children named "Coins" with their own text.
		WalletDisplay title = Child<WalletDisplay>(FindMenu("TitleMenu").gameObject, "Coins");
		title.transform.localPosition = new Vector3(3.5f, 3.5f, 0f);
		title.text = Text(title.gameObject, "CoinsText");

		WalletDisplay hud = Child<WalletDisplay>(FindMenu("HUD").gameObject, "Coins");
		hud.transform.localPosition = new Vector3(-3.5f, 3.5f, 0f);
		hud.text = Text(hud.gameObject, "CoinsText");
		Animation animation = hud.gameObject.AddComponent<Animation>();
		animation.playAutomatically = false;
		hud.slideOnOff = hud.gameObject.AddComponent<SlideOnOff>();
		hud.slideOnOff.slideOn = Clip(animation, "CoinsOn", 0.25f, WrapMode.ClampForever);
		hud.slideOnOff.slideOff = Clip(animation, "CoinsOff", 0.25f);
		// After sliding on, the HUD display stays an extra 2 s before its off-slide.
		hud.slideOnOff.additionalOnTime = 2f;
	}

	// The one-time award for players of the old version: LegacyAwardPrompt.CheckShouldPrompt asks as the title comes on.
	static void BuildLegacyAward()
	{
		// The prompt component lives on its own menu and is given both the menu manager and that
		// menu.
		UIMenu legacy = Menu("LegacyAwardMenu");
		LegacyAwardPrompt prompt = legacy.gameObject.AddComponent<LegacyAwardPrompt>();
		prompt.uiManager = menuManager;
		prompt.promptMenu = legacy;
		Text(legacy.gameObject, "Message").text = "Thanks for playing before! Have r20000.";
		// Accepting awards the coins first and then returns to the menu.
		Button(legacy, "AcceptButton", new Vector3(0f, -1.5f, 0f), Call(prompt, "AwardCoins"), Call(prompt, "ReturnToMenu"));
		menuManager.menus = Append(menuManager.menus, legacy);
		UIMenu title = FindMenu("TitleMenu");
		// This assigns the first transition of TitleMenu, so that menu must have at least one
		// transition.
		title.transitions[0].OnTransitionOn = MetaInvoker(title.gameObject, "OnTransitionOn", Call(prompt, "CheckShouldPrompt"));
	}
}
