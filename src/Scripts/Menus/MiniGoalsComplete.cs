using UnityEngine;
using System.Collections;

// The popup shown on the mini goals menu when every mini goal is complete, with the player's rank.
public class MiniGoalsComplete : MonoBehaviour
{
	public TextMesh rankText;
	public AnimationClip showAnimation;

	public IEnumerator Show(int rank)
	{
		rankText.text = rank.ToString();
		animation.Play(showAnimation.name);

		yield return new WaitForSeconds(showAnimation.length);
	}
}
