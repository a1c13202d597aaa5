using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A manager to forward touch input to active UI Elements.
/// </summary>
public class UIElementManager : MonoBehaviour
{	
	public Camera[] uiCameras;	///< The Camera object containing all UIElements in its culling mask.
	public string[] cameraTags;
	public bool multiTouchUI = false; 	///< If multiple elements can be interacted with at once. 
	public LayerMask[] priorityLayers; 	///< An array or layer masks that can be used to set the priority for elements. This is useful for UIModals.
	
	private static bool debugInstance = false; 	///< Show debug information about creating UIManager during initialisation.
	public bool debugActiveElement = false; 	///< Show debug information about activating and deactivating UIElements.
	
	private static UIElementManager uiManagerInstance = null; ///< The UIManager instance.
	
	public UIMenuManager uiMenuManager;	///< The uiMenuManager determines when the manager is disabled.
	public bool warnOnNonUIHit = true;	///< Show a debug warning when a non uiElement is hit.
	public LayerMask UILayers = 1; ///< The UILayers used to filter input to UIElements. Usually default (0) and UI (31) used.
	public LayerMask disabledUILayer = 0; ///< The layer used by disabled UIElements. Needs to be a dedicated layer that is not part of the touch masks. Usually this should be named 'DisabledUI'.
	
	private List<int> layerPriority = new List<int>();
	
	public bool dontDetectInputOnTransition = true;
	
	private List<UIElement> activeElements = new List<UIElement>(4); 	///< The list of active UIElements.
	private List<UIElement> tempActiveElements = new List<UIElement>(4); 	///< A scratch list of active UIElements.
	
	private List<UIElement> hoverElements = new List<UIElement>(8); 	///< The list of hover UIElements.
	private List<UIElement> ignoreInputElements = new List<UIElement>(8); 	///< The list of ignore input UIElements.
	
	private List<UIElement> tempHoverElements = new List<UIElement>(8);	///< A scratch list of hover UIElements.
		
	private List<UIElement> scratchElements = new List<UIElement>(16); 	///< A scratch list of elements.
	
	/// <summary>
	/// Get the singleton Instance of the UIManager.
	/// </summary>
	/// <returns>
	/// The instance.
	/// </returns>
	private static UIElementManager GetInstance()
	{
		//Check whether an instance exists.
		if(uiManagerInstance == null)
		{
			if(debugInstance)
			{
				Debug.Log("uiManagerInstance == null. Creating new UIManager instance.");
			}
			
			GameObject uiManager = new GameObject("UIManager");
			// Assigning a tag that is not defined in the project's tag list throws, so the
			// UIManager tag must exist.
			uiManager.tag = "UIManager";
			// AddComponent runs Awake at once on the new active object, and Awake assigns
			// uiManagerInstance, so it is set by the time the next check reads it.
			uiManager.AddComponent(typeof(UIElementManager));
		}

		// An existing manager whose GameObject was deactivated is reactivated on access.
		if(!uiManagerInstance.gameObject.active)
		{
			if(debugInstance)
			{
				Debug.Log("UIManager is not active. Setting UIManager to active.");			
			}
			uiManagerInstance.gameObject.active = true;
		}

		return uiManagerInstance;
	}

	/// <summary>
	/// Disables the UIElement.
	/// </summary>
	/// <param name='element'>
	/// The UIElement to disable.
	/// </param>
	/// <param name='instantTransition'>
	/// Optional toggle to tell the UIElement to transiton instantly.
	/// </param>
	public static void DisableUIElement(UIElement element, bool instantTransition)
	{
		// Unlike IgnoreUIElement, this never creates a manager. With none there are no lists to
		// clean.
		if(uiManagerInstance == null)
		{
			return;
		}
		
		UIElementManager uiManager = GetInstance();
		
		//Remove element from active elements.
		if(uiManager.activeElements.Contains(element))
		{
			uiManager.activeElements.Remove(element);		
		}
		
		//Remove element from hover elements.
		if(uiManager.hoverElements.Contains(element))
		{
			uiManager.hoverElements.Remove(element);
		}

        // An element that is already Disabled is still removed from the lists but is not sent
        // Disable again.
        if (element.State != UIElement.UIElementState.Disabled)
        {
	        if(uiManager.disabledUILayer == 0)
	        {
		        Debug.LogWarning("Disabled UI Layer is set to " + LayerMask.LayerToName(uiManager.disabledUILayer) + ". This should probably be a custom layer.");
	        }
	        
	        int[] disabledIndicies = uiManager.disabledUILayer.MaskToIndcies();
	        
	        //Disable UIElement.
	        if(disabledIndicies != null && disabledIndicies.Length > 0)
	        {
	        	// Only the first layer index of disabledUILayer is used.
	        	element.Disable(disabledIndicies[0], instantTransition);
	        }
		}
	}
	
