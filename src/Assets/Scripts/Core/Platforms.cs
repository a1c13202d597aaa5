using UnityEngine;

// Platform of this build: the PC build.
public static class Platforms {
	public static Platform platform = Platform.Standalone;
}
