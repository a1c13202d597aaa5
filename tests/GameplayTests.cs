using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
	// Two shots kill an enemy; a second later he is gone and what he dropped is there.
	void Kill(Health enemy)
	{
		// The second shot relies on the enemy still standing at this position after the first hit,
		// so the first shot must not move or destroy him.
		Shoot(enemy.transform.position);
		Shoot(enemy.transform.position);
		// Callers keep the Health they looked up before the kill, because a dead enemy's object
		// may be inactive by now and then GameObject.Find no longer returns it.
		EngineHost.RunSeconds(1f);
	}

	static Health Enemy(string name)
	{
		// GameObject.Find returns only active objects, so this throws for an enemy who is already
		// gone.
		return GameObject.Find(name).GetComponent<Health>();
	}

	static Vector3 PositionOf(string name)
	{
		return GameObject.Find(name).transform.position;
	}

	// J30: a hazard's fake death respawns the hero taken cover; the camera's respawn clip ends on the event that puts
	// him back in cover, where the zone has enabled the run button that sends him on; bamboo bends under his feet.
	[Fact]
	public void AfterARespawnTheHeroIsBackInCoverAndTheRunButtonSendsHimOn()
	{
		StartLevel(2);
		PlayerMovement movement = hero.GetComponent<PlayerMovement>();
		// The kevlar takes the spikes' hit, so the death is the hazard's fake one with a respawn.
		// A bare hero dies outright and gets the continue menu.
		Shoot(LevelScene.ArmourPickupPosition);
		Enter("Cover");
		Enter("RunButtonZone");
		// Two frames for the cover and the zone to take effect before the hazard.
		EngineHost.RunFrames(2);
		Enter("Spikes");
		EngineHost.RunSeconds(2f);
		Assert.True(movement.AliveAndAble());
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		// The tap goes through screen input, so the run button must be both enabled and placed
		// where it is drawn.
		Tap(FirstScene.ScreenPosition(GameObject.FindWithTag("RunButton")));
		EngineHost.RunFrames(2);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
		// SendMessage calls the handler at once with no physics step, so the bend can be checked
		// without running frames.
		GameObject.Find("Bamboo").SendMessage("OnCollisionEnter", new Collision(hero.collider));
		Assert.True(GameObject.Find("Bamboo").animation.IsPlaying("BambooBend"));
	}

	// J31, J33: a shot draws its tracer; the bazooka a dying enemy drops is picked up with its banner; its rocket flies to
	// the enemy tapped and blows him up, and his hat off.
	[Fact]
	public void ADroppedBazookasRocketBlowsUpItsTargetAndHisHat()
	{
		StartLevel(4);
		Health gunner = Enemy("Gunner"), target = Enemy("HattedCharlie");
		Transform hat = GameObject.Find("CharlieHat").transform;
		Shoot(gunner.transform.position);
		// No frames run after the shot, so the tracer line must be turned on within the shot
		// itself.
		Assert.True(GameObject.Find("SharedBulletTracer").transform.Find("Vector SharedBulletTracerVectorLine").gameObject.activeSelf);
		Kill(gunner);
		// The drop exists only as an instantiated clone, after the second that Kill waits.
		Shoot(PositionOf("BazookaPickup(Clone)"));
		Assert.Equal(PlayerGun.WeaponType.Bazooka, hero.GetComponent<PlayerShooting>().CurrentGun.weaponType);
		Assert.Equal("BAZOOKA", GameObject.FindWithTag("InfoMessage").GetComponent<InfoMessage>().textObject.text);

		Shoot(target.transform.position);
		// The rocket needs flight time: the target is still alive right after the shot and dead
		// within half a second.
		Assert.True(target.Alive());
		EngineHost.RunSeconds(0.5f);
		Assert.False(target.Alive());
		// Being reparented under the DynamicBin is what shows the hat was knocked off.
		Assert.Equal(DynamicBin.GetInstance().transform, hat.parent);
	}

	// J32: the barrel, asleep until hit, blows up and counts towards its achievement: the blast kills the enemy beside it,
	// not the one behind the sandbags; a bike flies off when its rider dies.
	[Fact]
	public void AShotBarrelBlowsUpBesideNotBehindTheSandbagsAndADeadRidersBikeFliesOff()
	{
		StartLevel(3);
		GameObject barrel = GameObject.Find("Barrel"), bike = GameObject.Find("Bike");
		Health guard = Enemy("BarrelGuard"), sheltered = Enemy("ShelteredCharlie");
		// A sleeping body before the shot shows that the blast, not a settling barrel, sets it
		// moving.
		Assert.True(barrel.rigidbody.IsSleeping());
		Shoot(barrel.transform.position);
		EngineHost.RunSeconds(1f);
		Assert.False(guard.Alive());
		Assert.Equal(sheltered.maxHealth, sheltered.HealthPoints);
		// One barrel brings it to 10 percent. xUnit rounds both values to 0 decimals before
		// comparing.
		Assert.Equal(10f, InGameAchievementManager.GetAchievement("destroy_barrel").GetCompletionPercentage(), 0);

		Kill(Enemy("Biker"));
		Assert.False(bike.rigidbody.isKinematic);
		Assert.True(bike.rigidbody.velocity.y > 0f);
		Assert.False(bike.GetComponent<FollowXYZ>().enabled);
	}

	// J33: a dying enemy drops armour while the hero's is not full, and another a coin for the wallet; from cover the
	// grenade crate gives him a grenade, thrown on the arc that lands where he taps.
	[Fact]
	public void DroppedArmourAndCoinsArePickedUpAndAGrenadeIsThrownOnItsArc()
	{
		StartLevel(4);
		Kill(Enemy("Quartermaster"));
		Shoot(PositionOf("ArmourDrop(Clone)"));
		// The armour drop depends on the hero's armour not being full, which holds for a hero
		// starting this level.
		Assert.True(hero.GetComponent<PlayerArmourController>().HasKevlar());
		int coins = Wallet.GetCoins();
		Kill(Enemy("Paymaster"));
		Shoot(PositionOf("Coin(Clone)"));
		Assert.Equal(coins + 10, Wallet.GetCoins());

		Enter("Cover");
		EngineHost.RunFrames(2);
		Shoot(PositionOf("GrenadeCrate"));
		BallisticShellParameters grenade = hero.GetComponent<PlayersGrenade>().grenade;
		Rigidbody shell = grenade.ShellInstance.rigidbody;
		// The start is read before the throw, since the throw launches the shell from where it
		// sits.
		Vector3 start = shell.position;
		Shoot(LevelScene.EnemyPosition);
		float t = grenade.flightTime;
		// This is constant-acceleration flight with no drag. For t = 1, a vertical speed of 5 and
		// g = -9.81, the height changes by 5 - 4.905 = 0.095.
		Vector3 landing = start + shell.velocity * t + Physics.gravity * (0.5f * t * t);
		// The comparison is in screen pixels, so depth along the camera ray is ignored; within 1
		// pixel counts as on target.
		Assert.InRange(Vector2.Distance(Camera.main.WorldToScreenPoint(landing), Camera.main.WorldToScreenPoint(LevelScene.EnemyPosition)), 0f, 1f);
		Assert.True(hero.GetComponent<PlayerShooting>().enabled);
	}

	// J12: a crate of bonus coins sends out coins that fly to the wallet, fewer coins than its callout's five as well.
	[Theory]
	[InlineData(20)]
	[InlineData(3)]
	public void ABonusCoinsCratePaysItsCoinsIntoTheWallet(int crateCoins)
	{
		// SetUpLevels edits the scene as it loads, so it must come before StartLevel. The value 3
		// is below the callout's five.
		SetUpLevels(() => GameObject.Find("BonusCoinsCrate").GetComponent<PickupBonusCoins>().coins = crateCoins);
		StartLevel(4);
		int coins = Wallet.GetCoins();
		Shoot(PositionOf("BonusCoinsCrate"));
		EngineHost.RunSeconds(1f);
		// Each crate coin is worth the mint value: 20 coins at a mint value of 5 would add 100.
		Assert.Equal(coins + crateCoins * Wallet.GetCoinMintValue(), Wallet.GetCoins());
	}

	// J32: an enemy who regenerates heals a wound after his delay; once dead he stays dead.
	[Fact]
	public void ARegeneratingEnemyHealsAWoundAfterHisDelayButNotHisDeath()
	{
		SetUpLevels(() =>
		{
			Enemy("Charlie").regenerateHealth = true;
			Enemy("Charlie").regenerationDelay = 1f;
		});
		StartLevel(2);
		Health charlie = Enemy("Charlie");
		Shoot(LevelScene.EnemyPosition);
		// Charlie has 2 points and a shot takes 1.
		Assert.Equal(1f, charlie.HealthPoints);
		EngineHost.RunSeconds(1f);
		Assert.Equal(2f, charlie.HealthPoints);

		Shoot(LevelScene.EnemyPosition);
		Shoot(LevelScene.EnemyPosition);
		// This is longer than the 1 second delay, yet a dead enemy is not healed.
		EngineHost.RunSeconds(2f);
		Assert.False(charlie.Alive());
	}

	// J32: a barrel's blast that sets off another barrel calls out the chain reaction.
	[Fact]
	public void ABarrelSetOffByABlastCallsOutAChainReaction()
	{
		// The copy sits inside the first barrel's blast, so shooting the original sets it off.
		SetUpLevels(() => Object.Instantiate(GameObject.Find("Barrel"), new Vector3(-1.5f, -2f, 10f), Quaternion.identity));
		StartLevel(3);
		Shoot(PositionOf("Barrel"));
		Assert.NotNull(GameObject.Find("Chain ReactionCallout(Clone)"));
	}

	// J31: the barrel's blast damage that waits on the enemy beside it lands with its own five, though a shot of one hit
	// him meanwhile.
	[Fact]
	public void ABlastsDelayedDamageKeepsItsOwnValuesWhenAShotHitsFirst()
	{
		// The 1 second delay lets the shot below land while the blast damage is still waiting.
		SetUpLevels(() => GameObject.Find("BarrelGuard").transform.Find("Body").GetComponent<Shootable>().explosionDamageDelay = 1f);
		StartLevel(3);
		Health guard = Enemy("BarrelGuard");
		Shoot(PositionOf("Barrel"));
		Shoot(guard.transform.position);
		Assert.Equal(1f, guard.HealthPoints);
		EngineHost.RunSeconds(1f);
		// 1 - 5 = -4: the blast's five lands on what the shot left, and the shot did not overwrite
		// it.
		Assert.Equal(1f - 5f, guard.HealthPoints);
	}

	// J34: the boss's tank with its tracks on a node of their own: they run with his body and stop when he dies.
	[Fact]
	public void TheTracksOfTheBosssTankStopWhenItDies()
	{
		SetUpLevels(() =>
		{
			GameObject tank = GameObject.Find("Boss").GetComponent<MultiPhaseBossController>().phases[1].phaseKillGoals[0].gameObject;
			TankTracks tracks = tank.GetComponent<TankTracks>();
			tracks.animationNodes = new Animation[] { FirstScene.Child<Animation>(tank, "Tracks") };
			// The clip is added under its own name, which is the lookup key below.
			tracks.animationNodes[0].AddClip(tracks.tracksAnimation, tracks.tracksAnimation.name);
			// The body must move for the tracks to run with it.
			tank.transform.Find("CharlieRigidbody").rigidbody.velocity = Vector3.forward;
		});
		StartLevel(4);
		EngineHost.RunSeconds(1.5f);
		Kill(Enemy("BossGuard1"));
		Kill(Enemy("BossGuard2"));
		EngineHost.RunSeconds(1f);
		AnimationState tracksState = GameObject.Find("Tracks").animation["TankTracks"];
		Assert.True(tracksState.speed > 0f);

		Kill(Enemy("Tank"));
		// Kill's one second is enough for the speed to reach exactly 0.
		Assert.Equal(0f, tracksState.speed);
	}

	// J33: an enemy who drops armour and has no power-up to drop instead drops nothing for the hero in full armour.
	[Fact]
	public void AnArmourDropWithNoPowerUpDropsNothingForFullArmour()
	{
		SetUpLevels(() => GameObject.Find("Quartermaster").GetComponent<DropArmour>().powerupDrop = null);
		StartLevel(4);
		Enter("Spikes");
		// 3 seconds bring up the continue menu and 11 more run out its count down.
		EngineHost.RunSeconds(14f);
		TapButton("MissionFailedMenu", "RetryButton");
		EngineHost.RunSeconds(5f);
		// The retry reloads the level, so the hero is found afresh by tag.
		Assert.True(GameObject.FindWithTag("Player").GetComponent<PlayerArmourController>().FullArmour());

		Kill(Enemy("Quartermaster"));
		Assert.Null(GameObject.Find("ArmourDrop(Clone)"));
		// A null powerupDrop must be skipped without logging an error.
		Assert.Empty(EngineHost.Errors);
	}
}
