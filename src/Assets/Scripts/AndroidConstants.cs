/// <summary>
/// Fixed build settings for the full and lite Android editions: bundle identifiers, build and
/// product names, output folder and version strings. It also holds a shared version code and a
/// public key that, unlike the rest, is a mutable static.
/// </summary>
public class AndroidConstants {
	public const string androidBundleIdentifierFull = "com.example.majormayhem";
	public const string androidBundleIdentifierLite = "com.example.majormayhemlite";

	public const string androidFullBuildName = "MajorMayhemFull";
	public const string androidLiteBuildName = "MajorMayhemLite";

	public const string androidFullProductName = "Mayhem";
	public const string androidLiteProductName = "Mayhem Lite";

	public const string androidBuildFolder = "AndroidBuilds";

	public const string androidVersionFull = "1.0.1";
	public const string androidVersionLite = "1.0.1";

	public static string AndroidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
	
	public const int versionCode = 2;
}
