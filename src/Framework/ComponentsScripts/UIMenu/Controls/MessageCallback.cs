/*
 * Stores one Action via SetCallback and runs it on FireCallback, logging an error instead when
 * none has been set.
 */
using UnityEngine;

public class MessageCallback : MonoBehaviour
{
    private System.Action callback;

    public void SetCallback(System.Action newCallback)
    {
        callback = newCallback;
    }

    public void FireCallback()
    {
        if (callback != null)
        {
            callback();
        }
        else
        {
            Debug.LogError("MessageCallback.FireCallback() callback action is null.");
        }
    }
}
