using UnityEngine;
using System;


/// <summary>
/// Orbits the world origin. While any touch is present, touch drives the camera and the mouse is
/// ignored.
/// </summary>
[AddComponentMenu("Camera-Control/Orbit")]
public class CameraControlOrbit : MonoBehaviour
{
    //Enum definitions
    public enum GestureType
    {
        Invalid = 0,
        Swipe = 1,
        Pinch = 2,
    }

    public enum MouseButton
    {
        Left = 0,
        Right = 1,
        Middle = 2,
        None = 3,
    }
    
    [System.Serializable]
    public class Modifiers
    {
        public bool leftAlt = false;
        public bool leftControl = false;
        public bool leftShift = false;

		public Modifiers()
        {
        }
		
        /// <summary>
        /// Each listed key must be held exactly when its flag is set. With all flags false, holding
        /// any of the three keys blocks the control.
        /// </summary>
        public bool checkModifiers()
        {
		    //The '^' is an exclusive-or. Making this expression TRUE only if one and NOT the other are true
		    return !((this.leftAlt ^ Input.GetKey(KeyCode.LeftAlt)) || 
              		 (this.leftControl ^ Input.GetKey(KeyCode.LeftControl)) ||
             		 (this.leftShift ^ Input.GetKey(KeyCode.LeftShift)));
        }
    }

    [System.Serializable]
    public class MouseControlConfiguration
    {
        public bool activate = false;
        public MouseButton mouseButton = MouseButton.Left;
        public Modifiers modifiers;
        public float sensitivity;

		public MouseControlConfiguration()
        {
        }
		
        public bool isActivated()
        {
            return activate && Input.GetMouseButton((int)mouseButton) && modifiers.checkModifiers();
        }
    }

    [System.Serializable]
    public class MouseScrollConfiguration
    {
        public bool activate = false;
        public Modifiers modifiers;
        public float sensitivity; 

		public MouseScrollConfiguration()
        {
        }
		
        public bool isActivated()
        {
            // Scroll needs no button. It is active whenever the modifiers match, and the axis
            // reads zero while the wheel is idle.
            return activate && modifiers.checkModifiers();
        }
    }

    [System.Serializable]
    public class TouchControlConfiguration
    {
        public bool activate = false;
        public GestureType gesture = GestureType.Invalid;
        public int touchCount = 0;
        public float sensitivity;

		public TouchControlConfiguration()
        {
        }

        public bool isActivated(GestureType currentGesture)
        {
            // The touch count must match exactly; a third finger cancels a two-finger control.
            return activate && (Input.touches.Length == touchCount) && (currentGesture != GestureType.Invalid) && (currentGesture == gesture);
        }
    }

    /// <summary>
    /// Yaw and pitch share the right button, so one drag does both. Depth translation and scroll
    /// start deactivated.
    /// </summary>
    public MouseControlConfiguration yaw = new MouseControlConfiguration(){ mouseButton = MouseButton.Right, sensitivity = 1.0f};
    public MouseControlConfiguration pitch = new MouseControlConfiguration(){ mouseButton = MouseButton.Right, sensitivity = 1.0f};
    public MouseControlConfiguration depthTranslation = new MouseControlConfiguration(){ sensitivity = 2.0f};
    public MouseScrollConfiguration scroll = new MouseScrollConfiguration(){ sensitivity = 20.0f};

    public string mouseHorizontalAxisName = "Mouse X";
    public string mouseVerticalAxisName = "Mouse Y";
    public string scrollAxisName = "Mouse ScrollWheel";


    public TouchControlConfiguration yawTouch = new TouchControlConfiguration(){ gesture= GestureType.Swipe, touchCount = 1, sensitivity = 1.0f};
    public TouchControlConfiguration pitchTouch = new TouchControlConfiguration(){ gesture= GestureType.Swipe, touchCount = 1, sensitivity = 1.0f};
    public TouchControlConfiguration depthTranslationTouch = new TouchControlConfiguration(){ gesture= GestureType.Pinch, touchCount = 2, sensitivity = 1.0f};

