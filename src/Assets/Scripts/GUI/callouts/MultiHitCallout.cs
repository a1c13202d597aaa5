/*
 * Spawns a rising series of award messages as hits build up after a kill. OnKill starts counting
 * from the next frame. Each later OnDamaged with positive damage adds a hit and looks up an
 * awardMessages entry whose hitThreshold has been reached. A pooled copy of that entry's prefab
 * appears at spawnLocation plus awardMessageOffset, but only if its threshold is higher than the
 * last one shown.
 */
using UnityEngine;
using System;

public class MultiHitCallout : MonoBehaviour {
    [Serializable]
    public class MultiHitAwardMessage
    {
        public GameObject awardMessage;
        public int hitThreshold = 1;
    }

    public Transform spawnLocation;
    public Vector3 awardMessageOffset = new Vector3 (0f, 2f, 0f);
    public MultiHitAwardMessage[] awardMessages;
    public int startCountingFrame = 0;
    public bool startCounting = false;

    int hits = 0;
    MultiHitAwardMessage lastHitMessage = null;

    void Start ()
    {
        hits = 0;

        if (spawnLocation == null)
        {
            spawnLocation = transform;
        }
    }

    void OnKill(bool gameOver)
    {
        startCounting = true;
        // The +1 skips the kill's own frame, so damage reported in that same frame is not counted.
        startCountingFrame = Time.frameCount + 1;
    }

    void OnDamaged (Health.OnDamagedParameters parameters)
    {
        if (startCounting && startCountingFrame <= Time.frameCount && enabled)
        {
            if (parameters.damage > 0)
                hits = hits + 1;

            // Array.Find returns the first entry in array order whose threshold is met, so the
            // array's order decides the pick; with thresholds ordered 5, 3, 1 and three hits, the
            // 3 entry is returned.
            MultiHitAwardMessage hitMessage = Array.Find<MultiHitAwardMessage> (
                awardMessages,
                (MultiHitAwardMessage message) => {
                    return message.hitThreshold <= hits;
                });


            if (hitMessage != null)
            {
                // The strict less-than means a message spawns only for a threshold above the last
                // one shown, so no level repeats and none lower follows a higher one.
                if (lastHitMessage == null || lastHitMessage.hitThreshold < hitMessage.hitThreshold)
                {
                    lastHitMessage = hitMessage;

                    if (hitMessage.awardMessage != null)
                    {
                        ObjectPoolManager.InstantiatePooled (hitMessage.awardMessage,
                                                            spawnLocation.position + awardMessageOffset, Quaternion.identity);
                    }
                }
            }
        }
    }
}
