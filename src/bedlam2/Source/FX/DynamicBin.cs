/*
 * Keeps a static reference to the instance that awoke most recently and keeps it alive across
 * scene loads. After each UI post-load, it destroys its inactive children.
 */
using UnityEngine;

public class DynamicBin : MonoBehaviour, UISpawner.PostLoadMessage
{
    static DynamicBin dynamicBinInstance;
 
    public static DynamicBin GetInstance()
    {
        return dynamicBinInstance;
    }
    
    public static bool InstanceExists()
    {
        return dynamicBinInstance != null;
    }
    
    void Awake ()
    {
        dynamicBinInstance = this;
        DontDestroyOnLoad(gameObject);
        UISpawner.RegisterPostLoadMessageObject(this);
    }
    
    void OnDestroy()
    {
        UISpawner.UnregisterPostLoadMessageObject(this);
    }

    public void OnPostLoad()
    {
		PurgeDisabledChildren();
    }

    void PurgeDisabledChildren()
    {
        // Destroy takes effect later in the frame, so childCount and the child indices stay stable
        // while this loop runs.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.active)
                Destroy(child.gameObject);
        }		
    }

    void OnEnable()
    {
    }
}
