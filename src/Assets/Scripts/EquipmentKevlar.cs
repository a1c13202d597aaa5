using UnityEngine;

public class EquipmentKevlar : MonoBehaviour
{
	public PlayerKevlar naked;
	public PlayerKevlar dressed;
	public PlayerKevlar roboKevlar;
	public GameObject flyOffEffect;

	/// <summary>
	/// Each PlayerKevlar copies through its own Copy, while flyOffEffect is shared by reference.
	/// </summary>
	public void Copy(EquipmentKevlar other)
	{
		naked.Copy(other.naked);
		dressed.Copy(other.dressed);
		roboKevlar.Copy(other.roboKevlar);
		flyOffEffect = other.flyOffEffect;
	}
}