	/// <summary>
	/// Ignores input to the UIElement.
	/// </summary>
	/// <param name='element'>
	/// The UIElement to ignore input.
	/// </param>
	public static void IgnoreUIElement(UIElement element, UIElementInputData input)
	{
		UIElementManager uiManager = GetInstance();
		
		//Remove element from active elements.
		if(uiManager.activeElements.Contains(element))
		{
			uiManager.activeElements.Remove(element);		
		}
		
		//Remove element from hover elements.
		if(uiManager.hoverElements.Contains(element))
		{
			uiManager.hoverElements.Remove(element);
		}
		
		if(!uiManager.ignoreInputElements.Contains(element))
		{
			// Ignored elements are restored by RecieveInput in Update on the first frame that has
			// no touches the UI accepts.
			uiManager.ignoreInputElements.Add(element);
		}
		
		int[] disabledIndicies = uiManager.disabledUILayer.MaskToIndcies();
        
        //Disable UIElement.
        if(disabledIndicies != null && disabledIndicies.Length > 0)
        {
        	element.IgnoreInput(disabledIndicies[0]);
        }
		
		// The touch is replayed as Began so an element beneath the ignored one can take it this
		// frame. This changes the phase on the caller's object.
		if(input != null && input.valid)
		{
			input.phase = TouchPhase.Began;
			uiManager.ActivateElementCheck(input);
		}
	}
	
