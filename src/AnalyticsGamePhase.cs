/*
 * Holds one static game phase shared by every instance, plus a readable string of it for
 * analytics. The instance method lets scene objects set the phase, and static callers read it.
 */
using UnityEngine;

public class AnalyticsGamePhase : MonoBehaviour {

	public enum GamePhase {Main_Screens, On_Mission, End_Mission_Screens};

	static GamePhase currentPhase;
	
	/// <summary>
	/// Before any phase is set, the string is "main screens" even though currentPhase defaults to
	/// Main_Screens.
	/// </summary>
	static string currentPhaseString = "main screens";

	public static void SetNewPhaseStatic (GamePhase newPhase){
		currentPhase = newPhase;
		// Underscores become spaces, so On_Mission is reported as "On Mission".
		currentPhaseString = currentPhase.ToString().Replace('_', ' ');
	}

	public void SetNewPhase (GamePhase newPhase){
		SetNewPhaseStatic(newPhase);
	}

	public static GamePhase GetCurrentPhase(){
		return currentPhase;
	}
	
	public static string GetGamePhaseAnalyticsString(){
		return currentPhaseString;
	}
}
