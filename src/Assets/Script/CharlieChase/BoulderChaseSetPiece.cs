using UnityEngine;
using UB;

public class BoulderChaseSetPiece : MonoBehaviour
{
    public GameObject boulder = null;

    void Start ()
    {
        // Ensure first frame of boulder animation is correct.
        boulder.transform.localPosition = Vector3.zero;

        // Ensure the boulder doesn't interfere with proceedings prior to being shoved.
        boulder.rigidbody.isKinematic = true;
        boulder.GetComponent<BoulderRoll>().rolling = false;

        // Get the go button occuring.
        GetComponent<CutSceneHudController>().ActivateCutSceneHUD();

        // Sort out animation and audio.
        boulder.audio.Stop();
        animation.Stop();
        animation.Play();
	}
}