	/// <summary>
	/// Awake this instance. Used to set up references.
	/// </summary>
	private void Awake()
	{
		//Check whether an instance already exists.
		if(uiManagerInstance != null && uiManagerInstance != this)
		{
			if(debugInstance)
			{
				Debug.Log("UIManager already exists. Deleting new UIManager and keeping the old one.");
			}			
			//If instance already exists destroy the new game object.
			DestroyImmediate(gameObject);
			return;
		}
		else
		{
			//Go throught the priorityLayers and store the layer indices.
			for(int i = 0; i < priorityLayers.Length; i++)
			{
				LayerMask layer = priorityLayers[i];
				int[] layerIndices = layer.MaskToIndcies();
				if(layerIndices != null && layerIndices.Length > 0)
				{
					layerPriority.Add(layerIndices[0]);
				}
			}
			
			//Set the instance.	
			uiManagerInstance = this;
		}
		
		//Do not destroy the new instance of UIManager that should stick around for ever.
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Called when the UIManager is enabled. Used to set up variables.
	/// </summary>
	private void OnEnable()
	{
		// uiCameras is rebuilt on each enable. Null inspector entries are dropped and cameras
		// found by tag are appended.
		List<Camera> foundCameras = new List<Camera>();
		if(uiCameras != null)
		{
			for(int i = 0; i < uiCameras.Length; i++)
			{
				Camera cam = uiCameras[i];
				if(cam == null)
				{
					continue;
				}
				else
				{
					foundCameras.Add(cam);
				}
			}
		}
		
		for(int i = 0; i < cameraTags.Length; i++)
		{
			string tag = cameraTags[i];
			GameObject camObj = CachedUniqueTagObjectMap.GetObject(tag);
			if(camObj != null)
			{
				Camera cam = camObj.GetComponent<Camera>();
				if(cam != null)
				{
					foundCameras.Add(cam);
				}
			}
		}
		
		uiCameras = foundCameras.ToArray();
		
		// With no cameras every raycast loop runs zero times and no element gets input.
		if(uiCameras == null || uiCameras.Length == 0)
        {
        	Debug.LogWarning("There are no UICameras set on the UIManager.");
        }
	}
	
	/// <summary>
	/// Gets the UIElement children.
	/// </summary>
	/// <returns>
	/// The UIElement children.
	/// </returns>
	/// <param name='current'>
	/// Current parent transform.
	/// </param>
	/// <param name='childElements'>
	/// Child elements to return.
	/// </param>
	private void GetUIElementChildren(UIElement current, ref List<UIElement> childElements)
	{
       	GetUIElementChildren(current.transform, ref childElements, true);
	}
	
	/// <summary>
	/// Gets the uielement children.
	/// </summary>
	/// <param name='current'>
	/// Current UIElement.
	/// </param>
	/// <param name='childElements'>
	/// Child elements.
	/// </param>
	/// <param name='recursive'>
	/// Recursive.
	/// </param>
	private void GetUIElementChildren(UIElement current, ref List<UIElement> childElements, bool recursive)
	{
       	GetUIElementChildren(current.transform, ref childElements, recursive);
	}
	
	/// <summary>
	/// Gets the UIElement children.
	/// </summary>
	/// <returns>
	/// The UIElement children.
	/// </returns>
	/// <param name='current'>
	/// Current parent transform.
	/// </param>
	/// <param name='childElements'>
	/// Child elements to return.
	/// </param>
	private void GetUIElementChildren(Transform current, ref List<UIElement> childElements)
	{
       	GetUIElementChildren(current, ref childElements, true);
	}
	
	/// <summary>
	/// Gets the UIElement children.
	/// </summary>
	/// <returns>
	/// The UIElement children.
	/// </returns>
	/// <param name='current'>
	/// Current parent transform.
	/// </param>
	/// <param name='childElements'>
	/// Child elements to return.
	/// </param>
	private void GetUIElementChildren(Transform current, ref List<UIElement> childElements, bool recursive)
	{
       	if(recursive)
        {
        	// GetComponentsInChildren includes the component on current itself and by default
        	// skips inactive objects, hence the removal of the parent.
        	childElements.AddRange(current.GetComponentsInChildren<UIElement>());
        	//Do not use the the parent.
	       	UIElement parent = current.GetComponent<UIElement>();
	       	if(parent != null)
	       	{
	       		childElements.Remove(parent);
	       	}
        }
       	else
       	{
       		//Get immediate children.
       		for(int i = 0; i < current.childCount; i++)
       		{
       			Transform child = current.GetChild(i);
       			UIElement childElement = child.GetComponent<UIElement>();
       			if(childElement != null)
       			{
       				childElements.Add(childElement);
       			}
       			else
       			{
       				// Descends only through transforms that have no UIElement. For A(UIElement) >
       				// B > C(UIElement) > D(UIElement), starting at A yields C but not D.
       				GetUIElementChildren(child, ref childElements, recursive);
       			}
       		}
       	}
	}
	
	/// <summary>
	/// Updates the active element.
	/// </summary>
	/// <param name='activeElement'>
	/// Active element.
	/// </param>
	/// <param name='inputData'>
	/// Input data.
	/// </param>
	private void ActiveElementUpdate(UIElement activeElement, InputData inputData)
	{
		//Update child elements.
		if(activeElement.activateChildrenWhileActive)
		{
    		scratchElements.Clear();
       		// Non-recursive: this collects only the nearest UIElement on each branch below.
       		// Grandchildren under a child UIElement wait until that child is active.
       		GetUIElementChildren(activeElement, ref scratchElements, false);
       		scratchElements.Remove(activeElement);
       		
       		//Only move down into children.
       		ActivateElementCheck(scratchElements, inputData);
       	}
               	
		if(debugActiveElement)
		{
			Debug.Log("DebugActiveElement: Updating element with input phase " + inputData.phase);
		}
		UIElementInputData uiInputData = null;
		// False when no camera's ray still hits this element, which means the touch has slid off
		// it.
		bool canSendMessages = CheckElementWithInput(activeElement, inputData, out uiInputData);
		
		// A touch already consumed by another element this frame counts as being off the element.
		canSendMessages = canSendMessages && !inputData.processed;
		
		switch(inputData.phase)
		{
			case TouchPhase.Began:
				activeElement.InputDown(uiInputData);
				break;
			case TouchPhase.Moved:
				// A touch that slides back onto an element that is neither hovered nor active
				// re-enters hover and fires down again.
				if(activeElement.State != UIElement.UIElementState.Hover && activeElement.State != UIElement.UIElementState.Active && canSendMessages)
				{
					activeElement.InputHoverBegin(uiInputData);	
					
					//Fire down to be nice.
					activeElement.InputDown(uiInputData);
				}
				else if(activeElement.State == UIElement.UIElementState.Hover || activeElement.State == UIElement.UIElementState.Active)
				{
					//Compatibility for DragToDismiss.
					if(!canSendMessages)
					{
						activeElement.InputCancel(uiInputData);
						
						activeElement.InputHoverEnd(uiInputData);
						
						//We no longer want new hover messages. Remove from active elements.
						if(inputData.processed)
						{
							activeElements.Remove(activeElement);
						}
					}
				}
	
				// Moved is sent in every case, whether the touch is on or off the element.
				activeElement.InputMoved(uiInputData);
				break;
			case TouchPhase.Stationary:
				activeElement.InputStationary(uiInputData);
				break;
			case TouchPhase.Ended:
				//Check if finished or canceled.
				if(canSendMessages)
				{
					activeElement.InputUp(uiInputData);
					
					//Remove active element.
					activeElements.Remove(activeElement);
						
					if(inputData.wasTap)
					{
						// Tapped follows InputUp and the removal, and only when the touch ended on
						// the element.
						activeElement.InputTapped(uiInputData);
					}
				}
				else
				{
					activeElement.InputCancel(uiInputData);
					//Remove active element.
					activeElements.Remove(activeElement);
				}

				if(debugActiveElement)
				{
					Debug.Log ("DebugActiveElement: Deactivating element " + activeElement.name);
				}
				break;
		}
		
		// Copies consumption back to the shared InputData so later elements and the activation
		// check in Update skip this touch.
		if(uiInputData.processed)
		{
			inputData.processed = true;
		}
	}
	
	/// <summary>
	/// Ensure the parent UIElements are still hovered.
	/// </summary>
	/// <param name='element'>
	/// Element.
	/// </param>
	private void HoverParentUIElements(UIElement element)
	{
		//Hover all parent elements.
		Transform transformCounter = element.gameObject.transform.parent;
		while(transformCounter != null)
		{
			UIElement parentElement = transformCounter.gameObject.GetComponent<UIElement>();
			if(parentElement != null)
			{
				if(hoverElements.Contains(parentElement))
				{
					transformCounter = transformCounter.transform.parent;
					continue;
				}
				
				// Parents are told which child caused the hover. Parents already hovering are
				// skipped, but the walk continues past them to the root.
				parentElement.InputHoverBegin(element);
				hoverElements.Add(parentElement);
			}
			
			transformCounter = transformCounter.transform.parent;
		}
	}
	
	/// <summary>
	/// Checks whether an element should recieve input and activates it.
	/// </summary>
	/// <param name='inputData'>
	/// Touch data.
	/// </param>
	private void ActivateElementCheck(List<UIElement> elements, InputData inputData)
	{
		for(int i = 0; i < uiCameras.Length; i++)
		{
			Camera uiCamera = uiCameras[i];
			Ray cameraRay = uiCamera.ScreenPointToRay(inputData.position);
			RaycastHit rayHit;
			// Raycast returns only the nearest hit, so per camera only the frontmost collider can
			// activate, and only if it is in the given list.
			bool hitFound = Physics.Raycast(cameraRay, out rayHit, Mathf.Infinity, UILayers.value);
			
			//Skip this camera if the ray hit nothing.
			if(!hitFound)
			{
				continue;
			}
			
			UIElementInputData uiInputData = new UIElementInputData(inputData, uiCamera, rayHit.point);
			
			//Detect a gui element.
			UIElement uiElement = rayHit.collider.gameObject.GetComponent<UIElement>();
			if(uiElement == null)
			{
				//Found a non-GUI element in the GUI hit.
				if(warnOnNonUIHit)
				{
					Debug.LogWarning(rayHit.collider.gameObject.name + " has no UIElement. Consider optimising the UI layer masks.");
				}
				
				continue;
			}
			
			//If hit a new ui element then add it to active elements.
			//Check the ui element isn't an active element. Because it may be being controlled by another finger...
			if(!activeElements.Contains(uiElement))
			{
				// Restricts activation to the given candidates, which here are the nearest
				// UIElement children of an active element.
				if(elements.Contains(uiElement))
				{		
					if(!hoverElements.Contains(uiElement))
					{
						uiElement.InputHoverBegin(uiInputData);
						hoverElements.Add(uiElement);
					}
					
					if(debugActiveElement)
					{
						Debug.Log("DebugActiveElement: Activating element " + uiElement.name);
					}
			
					//Send down message immediately instead of waiting for an update.
					//Slightly tighter response on input. 
					uiElement.InputDown(uiInputData);
				
					activeElements.Add(uiElement);
				}
			}
		}
	}
	
	/// <summary>
	/// Determines if ElementWithInput the specified element inputData.
	/// </summary>
	/// <returns>
	/// <c>true</c> if ElementWithInput the specified element inputData; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='element'>
	/// If set to <c>true</c> element.
	/// </param>
	/// <param name='inputData'>
	/// If set to <c>true</c> input data.
	/// </param>
	/// <param name='uiInputData'>
	/// Out UI input data.
	/// </param>
	private bool CheckElementWithInput(UIElement element, InputData inputData, out UIElementInputData uiInputData)
	{
		for(int i = 0; i < uiCameras.Length; i++)
		{
			Camera uiCamera = uiCameras[i];
			Ray cameraRay = uiCamera.ScreenPointToRay(inputData.position);
			// This uses RaycastAll, so the element still counts as touched when other colliders
			// cover it.
			RaycastHit[] rayHitList = Physics.RaycastAll(cameraRay, Mathf.Infinity, UILayers.value);
			
			for(int j = 0; j < rayHitList.Length; j++)
			{
				RaycastHit rayHit = rayHitList[j];
			
				//Detect a gui element.
				UIElement uiElement = rayHit.collider.gameObject.GetComponent<UIElement>();
				
				if(uiElement != null && uiElement == element)
				{
					uiInputData = new UIElementInputData(inputData, uiCamera, rayHit.point);
					return true;
				}
			} 
		}
		
		// On a miss uiInputData is a default instance rather than null, so callers can read it
		// unconditionally.
		uiInputData = new UIElementInputData();
		return false;
	}
	
	/// <summary>
	/// Orders hits by their layer's position in layerPriority. A lower index wins, and a listed
	/// layer beats an unlisted one (IndexOf gives -1). Equal positions, including two unlisted
	/// layers, return 0 so that distance decides.
	/// </summary>
	private int CompareLayerPriority(RaycastHit hit1, RaycastHit hit2)
	{
		int layer1 = hit1.collider.gameObject.layer;
		int layer2 = hit2.collider.gameObject.layer;
		int hit1Priority = layerPriority.IndexOf(layer1);
		int hit2Priority = layerPriority.IndexOf(layer2);
		
		if(hit1Priority == hit2Priority)
		{
			return 0;
		}
		else if(hit2Priority < 0)
		{
			return -1;
		}
		else if(hit1Priority < 0)
		{
			return 1;
		}
		else if(hit1Priority < hit2Priority)
		{
			return -1;
		}
		else
		{
			return 1;
		}
	}
	
	/// <summary>
	/// Checks whether an element should recieve input and activates it.
	/// </summary>
	/// <param name='inputData'>
	/// Touch data.
	/// </param>
	private void ActivateElementCheck(InputData inputData)
	{
		for(int i = 0; i < uiCameras.Length; i++)
		{
			Camera uiCamera = uiCameras[i];
			Ray cameraRay = uiCamera.ScreenPointToRay(inputData.position);
			RaycastHit[] rayHitList = Physics.RaycastAll(cameraRay, Mathf.Infinity, UILayers.value);
			if(rayHitList == null || rayHitList.Length == 0)
			{
				continue;
			}
			
			// RaycastAll returns hits in no fixed order. Hits on priority layers come first, then
			// nearer hits. For example, with priorityLayers resolving to layers 8 then 5, a far
			// hit on layer 8 sorts before a near hit on layer 5, and both sort before a hit on an
			// unlisted layer.
			System.Array.Sort(rayHitList, (hit1, hit2) =>	{
				//Layer priority has priority over distance.
				int compareLayer = CompareLayerPriority(hit1, hit2);
				if(compareLayer != 0) 
				{
					return compareLayer;
				}
				
				//Closer objects have priority.
				return hit1.distance.CompareTo(hit2.distance);
			});
			
			for(int j = 0; j < rayHitList.Length; j++)
			{
				RaycastHit rayHit = rayHitList[j];
				UIElementInputData uiInputData = new UIElementInputData(inputData, uiCamera, rayHit.point);
				
				//Detect a gui element.
				UIElement uiElement = rayHit.collider.gameObject.GetComponent<UIElement>();
				if(uiElement == null)
				{
					//Found a non-GUI element in the GUI hit.
					if(warnOnNonUIHit)
					{
						Debug.LogWarning(rayHit.collider.gameObject.name + " has no UIElement. Consider optimising the UI layer masks.");
					}
					
					continue;
				}
				
				//If hit a new ui element then add it to active elements.
				//Check the ui element isn't an active element. Because it may be being controlled by another finger...
				if(activeElements.Contains(uiElement))
				{
					// An element already held by another touch is skipped, and the next hit
					// beneath it is tried.
					continue;
				}
				
				if(debugActiveElement)
				{
					Debug.Log("DebugActiveElement: Activating element " + uiElement.name);
				}
				
				// Only a Began touch activates elements. In other phases the hits are walked
				// without effect.
				switch(inputData.phase)
				{
					case TouchPhase.Began:
						//Send down message immediately instead of waiting for an update.
						//Slightly tighter response on input. 
						if(!hoverElements.Contains(uiElement))
						{
							hoverElements.Add(uiElement);
						}
			
						// Every UIElement under the touch, in sorted order, is activated and sent
						// down until one marks the input processed. That stops the search across
						// all remaining hits and cameras. The element joins hoverElements without
						// InputHoverBegin.
						activeElements.Add(uiElement);
						uiElement.InputDown(uiInputData);
						
						if(uiInputData.processed)
						{
							inputData.processed = true;
							return;
						}
						break;
				}
			} //end of for rayHitList
		}
	}
	
	/// <summary>
	/// Updates the hover elements.
	/// </summary>
	/// <param name='hoverData'>
	/// Hover touch data. Not all platform have a hover (e.g. iPhone).
	/// </param>
	private void HoverElementsUpdate(InputData hoverData)
	{
		//Set up the temp elements.
		tempHoverElements.Clear();
		tempHoverElements.AddRange(hoverElements);
		
		// With invalid hover data nothing is kept by the ray, so every hovered element that is not
		// active loses hover.
		if(hoverData.valid)
		{	
			//Look for potential hover elements.
			
			//Detect new hover elements.
			for(int j = 0; j < uiCameras.Length; j++)
			{
				Camera uiCamera = uiCameras[j];
				Ray cameraRay = uiCamera.ScreenPointToRay(hoverData.position);
				RaycastHit[] rayHitList = Physics.RaycastAll(cameraRay, Mathf.Infinity, UILayers.value);
				
				//Do checks on the ray hit list.
				foreach(RaycastHit hit in rayHitList)
				{	
					UIElementInputData uiInputData = new UIElementInputData(hoverData, uiCamera, hit.point);
						
					//Start the hover element.
					UIElement hoverElement = hit.collider.gameObject.GetComponent<UIElement>();
					
					//Found a UIElement.
					if(hoverElement != null) 
					{
						//Hover element is still active.
						if(hoverElements.Contains(hoverElement))
						{
							// Still under the hover ray, so it is kept. Whatever remains in
							// tempHoverElements after both passes loses hover.
							tempHoverElements.Remove(hoverElement);
						}
						else if(activeElements.Count == 0)
						{
							hoverElement.InputHoverBegin(uiInputData);
							hoverElements.Add(hoverElement);
							
							//Hover all the UIElement parents since they are now hovered by association.
							HoverParentUIElements(hoverElement);
						}
					}
					else if(warnOnNonUIHit)
					{
						Debug.LogWarning(hit.collider.gameObject.name + " has no UIElement. Consider optimising the UI layer masks.");
					}
				}
			}
		}
		
		for(int j = 0; j < hoverElements.Count; j++)
		{
			UIElement hoverElement = hoverElements[j];
			
			//Remove active elements from the temp elements.
			if(activeElements.Contains(hoverElement))
			{
				tempHoverElements.Remove(hoverElement);
			}
		}
		
		//Once out of scope any hover elements left in the temp hover elements are no longer hovered and can be cleared.
		for(int j = 0; j < tempHoverElements.Count; j++)
		{
			UIElement hoverElement = tempHoverElements[j];
			
			//Stop hover.
			hoverElements.Remove(hoverElement);
			
			//Cancel any input.
			if(!activeElements.Contains(hoverElement))
			{
				hoverElement.InputHoverEnd(null);
			}
		}
	}
	
	/// <summary>
	/// Disable this instance.
	/// </summary>
	private void Disable()
	{
		enabled = false;
	}
	
	/// <summary>
	/// Enable this instance.
	/// </summary>
	private void Enable()
	{
		enabled = true;
	}
	
	/// <summary>
	/// Update this instance. Recieves touch data and passes it to active UIElements.
	/// </summary>
	private void Update()
	{
		//Check UIManager is not disabled by the menu manager.
		if(uiMenuManager != null)
		{
			//Check if modal should capture input.
			if(dontDetectInputOnTransition && uiMenuManager.DontDetectInputBecauseOfTransition)
			{
				// During a blocked transition hover is not updated either.
				return;
			}
		}
		
		//Get touch data.
		List<InputData> inputData = InputManager.inputData;
		
		//Process any touches sent by the device.
		//If there are touches. 
		//Check single touch UI cases (e.g. iPhone).
		if(inputData.Count > 0 && (!multiTouchUI && inputData.Count == 1 || multiTouchUI))
		{
			//Check active elements.
			if(activeElements.Count > 0)
			{
				tempActiveElements.Clear();
				//Need to create a copy of the activeElements because of iteration.
				tempActiveElements.AddRange(activeElements);
				
				//Control active elements.
				for(int i = 0; i < tempActiveElements.Count; i++)
				{
					UIElement activeElement = tempActiveElements[i];
					// A destroyed UnityEngine.Object compares equal to null, so an element
					// destroyed while active is dropped here.
					if(activeElement == null)
					{
						//The element will have been destroyed while active.
						activeElements.Remove(activeElement);
						continue;
					}
					
					//Multitouch support.
					//Iterate over the touches to find which for the active element.
					for(int j = 0; j < inputData.Count; j++)
					{
						InputData updateInputData = inputData[j];
						//Check ID to see if that is the active input.
						if(activeElement.LastUIElementInputData.id == updateInputData.id)
						{
							//Update the active elements.
							ActiveElementUpdate(activeElement, updateInputData);
						}
					}
				}
			}
			
			//Iterate through all and check which UIElement is being touched.
			//Overlapping elements above with possible other inputs may set this flag.
			for(int i = 0; i < inputData.Count; i++)
			{
				InputData touch = inputData[i];
				// At most one touch per frame is checked for new activation: the first unprocessed
				// one in the list.
				if(!touch.processed)
				{
					//If hover or [first time touch && UI not being touched].
					//Check whether an UIElement should recieve an input.
					ActivateElementCheck(touch);
					
					//Only process one input.
					break;
				}
			}
		}
		else
		{
			//Restore input to all ignored elements.
			for(int i = 0; i < ignoreInputElements.Count; i++)
			{
				UIElement element = ignoreInputElements[i];
				element.RecieveInput();
			}
			//Clear the ignored elements.
			ignoreInputElements.Clear();
		}
		
		//Process hover data.
		InputData hoverData = InputManager.HoverData;
		//Update the hover elements.
		HoverElementsUpdate(hoverData);
	}
}
