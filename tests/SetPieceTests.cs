using UnityEngine;
using Xunit;

// J26 tutorials, J28 music cues, J29 sounds, J34 bosses and set pieces, J09 slow-time zones, in the start's level scenes.
public class SetPieceTests : GameTest
{
	static string CurrentMenu()
	{
		return UIMenuManager.GetInstance().GetCurrentMenu().name;
	}

	// J26: the first level's help pop-up slides on and a tap dismisses it once it has been read; the "tap me" over the
	// first enemy goes when he dies; the next time the level is played the pop-up is not shown again.
	[Fact]
	public void TheFirstLevelsHelpShowsOnceAndTheTapMeGoesWithItsEnemy()
	{
		StartLevel(2);
		// 1.2 seconds is enough for the pop-up's slide-on clip to be playing.
		EngineHost.RunSeconds(1.2f);
		GameObject popup = GameObject.Find("ShootHelpPopup(Clone)");
		GameObject hint = GameObject.Find("TapMeHint(Clone)");
		Assert.True(popup.animation.IsPlaying("HelpPopupOn"));
		Assert.Same(GameObject.Find("Charlie").transform, hint.transform.parent);

		// The tap only dismisses the pop-up once it has been read, so time passes before the
		// shots.
		EngineHost.RunSeconds(1.5f);
		// Each enemy here takes two shots to die.
		Shoot(LevelScene.EnemyPosition);
		Shoot(LevelScene.EnemyPosition);
		EngineHost.RunSeconds(1f);
		Assert.False(popup.activeSelf);
		Assert.False(hint.activeSelf);

		// The level is reloaded in the same run, so the pop-up's shown-once state must survive the
		// load.
		LoadLevel(2);
		EngineHost.RunSeconds(1.2f);
		Assert.Null(GameObject.Find("ShootHelpPopup(Clone)"));
	}

	// J34: the second level opens on the boulder chase, with the boulder held still for its clip and the pause-only
	// HUD up until the chase is over.
	[Fact]
	public void TheBoulderChaseShowsThePauseOnlyHUDUntilItIsOver()
	{
		StartLevel(3);
		// Checked before any time runs, while the chase clip holds the boulder.
		Assert.Equal("HUDPauseOnly", CurrentMenu());
		Assert.True(GameObject.Find("BoulderChase").animation.IsPlaying("BoulderChase"));
		Assert.True(GameObject.Find("Boulder").rigidbody.isKinematic);

		EngineHost.RunSeconds(5f);
		Assert.Equal("HUD", CurrentMenu());
	}

	// J34: the boss's clip holds each phase until its enemies are dead: first the two guards, then the tank, whose
	// tracks stop with it; then the clip plays out into the boss's end loop and the elevator opens.
	[Fact]
	public void TheBossGoesThroughHisPhasesAndDiesAndTheElevatorOpens()
	{
		StartLevel(4);
		MultiPhaseBossController boss = GameObject.Find("Boss").GetComponent<MultiPhaseBossController>();
		Health tank = boss.phases[1].phaseKillGoals[0];
		EngineHost.RunSeconds(1.5f);
		Vector3 guard1 = GameObject.Find("BossGuard1").transform.position, guard2 = GameObject.Find("BossGuard2").transform.position;

		Shoot(guard1);
		Shoot(guard1);
		// One guard alone must not end the phase, so the tank stays hidden.
		EngineHost.RunSeconds(2f);
		Assert.False(tank.gameObject.activeSelf);
		Shoot(guard2);
		Shoot(guard2);
		EngineHost.RunSeconds(1.5f);
		Assert.True(tank.gameObject.activeSelf);

		Shoot(tank.transform.position);
		Shoot(tank.transform.position);
		// The tracks stop at the kill itself, with no time run.
		Assert.False(tank.GetComponent<TankTracks>().enabled);
		EngineHost.RunSeconds(1f);
		Elevator elevator = GameObject.Find("Elevator").GetComponent<Elevator>();
		Assert.True(elevator.audio.isPlaying);
		Assert.True(elevator.doorAnimations[0].IsPlaying("ElevatorDoorOpen"));
		// The elevator opens before the clip reaches the boss's end loop.
		Assert.False(boss.animation.IsPlaying("BossDefeated"));
		EngineHost.RunSeconds(1f);
		Assert.True(boss.animation.IsPlaying("BossDefeated"));
	}

	// J28: the boss's clip cues his music: his intro cuts in, then his theme follows it.
	[Fact]
	public void TheBossCuesHisMusic()
	{
		StartLevel(4);
		AudioSource music = GameObject.FindWithTag("MusicController").audio;

		EngineHost.RunSeconds(1f);
		Assert.Equal("BossIntro", music.clip.name);
		EngineHost.RunSeconds(4f);
		Assert.Equal("BossTheme", music.clip.name);
	}

	// J29: by the river the toucan calls once when it comes into view, the monkey chatters now and then while he is seen,
	// and the boulder thuds as loud as it hits hard.
	[Fact]
	public void TheJungleSoundsPlayWhenSeenNowAndThenAndAsLoudAsTheImpact()
	{
		StartLevel(3);
		EngineHost.RunSeconds(5f);
		Assert.Single(GameObject.Find("Toucan").audio.oneShots);
		Assert.NotEmpty(GameObject.Find("Monkey").audio.oneShots);

		AudioSource boulder = GameObject.Find("Boulder").audio;
		Collision hit = new Collision(GameObject.Find("Ground").collider);
		// An impact force of 6 must come out as half volume.
		hit.impactForceSum = new Vector3(6f, 0f, 0f);
		boulder.SendMessage("OnCollisionEnter", hit);
		Assert.Equal("BoulderImpact", boulder.oneShots[0].name);
		Assert.Equal(0.5f, boulder.oneShotVolumeScale);
	}

	// J09: the hero entering a slow-time zone blends time down to the zone's scale; leaving it blends time back.
	[Fact]
	public void ASlowTimeZoneBlendsTimeDownAndBackUp()
	{
		StartLevel(3);
		SlowTimeZone zone = GameObject.Find("SlowTimeZone").GetComponent<SlowTimeZone>();
		zone.SendMessage("OnTriggerEnter", hero.collider);
		// After two frames the blend is still between normal time and the zone's scale.
		EngineHost.RunFrames(2);
		Assert.True(Time.timeScale < 1f && Time.timeScale > zone.timeScale);
		EngineHost.RunSeconds(1f);
		Assert.Equal(zone.timeScale, Time.timeScale, 3);

		zone.SendMessage("OnTriggerExit", hero.collider);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1f, Time.timeScale, 3);
	}
}
