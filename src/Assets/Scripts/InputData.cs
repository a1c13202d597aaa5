using UnityEngine;

/// <summary>
/// One touch (or the mouse) for the current frame, as the InputManager hands it out.
/// Consumers set processed so the ones after them skip it.
/// </summary>
public class InputData
{
	public int id;
	public TouchPhase phase;
	public Vector3 position;
	public bool processed;
	public bool valid;
	public bool wasTap;

	public InputData()
	{
	}

	public InputData(InputData other)
	{
		id = other.id;
		phase = other.phase;
		position = other.position;
		processed = other.processed;
		valid = other.valid;
		wasTap = other.wasTap;
	}
}
