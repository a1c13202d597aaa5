using UnityEngine;

// The trigger at the end of a level where the chopper picks the hero up. Once he reaches it the level has ended:
// he stops (PlayerMovement.OnChopperTriggerEnter) and pickups no longer collect themselves at the screen edge.
// The level ends as the game mode says: the score tally menu, or (where the tally comes on death) on to the next level.
public class ChopperReached : MonoBehaviour
{
	public static bool levelEnded = false;
	public string scoreTallyMenu = "ScoreTallyMenu";

	void Awake()
	{
		// a new level has begun
		levelEnded = false;
	}

	void OnTriggerEnter(Collider collider)
	{
		if (levelEnded || collider.attachedRigidbody == null)
		{
			return;
		}

		GameObject hero = collider.attachedRigidbody.gameObject;
		if (hero.tag != "Player")
		{
			return;
		}

		levelEnded = true;
		hero.SendMessage("OnChopperTriggerEnter");

		CachedUniqueTagObjectMap.GetObject("ComboCounter").GetComponent<ComboCounter>().FinishCombo();
		GameModeManager.LevelAccomplished();
		if (GameModeManager.GetTallyScreenEvent() == GameModeSettings.TallyScreenEvent.LevelEnd)
		{
			UIMenuManager.GetInstance().TransitionToMenu(scoreTallyMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		}
		else
		{
			MissionControl.GetInstance().GetComponent<EndScreenSceneTransition>().StartTransitionToNextLevel();
		}
	}
}
