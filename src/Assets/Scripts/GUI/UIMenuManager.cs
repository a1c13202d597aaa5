/*
 * Keeps a stack of UIMenu objects, looked up by name in a table built in Awake, and controls which
 * menu and which shared background are on screen. TransitionToMenu turns the top menu off and the
 * requested one on, adjusting the stack, and stores the longest transition time. Transitioning and
 * DontDetectInputBecauseOfTransition report true until Update counts that time down. The pop
 * methods step back down the stack, reactivating the menu beneath and swapping backgrounds when
 * they differ. Initialise runs once from Start to hide menus and show the default, and a menu
 * given to SetPostLoadMenu is shown when UISpawner calls OnPostLoad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TinyJSON;


public class UIMenuManager : MonoBehaviour, UISpawner.PostLoadMessage
{
	public enum TransitionType
	{
		Forward,
		Back,
		ForwardAlternative
	}
	
	public enum StackOptions
	{
		Push,
		Pop,
		Clear
	}
	
	public enum TransitionOptions
	{
		TransitionBoth,
		TransitionOnOnly,
		TransitionOffOnly,
		BothInstant
	}

	/// <summary>
	/// Set in Awake, so the manager that wakes last is the one GetInstance returns.
	/// </summary>
	static UIMenuManager uiMenuManagerInstance;
	public UIMenu defaultMenu;
	public bool hideAllOnStart = true;
	public UIMenu[] menus;
	public TransitionType defaultTransitionType = TransitionType.Forward;
	
	/// <summary>
	/// Kept apart from postLoadMenu so that a null post-load menu still triggers a transition,
	/// which then clears the stack and pushes a null entry.
	/// </summary>
	bool postLoadMenuSet = false;
	UIMenu postLoadMenu = null;
	
	/// <summary>
	/// Seconds left of the longest running transition; TransitionToMenu and PopTransitionMenu set
	/// it, PopMenu zeroes it and Update counts it down.
	/// </summary>
	float transitioning = 0.0f;

	/// <summary>
	/// The last element is the top; entries can be null, standing for "no menu" pushed under an
	/// empty name.
	/// </summary>
	List<UIMenu> menuStack = new List<UIMenu>(10);
	Hashtable menusDirectory = new Hashtable();
	
	/// <summary>
	/// Background currently shown; menus that share it switch without transitioning it off and on
	/// again.
	/// </summary>
	UIMenu menuBackground = null;

	bool initialised = false;

	public bool Transitioning
	{
		get
		{
			return transitioning > 0.0f;
		}
	}
	
	/// <summary>
	/// True only while a transition runs and the top menu is absent or has not opted in to input
	/// during transitions.
	/// </summary>
	public bool DontDetectInputBecauseOfTransition
	{
		get
		{
			return (GetCurrentMenu() == null || (GetCurrentMenu().DetectInputOnTransition == false)) && 
					Transitioning;
		}
	}

	public static UIMenuManager GetInstance()
	{
		return uiMenuManagerInstance;
	}

	/// <summary>
	/// Unknown names are ignored and the old default is kept; defaultMenu is only read in
	/// Initialise, so later calls change nothing on screen.
	/// </summary>
	public void SetDefaultMenu(string defaultMenuName)
	{
		if(menusDirectory.ContainsKey(defaultMenuName))
		{
			defaultMenu = menusDirectory[defaultMenuName] as UIMenu;
		}
	}

	// Use this for initialization
	void Awake()
	{
		uiMenuManagerInstance = this;
		// Put the menus in a dictionary for faster lookup
		for(int i = 0; i < menus.Length; ++i)
		{
			UIMenu menu = menus[i];
			if(menu == null)
				continue;
			if(!menusDirectory.ContainsKey(menu.name))
			{
				menusDirectory.Add(menu.name, menu);
			}
			else
			{
				Debug.LogError(this.GetType().Name + ".Start() Two menus are called " + menu.name + ". This menu will be skipped.");
			}
		}

		// Registration lets UISpawner call OnPostLoad; OnDestroy undoes it.
		UISpawner.RegisterPostLoadMessageObject(this);
	}

	void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}

	public void OnPostLoad()
	{
		if(postLoadMenuSet)
		{
			// Clear makes the post-load menu the only stack entry; the flags are reset afterwards
			// so this fires once per SetPostLoadMenu.
			TransitionToMenu(postLoadMenu, defaultTransitionType, StackOptions.Clear, TransitionOptions.TransitionBoth);
		}
		postLoadMenu = null;
		postLoadMenuSet = false;
	}

	public void SetPostLoadMenu(UIMenu newPostLoadMenu)
	{
		postLoadMenuSet = true;
		postLoadMenu = newPostLoadMenu;
	}
	
	// Use this for initialization
	void Start()
	{
		Initialise();
	}

	void OnEnable()
	{
	}
	public void Initialise()
	{
		// Guards against hiding menus and pushing the default a second time if Initialise is also
		// called from outside.
		if(initialised)
			return;

		initialised = true;

		foreach (UIMenu menu in menusDirectory.Values)
		{
			if(hideAllOnStart && menu != null)
			{
				menu.gameObject.SetActiveRecursivelyNoAlloc(false);
			}
		}
		if (defaultMenu != null)
		{
			if(!menusDirectory.ContainsValue(defaultMenu))
			{
				Debug.LogWarning(this.GetType().Name + " " + name + " default menu " + defaultMenu.GetType().Name + " " +defaultMenu.name + " is not contained in the menus list. Adding default menu to menus.");
				menusDirectory.Add(defaultMenu.name, defaultMenu);
			}
			// On an empty stack Pop removes nothing, so this simply pushes the default menu and
			// animates it on.
			TransitionToMenu(defaultMenu.name, TransitionType.Forward, StackOptions.Pop, TransitionOptions.TransitionBoth);
		}
		else
		{
			// With no default, pushes a null entry so later pops have a "no menu" level to return
			// to.
			ShowMenu(string.Empty, StackOptions.Pop);
		}
	}

	/// <summary>
	/// menu must not be null here, unlike the four-parameter UIMenu overload of TransitionToMenu,
	/// which maps null to an empty name.
	/// </summary>
	public void ShowMenu(UIMenu menu, StackOptions stackOption)
	{
		ShowMenu(menu.name, stackOption);
	}

	public void ShowMenu(string menuName, StackOptions  stackOption)
	{
		// BothInstant makes transitionOff and transitionOn both false, so the old menu is
		// deactivated and the new one activated with no animation and a time of 0.
		TransitionToMenu(menuName, defaultTransitionType, stackOption, TransitionOptions.BothInstant);
	}
	
	public float TransitionToMenu(TransitionToMenuParameters parameters)
	{
		return TransitionToMenu(parameters.menuName, parameters.transitionType, parameters.stackOption, parameters.transitionOption);
	}
	
	public float TransitionToMenu(UIMenu menu, TransitionType transitionType, StackOptions stackOption, TransitionOptions transitionOption)
	{
		return TransitionToMenu((menu!=null ? menu.name : string.Empty), transitionType, stackOption, transitionOption);
	}

	public float TransitionToMenu(UIMenu menu, TransitionType transitionType, StackOptions stackOption)
	{
		return TransitionToMenu(menu.name, transitionType, stackOption, TransitionOptions.TransitionBoth);
	}

	public float TransitionToMenu(string menuName, TransitionType transitionType, StackOptions stackOption)
	{
		return TransitionToMenu(menuName, transitionType, stackOption, TransitionOptions.TransitionBoth);
	}

	/// <summary>
	/// Returns the longest of the started transition times, e.g. old menu off 0.3 s, old background
	/// off 0.5 s, new menu on 0.4 s gives 0.5.
	/// </summary>
	public float TransitionToMenu(string menuName, TransitionType transitionType, StackOptions stackOption, TransitionOptions transitionOption)
	{
		// Determine transition options
		bool transitionOff = transitionOption == TransitionOptions.TransitionOffOnly || transitionOption == TransitionOptions.TransitionBoth;
		bool transitionOn = transitionOption == TransitionOptions.TransitionOnOnly || transitionOption == TransitionOptions.TransitionBoth;

		UIMenu currentMenu = null;

		// True means the background must change; it stays true for an unknown name, so the current
		// background is removed and none replaces it.
		bool hasBackground = true;

		// Is the menu name actually a menu
		if (menusDirectory.ContainsKey(menuName))
		{
			currentMenu = menusDirectory[menuName] as UIMenu;
			if(currentMenu.menuBackground == menuBackground || currentMenu.keepCurrentBackground)
			{
				hasBackground = false;
			}
		}

		float transitionTime = 0.0f;

		// Pop last menu from menu stack and transition if there is already a menu on the stack
		if (menuStack.Count > 0)
		{
			UIMenu lastMenu = menuStack[menuStack.Count - 1];

			// A null top entry turns nothing off, and the current background stays even if the new
			// menu needs another.
			if (lastMenu != null)
			{
				if (transitionOff)
				{
					transitionTime = lastMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off);
				}
				else
				{
					lastMenu.Deactivate();
				}
				// Transition background out on new stack being loaded
				if(hasBackground && menuBackground != null)
				{
					if (transitionOff)
					{
						transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
					}
					else
					{
						menuBackground.Deactivate();
					}
					menuBackground = null;
				}
			}
			// Push falls through and leaves the old top underneath the new menu; Pop replaces it
			// and Clear drops the whole stack.
			switch (stackOption)
			{
				case StackOptions.Pop:
					menuStack.RemoveAt(menuStack.Count-1);
				break;
				case StackOptions.Clear:
					menuStack.Clear();
				break;
			}
		}

		// If we clicked on a menu, transition on the menu.
		if (currentMenu != null)
		{
			menuStack.Add(currentMenu);
			currentMenu.Activate(this);

			if (transitionOn)
			{
				transitionTime = Mathf.Max(transitionTime, currentMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
			}
			// Set the background if it already hasn't been set
			if(hasBackground && currentMenu.menuBackground != null)
			{
				menuBackground = currentMenu.menuBackground;
				menuBackground.Activate(this);
				if (transitionOn)
				{
					transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
				}
			}
		}
		else if (menuName ==  string.Empty)
		{
			menuStack.Add(null);
			
		}
		else
		{
			// The old top was still turned off and the stack still popped or cleared, yet nothing
			// is pushed.
			Debug.LogWarning(this.GetType().Name + ".TransitionToMenu(): " + typeof(UIMenu).Name + " " + menuName + " is not contained in " + this.GetType().Name + " " + gameObject.name + ".");
		}			
		
		// Overwrites rather than extends any time left from an earlier transition.
		transitioning = transitionTime;
		return transitionTime;
	}
	
	/// <summary>
	/// Swaps only the background and leaves the stack alone: the name of the current background
	/// returns 0 and does nothing, an unknown name removes the current one and shows none.
	/// </summary>
	public float TransitionMenuBackground(string backgroundName, TransitionType transitionType, TransitionOptions transitionOption)
	{
		float transitionTime = 0;
		// Determine transition options
		bool transitionOff = transitionOption == TransitionOptions.TransitionOffOnly || transitionOption == TransitionOptions.TransitionBoth;
		bool transitionOn = transitionOption == TransitionOptions.TransitionOnOnly || transitionOption == TransitionOptions.TransitionBoth;
		
		UIMenu currentBackground = null;
		
		bool hasBackground = true;
		
		// Is the menu name actually a menu
		if (menusDirectory.ContainsKey(backgroundName))
		{
			currentBackground = menusDirectory[backgroundName] as UIMenu;
			if(currentBackground == menuBackground)
			{
				hasBackground = false;
			}
		}
		

		// Transition background out on new stack being loaded
		if(hasBackground)
		{
			if(menuBackground != null)
			{
				if (transitionOff)
				{
					transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
				}
				else
				{
					menuBackground.Deactivate();
				}
				menuBackground = null;
			}
		}

		if(hasBackground)
		{
			// Set the background if it already hasn't been set
			if(currentBackground != null)
			{
				menuBackground = currentBackground;
				menuBackground.Activate(this);
				if (transitionOn)
				{
					transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
				}
			}
		}
		return transitionTime;
	}

	/// <summary>
	/// Instant pop: the new top is activated, and the background changes only when the new top uses
	/// a different one and does not keep the current one.
	/// </summary>
	public void PopMenu()
	{
		if(menuStack.Count <= 0)
		{
			Debug.LogWarning(this.GetType().Name + ".PopMenu(): Trying to Pop to a menu when the menu stack is empty.");
			return;
		}
		UIMenu lastMenu = menuStack[menuStack.Count - 1];
		if(lastMenu != null)
		{
			lastMenu.Deactivate();
		}

		// Pop the last menu
		menuStack.RemoveAt(menuStack.Count-1);

		lastMenu = menuStack.Count > 0 ? menuStack[menuStack.Count-1] : null;

		// If there is a menu to pushed to.
		if(menuStack.Count > 0 && lastMenu != null)
		{
			lastMenu.Activate(this);
			// Set the background if it already hasn't been set
			if(menuBackground != lastMenu.menuBackground && lastMenu.keepCurrentBackground == false)
			{
				if(menuBackground != null)
				{
					menuBackground.Deactivate();
					menuBackground = null;
				}
				if(lastMenu.menuBackground != null)
				{
					menuBackground = lastMenu.menuBackground;
					menuBackground.Activate(this);
				}
			}
		}
		else if(menuBackground != null)
		{
			menuBackground.Deactivate();
			menuBackground = null;
		}

		// Nothing animates here, so any pending transition time is dropped.
		transitioning = 0.0f;
	}

	public float PopTransitionMenu()
	{
		return PopTransitionMenu(defaultTransitionType);
	}
	
	public float PopTransitionMenu(TransitionType transitionType)
	{
		return PopTransitionMenu(transitionType, 1);
	}

	/// <summary>
	/// Shrinks the stack to its bottom and top entries and pops the top, so the bottom menu comes
	/// back with animation; with one entry or none it does nothing and returns 0.
	/// </summary>
	public float TransitionToBottomMenu(TransitionType transitionType)
	{
		if(menuStack.Count <= 1)
		{
			return 0.0f;
		}

		UIMenu lastMenu = menuStack[menuStack.Count - 1];
		UIMenu firstMenu = menuStack[0];
		menuStack.Clear();
		menuStack.Add(firstMenu);
		menuStack.Add(lastMenu);

		return PopTransitionMenu(transitionType, 1);
	}


	/// <summary>
	/// Only the top entry transitions off; entries below it that are also popped are removed
	/// without Deactivate, e.g. [A, B, C] with popCount 2 animates C off, drops B and animates A
	/// on.
	/// </summary>
	public float PopTransitionMenu(TransitionType transitionType, int popCount)
	{
		if(menuStack.Count <= 0)
		{
			Debug.LogWarning(this.GetType().Name + ".PopMenu(): Trying to Pop to a menu when the menu stack is empty.");
			return 0.0f;
		}

		float transitionTime = 0.0f;

		UIMenu lastMenu = menuStack[menuStack.Count - 1];
		if(lastMenu != null)
		{
			// A null placeholder on top contributes no time.
			transitionTime = lastMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off);
		}
		// Pop the last menu
		while(menuStack.Count > 0 && popCount > 0)
		{
			--popCount;
			menuStack.RemoveAt(menuStack.Count-1);
		}

		lastMenu = menuStack.Count > 0 ? menuStack[menuStack.Count-1] : null;
		// If there is a menu to pushed to.
		if(menuStack.Count > 0 && lastMenu != null)
		{
			lastMenu.Activate(this);
			transitionTime = Mathf.Max(transitionTime, lastMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
			// Set the background if it already hasn't been set
			if(menuBackground != lastMenu.menuBackground && lastMenu.keepCurrentBackground == false)
			{
				if(menuBackground != null)
				{
					// The old background animates off instead of being deactivated, so its time
					// counts too.
					transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
					menuBackground = null;
				}
				if(lastMenu.menuBackground != null)
				{
					menuBackground = lastMenu.menuBackground;
					menuBackground.Activate(this);
					transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
				}
			}
		}
		else if(menuBackground != null)
		{
			transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
			menuBackground = null;
		}
		
		transitioning = transitionTime;
		return transitionTime;
	}

	/** Will pop all the menus off the menu stack 
	 ** If you want to keep the current menu use ClearMenuStack(bool keepCurrentMenu)	   
	 **/
	public void  ClearMenuStack()
	{
		ClearMenuStack(false);
	}

	public void ClearMenuStack(bool keepCurrentMenu)
	{
		if(menuStack.Count <= 0)
		{
			return;
		}

		// Neither branch touches the background or the transition timer; keeping the current menu
		// leaves it on screen as the only entry.
		if(keepCurrentMenu)
		{
			UIMenu currentMenu = menuStack[menuStack.Count - 1];
			menuStack.Clear();
			menuStack.Add(currentMenu);
		}
		else
		{
			UIMenu lastMenu = menuStack[menuStack.Count - 1];
			if(lastMenu != null)
			{
				lastMenu.Deactivate();
			}
			menuStack.Clear();
		}
	}

	/// <summary>
	/// Returns null both for an empty stack and for a null placeholder on top.
	/// </summary>
	public UIMenu GetCurrentMenu()
	{
		if(menuStack.Count <= 0)
		{
			return null;
		}
		return menuStack[menuStack.Count-1];
	}

	// Update is called once per frame
	void Update()
	{
		// The count can end slightly below zero, which Transitioning already treats as finished.
		if(transitioning > 0.0f)
		{
			transitioning -= DeltaRealtime.deltaRealtime;
		}
	}

	/// <summary>
	/// Returns null for names not in the lookup table.
	/// </summary>
	public UIMenu GetMenu(string name)
	{
		if(menusDirectory.ContainsKey(name))
		{
			return menusDirectory[name] as UIMenu;
		}
		return null;
	}
}
