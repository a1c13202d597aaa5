using UnityEngine;

/// <summary>
/// A button: when its UIElement is released, fires the onPressed invoker. Does nothing while disabled.
/// </summary>
public class UIButton : MonoBehaviour
{
	public InvokerComponent onPressed;

	void OnInputUp(UIElementInputData inputData)
	{
		if(enabled && onPressed != null)
		{
			onPressed.Fire();
		}
	}
}
