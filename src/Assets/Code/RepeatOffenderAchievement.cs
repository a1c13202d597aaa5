/*
 * Reports the number of whole days since a fixed launch day to the achievement manager. It reports
 * once at start, and again whenever the app resumes or regains focus.
 */
using System;
using UnityEngine;

public class RepeatOffenderAchievement : MonoBehaviour
{
	private DateTime launchDay = new DateTime( 2011 , 11 , 11 );

	void Start()
	{
		CheckAchievement();
	}

	void CheckAchievement()
	{
		TimeSpan span = DateTime.Today - launchDay;
		int day = (int) span.TotalDays;
		InGameAchievementManager.ReportAchievement( "repeating_offender" , day );
	}
	
	void OnApplicationPause( bool paused )
	{
		if( !paused ) {
			CheckAchievement();
		}
	}
	
	void OnApplicationFocus( bool focus )
	{
		if( focus ) {
			CheckAchievement();
		}
	}
}
