using UnityEngine;

// How the hero's body looks in one kevlar state (naked, dressed, robo): the material of his kevlar renderers.
[System.Serializable]
public class PlayerKevlar
{
	public Material material;

	public void Copy(PlayerKevlar other)
	{
		material = other.material;
	}
}
