using UnityEngine;

/// <summary>
/// A button: when its UIElement is released, fires the onPressed invoker. Does nothing while disabled.
/// The touch it takes is marked processed, so it is not also a shot or a jump.
/// </summary>
public class UIButton : MonoBehaviour
{
	public InvokerComponent onPressed;

	void OnInputDown(UIElementInputData inputData)
	{
		inputData.processed = true;
	}

	void OnInputUp(UIElementInputData inputData)
	{
		inputData.processed = true;
		if(enabled && onPressed != null)
		{
			onPressed.Fire();
		}
	}
}
