using UnityEngine;

/// <summary>
/// An Invoker on a GameObject, so scripts and buttons can fire editor-wired calls.
/// </summary>
public class InvokerComponent : MonoBehaviour
{
	public Invoker invoker = new Invoker("Invoker", false);

	public void Fire()
	{
		invoker.Fire(false);
	}

	public void FireDebug(bool debug)
	{
		invoker.Fire(debug);
	}
}
