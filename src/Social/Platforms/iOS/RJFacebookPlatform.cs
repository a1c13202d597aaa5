/*
 * Declares the Facebook operations a platform implementation must provide: login dialogs with
 * optional permissions and URL, session checks and token extension, logout, posting and generic
 * dialogs, REST requests, and OnEnable/OnDisable hooks.
 */
using System.Collections.Generic;

interface RJFacebookPlatform {
	
	void ShowLoginDialog();
	
	void ShowLoginDialog(string[] permissions);
	
	void ShowLoginDialog(string[] permissions, string url);
	
	bool IsSessionValid();

	string GetSessionToken();
	
	void ExtendAccessToken();
	
	void Logout();
	
	void ShowPostMessageDialog();

	void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption);
	
	void ShowDialog(string dialogType, Dictionary<string, string> parameters);
	
	void RestRequest(string restMethod, string httpMethod, Dictionary<string, string> parameters);
	
	void OnEnable();
	
	void OnDisable();
}
