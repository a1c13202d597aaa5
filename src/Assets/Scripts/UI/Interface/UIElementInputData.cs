/*
 * Carries an input event together with the camera and world-space point where it hit a UI element;
 * the copy constructor duplicates both extra fields along with the base data.
 */
using UnityEngine;

public class UIElementInputData : InputData
{
    public Vector3 worldPoint;
    public Camera cam;

    public UIElementInputData(UIElementInputData other)
        : base(other)
    {
        cam = other.cam;
        worldPoint = other.worldPoint;
    }

    public UIElementInputData(InputData inputData, Camera cam, Vector3 point)
        : base(inputData)
    {
        this.cam = cam;
        this.worldPoint = point;
    }

    public UIElementInputData()
    {
        cam = null;
    }
}