    void MouseUpdate()
    {
        if (yaw.isActivated())
        {
            float horizontalMovement = Input.GetAxis(mouseHorizontalAxisName) * yaw.sensitivity;
            // Yaw turns about world up and pitch about the camera's own right. RotateAround also
            // rotates the camera, so it keeps facing the origin.
            transform.RotateAround(Vector3.zero, Vector3.up, horizontalMovement);
        }

        if (pitch.isActivated())
        {
            float verticalMovement = Input.GetAxis(mouseVerticalAxisName) * pitch.sensitivity;
            transform.RotateAround(Vector3.zero, transform.right, -verticalMovement);  
        }

        if (depthTranslation.isActivated())
        {
            // The step scales with the distance to the origin. At distance 10, with sensitivity 2
            // and axis 0.1, it moves 2 units. At the origin it can no longer move.
            float distanceIncrement =  Input.GetAxis(mouseVerticalAxisName) * depthTranslation.sensitivity * transform.position.magnitude;
            transform.Translate(0, 0, distanceIncrement);
        } 
		
        if (scroll.isActivated())
        {
            float distanceIncrement = Input.GetAxis(scrollAxisName) * scroll.sensitivity * transform.position.magnitude;
            transform.Translate(0, 0, distanceIncrement);
        }
    }
 
    GestureType CurrentGesture()
    {
        if (Input.touches.Length == 0)
        {
            return GestureType.Invalid; //No touch, no gesture.
        }

        //Check for swipe
        if (Input.touches[0].phase == TouchPhase.Moved) //If first touch is moving, consider it for more movements
        {
            Vector3 deltaPosition0ToCheckEquality = (Vector3)Input.touches[0].deltaPosition; //Get the movement delta of first point

            bool moved = true; //Create flag to validate movement or not
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch touchI = Input.touches[i];

                if(touchI.phase != TouchPhase.Moved) //If any touch is not moving, it isn't a swipe
                {
                    moved = false;
                    break;
                }

                if (Vector3.Dot(deltaPosition0ToCheckEquality, (Vector3)touchI.deltaPosition) < 0.3f) //If any touch is not moving in the same direction, it isn't a swipe
                {
                    moved = false;
                    break;
                }
            }

            if(moved) // If everything was ok it is a swipe
            {
                return GestureType.Swipe;
            }
        }

        //Check for pinch
        if (Input.touches.Length == 2)
        {
            Touch touch0 = Input.touches[0];
            Touch touch1 = Input.touches[1];
            Vector3 dif = (Vector3)(touch1.position - touch0.position);
            Vector3 dif2 = (Vector3)((touch1.position - touch1.deltaPosition) - (touch0.position - touch0.deltaPosition));
            if (dif.sqrMagnitude < dif2.sqrMagnitude)
            {
                return GestureType.Pinch;
            }
        }

