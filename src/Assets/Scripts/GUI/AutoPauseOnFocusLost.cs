/*
 * On every application focus change it only logs a warning naming this game object and pauses
 * nothing.
 */
using UnityEngine;

public class AutoPauseOnFocusLost : MonoBehaviour {

	public UIMenuManager menuManager;
	public UIMenu pauseMenu;

	void OnApplicationFocus(bool focus)
	{
		Debug.LogWarning("AutoPauseOnFocusLost.OnApplicationFocus() is obsolete. gameObject: " + gameObject.name);
	}
}
