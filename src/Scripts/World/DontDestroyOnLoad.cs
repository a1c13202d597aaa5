/*
 * Persists its object across scene loads and destroys it once it has no children.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour 
{
	bool DestroyWhenChildrenAreDead = true;
	
	private void Start()
	{	
		DontDestroyOnLoad(gameObject);
	}
	
	private void Update()
	{
		if(DestroyWhenChildrenAreDead)
		{
			 if(transform.childCount == 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
