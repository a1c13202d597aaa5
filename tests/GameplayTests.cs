using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
	// Two shots kill an enemy; a second later he is gone and what he dropped is there.
	void Kill(Health enemy)
	{
		Shoot(enemy.transform.position);
		Shoot(enemy.transform.position);
		EngineHost.RunSeconds(1f);
	}

	static Health Enemy(string name)
	{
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
		Shoot(LevelScene.ArmourPickupPosition);
		Enter("Cover");
		Enter("RunButtonZone");
		EngineHost.RunFrames(2);
		Enter("Spikes");
		EngineHost.RunSeconds(2f);
		Assert.True(movement.AliveAndAble());
		Assert.Equal(PlayerMovement.MovementState.Cover, movement.State);

		Tap(FirstScene.ScreenPosition(GameObject.FindWithTag("RunButton")));
		EngineHost.RunFrames(2);
		Assert.Equal(PlayerMovement.MovementState.Run, movement.State);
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
		Assert.True(GameObject.Find("SharedBulletTracer").transform.Find("Vector SharedBulletTracerVectorLine").gameObject.activeSelf);
		Kill(gunner);
		Shoot(PositionOf("BazookaPickup(Clone)"));
		Assert.Equal(PlayerGun.WeaponType.Bazooka, hero.GetComponent<PlayerShooting>().CurrentGun.weaponType);
		Assert.Equal("BAZOOKA", GameObject.FindWithTag("InfoMessage").GetComponent<InfoMessage>().textObject.text);

		Shoot(target.transform.position);
		Assert.True(target.Alive());
		EngineHost.RunSeconds(0.5f);
		Assert.False(target.Alive());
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
		Assert.True(barrel.rigidbody.IsSleeping());
		Shoot(barrel.transform.position);
		EngineHost.RunSeconds(1f);
		Assert.False(guard.Alive());
		Assert.Equal(sheltered.maxHealth, sheltered.HealthPoints);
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
		Vector3 start = shell.position;
		Shoot(LevelScene.EnemyPosition);
		float t = grenade.flightTime;
		Vector3 landing = start + shell.velocity * t + Physics.gravity * (0.5f * t * t);
		Assert.InRange(Vector2.Distance(Camera.main.WorldToScreenPoint(landing), Camera.main.WorldToScreenPoint(LevelScene.EnemyPosition)), 0f, 1f);
		Assert.True(hero.GetComponent<PlayerShooting>().enabled);
	}

	// J12: a crate of bonus coins sends out coins that fly to the wallet.
	[Fact]
	public void ABonusCoinsCratePaysItsCoinsIntoTheWallet()
	{
		StartLevel(4);
		int coins = Wallet.GetCoins();
		Shoot(PositionOf("BonusCoinsCrate"));
		EngineHost.RunSeconds(1f);
		Assert.Equal(coins + 20 * Wallet.GetCoinMintValue(), Wallet.GetCoins());
	}
}
