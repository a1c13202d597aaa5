using UnityEngine;
using System.Collections.Generic;

// Whether the iPod's own music is playing over the game's. The listeners would be told OniPodPlaybackStateChanged(bool)
// when it starts or stops; there is no iPod here, so it never overrides.
public static class iPodStateManager
{
	public static bool iPodOverriding = false;
	public static List<GameObject> listeners = new List<GameObject>();
}
