/*
 * Shared enums for build targeting (platform, content edition, quality, debug build), line drawing
 * options, visibility, mission locations, supported aspect ratios and game modes; in the first
 * four, value 0 means All.
 */
using UnityEngine;

public enum Platform {
	All		= 0,
	iOS		= 1,
	Android	= 2,
	MacAppStore = 3,
	Standalone = 4,
	Steam = 5
}

public enum Content {
	All				= 0,
	Full			= 1,
	Lite			= 2,
	Demo			= 3,
	Freemium		= 4,
	GreenLightBundle = 5	
}

public enum Quality {
	All				= 0,
	Mobile			= 1,
	Deluxe			= 2
}

public enum DebugConfig {
	All				= 0,
	Release			= 1,
	Test			= 2
}

public enum Brightness {
	Fog,
	None,
}

public enum LineType {
	Continuous	= 0,
	Discrete	= 1
}

public enum Joins {
	Fill		= 0,
	Weld		= 1,
	None		= 2
}

public enum Visibility {
	Dynamic		= 0,
	Static		= 1,
	Always		= 2,
	None		= 3
}

public enum MissionLocation {
	None = 0,
	Tropics = 1,
	Metropolis = 2,
	Desert = 3
}

//Valid aspect ratios for our game
public enum AspectRatio {
	/// <summary>
	/// Each value joins the ratio's numbers, so 16:9 is 169 and 1024x600 is 1024600; AspectOthers
	/// is 0.
	/// </summary>
	Aspect4by3 = 43,
	Aspect5by4 = 54,
	Aspect16by9 = 169,
	Aspect16by10 = 1610,
	AspectCustom1024x600 = 1024600,
	AspectCustom800x480 = 800480,
	Aspect3by2 = 32,
	AspectOthers = 0
}

public enum GameModes {
	None = 0,
	Story = 1,
	Arcade = 2,
	Precision = 3,
	Survival = 4,
	Timebomb = 5
}
