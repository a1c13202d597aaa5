using UnityEngine;

// The first scene's UI: the UI camera, the input and UI element managers, the menu manager and its menus. The UI lives
// under the UIManager object, which UIElementManager keeps across level loads.
public static partial class FirstScene
{
	public const int DisabledUILayer = 30;
	public const float TransitionLength = 0.25f;

	static GameObject uiRoot;
	static UIMenuManager menuManager;
	// The editor-wired call that a level's InvokeOnStart fires to bring up the HUD.
	public static Invoker.Listener showHud;

	static void BuildMenus()
	{
		// Names layer 30 before anything uses it. The mask given to disabledUILayer is 1 << 30 =
		// 0x40000000, a single bit for that layer.
		LayerMask.SetLayerName(DisabledUILayer, "DisabledUILayer");
		new GameObject("InputManager", typeof(InputManager)).tag = "InputManager";

		// uiRoot must be set before any Menu or BuildInfoMessage call, because both put their
		// objects under it.
		uiRoot = new GameObject("UIManager");
		uiRoot.tag = "UIManager";
		UIElementManager elements = uiRoot.AddComponent<UIElementManager>();
		Camera uiCamera = Child<Camera>(uiRoot, "UICamera");
		uiCamera.tag = "UICamera";
		uiCamera.orthographic = true;
		uiCamera.transform.position = new Vector3(0f, 0f, -10f);
		elements.uiCameras = new Camera[] { uiCamera };
		elements.disabledUILayer = 1 << DisabledUILayer;

		// menuManager must be set before the first Show, which adds its ShowMenu to this object.
		menuManager = Child<UIMenuManager>(uiRoot, "UIMenuManager");
		elements.uiMenuManager = menuManager;
		PauseGameControl pause = menuManager.gameObject.AddComponent<PauseGameControl>();
		menuManager.gameObject.AddComponent<SlowTimeController>();

		UIMenu title = Menu("TitleMenu");
		UIMenu settings = Menu("SettingsMenu");
		UIMenu hud = Menu("HUD");
		// The HUD a cut-scene switches to (CutSceneHudController): only its pause button.
		UIMenu hudPauseOnly = Menu("HUDPauseOnly");
		UIMenu pauseMenu = Menu("PauseMenu");
		Button(title, "SettingsButton", new Vector3(0f, -2f, 0f), Show("SettingsMenu", UIMenuManager.StackOptions.Push));
		Button(settings, "BackButton", new Vector3(-3f, -3f, 0f), Call(menuManager, "PopTransitionMenu"));
		// Both pause buttons get this one array. Their invokers hold the same listeners array, so
		// changing it changes both.
		Invoker.Listener[] pauseCalls = { Call(pause, "Pause"), Show("PauseMenu", UIMenuManager.StackOptions.Push) };
		Button(hud, "PauseButton", new Vector3(4f, 3f, 0f), pauseCalls);
		Button(hudPauseOnly, "PauseButton", new Vector3(4f, 3f, 0f), pauseCalls);
		Button(pauseMenu, "ResumeButton", new Vector3(0f, 0f, 0f), Call(pause, "Unpause"), Call(menuManager, "PopTransitionMenu"));
		showHud = Show("HUD", UIMenuManager.StackOptions.Clear);
		menuManager.defaultMenu = title;
		// FindMenu searches this array by name and BuildMetaMenus appends to it, so these five
		// must stay in it.
		menuManager.menus = new UIMenu[] { title, settings, hud, hudPauseOnly, pauseMenu };

		BuildInfoMessage();
		new GameObject("UISpawner", typeof(UISpawner));
	}

	// The banner that slides in with a mission name or a pickup's name.
	static void BuildInfoMessage()
	{
		InfoMessage info = Child<InfoMessage>(uiRoot, "InfoMessage");
		info.tag = "InfoMessage";
		Animation animation = info.gameObject.AddComponent<Animation>();
		SlideOnOff slide = info.gameObject.AddComponent<SlideOnOff>();
		// ClampForever keeps the on-clip's last frame after it ends, so the banner stays in place.
		slide.slideOn = Clip(animation, "InfoMessageOn", 0.5f, WrapMode.ClampForever);
		slide.slideOff = Clip(animation, "InfoMessageOff", 0.5f);
		slide.additionalOnTime = 1f;
		// One SlideOnOff serves both fields.
		info.slideOnOff = info.showHideSlideOnOff = slide;
		info.textObject = Text(info.gameObject, "Text");
		info.secondaryTextObject1 = Text(info.gameObject, "SecondaryText1");
		info.secondaryTextObject2 = Text(info.gameObject, "SecondaryText2");
		info.backgroundRenderer = Child<Renderer>(info.gameObject, "Background");
	}

