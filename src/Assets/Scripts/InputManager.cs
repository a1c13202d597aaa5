using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the device touches (or the mouse on PC) into InputData for this frame.
/// The data is filled on the first read of each frame, so it does not matter which script reads it first.
/// </summary>
public class InputManager : MonoBehaviour
{
	public const int mouseId = 0;	///< The mouse is the first finger.
	public static float tapTime = 0.3f;	///< A touch that ends within this many seconds...
	public static float tapDistance = 20.0f;	///< ...and this many pixels from where it began was a tap.

	static List<InputData> currentInputData = new List<InputData>(5);
	static InputData hoverData = new InputData();
	static int updatedFrame = -1;

	static Dictionary<int, float> beginTimes = new Dictionary<int, float>();
	static Dictionary<int, Vector3> beginPositions = new Dictionary<int, Vector3>();
	static bool mouseWasDown = false;
	static Vector3 lastMousePosition = Vector3.zero;

	/// <summary>
	/// The touches of this frame. On PC the mouse while its button is down (and on the frame it is released).
	/// </summary>
	public static List<InputData> inputData
	{
		get
		{
			UpdateInput();
			return currentInputData;
		}
	}

	/// <summary>
	/// The pointer when nothing is pressed. Not valid on touch devices or while pressing.
	/// </summary>
	public static InputData HoverData
	{
		get
		{
			UpdateInput();
			return hoverData;
		}
	}

	void Update()
	{
		UpdateInput();
	}

	static void UpdateInput()
	{
		if(updatedFrame == Time.frameCount)
		{
			return;
		}
		updatedFrame = Time.frameCount;

		currentInputData.Clear();
		hoverData.valid = false;

		Touch[] touches = Input.touches;
		if(touches.Length > 0)
		{
			for(int i = 0; i < touches.Length; i++)
			{
				AddInput(touches[i].fingerId, touches[i].phase, touches[i].position);
			}
			mouseWasDown = false;
			return;
		}

		bool mouseDown = Input.GetMouseButton(0);
		Vector3 mousePosition = Input.mousePosition;
		TouchPhase mousePhase = (mousePosition != lastMousePosition) ? TouchPhase.Moved : TouchPhase.Stationary;

		if(mouseDown && !mouseWasDown)
		{
			AddInput(mouseId, TouchPhase.Began, mousePosition);
		}
		else if(mouseDown)
		{
			AddInput(mouseId, mousePhase, mousePosition);
		}
		else if(mouseWasDown)
		{
			AddInput(mouseId, TouchPhase.Ended, mousePosition);
		}

		if(!mouseDown && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			hoverData.id = mouseId;
			hoverData.phase = mousePhase;
			hoverData.position = mousePosition;
			hoverData.processed = false;
			hoverData.valid = true;
		}

		mouseWasDown = mouseDown;
		lastMousePosition = mousePosition;
	}

	static void AddInput(int id, TouchPhase phase, Vector3 position)
	{
		InputData data = new InputData();
		data.id = id;
		data.phase = phase;
		data.position = position;
		data.processed = false;
		data.valid = true;

		if(phase == TouchPhase.Began)
		{
			beginTimes[id] = Time.realtimeSinceStartup;
			beginPositions[id] = position;
		}
		else if(phase == TouchPhase.Ended && beginTimes.ContainsKey(id))
		{
			data.wasTap = Time.realtimeSinceStartup - beginTimes[id] <= tapTime && (position - beginPositions[id]).magnitude <= tapDistance;
		}

		currentInputData.Add(data);
	}
}
