/*
 * Serializable bundle of a menu name and the three UIMenuManager transition options, defaulting to
 * Forward, Push and TransitionBoth.
 */
using UnityEngine;

[System.Serializable]
public class TransitionToMenuParameters
{
	public string menuName = string.Empty;
	public UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward;
	public UIMenuManager.StackOptions stackOption = UIMenuManager.StackOptions.Push;
	public UIMenuManager.TransitionOptions transitionOption = UIMenuManager.TransitionOptions.TransitionBoth;
}
