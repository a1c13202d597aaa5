using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scrolls a list (this transform and its children) along scrollDirection when the player drags.
/// The scroll limits come from the children's extent: from the first item at the rest position to the last one.
/// </summary>
public class UIDragScroll : MonoBehaviour
{
	public Camera uiCamera;	///< Turns drags into world distances. Defaults to the object tagged UICamera.
	public Vector3 scrollDirection = Vector3.down;	///< The direction the items follow each other in (parent space).
	public float visibleLength = 0.0f;	///< How much of the list shows without scrolling.
	public float glideSpeed = 10.0f;	///< How fast SetScrollerPosition glides when animated.

	private Vector3 restPosition;
	private bool restPositionSet = false;
	private float scroll = 0.0f;
	private float scrollLimit = 0.0f;
	private float targetScroll = 0.0f;
	private bool gliding = false;
	private bool dragging = false;
	private Vector3 lastDragPoint;

	public void GenerateScrollLimit()
	{
		Vector3 direction = scrollDirection.normalized;
		float min = 0.0f;
		float max = 0.0f;
		bool first = true;
		Transform[] children = GetComponentsInChildren<Transform>(true);
		for(int i = 0; i < children.Length; i++)
		{
			if(children[i] == transform)
			{
				continue;
			}
			float along = Vector3.Dot(transform.InverseTransformPoint(children[i].position), direction);
			if(first || along < min)
			{
				min = along;
			}
			if(first || along > max)
			{
				max = along;
			}
			first = false;
		}
		scrollLimit = Mathf.Max(0.0f, max - min - visibleLength);
		SetScroll(scroll);
	}

	public void SetScrollerPosition(Vector3 position, bool animate)
	{
		targetScroll = Mathf.Clamp(-Vector3.Dot(position, scrollDirection.normalized), 0.0f, scrollLimit);
		gliding = animate;
		if(!animate)
		{
			SetScroll(targetScroll);
		}
	}

	void SetScroll(float newScroll)
	{
		// The list rests where it was placed until it first scrolls.
		if(!restPositionSet)
		{
			restPositionSet = true;
			restPosition = transform.localPosition;
		}
		scroll = Mathf.Clamp(newScroll, 0.0f, scrollLimit);
		transform.localPosition = restPosition - scrollDirection.normalized * scroll;
	}

	void Update()
	{
		List<InputData> inputData = InputManager.inputData;
		if(inputData.Count == 0 || inputData[0].processed)
		{
			dragging = false;
			if(gliding)
			{
				SetScroll(Mathf.Lerp(scroll, targetScroll, Mathf.Clamp01(glideSpeed * DeltaRealtime.deltaRealtimeCapped)));
				gliding = Mathf.Abs(scroll - targetScroll) > 0.001f;
			}
			return;
		}

		if(uiCamera == null)
		{
			uiCamera = CachedUniqueTagObjectMap.GetObject("UICamera").camera;
		}

		Vector3 screenPoint = inputData[0].position;
		screenPoint.z = Vector3.Dot(transform.position - uiCamera.transform.position, uiCamera.transform.forward);
		Vector3 dragPoint = uiCamera.ScreenToWorldPoint(screenPoint);

		if(dragging)
		{
			Vector3 drag = dragPoint - lastDragPoint;
			if(transform.parent != null)
			{
				drag = transform.parent.InverseTransformDirection(drag);
			}
			gliding = false;
			SetScroll(scroll - Vector3.Dot(drag, scrollDirection.normalized));
		}
		dragging = true;
		lastDragPoint = dragPoint;
	}
}
