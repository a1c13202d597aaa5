/*
 * Keeps follower clips locked to a leader clip. Each follower clip is frozen, and the leader's
 * time or normalized time is copied onto it. The copy runs once at Start and again every
 * LateUpdate. After the UI loads, OnPostLoad can find the leader by tag.
 */
using UnityEngine;

public class SyncAnimations : MonoBehaviour, UISpawner.PostLoadMessage {

    [System.Serializable]
    public class FollowerAnimation {
        public Animation animationNode;
        public AnimationClip[] animationsToSync;
    }

    public enum SyncTimeType {SyncTime, SyncNormalizedTime};

	public Animation leaderAnimation;
    public AnimationClip leaderAnimationClip;
    public FollowerAnimation[] followerAnimations;
    public string leadAnimationTag = string.Empty;

    public bool syncOnStart = true;
    public bool synceOnUpdate = true;
    public SyncTimeType syncTimeType = SyncTimeType.SyncNormalizedTime;

    private void SyncFollowerAnimations()
    {
        if (leaderAnimation == null || leaderAnimationClip == null || followerAnimations == null)
        {
            return;
        }
        // Normalized time is a 0–1 fraction, so clips of different lengths stay in step. A leader
        // halfway through a 2 s clip puts each follower halfway through its own clip.
        float leaderAnimationTime = syncTimeType == SyncTimeType.SyncTime ? leaderAnimation[leaderAnimationClip.name].time : leaderAnimation[leaderAnimationClip.name].normalizedTime;

        for (int j = 0; j < followerAnimations.Length; j++) {
            FollowerAnimation followerAnimation = followerAnimations[j];
            for (int k = 0; k < followerAnimation.animationsToSync.Length; k++) {
                AnimationClip clip = followerAnimation.animationsToSync[k];
                // Both speeds are zeroed so followers never advance on their own and move only
                // through the copied time.
                followerAnimation.animationNode[clip.name].normalizedSpeed = 0;
                followerAnimation.animationNode[clip.name].speed = 0;
                switch (syncTimeType) {
                case SyncTimeType.SyncTime:
                    followerAnimation.animationNode[clip.name].time = leaderAnimationTime;
                    break;
                case SyncTimeType.SyncNormalizedTime:
                    followerAnimation.animationNode[clip.name].normalizedTime = leaderAnimationTime;
                    break;
                }
            }
        }
    }

    void Awake() {
        UISpawner.RegisterPostLoadMessageObject(this);
    }

    void OnDestroy() {
        UISpawner.UnregisterPostLoadMessageObject(this);
    }

    public void OnPostLoad() {
        // Looks up the leader only when none was assigned and a tag is given.
        if (leaderAnimation == null && leadAnimationTag != string.Empty) {
            GameObject leaderObject = CachedUniqueTagObjectMap.GetObject(leadAnimationTag);
            if (leaderObject != null) {
                leaderAnimation = leaderObject.animation;
            }
        }
    }

    // Use this for initialization
    void Start () {
        if (syncOnStart) {
            SyncFollowerAnimations();
            for (int i = 0; i < followerAnimations.Length; i++) {
                // Sample applies the copied times immediately, so the synced poses show from the
                // first frame.
                followerAnimations[i].animationNode.Sample();
            }
        }
    }

    /// <summary>
    /// LateUpdate runs after the leader has advanced this frame.
    /// </summary>
    void LateUpdate() {
        if (synceOnUpdate) {
            SyncFollowerAnimations();
        }
    }
}
