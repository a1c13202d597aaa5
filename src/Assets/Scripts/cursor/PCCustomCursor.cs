/*
 * Draws a software cursor that follows the mouse or a single touch through a UI camera, showing
 * either a pointer or a crosshair, and lets players switch back to the system cursor. The choice
 * is saved under the CURSOR PlayerPrefs key and applied again in Start and OnEnable. TurnOnCursor
 * and TurnOffCursor flip useCustomCursor, the system cursor and the settings toggles.
 * SetCursorState turns on the renderers of at most one of the two shapes. A static instance lets
 * other code switch the cursor through the static wrappers.
 */
using UnityEngine;

public class PCCustomCursor : MonoBehaviour
{
	public enum CursorState
	{
		Pointer,
		Crosshair
	}
	/// <summary>
	/// Holds the most recently awakened instance; the static wrappers do nothing while it is null.
	/// </summary>
	static PCCustomCursor instance;
	
	public Transform crosshair;
	public Transform pointer;
	public Transform cursorPosition;
	public Camera uiCamera;
	public float zCursorWorldDepth = 0.01f;
	
	public bool dontUseCustomCursorOverride = false;
	public bool useCustomCursor = false;
	public bool useForPowerWeapons = true;
	CursorState cursorState = CursorState.Pointer;
	/// <summary>
	/// Cached once in Awake, so renderers added under pointer or crosshair later are never toggled.
	/// </summary>
	Renderer[] pointerRenderers;
	Renderer[] crosshairRenderers;

	public AnimationClip shootAnimation;
	public Animation crosshairAnimationNode;
	string shootAnomationName;
	
	public UIToggle[] crosshairToggles;
	public bool alwaysShowScreenCursor = false;
	
	InputManager inputManager;
	
	Vector3 previousPosition = Vector3.zero;
	
	void Awake ()
	{
		instance = this;
		if (pointer != null)
			pointerRenderers = pointer.GetComponentsInChildren<Renderer>();
		if (crosshair != null)
			crosshairRenderers = crosshair.GetComponentsInChildren<Renderer>();
		
		if (shootAnimation != null)
			shootAnomationName = shootAnimation.name;
	}
	
	public void Shoot ()
	{
		if (crosshairAnimationNode != null && shootAnimation != null)
		{
			// A running shoot animation is rewound to 0 instead of started again, so each quick
			// shot replays it from the beginning.
			if (crosshairAnimationNode[shootAnomationName].enabled)
			{
				crosshairAnimationNode[shootAnomationName].time = 0f;
			}
			else
			{
				crosshairAnimationNode.Play(shootAnomationName);
			}
		}
	}
	
	void Start ()
	{
		if (dontUseCustomCursorOverride)
		{
			enabled = false;
			return;
		}
	
		useCustomCursor = true;
		// A missing key leaves the custom cursor on; only a saved 0 turns it off.
		if (PlayerPrefs.HasKey("CURSOR"))
		{
			if (PlayerPrefs.GetInt("CURSOR") == 0)
			{
				useCustomCursor = false;
			}
		}
		
		if (useCustomCursor)
		{
			TurnOnCursor(false);
		}
		else
		{
			TurnOffCursor(false);
		}

		SetCursorState(cursorState);
	}
	
	
	void OnEnable ()
	{		
		// Unity calls OnEnable before Start on first activation, so at that point useCustomCursor
		// still holds the inspector value; Start then applies the saved choice.
		if (dontUseCustomCursorOverride)
		{
			enabled = false;
			return;
		}

		if (useCustomCursor)
		{
			TurnOnCursor(false);
		}
		else
		{
			TurnOffCursor(false);
		}
		
		SetCursorState(cursorState);
	}
	
