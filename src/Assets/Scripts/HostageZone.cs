/*
 * Guards a group of hostages with their captors. Awake counts child Health objects tagged
 * "Charlie" and registers the zone as their kill listener. Each OnKill lowers the count. When it
 * reaches zero, every living HostageFree child is rescued, related triggers are deactivated, the
 * player is set running, and the zone disables itself. OnCharlieTriggerEnter shows the action
 * message once while captors remain.
 */
using UnityEngine;

public class HostageZone : MonoBehaviour {
    public string actionMessage = "Rescue";
    private int hostageTakerCount;
    private PlayerMovement heroMovement;
    private bool displayAcitonMessage = true;
    public GameObject[] relatedTriggersToDisable;
    private InfoMessage infoMessage;

    void Awake () {
        // Only captors tagged "Charlie" are counted; with two captors, the second kill triggers
        // the rescue.
        foreach ( Health health in GetComponentsInChildren<Health>() ) {
            if ( health.gameObject.tag == "Charlie" ) {
                health.AddKillListener( gameObject );
                hostageTakerCount++;
            }
        }
        heroMovement = CachedUniqueTagObjectMap.GetObject ("Player").GetComponent<PlayerMovement>();
        infoMessage = InfoMessage.GetInstance();
    }

    void OnKill(bool gameOver){
        hostageTakerCount--;

        if ( hostageTakerCount == 0 ) {

            foreach ( HostageFree freeScript in GetComponentsInChildren<HostageFree>() ) {
                Health health = freeScript.gameObject.GetComponent<Health>();
                // Hostages killed before the last captor falls are not rescued.
                if ( health.Alive() ) {
                    freeScript.Rescued();
                }
            }
            
            //disable all triggers
            for(int i = 0; i<relatedTriggersToDisable.Length; i++){
                relatedTriggersToDisable[i].SetActiveRecursivelyNoAlloc (false);
            }

            heroMovement.Run();
            enabled = false;
        }
        else if (hostageTakerCount < 0)
        {
            Debug.LogError("HostageZone.OnKill() Negative hostage takers?");
        }
    }

    void OnCharlieTriggerEnter () {
        // The message appears at most once, and not after all captors are dead or when the text is
        // empty.
        if ( hostageTakerCount > 0 && displayAcitonMessage && actionMessage != string.Empty ) {
            infoMessage.Display( actionMessage, true, true );
            displayAcitonMessage = false;
        }
    }

}
