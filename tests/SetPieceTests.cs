using UnityEngine;
using Xunit;

// J26 tutorials, J28 music cues, J29 sounds, J34 bosses and set pieces, J09 slow-time zones, in the start's level scenes.
public class SetPieceTests : GameTest
{
	GameObject hero;

	void StartLevel(int index)
	{
		StartGame();
		LoadLevel(index);
		hero = GameObject.FindWithTag("Player");
	}

	// A tap on the level's camera at a world point, as the player taps what he shoots.
	void Shoot(Vector3 worldPoint)
	{
		Tap(Camera.main.WorldToScreenPoint(worldPoint));
		EngineHost.RunFrames(15);
	}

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
		EngineHost.RunSeconds(1.2f);
		GameObject popup = GameObject.Find("ShootHelpPopup(Clone)");
		GameObject hint = GameObject.Find("TapMeHint(Clone)");
		Assert.True(popup.animation.IsPlaying("HelpPopupOn"));
		Assert.Same(GameObject.Find("Charlie").transform, hint.transform.parent);

		EngineHost.RunSeconds(1.5f);
		Shoot(LevelScene.EnemyPosition);
		Shoot(LevelScene.EnemyPosition);
		EngineHost.RunSeconds(1f);
		Assert.False(popup.activeSelf);
		Assert.False(hint.activeSelf);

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
		Assert.Equal("HUDPauseOnly", CurrentMenu());
		Assert.True(GameObject.Find("BoulderChase").animation.IsPlaying("BoulderChase"));
		Assert.True(GameObject.Find("Boulder").rigidbody.isKinematic);

		EngineHost.RunSeconds(5f);
		Assert.Equal("HUD", CurrentMenu());
	}

	// J09: the hero entering a slow-time zone blends time down to the zone's scale; leaving it blends time back.
	[Fact]
	public void ASlowTimeZoneBlendsTimeDownAndBackUp()
	{
		StartLevel(3);
		SlowTimeZone zone = GameObject.Find("SlowTimeZone").GetComponent<SlowTimeZone>();
		zone.SendMessage("OnTriggerEnter", hero.collider);
		EngineHost.RunFrames(2);
		Assert.True(Time.timeScale < 1f && Time.timeScale > zone.timeScale);
		EngineHost.RunSeconds(1f);
		Assert.Equal(zone.timeScale, Time.timeScale, 3);

		zone.SendMessage("OnTriggerExit", hero.collider);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1f, Time.timeScale, 3);
	}
}
