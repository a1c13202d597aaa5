/*
 * Caches scene GameObjects by tag in a static dictionary so repeated FindWithTag searches are
 * avoided. GetObject returns a live cached entry, or searches and stores the result even when it
 * is null. AquireCachedObjects searches again for entries that are null, and on its first call it
 * also looks up each preset tag that is not yet stored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CachedUniqueTagObjectMap
{
    /// <summary>
    /// Tags searched on the first AquireCachedObjects call; FindWithTag throws for a tag not
    /// defined in the project, so each must exist there.
    /// </summary>
    private static string[] preCacheTags = new string[]
    {
        "DynamicBin",
        "InputManager", "BodyCounter", "HatCounter", "ActionButton",
        "UIManager", "DayNightCycle", "Timer", "HeroModel", "StartSpawn",
        "CameraShake", "ComboCounter", "ScoreCounter", "CameraParent",
        "KillCounter", "RescueCounter", "CameraFollowPlayer", "AmmoReserveCounter",
        "AmmoGrenadeCounter", "ParticlesExplosionEmber", "InfoMessage", "HeroMainCollider",
        "SceneTransferData", "UICamera", "CameraMovement", "DropOffChopper", "AccuracyCounter",
        "ParticlesRocketSmoke", "LevelSelectButtonGenerator", "VignetteManager", "ParticlesWater02",
        "TempFocus", "Start", "MusicController", "RunButton", "AmbientConroller",
        "SharedParticles", "PreallocatedObjects",
        "AchievementManager", "TimebombTimer", "StoreItemManager",
        "AirStrikeButton", 
        "BriefingSpawn", "FinalBossSpawn1", "FinalBossSpawn2", "FinalBossSpawn3",
        "FinalBossSpawn4", "FinalBossSpawn5", "FinalBossSpawn6",
        "HelpComboSpawn", "HelpCoverSpawn", "HelpDangerSpawn", "HelpDontShootSpawn",
        "HelpMissileSpawn", "HelpRunningSpawn",
        "SuperAmmoButton", "HeroTimeButton", "RoboMayhemButton", "SkipButton",
        "XPCounter", "CameraContainer", "IAPDarken"
    };

    private static bool preCached = false;

    private static Dictionary<string, GameObject> cachedObjects = new Dictionary<string, GameObject>(100);

    public static void AquireCachedObjects()
    {
        // The keys are copied first because assigning into the dictionary while enumerating Keys
        // would invalidate the enumerator.
        string[] keys = new string[cachedObjects.Keys.Count];
        cachedObjects.Keys.CopyTo(keys, 0);

        for (int i = 0; i < keys.Length; i++)
        {
            // Unity's == treats destroyed objects as null, so entries whose objects were
            // destroyed, such as after a scene change, are searched for again.
            if (cachedObjects[keys[i]] == null)
            {
                cachedObjects[keys[i]] = GameObject.FindWithTag(keys[i]);
            }
        }

        if (preCached == false)
        {
            preCached = true;
            for (int i = 0; i < preCacheTags.Length; i++)
            {
                string tag = preCacheTags[i];
                if (!cachedObjects.ContainsKey(tag))
                {
                    cachedObjects[tag] = GameObject.FindWithTag(tag);
                }
            }
        }
    }

    public static GameObject GetObject(string tag)
    {
        if (tag == null || tag == string.Empty)
        {
            return null;
        }

        // A stored null or destroyed entry falls through to a new search whose result overwrites
        // it.
        if (cachedObjects.ContainsKey(tag) && cachedObjects[tag] != null)
        {
            return cachedObjects[tag];
        }

        GameObject go = GameObject.FindWithTag(tag);
        cachedObjects[tag] = go;

        return go;
    }
}
