/*
 * Sets the default clip's playback speed and start time once at Start from the two fields.
 */
using UnityEngine;

public class SwingBlade : MonoBehaviour {

    public float animationOffset = 0;
    public float animationSpeed = 1.0f;

	// Use this for initialization
	void Start () {
        string clipName = animation.clip.name;
        animation[clipName].speed = animationSpeed;
        animation[clipName].time = animationOffset;
	}
}
