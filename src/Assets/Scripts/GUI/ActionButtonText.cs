/*
 * Relabels the attached TextMesh on movement state changes: "Jump" while running, "Run" in cover
 * or static; other states leave the text as it is.
 */
using UnityEngine;

public class ActionButtonText : MonoBehaviour {


	TextMesh text;

	void Awake()
	{
		text = gameObject.GetComponent<TextMesh>();
	}

	void OnPlayerMovementStateChange(PlayerMovement.MovementState newState)
	{
		switch(newState)
		{
		case PlayerMovement.MovementState.Run:
			text.text = "Jump";
			break;
		case PlayerMovement.MovementState.Cover:
		case PlayerMovement.MovementState.Static:
			text.text = "Run";
			break;
		}
	}
}
