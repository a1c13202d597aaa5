using UnityEngine;
using Xunit;

public class EffectsTests : GameTest
{
	static Vector3 PositionOf(string name)
	{
		return GameObject.Find(name).transform.position;
	}

	// The active call-out showing that text, or null.
	static TextMesh Callout(string text)
	{
		foreach(TextMesh mesh in Object.FindObjectsOfType(typeof(TextMesh)))
			if(mesh.text == text && mesh.GetComponent<CalloutPlacement>() != null) return mesh;
		return null;
	}

	// J35: shots on a dead enemy's body call out OVERKILL, then DOUBLE OVERKILL, in front of the camera; the action
	// button's label follows the hero's movement.
	[Fact]
	public void HitsOnADeadEnemyCallOutAwardsAndTheActionButtonFollowsTheHero()
	{
		StartLevel(2);
		Shoot(LevelScene.EnemyPosition);
		Shoot(LevelScene.EnemyPosition);
		// Two shots kill the enemy. Only the third, the first on his body, calls out OVERKILL.
		Assert.Null(Callout("OVERKILL"));

		Shoot(LevelScene.EnemyPosition);
		TextMesh overkill = Callout("OVERKILL");
		float distance = Vector3.Distance(Camera.main.transform.position, overkill.transform.position);
		// The call-out sits 45 to 55 units from the camera.
		Assert.InRange(distance, 45f, 55f);
		Assert.Null(Callout("DOUBLE OVERKILL"));
		Shoot(LevelScene.EnemyPosition);
		Assert.NotNull(Callout("DOUBLE OVERKILL"));

		TextMesh action = GameObject.FindWithTag("ActionButton").GetComponent<TextMesh>();
		Assert.Equal("Jump", action.text);
		GameObject.Find("Chopper").SendMessage("OnTriggerEnter", GameObject.FindWithTag("Player").collider);
		Assert.Equal("Run", action.text);
	}

	// J36: an enemy's death effect bursts the shared particles where he died, goes back to the pool after its second,
	// and the next death reuses it.
	[Fact]
	public void ADeathEffectIsRecycledAfterItsTimeAndReused()
	{
		StartLevel(2);
		Vector3 captor = PositionOf("Captor1");
		Shoot(LevelScene.EnemyPosition);
		Shoot(LevelScene.EnemyPosition);
		GameObject effect = GameObject.Find("EnemyDeathEffect(Clone)");
		ParticleEmitter ember = SharedParticles.GetSharedEffect("ParticlesExplosionEmber").particleEmitter;
		Assert.Equal(LevelScene.EnemyPosition, ember.transform.position);
		// This is read before the second death, so the later check proves a new burst from the
		// same emitter.
		int emitted = ember.emittedCount;

		// This is 60 frames of 1/60 s, about the effect's one second.
		EngineHost.RunSeconds(1f);
		Assert.False(effect.activeSelf);
		Shoot(captor);
		Shoot(captor);

		Assert.True(effect.activeSelf);
		Assert.Equal(captor, effect.transform.position);
		Assert.Equal(captor, ember.transform.position);
		Assert.True(ember.emittedCount > emitted);
	}

	// J36: a death effect with an audio source that has no sound still goes back to the pool after its time, not at once.
	[Fact]
	public void ADeathEffectWithASilentAudioSourceLastsItsTime()
	{
		// This runs while the level is built, before any Awake, so every copy of the death effect
		// carries an AudioSource with no clip set.
		SetUpLevels(() => GameObject.Find("Charlie").GetComponent<Health>().deathEffect.AddComponent<AudioSource>());
		StartLevel(2);
		Shoot(LevelScene.EnemyPosition);
		Shoot(LevelScene.EnemyPosition);
		GameObject effect = GameObject.Find("EnemyDeathEffect(Clone)");
		Assert.NotNull(effect);

		EngineHost.RunSeconds(1f);
		Assert.False(effect.activeSelf);
	}

	// J36: the day/night clock stands still on the first level and runs from the next; its lighting is on the materials.
	[Fact]
	public void DayAndNightRunFromTheSecondLevelAndLightTheMaterials()
	{
		StartLevel(2);
		EngineHost.RunSeconds(1f);
		// After a second on the first level, the clock still reads 0.25.
		Assert.Equal(0.25f, DayNightCycle.GetInstance().animation["DayNightLighting"].normalizedTime);

		LoadLevel(3);
		EngineHost.RunSeconds(1f);
		DayNightCycle cycle = DayNightCycle.GetInstance();
		Assert.True(cycle.animation["DayNightLighting"].normalizedTime > 0.25f);
		Assert.Equal(cycle.ambientLightColor, GameObject.Find("Ground").renderer.sharedMaterial.GetColor("_AmbientColour"));
		Assert.Equal(cycle.fogColor, RenderSettings.fogColor);
	}

	// J36: the tilt-shift keeps the enemies on screen in focus and blurs the background while the hero runs.
	[Fact]
	public void TiltShiftFocusesOnTheEnemiesOnScreen()
	{
		StartLevel(2);
		EngineHost.RunSeconds(1f);

		TiltShift tiltShift = Camera.main.GetComponent<TiltShift>();
		Assert.Equal(20f, tiltShift.farStart, 3);
		Assert.Equal(40f, tiltShift.farEnd, 3);
		Assert.Equal(0.5f, tiltShift.backgroundDynamicBlur, 3);
	}

	// J37: the level camera's field of view follows the screen's aspect.
	[Fact]
	public void TheFieldOfViewFollowsTheScreensAspect()
	{
		StartLevel(2);
		Assert.Equal(60f, Camera.main.fov, 3);

		Screen.width = 1280;
		Screen.height = 720;
		// One frame lets the camera pick up the new aspect, 1280/720 ≈ 1.78.
		EngineHost.RunFrames(1);

		Assert.Equal(50f, Camera.main.fov, 3);
	}

	// J37: freeing the hostage slows time and turns the camera to him, then both come back.
	[Fact]
	public void TheRescueSlowsTimeAndFocusesTheCameraThenBothComeBack()
	{
		StartLevel(2);
		Transform focus = GameObject.FindWithTag("TempFocus").transform;
		Vector3 hostage = PositionOf("Hostage"), captor1 = PositionOf("Captor1"), captor2 = PositionOf("Captor2");
		Shoot(captor1);
		Shoot(captor1);
		Shoot(captor2);
		Shoot(captor2);

		Assert.True(Time.timeScale < 1f);
		Assert.Equal(hostage.x, focus.position.x, 3);
		Assert.Equal(hostage.y, focus.position.y, 3);
		// RunSeconds counts real time, so while the slow motion lasts the game clock gains less
		// than 4 s.
		EngineHost.RunSeconds(4f);
		Assert.Equal(1f, Time.timeScale, 3);
		Assert.Equal(Vector3.zero, focus.localPosition);
	}
}
