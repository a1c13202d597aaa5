/*
 * Sends TransitionToMenu with the configured options to this GameObject's components.
 */
using UnityEngine;

public class ShowMenu : MonoBehaviour
{
	public TransitionToMenuParameters options = new TransitionToMenuParameters();
	
	public void Show()
	{
		gameObject.SendMessage("TransitionToMenu", options);
	}
}
