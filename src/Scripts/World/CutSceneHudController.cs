/*
 * Switches the UI between the cut-scene menu and the normal HUD menu through UIMenuManager,
 * fetching the manager lazily on first use. When useTimout is set, activation starts a countdown
 * from timeout that Update decrements each frame, switching back to the HUD once it drops below
 * zero.
 */
using UnityEngine;

public class CutSceneHudController : MonoBehaviour
{	
	public string hudMenuName = "HUD";
	public string cutSceneMenuName = "HUDPauseOnly";
	
	#region Timeout Control
	public bool useTimout = false;
	public float timeout = 0;
	
	private bool cutSceneHudActive;
	private float timer;
	#endregion
	
	private UIMenuManager uiMenuManger;
	
	private void Initialise()
	{
		this.uiMenuManger = UIMenuManager.GetInstance();
	}
	
	private void Update()
	{
		if(this.useTimout && this.cutSceneHudActive)
		{
			this.timer -= Time.deltaTime;
			
			if(this.timer < 0)
			{
				this.DeactivateCutSceneHUD();
			}
		}
	}
	
	public void ActivateCutSceneHUD()
	{
		if(this.uiMenuManger == null)
		{
			this.Initialise();
		}
		
		this.cutSceneHudActive = true;
		// The countdown restarts on every activation, even if one is already running.
		this.timer = this.timeout;
		
		this.uiMenuManger.TransitionToMenu(this.cutSceneMenuName, UIMenuManager.TransitionType.ForwardAlternative, UIMenuManager.StackOptions.Pop);
	}
	
	public void DeactivateCutSceneHUD()
	{
		if(this.uiMenuManger == null)
		{
			this.Initialise();
		}
		
		this.cutSceneHudActive = false;
		
		this.uiMenuManger.TransitionToMenu(this.hudMenuName, UIMenuManager.TransitionType.ForwardAlternative, UIMenuManager.StackOptions.Pop);
	}
}
