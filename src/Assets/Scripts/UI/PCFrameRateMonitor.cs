/*
 * Watches for a long run of slow frames and then pushes a low-frame-rate prompt menu, but only
 * while one of the listed menus is current and only once per player.
 */
using UnityEngine;

public class PCFrameRateMonitor : MonoBehaviour
{
	
	/// <summary>
	/// Static, so the flag and the counter are shared by every instance; Awake resets only the
	/// counter.
	/// </summary>
	static bool hasPromptedFrameRate = false;
	static int lowFrameCounter = 0;
	
	public UIMenu lowFrameRatePrompt;
	
	public UIMenu [] proptMenus;
	
	UIMenuManager menuManager;
	
	void Awake()
	{
		lowFrameCounter = 0;
	}
	
	
	void Start ()
	{
		menuManager = UIMenuManager.GetInstance();
		
		if (PlayerPrefs.HasKey("FRAME_RATE_PROMPTED"))
		{
			hasPromptedFrameRate = PlayerPrefs.GetInt("FRAME_RATE_PROMPTED") == 1;
		}
	}
	
	void LateUpdate ()
	{
		if (!hasPromptedFrameRate)
		{
			// A delta above 0.035 seconds is below about 28.6 frames per second; any faster frame
			// resets the run.
			if (Time.deltaTime > 0.035f)
			{
				lowFrameCounter++;
				// The run must pass 300 slow frames in a row; if the current menu is not listed,
				// the check repeats on every further slow frame.
				if (lowFrameCounter > 300)
				{
					UIMenu currentMenu = menuManager.GetCurrentMenu();
					bool validMenu = false;
					for (int i = 0; i < proptMenus.Length; i++)
					{
						if (proptMenus[i] == currentMenu)
						{
							validMenu = true;
						}
					}
					
					if (validMenu)
					{
						menuManager.TransitionToMenu(lowFrameRatePrompt, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
						hasPromptedFrameRate = true;
						// Saving the flag keeps Start from re-arming the prompt in later sessions.
						PlayerPrefs.SetInt("FRAME_RATE_PROMPTED", 1);
					}
				}
			}
			else
			{
				lowFrameCounter = 0;
			}
		}
	}
}
