using UnityEngine;

public class EndScreenSceneTransition : MonoBehaviour
{
	public UIMenuManager menuManager;
	public UIMenu loadingMenu;
	public MissionControl missionControl;
	public InGameMiniGoalMenu miniGoalMenuControl;
	public ScoreCounter scoreCounterController;

	/// <summary>
	/// Starts the transition to scene, clears the menu stack and uses the missioncontrol to load the 
	/// Level by the name of the sceneName, also displays a loading menu.
	/// </summary>
	public void StartTransitionToScene(string sceneName)
	{
		menuManager.ClearMenuStack(true);
		float delay = menuManager.TransitionToMenu(loadingMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		missionControl.LoadLevelByName(sceneName, delay);
	}

	/// <summary>
	/// Roughly the same as StartTransitionToScene except it takes an integer which is the level index.
	/// </summary>
	public void StartTransitionToScene(int sceneIndex)
	{
		menuManager.ClearMenuStack(true);
		float delay = menuManager.TransitionToMenu(loadingMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		missionControl.LoadLevelByIndex(sceneIndex, delay);
		AnalyticsHelper.ReportMissionEvent(sceneIndex, AnalyticsHelper.Condition.Start);
	}
	
	/// <summary>
	/// This will transition to the next level, showing a loading menu first.
	/// Analytic events get loaded from this call.
	/// </summary>
	public void StartTransitionToNextLevelWithMiniGoals()
	{
		miniGoalMenuControl.ShowMiniGoalsInGame(StartTransitionToNextLevel, false, true, true);
	}

	/// <summary>
	/// This will transition to the next level, showing a loading menu first.
	/// </summary>
	public void StartTransitionToNextLevel()
	{
		StartTransitionToNextLevel(UIMenuManager.TransitionType.Forward, true);
	}
	
	/// <summary>
	/// This will transition to the next level, showing a loading menu first
	/// while also taking the transition type to use when switching between
	/// the menus as well as whether to persist or not.
	/// </summary>
	public void StartTransitionToNextLevel(UIMenuManager.TransitionType transition, bool persist)
	{
		menuManager.ClearMenuStack(true);
		float delay = menuManager.TransitionToMenu(loadingMenu, transition, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		int level = -1;
		if(GameModeManager.GetLevelsType() == GameModeSettings.LevelsType.Standard)
		{
			level = missionControl.LaunchNextLevel(persist, delay);
		}
		else
		{
			level = missionControl.LaunchRandomLevel(persist, delay);
		}
		if(GameModeManager.GetLevelCount() == 0 && level > 0)
		{
			AnalyticsHelper.ReportMissionEvent(level, AnalyticsHelper.Condition.Start);
		}
	}

	public void StartTransitionToBaseCampWithMiniGoals()
	{
		miniGoalMenuControl.ShowMiniGoalsInGame(StartTransitionToBaseCamp, false, false, true);
	}

	/// <summary>
	/// Starts a transition to base camp.
	/// </summary>
	public void StartTransitionToBaseCamp()
	{
		menuManager.ClearMenuStack(true);
		float delay = menuManager.TransitionToMenu(loadingMenu, UIMenuManager.TransitionType.ForwardAlternative, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		missionControl.ReturnToBaseCamp(delay);
	}

	/// <summary>
	/// Starts a transition to retry
	/// </summary>
	public void StartTransitionToRetryWithMiniGoals()
	{
		miniGoalMenuControl.ShowMiniGoalsInGame(StartTransitionToRetry, false, true, true);
	}

	private void StartTransitionToRetry()
	{
		StartTransitionToRetry(true, loadingMenu);
		AnalyticsHelper.ReportMissionEvent(Application.loadedLevel, AnalyticsHelper.Condition.Retry);
	}

	private void StartTransitionToRetry(bool retainData, UIMenu transitionMenu)
	{
		menuManager.ClearMenuStack(true);
		float delay = menuManager.TransitionToMenu(transitionMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		missionControl.Retry(retainData, delay);
	}

	public void StartTransitionToRetryResetAllWithMiniGoals()
	{
		miniGoalMenuControl.ShowMiniGoalsInGame(StartTransitionToRetryResetAll, false, true, true);
	}

	/// <summary>
	/// Starts a transition to retry, resetting all score
	/// </summary>
	public void StartTransitionToRetryResetAll()
	{
		StartTransitionToRetryResetAll(loadingMenu);
		AnalyticsHelper.ReportMissionEvent(Application.loadedLevel, AnalyticsHelper.Condition.Retry);
	}

	/// <summary>
	/// Starts a transition to retry, resetting all score
	/// </summary>
	public void StartTransitionToRetryResetAll(UIMenu transitionMenu)
	{
		scoreCounterController.ResetScore();
		StartTransitionToRetry(false, transitionMenu);
	}

	/// <summary>
	/// This will retry the current mission, but will not persist the collected items and score
	/// </summary>
	public void StartTransitionToRestart(UIMenu loadingMenuOverride)
	{
		StartTransitionToRetryResetAll(loadingMenuOverride);
		AnalyticsHelper.ReportMissionEvent(Application.loadedLevel, AnalyticsHelper.Condition.Restart);
	}
}
