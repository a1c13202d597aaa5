/*
 * Moves an object onto another layer a set time after it starts, and restores its original layer
 * when disabled.
 */
using UnityEngine;

public class MissileLayerChanger : MonoBehaviour
{
    public LayerMask changeToLayer;
    public float changeAfterTime = 0.3f;
    public GameObject layerChangeObject;
    int defaultLayer;
    int changeToLayerIndex;

    private void Awake()
    {
        // Only the first layer in the mask is used.
        changeToLayerIndex = LayerMaskUtility.MaskToIndcies(changeToLayer)[0];
        // The original layer is read from this object, even when layerChangeObject is a different
        // one.
        defaultLayer = gameObject.layer;

        if (layerChangeObject == null)
        {
            layerChangeObject = gameObject;
        }
    }

    private void Start () {
        Invoke("ChangeLayer", changeAfterTime);
        layerChangeObject.layer = defaultLayer;
    }

    void ChangeLayer()
    {
        layerChangeObject.layer = changeToLayerIndex;
    }

    private void OnDisable ()
    {
        if (layerChangeObject != null)
            layerChangeObject.layer = defaultLayer;

    }
}
