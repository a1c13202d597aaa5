using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
	void StartLevelFromLevelSelect()
	{
		StartGame();
		// The field is replaced so later steps act on this level's hero.
		hero = PlayFirstLevel();
	}

	// The level begun with that many of a store item in the player's inventory.
	StoreItem StartLevelWith(string storeItemId, int quantity)
	{
		StartGame();
		StoreItem item = Store.GetStoreItem(storeItemId);
		// The quantity is set before the level loads, so the level starts with it.
		item.SetQuantity(quantity);
		LoadLevel(2);
		// Any hero from an earlier scene is gone after the load.
		hero = GameObject.FindWithTag("Player");
		return item;
	}

	// A tap on a HUD button once the menus are still.
	void TapHUDButton(string tag)
	{
		// A tap that comes during a menu transition is not what this helper is for; the second
		// lets the menus settle first.
		EngineHost.RunSeconds(1f);
		Tap(FirstScene.ScreenPosition(GameObject.FindWithTag(tag)));
	}

	Health Enemy(string name)
	{
		return GameObject.Find(name).GetComponent<Health>();
	}

	// J31, J32: from level select into the level; a tap on the enemy shoots him, the second shot kills him.
	[Fact]
	public void ShootingAnEnemyDamagesThenKillsIt()
	{
		StartLevelFromLevelSelect();
		Health enemy = Enemy("Charlie");

		Shoot(LevelScene.EnemyPosition);
		// A shot takes 1 of Charlie's 2 points.
		Assert.Equal(1f, enemy.HealthPoints);
		Shoot(LevelScene.EnemyPosition);

		Assert.False(enemy.Alive());
		EngineHost.RunSeconds(1f);
		// The enemy object is deactivated, so the reference from before the kill is what gets
		// checked.
		Assert.False(enemy.gameObject.activeSelf);
	}

	// J29: a hit plays one of the body's hit sounds; the checkpoint plays its sound on the hero.
	[Fact]
	public void ShotsAndCheckpointsPlayTheirSounds()
	{
		StartLevel(2);
		AudioSource body = GameObject.Find("Charlie").transform.Find("Body").audio;

		Shoot(LevelScene.EnemyPosition);
		Enter("Checkpoint");

		// One of several hit sounds is picked, so only the prefix is fixed.
		Assert.StartsWith("BulletHit", body.clip.name);
		Assert.Contains(hero.audio.oneShots, clip => clip.name == "CheckpointRadio");
	}

	// J29: a checkpoint set to another tag plays its sound on that object's audio; set to one with no audio, and not to
	// play over a playing sound, it has none to play on and stays quiet.
	[Fact]
	public void ACheckpointPlaysItsSoundOnItsTaggedObject()
	{
		SetUpLevels(() => GameObject.Find("Checkpoint").GetComponent<PlaySoundOnEnter>().audioTag = "MusicController");
		StartLevel(2);
		Enter("Checkpoint");
		Assert.Contains(GameObject.FindWithTag("MusicController").audio.oneShots, clip => clip.name == "CheckpointRadio");
		// A tagged target replaces the hero as the player of the sound rather than adding to him.
		Assert.DoesNotContain(hero.audio.oneShots, clip => clip.name == "CheckpointRadio");

		SetUpLevels(() =>
		{
			PlaySoundOnEnter sound = GameObject.Find("Checkpoint").GetComponent<PlaySoundOnEnter>();
			sound.audioTag = "DayNightCycle";
			sound.playIfIsPlaying = false;
		});
		// The second SetUpLevels applies only to a level loaded after it.
		LoadLevel(2);
		Enter("Checkpoint");
		Assert.Empty(EngineHost.Errors);
	}

	// J30: the hero runs, jumps from the ground, and stops at the chopper.
	[Fact]
	public void TheHeroRunsJumpsOffTheGroundAndStopsAtTheChopper()
	{
		StartLevel(2);
		PlayerMovement movement = hero.GetComponent<PlayerMovement>();
		// No frames run, so the hero is already running at level start.
		Assert.True(hero.rigidbody.velocity.x > 0f);

		// The ground contact is sent by hand because the jump is checked as being taken from the
		// ground.
		GameObject.Find("Ground").SendMessage("OnCollisionEnter", new Collision(hero.collider));
		Input.SetAxis("Jump", 1f);
		EngineHost.RunFrames(2);
		// The axis is released so the jump input does not carry into later frames.
		Input.SetAxis("Jump", 0f);
		Assert.True(movement.Jumped);
		Assert.Equal(8f, hero.rigidbody.velocity.y);

		Enter("Chopper");
		Assert.Equal(PlayerMovement.MovementState.Static, movement.State);
	}

	// J33: a pickup applies its effect once, however often it is shot.
	[Fact]
	public void AShotPickupPutsOnArmourOnce()
	{
		StartLevel(2);
		PlayerArmourController armour = hero.GetComponent<PlayerArmourController>();

		Shoot(LevelScene.ArmourPickupPosition);
		// The second shot must find the pickup already used: no helmet follows the kevlar.
		Shoot(LevelScene.ArmourPickupPosition);

		Assert.True(armour.HasKevlar());
		Assert.False(armour.HasHelmet());
		// HealthPoints count the armour: 2 with kevlar, 3 with full armour.
		Assert.Equal(2f, hero.GetComponent<Health>().HealthPoints);
	}

	// J32: the armour takes the hit before health: a hazard knocks the kevlar off and the hero lives.
	[Fact]
	public void ArmourTakesAHazardsHitBeforeHealth()
	{
		StartLevel(2);
		PlayerArmourController armour = hero.GetComponent<PlayerArmourController>();
		Shoot(LevelScene.ArmourPickupPosition);

		Enter("Spikes");
		EngineHost.RunSeconds(2f);

		Assert.False(armour.HasKevlar());
		Assert.True(hero.GetComponent<Health>().Alive());
		Assert.True(hero.GetComponent<PlayerMovement>().AliveAndAble());
		// The HUD is back up, so the hit went to the armour and there was no continue prompt.
		Assert.Equal("HUD", UIMenuManager.GetInstance().GetCurrentMenu().name);
	}

	// J05, J06: the armour he has is carried through the tally's Next into the next level.
	[Fact]
	public void ArmourIsCarriedThroughTheTallysNextIntoTheNextLevel()
	{
		StartLevelFromLevelSelect();
		Shoot(LevelScene.ArmourPickupPosition);
		ShootTheEnemiesAndReachTheChopper();

		TapTallyButton("NextButton");

		// The first level is scene 2, so Next leads to scene 3.
		Assert.Equal(3, Application.loadedLevel);
		GameObject nextHero = GameObject.FindWithTag("Player");
		Assert.True(nextHero.GetComponent<PlayerArmourController>().HasKevlar());
		Assert.Equal(2f, nextHero.GetComponent<Health>().HealthPoints);
	}

	// J15, J06, J32: with no continue the count down ends in mission failed, whose retry gives full armour; a hit then
	// knocks the helmet off first, into the dynamic bin.
	[Fact]
	public void WithNoContinueTheMissionFailsAndItsRetryGivesFullArmour()
	{
		StartLevel(2);
		Enter("Spikes");
		EngineHost.RunSeconds(3f);
		Assert.Equal("ContinueMenu", UIMenuManager.GetInstance().GetCurrentMenu().name);
		// 3 seconds plus 11 makes 14, the wait other tests use to reach mission failed.
		EngineHost.RunSeconds(11f);
		Assert.Equal("MissionFailedMenu", UIMenuManager.GetInstance().GetCurrentMenu().name);

		TapButton("MissionFailedMenu", "RetryButton");
		EngineHost.RunSeconds(5f);
		hero = GameObject.FindWithTag("Player");
		PlayerArmourController armour = hero.GetComponent<PlayerArmourController>();
		Assert.True(armour.FullArmour());
		Assert.Equal(3f, hero.GetComponent<Health>().HealthPoints);

		// No frames run, so the helmet goes on the hit itself.
		Enter("Spikes");

		Assert.False(armour.HasHelmet());
		Assert.True(armour.HasKevlar());
		Assert.NotNull(DynamicBin.GetInstance().GetComponentInChildren<Helmet>());
	}

	// J34, J35: the hero who enters the hostage zone is told to rescue; the hostage is freed when the last of his captors dies.
	[Fact]
	public void TheHostageIsFreedWhenBothCaptorsDie()
	{
		StartLevel(2);
		// The trigger entry is sent by hand with the zone's collider.
		GameObject.Find("CharlieTrigger").SendMessage("OnTriggerEnter", GameObject.Find("HostageZone").collider);
		Assert.Equal("RESCUE", GameObject.FindWithTag("InfoMessage").GetComponent<InfoMessage>().textObject.text);
		Animation hostage = GameObject.Find("Hostage").animation;
		Vector3 captor1 = GameObject.Find("Captor1").transform.position, captor2 = GameObject.Find("Captor2").transform.position;

		Shoot(captor1);
		Shoot(captor1);
		// One dead captor is not enough to free the hostage.
		Assert.False(hostage.IsPlaying("HostageFreed"));
		Shoot(captor2);
		Shoot(captor2);

		Assert.True(hostage.IsPlaying("HostageFreed"));
	}

	// J14, J33: a super-ammo crate uses the HUD's super ammo for free: double damage for 20 seconds.
	[Fact]
	public void ASuperAmmoCrateRunsTheHUDsSuperAmmoForFree()
	{
		StartLevel(2);
		PlayerShooting shooting = hero.GetComponent<PlayerShooting>();

		Shoot(LevelScene.AmmoPickupPosition);
		Assert.True(shooting.BonusBulletsActive());
		// Double damage is 2 × 1 = 2, the whole of Charlie's health in one shot.
		Shoot(LevelScene.EnemyPosition);

		Assert.False(Enemy("Charlie").Alive());
		// 21 seconds outlast the 20 second effect.
		EngineHost.RunSeconds(21f);
		Assert.False(shooting.BonusBulletsActive());
	}

	// J14: a HUD power-up uses one item from the store and runs its timed effect.
	[Fact]
	public void HeroTimeUsesOneItemAndSlowsTimeForTwentySeconds()
	{
		// Starting with two items shows that exactly one is used, not all of them.
		StoreItem heroTime = StartLevelWith(LevelScene.HeroTimeItem, 2);

		TapHUDButton("HeroTimeButton");
		EngineHost.RunSeconds(1f);

		Assert.Equal(1, heroTime.GetQuantity());
		// The time scale is compared to 3 decimals.
		Assert.Equal(0.2f, Time.timeScale, 3);
		EngineHost.RunSeconds(21f);
		Assert.Equal(1f, Time.timeScale, 3);
	}

	// J14: robo mayhem makes the hero invincible.
	[Fact]
	public void RoboMayhemKeepsTheHeroAliveOnTheSpikes()
	{
		StartLevelWith(LevelScene.RoboMayhemItem, 1);

		TapHUDButton("RoboMayhemButton");
		Enter("Spikes");

		Assert.True(hero.GetComponent<PlayerArmourController>().RoboKevlarActive());
		Assert.True(hero.GetComponent<Health>().Alive());
	}

	// J14: an air strike drops its bombs.
	[Fact]
	public void AnAirStrikeDropsItsBombs()
	{
		StoreItem airStrike = StartLevelWith(LevelScene.AirStrikeItem, 1);

		TapHUDButton("AirStrikeButton");
		EngineHost.RunSeconds(3f);

		Assert.Equal(0, airStrike.GetQuantity());
		Assert.Equal(GameObject.FindWithTag("AirStrikeButton").GetComponent<AirStrike>().bombCount, Object.FindObjectsOfType(typeof(Bomb)).Length);
	}

	// J14: a power-up needs a count above zero.
	[Fact]
	public void APowerUpWithNoItemsLeftDoesNothing()
	{
		StartLevelWith(LevelScene.HeroTimeItem, 0);

		TapHUDButton("HeroTimeButton");
		EngineHost.RunSeconds(1f);

		Assert.Equal(0, Store.GetStoreItem(LevelScene.HeroTimeItem).GetQuantity());
		// Exact equality holds because the scale is never changed.
		Assert.Equal(1f, Time.timeScale);
	}

	// J15, J30, J32: spikes kill the bare hero; the continue screen opens, spends a continue and respawns him at the checkpoint.
	[Fact]
	public void TheContinueScreenRespawnsTheHeroKilledOnTheSpikes()
	{
		StoreItem continues = StartLevelWith("continues_1", 1);
		Enter("Checkpoint");
		Enter("Spikes");
		Assert.False(hero.GetComponent<Health>().Alive());

		EngineHost.RunSeconds(3f);
		Assert.Equal("ContinueMenu", UIMenuManager.GetInstance().GetCurrentMenu().name);
		TapButton("ContinueMenu", "ContinueButton");

		Assert.True(hero.GetComponent<PlayerMovement>().AliveAndAble());
		// The respawn is at the checkpoint, 15 units past the hero's start, compared exactly.
		Assert.Equal(LevelScene.HeroPosition.x + 15f, hero.transform.position.x);
		Assert.Equal(0, continues.GetQuantity());
		Assert.Equal("HUD", UIMenuManager.GetInstance().GetCurrentMenu().name);
	}
}
