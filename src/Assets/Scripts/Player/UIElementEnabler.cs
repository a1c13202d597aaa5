using UnityEngine;

/// <summary>
/// A trigger zone in the level that enables a HUD UIElement (found by tag, since the UISpawner makes the HUD)
/// while the player is inside it, and tells the player's PlayerMovement it entered or left.
/// </summary>
public class UIElementEnabler : MonoBehaviour
{
	public string elementTag = string.Empty;
	public bool triggerWithGesture = false;	///< The jump gesture presses the element instead of jumping.
	public bool helpWhenStuck = false;	///< Slide the help on when the player stands still in the zone.
	public SlideOnOff help;

	private UIElement element;

	private void OnTriggerEnter(Collider otherCollider)
	{
		if(element == null)
		{
			GameObject elementObject = CachedUniqueTagObjectMap.GetObject(elementTag);
			if(elementObject != null)
			{
				element = elementObject.GetComponent<UIElement>();
			}
		}

		if(element != null)
		{
			element.Enable();
		}

		otherCollider.gameObject.SendMessageUpwards("OnUIEnablerZoneEnter", this, SendMessageOptions.DontRequireReceiver);
	}

	private void OnTriggerExit(Collider otherCollider)
	{
		if(element != null)
		{
			element.Disable();
		}

		HideHelp();

		otherCollider.gameObject.SendMessageUpwards("OnUIEnablerZoneExit", this, SendMessageOptions.DontRequireReceiver);
	}

	public void GestureTrigger()
	{
		if(element != null)
		{
			UIElementInputData inputData = new UIElementInputData();
			element.InputDown(inputData);
			element.InputUp(inputData);
		}
	}

	public void ShowHelp()
	{
		if(helpWhenStuck && help != null)
		{
			help.SlideOn();
		}
	}

	public void HideHelp()
	{
		if(help != null && help.OnScreen())
		{
			help.SlideOff();
		}
	}
}
