/*
 * Exercises the menu stack, taps, pause, info messages and the object pool in the running game.
 * Each test starts the game through GameTest, moves the engine on by seconds or frames with
 * EngineHost, taps at the screen position of a UI object, then checks UIMenuManager's current menu
 * and the state of the objects. Taps are made only after a menu transition has ended, because a
 * tap during one fires nothing.
 */
using UnityEngine;
using Xunit;

// J07 menus, J08 input to UI, J09 pause and slow time, J35 info messages, and the plumbing they rest on.
public class MenuTests : GameTest
{
	/// <summary>
	/// Looked up through the singleton on each use, not kept in a field.
	/// </summary>
	UIMenuManager Menus { get { return UIMenuManager.GetInstance(); } }

	/// <summary>
	/// Transform.Find also reaches inactive children, so a menu can still be found after its
	/// transition has switched it off.
	/// </summary>
	GameObject Find(string path) { return GameObject.Find("UIManager").transform.Find(path).gameObject; }

	[Fact]
	public void ATapPushesAMenuWithItsTransitionAndBackPopsIt()
	{
		StartGame();
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);
		// Lets the title menu's opening transition finish first; a tap made during a transition
		// would be ignored.
		EngineHost.RunSeconds(FirstScene.TransitionLength);

		Tap(FirstScene.ScreenPosition(Find("TitleMenu/SettingsButton")));
		Assert.Equal("SettingsMenu", Menus.GetCurrentMenu().name);
		Assert.True(Menus.Transitioning);
		Assert.True(Find("SettingsMenu").animation.IsPlaying("SettingsMenuOn"));
		// The extra 0.1 seconds makes sure the transition has ended before the old menu is checked
		// for deactivation.
		EngineHost.RunSeconds(FirstScene.TransitionLength + 0.1f);
		Assert.False(Menus.Transitioning);
		Assert.False(Find("TitleMenu").activeSelf);

		Tap(FirstScene.ScreenPosition(Find("SettingsMenu/BackButton")));
		EngineHost.RunSeconds(FirstScene.TransitionLength + 0.1f);
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);
		Assert.True(Find("TitleMenu").activeInHierarchy);
		Assert.False(Find("SettingsMenu").activeSelf);
	}

	[Fact]
	public void ATapBesideAButtonOrWhileAMenuTransitionsFiresNothing()
	{
		StartGame();
		EngineHost.RunSeconds(FirstScene.TransitionLength);
		Vector3 settingsButton = FirstScene.ScreenPosition(Find("TitleMenu/SettingsButton"));
		// A point 300 pixels to the right of the button hits nothing, so the title menu stays
		// current.
		Tap(settingsButton + new Vector3(300f, 0f, 0f));
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);

		// The level load starts a transition into the HUD, so the pause tap that follows must
		// leave time running and the HUD current.
		LoadLevel(2);
		Assert.True(Menus.Transitioning);
		Tap(FirstScene.ScreenPosition(Find("HUD/PauseButton")));
		Assert.Equal("HUD", Menus.GetCurrentMenu().name);
		Assert.Equal(1f, Time.timeScale);
	}

	// J08: a click on the button the mouse rests on leaves it hovered, as the mouse still is.
	[Fact]
	public void AButtonClickedUnderTheRestingMouseStaysHovered()
	{
		StartGame();
		TapButton("TitleMenu", "SettingsButton");
		GameObject volumeButton = Find("SettingsMenu/VolumeHalfButton");
		// Moves the mouse onto the button with no button held; the frame that follows lets the
		// button take its hover state before the tap.
		Input.SetMouse(FirstScene.ScreenPosition(volumeButton), false);
		EngineHost.RunFrames(1);

		Tap(FirstScene.ScreenPosition(volumeButton));
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(UIElement.UIElementState.Hover, volumeButton.GetComponent<UIElement>().State);
	}

	[Fact]
	public void PauseStopsGameTimeAndResumeRestartsIt()
	{
		StartLevel(2);
		EngineHost.RunSeconds(FirstScene.TransitionLength + 0.1f);

		Tap(FirstScene.ScreenPosition(Find("HUD/PauseButton")));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("PauseMenu", Menus.GetCurrentMenu().name);
		// With timeScale at 0, Time.time stops advancing, so a second of engine time must leave it
		// unchanged.
		float pausedAt = Time.time;
		EngineHost.RunSeconds(1f);
		Assert.Equal(pausedAt, Time.time);

		Tap(FirstScene.ScreenPosition(Find("PauseMenu/ResumeButton")));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("HUD", Menus.GetCurrentMenu().name);
	}

	[Fact]
	public void AnInfoMessageShowsAndAQueuedOneWaitsForIt()
	{
		StartGame();
		InfoMessage info = InfoMessage.GetInstance();
		info.Display("Mission one", true, false);
		info.QueueDisplay("Hero time", false);
		// Displayed text is upper-cased: "Mission one" shows as "MISSION ONE".
		Assert.Equal("MISSION ONE", info.textObject.text);
		Assert.True(info.textObject.renderer.enabled);

		// The first message is still up after 0.8 seconds; by 1.3 seconds the queued one has
		// replaced it.
		EngineHost.RunSeconds(0.8f);
		Assert.Equal("MISSION ONE", info.textObject.text);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("HERO TIME", info.textObject.text);
	}

	[Fact]
	public void ThePoolReusesWhatWasGivenBackAndTakesBackWhatIsOutAtLevelEnd()
	{
		StartGame();
		GameObject prefab = EngineHost.Prefab(() => new GameObject("Spark", typeof(ParticleEmitter)));
		GameObject first = ObjectPoolManager.InstantiatePooled(prefab, Vector3.zero, Quaternion.identity);
		GameObject second = ObjectPoolManager.InstantiatePooled(prefab, Vector3.one, Quaternion.identity);
		Assert.NotSame(first, second);

		// The returned object is deactivated, not destroyed, and the next request for the same
		// prefab gets it back, reactivated at the new position.
		ObjectPoolManager.DestroyPooled(first);
		Assert.False(first.activeSelf);
		GameObject third = ObjectPoolManager.InstantiatePooled(prefab, Vector3.up, Quaternion.identity);
		Assert.Same(first, third);
		Assert.True(third.activeSelf);
		Assert.Equal(Vector3.up, third.transform.position);

		// Deactivates every pooled object still handed out, here both second and third.
		ObjectPoolManager.EndOfLevelAutoPool();
		Assert.False(second.activeSelf || third.activeSelf);
	}

	[Fact]
	public void ThePostLoadMenuIsShownOnceTheNextLevelHasLoaded()
	{
		StartGame();
		UIMenu hud = Menus.GetMenu("HUD");
		// Setting the post-load menu does not change the current menu; it takes effect only after
		// the next load.
		Menus.SetPostLoadMenu(hud);
		Assert.Equal("TitleMenu", Menus.GetCurrentMenu().name);

		LoadLevel(2);
		Assert.Same(hud, Menus.GetCurrentMenu());
		Menus.TransitionToMenu("PauseMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
		// Only the first load after setting it applies the post-load menu: this second load leaves
		// the pushed PauseMenu current.
		LoadLevel(1);
		Assert.Equal("PauseMenu", Menus.GetCurrentMenu().name);
	}
}
