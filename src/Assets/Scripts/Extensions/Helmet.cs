/*
 * Handles a piece of gear that is either held in place or knocked loose. PutOn freezes it by
 * making any rigidbody kinematic. FlyOff either swaps the object for an override effect or
 * detaches it under the dynamic bin, restores physics, starts blinking and applies the initial
 * velocity; in both cases it then reports the achievement if one is configured.
 */
using UnityEngine;

public class Helmet : MonoBehaviour {

    public string attachNodeName;
    public string flyOffAchievementID = string.Empty;
    public GameObject overrideFlyOffEffect;

    private BlinkerParameters blinkerParameters;
    private InitialVelocity initialVelocity;
    private Transform dynamicBin;

	// Use this for initialization
	void Awake () {
        blinkerParameters = GetComponent<BlinkerParameters>();
        initialVelocity = GetComponent<InitialVelocity>();
        dynamicBin = DynamicBin.GetInstance().transform;
	}
	
	public void PutOn () {
        if( rigidbody != null )
        {
            rigidbody.isKinematic = true;
        }
	}

    public void FlyOff () {
        if(overrideFlyOffEffect != null)
        {
            GameObject newObject = Instantiate(overrideFlyOffEffect, transform.position, transform.rotation) as GameObject;
            newObject.transform.parent = dynamicBin;
            // The spawned effect takes the object's place, so the original is destroyed.
            Destroy(gameObject);
        }
        else
        {
            transform.parent = dynamicBin;
            if( rigidbody != null )
            {
                rigidbody.isKinematic = false;
            }
            blinkerParameters.StartBlink();
            initialVelocity.SetVelocity();
        }

        // An empty ID disables the achievement report.
        if (flyOffAchievementID != string.Empty)
        {
            InGameAchievementManager.ReportAchievement(flyOffAchievementID, 1);
        }
    }
}
