using UnityEngine;

public static class TransformExtensions
{
	// The first descendant with the given name, searched depth first
	public static Transform FindChildRecursive(this Transform transform, string name)
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if(child.name == name)
			{
				return child;
			}

			Transform found = FindChildRecursive(child, name);
			if(found != null)
			{
				return found;
			}
		}
		return null;
	}
}
