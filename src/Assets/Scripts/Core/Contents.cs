using UnityEngine;

// Content of this build: the demo, whose purchases go through the game's own InAppVendorStub.
public static class Contents {
	public static Content content = Content.Demo;
}
