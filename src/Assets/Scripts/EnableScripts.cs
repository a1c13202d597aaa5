/*
 * Switches on each non-null script in its list once at Start, then disables itself.
 */
using UnityEngine;

public class EnableScripts : MonoBehaviour
{
	public MonoBehaviour[] enableScripts;
	
	private void Start()
	{
		for(int i = 0; i < enableScripts.Length; ++i)
		{
			if(enableScripts[i] != null)
			{
				enableScripts[i].enabled = true;
			}
		}
		enabled = false;
	}
}
