/*
 * Requests a 60 fps frame rate target when the scene starts.
 */
using UnityEngine;

public class PlatformQualityControls : MonoBehaviour
{
    public bool iPhoneAA = true;
    public bool androidResSet = true;
	
	void Start ()
	{
		Application.targetFrameRate = 60;
	}
}
