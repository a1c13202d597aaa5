/// <summary>
/// Holds fixed version strings and a Greenlight page address as compile-time constants.
/// </summary>
public class SteamConstants
{
	public const string steamVersion = "1.0.0";
	public const string steamGreenlightVersion = "1.0.0";

	public const string greenlightSteamURL = @"http://steamcommunity.com/sharedfiles/filedetails/?id=92569681";
}
