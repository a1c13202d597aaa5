/*
 * Declares the Twitter operations a platform implementation must provide: login state and
 * username, posting text or images, timeline and follower queries, generic requests, composer
 * support, and OnEnable/OnDisable hooks.
 */
using System.Collections.Generic;

public interface RJTwitterPlatform {

	bool IsLoggedIn();

	void ShowLoginDialog();

	void Logout();

	string GetUsername();

	void PostUpdate(string update);

	void PostUpdateWithImage(string update, byte[] image, string imagePath);

	void GetHomeTimeline();

	void GetFollowers();
	
	void PerformRequest(string methodType, string path, Dictionary<string, string> parameters);
	
	bool IsTweetSheetSupported();

	bool CanUserTweet();
	
	void ShowTweetComposer(string update, string imagePath);
	
	void OnEnable();
	
	void OnDisable();
}