	void LateUpdate ()
	{
		if (useCustomCursor && uiCamera != null)
		{
			Vector3 inputPosition = Vector3.zero;
			// On touch platforms the cursor follows exactly one touch and keeps its last position
			// while zero or several touches are down.
			if (Platforms.platform == Platform.iOS || Platforms.platform == Platform.Android)
			{
				if (InputManager.inputData != null && InputManager.inputData.Count == 1)	
				{
					previousPosition = InputManager.inputData[0].position;
					inputPosition = previousPosition;
				}
				else
				{
					inputPosition = previousPosition;
				}
			}
			else
			{
				
				inputPosition = Input.mousePosition;
			}
			
			// ScreenToWorldPoint reads z as the distance in front of uiCamera, so the cursor sits
			// zCursorWorldDepth world units ahead of that camera.
			inputPosition.z = zCursorWorldDepth;
			
			transform.position = uiCamera.ScreenToWorldPoint(inputPosition);
		}
	}
	
	public static void TurnOnCursorStatic(bool save)
	{
		if (instance != null)
			instance.TurnOnCursor(save);
	}
	
	public void TurnOnCursor (bool save)
	{
		useCustomCursor = true;
		
		if (save)
		{
			PlayerPrefs.SetInt("CURSOR", 1);
		}
		
		// The system cursor stays hidden unless alwaysShowScreenCursor is set.
		Screen.showCursor = alwaysShowScreenCursor;
		
		if (crosshairToggles != null)
		{
			for (int i = 0; i < crosshairToggles.Length; i++)
			{
				// The settings toggles are set to state 0 here and to state 1 in TurnOffCursor.
				crosshairToggles[i].QuietlySetToggleState(0);
			}
		}

		SetCursorState(cursorState);
	}	

	public static void TurnOffCursorStatic(bool save)
	{
		if (instance != null)
			instance.TurnOffCursor(save);
	}
	
	public void TurnOffCursor (bool save)
	{
		useCustomCursor = false;
		
		if (save)
		{
			PlayerPrefs.SetInt("CURSOR", 0);
		}
		
		Screen.showCursor = true;

		if (crosshairToggles != null)
		{
			for (int i = 0; i < crosshairToggles.Length; i++)
			{
				crosshairToggles[i].QuietlySetToggleState(1);
			}
		}

		if (pointerRenderers != null && pointerRenderers.Length > 0)
		{
			for (int i = 0; i < pointerRenderers.Length; i++)
			{
				pointerRenderers[i].enabled = false;
			}
		}
		
		if (crosshairRenderers != null && crosshairRenderers.Length > 0)
		{
			for (int i = 0; i < crosshairRenderers.Length; i++)
			{
				crosshairRenderers[i].enabled = false;
			}
		}

	}	
	
	public void SetCursorState(CursorState newState)
	{
		cursorState = newState;
		// The pointer shows only when the custom cursor is on and the state is Pointer, and the
		// crosshair only when it is on and the state is Crosshair; every other case hides both.
		// The stored state lets TurnOnCursor bring back the right shape.
		if (useCustomCursor && cursorState == CursorState.Pointer)
		{
			if (pointerRenderers != null && pointerRenderers.Length > 0)
			{
				for (int i = 0; i < pointerRenderers.Length; i++)
				{
					pointerRenderers[i].enabled = true;
				}
			}
		}
		else
		{
			if (pointerRenderers != null && pointerRenderers.Length > 0)
			{
				for (int i = 0; i < pointerRenderers.Length; i++)
				{
					pointerRenderers[i].enabled = false;
				}
			}
		}
		
		if (useCustomCursor && cursorState == CursorState.Crosshair)
		{
			if (crosshairRenderers != null && crosshairRenderers.Length > 0)
			{
				for (int i = 0; i < crosshairRenderers.Length; i++)
				{
					crosshairRenderers[i].enabled = true;
				}
			}
		}
		else
		{
			
			if (crosshairRenderers != null && crosshairRenderers.Length > 0)
			{
				for (int i = 0; i < crosshairRenderers.Length; i++)
				{
					crosshairRenderers[i].enabled = false;
				}
			}
		}
	}
}