        return GestureType.Invalid;
    }
    
    void TouchUpdate()
    {
        GestureType currentGesture = GestureType.Invalid;

        //Swipe
        Vector3 deltaSwipePosition = Vector3.zero; //For storing the value of the movement of the two touch (if it is a swipe)

        // Called only when at least one touch exists, so index 0 is present.
        if (Input.touches[0].phase == TouchPhase.Moved) //If first touch is moving, consider it for more movements
        {
            Vector3 deltaPosition0ToCheckEquality = (Vector3)Input.touches[0].deltaPosition; //Get the movement delta of first point

            bool moved = true; //Create flag to validate movement or not
            for (int i = 0; i < Input.touches.Length; i++)
            {
                Touch touchI = Input.touches[i];

                if(touchI.phase != TouchPhase.Moved) //If any touch is not moving, it isn't a swipe
                {
                    moved = false;
                    break;
                }

                // Unnormalised pixel deltas. Touch 0 is also tested against itself, so a first
                // touch moving less than about 0.55 pixels, the square root of 0.3, is not a
                // swipe.
                if (Vector3.Dot(deltaPosition0ToCheckEquality, (Vector3)touchI.deltaPosition) < 0.3f) //If any touch is not moving in the same direction, it isn't a swipe
                {
                    moved = false;
                    break;
                }
            }

            if (moved) // If everything was ok it is a swipe
            {
                currentGesture = GestureType.Swipe;
                deltaSwipePosition = deltaPosition0ToCheckEquality;
            }
        }

        //Pinch
        float deltaMagnitudeDiff = 0.0f; //For storing the distance variation between prior touches positions and current ones. (if it is a pinch)
        
        // Two fingers moving the same way already count as a swipe, so pinch is only checked
        // otherwise.
        if (Input.touches.Length == 2 && currentGesture == GestureType.Invalid) //Check for two touches (no matter their phase) but only if we didn't have a move gesture (Swipe). It wouldn't be tracked because it's touch count is >0
        {
            Touch touch0 = Input.touches[0];
            Touch touch1 = Input.touches[1];
            Vector3 dif = (Vector3)(touch1.position - touch0.position); //Diff vector between touches in current position
            Vector3 dif2 = (Vector3)((touch1.position - touch1.deltaPosition) - (touch0.position - touch0.deltaPosition)); //Diff vector between touches in position without movement
            // Current separation minus last frame's. Fingers going from 100 to 120 pixels apart
            // give +20, so spreading is positive.
            float deltaMagnitude  = dif.magnitude - dif2.magnitude;
            // Any nonzero change counts. Two still fingers give no gesture.
            if (Mathf.Abs(deltaMagnitude) > 0.0f)
            {
                currentGesture = GestureType.Pinch;
                deltaMagnitudeDiff = deltaMagnitude;
            }
        }

        //Orbit around the target depending on the current gesture if setted to do so
        if (yawTouch.isActivated(currentGesture))
        {
            float horizontalMovement = 0.0f;
            if (yawTouch.gesture == GestureType.Swipe)
            {
                // Takes only the horizontal pixel delta.
                horizontalMovement = Vector4.Dot(deltaSwipePosition, Vector3.right) * yawTouch.sensitivity; //Get movement in a given direction
            }
            else if (yawTouch.gesture == GestureType.Pinch)
            {
                horizontalMovement = deltaMagnitudeDiff * yawTouch.sensitivity;
            }
            transform.RotateAround(Vector3.zero, Vector3.up, horizontalMovement);
        }

        if (pitchTouch.isActivated(currentGesture))
        {
            float verticalMovement = 0.0f;
            if (pitchTouch.gesture == GestureType.Swipe)
            {
                verticalMovement = Vector4.Dot(deltaSwipePosition, Vector3.up) * pitchTouch.sensitivity;
            }
            else if (pitchTouch.gesture == GestureType.Pinch)
            {
                verticalMovement = deltaMagnitudeDiff * pitchTouch.sensitivity;
            }
            transform.RotateAround(Vector3.zero, transform.right, -verticalMovement);  
        }

        //Translate position towards or away from the target if setted to do so
        if (depthTranslationTouch.isActivated(currentGesture))
        {
            float distanceIncrement = 0.0f;
            if (depthTranslationTouch.gesture == GestureType.Swipe)
            {
                // A swipe moves depth by its vertical delta.
                distanceIncrement =  Vector4.Dot(deltaSwipePosition, Vector3.up) * depthTranslationTouch.sensitivity * transform.position.magnitude;
            }
            else if (depthTranslationTouch.gesture == GestureType.Pinch)
            {
                // Positive values move along local forward, toward the origin, so spreading the
                // fingers zooms in.
                distanceIncrement =  deltaMagnitudeDiff * depthTranslationTouch.sensitivity * transform.position.magnitude;
            }
            transform.Translate(0, 0, distanceIncrement);
        }
    }

	void Start()
    {
        // Start facing the origin; the orbit rotations keep that facing.
        transform.LookAt(Vector3.zero); 
	}

    void LateUpdate()
    {
        if (Input.touches.Length > 0)
        {
            TouchUpdate();
        }
        else
        {
            MouseUpdate();
        }
    }
}
