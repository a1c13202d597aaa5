/*
 * Opens outside web pages with Application.OpenURL: store listings, a publisher page, social
 * feeds, a help page and a community page. Each destination has a static method that holds its URL
 * and an instance method that only forwards to it, so scene objects and other code can use the
 * same launch. Some launches report an in-game achievement before the page opens.
 */
using UnityEngine;
using System.Collections;

public class LaunchWebPages : MonoBehaviour {

	public static void LaunchAppStorePageStatic() {
		Application.OpenURL("http://appstore.example/app/game?mt=8");
	}

	public void LaunchGooglePlayStorePage() {
	LaunchGooglePlayStorePageStatic();	
	}
	
	public static void LaunchGooglePlayStorePageStatic(){
		Application.OpenURL("http://short.example/play");	
	}
	
	public void LaunchiOSStorePage() {
	LaunchiOSStorePageStatic();	
	}
	
		public static void LaunchiOSStorePageStatic() {
		Application.OpenURL("http://short.example/ios");	
	}
	
	public void LaunchAppStorePage() {
	LaunchAppStorePageStatic();	
	}
	
	
	public static void LaunchLanriVikMoreGamesStatic() {
					
		// The achievement is reported before OpenURL, so it is recorded even if the browser takes
		// the app out of focus.
		InGameAchievementManager.ReportAchievement("avid_gamer",1);
		Application.OpenURL("http://market.example/developer?pub=publisher");	
	}
	
	public void LaunchLanriVikMoreGames() {
	LaunchLanriVikMoreGamesStatic();
		
	}

	public static void LaunchPriraRiaGamesStatic() {
					
		InGameAchievementManager.ReportAchievement("avid_gamer",1);
	}
	
	public void LaunchPriraRiaGames() {
	LaunchPriraRiaGamesStatic();	
	}
	
	public static void LaunchFacebookPageStatic() {
		string link = "http://social.example/pages/game";
		
		InGameAchievementManager.ReportAchievement("community",1);
		Application.OpenURL(link);	
	}
	
	/// <summary>
	/// Coroutine that first waits `timeout` seconds. It then checks once per frame until the game
	/// leaves full screen or `maxWait` runs out, and opens `page` in either case. For example, with
	/// maxWait 2 and frames that each subtract 0.5, it gives up after four frames.
	/// </summary>
	public IEnumerator LaunchPageAfterWindowed(string page, float timeout, float maxWait) {
		yield return new WaitForSeconds(timeout);
		while(Screen.fullScreen && maxWait > 0 ) {
			// The capped real-time delta decides how fast the `maxWait` budget drains. A zero or
			// negative maxWait skips the loop entirely.
			maxWait -= DeltaRealtime.deltaRealtimeCapped;
			yield return null;
		}
		Application.OpenURL(page);
		
	}
	
	public void LaunchFacebookPage() {
	LaunchFacebookPageStatic();	
	}
	
	public static void LaunchTwitterFeedStatic() {

		string link = "http://microblog.example/gamefeed";
		
		InGameAchievementManager.ReportAchievement("community",1);
		Application.OpenURL(link);
	}
	
	
	public void LaunchTwitterFeed() {
	LaunchTwitterFeedStatic();	
	}
	
	public void LaunchMacHelpAndTips() {
	LaunchMacHelpAndTipsStatic();	
	}
	 static void LaunchMacHelpAndTipsStatic() {
		string link = "http://www.developer.example/appservices/pchelp.html";
		Application.OpenURL(link);	
	}
	
	public void LaunchSteamGreenlight() {
	LaunchSteamGreenlightStatic();	
	}
	
	static void LaunchSteamGreenlightStatic(){
		string link = "http://community.example/sharedfiles/filedetails/?id=0";
		InGameAchievementManager.ReportAchievement("greenlight",1);
		Application.OpenURL(link);	
	}
}