	public static TextMesh Text(GameObject parent, string name)
	{
		TextMesh text = Child<TextMesh>(parent, name);
		text.gameObject.AddComponent<Renderer>();
		return text;
	}

	// A menu with its on and off transitions, forward and back.
	public static UIMenu Menu(string name)
	{
		UIMenu menu = Child<UIMenu>(uiRoot, name);
		Animation animation = menu.gameObject.AddComponent<Animation>();
		// Clips are named after the menu, for example "HUDOn" and "HUDOff", each TransitionLength
		// (0.25 s) long. All three transitions share these two clips.
		AnimationClip on = Clip(animation, name + "On", TransitionLength), off = Clip(animation, name + "Off", TransitionLength);
		menu.transitions = new UIMenu.UIMenuTransition[]
		{
			new UIMenu.UIMenuTransition(UIMenuManager.TransitionType.Forward, new AnimationClip[] { on }, new AnimationClip[] { off }),
			new UIMenu.UIMenuTransition(UIMenuManager.TransitionType.Back, new AnimationClip[] { on }, new AnimationClip[] { off }),
			// The ForwardAlternative transition (the in-game mini goals, the way to base camp and to the store use it), with the
			// menu's forward clips: UIMenu sends OnTransitionOn only for a transition it has.
			new UIMenu.UIMenuTransition(UIMenuManager.TransitionType.ForwardAlternative, new AnimationClip[] { on }, new AnimationClip[] { off })
		};
		menu.analyticsEventDetailString = name;
		return menu;
	}

	// A button of the menu at a place on the UI camera's screen: its UIElement's collider takes the tap, its UIButton fires the calls.
	public static GameObject Button(UIMenu menu, string name, Vector3 position, params Invoker.Listener[] calls)
	{
		return Button(menu.gameObject, name, position, calls);
	}

	public static GameObject Button(GameObject parent, string name, Vector3 position, params Invoker.Listener[] calls)
	{
		UIElement element = Child<UIElement>(parent, name);
		element.transform.localPosition = position;
		BoxCollider box = element.gameObject.AddComponent<BoxCollider>();
		// The tap area is 2 units wide and 1 high around position, in the button's local space.
		box.size = new Vector3(2f, 1f, 1f);
		InvokerComponent pressed = element.gameObject.AddComponent<InvokerComponent>();
		pressed.invoker = new Invoker(name, false);
		pressed.invoker.listeners = calls;
		element.gameObject.AddComponent<UIButton>().onPressed = pressed;
		return element.gameObject;
	}

	// An editor-wired call of a script's method.
	public static Invoker.Listener Call(Component target, string methodName)
	{
		Invoker.Listener call = new Invoker.Listener();
		call.target = target;
		call.methodName = methodName;
		return call;
	}

	// A ShowMenu on the menu manager's object, as the editor wires a button that opens a menu.
	public static Invoker.Listener Show(string menuName, UIMenuManager.StackOptions stackOption)
	{
		// Each call adds a new ShowMenu component, so two Show calls for one menu make two
		// components.
		ShowMenu show = menuManager.gameObject.AddComponent<ShowMenu>();
		show.options.menuName = menuName;
		show.options.stackOption = stackOption;
		return Call(show, "Show");
	}

	// Where a world point shows on the UI camera's screen, for a tap.
	public static Vector3 ScreenPosition(GameObject target)
	{
		// Finds the camera by the tag BuildMenus gives it. Before BuildMenus runs, FindWithTag
		// returns null and this line throws.
		Camera uiCamera = GameObject.FindWithTag("UICamera").camera;
		return uiCamera.WorldToScreenPoint(target.transform.position);
	}
}
