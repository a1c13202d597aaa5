using UnityEngine;

// Quality of this build: the PC build's deluxe art.
public static class Qualities {
	public static Quality quality = Quality.Deluxe;
}
