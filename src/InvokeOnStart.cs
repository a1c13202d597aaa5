/*
 * On Start, sets up the assigned component's invokers and fires it once. Nothing happens when none
 * is assigned.
 */
using UnityEngine;

public class InvokeOnStart : MonoBehaviour
{
	public InvokerComponent startInvoker;

	void Start()
	{
		if (startInvoker != null)
		{
			startInvoker.invoker.InitialiseInvokers();
			startInvoker.Fire();
		}
	}
}
