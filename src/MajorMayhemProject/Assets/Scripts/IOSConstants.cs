/// <summary>
/// Holds compile-time string constants for the full and lite iOS builds: the build folder, bundle
/// identifiers, build and product names, version strings and store IDs. Because they are const,
/// code that reads them gets the values at compile time.
/// </summary>
public class IOSConstants
{       
    public const string    iOSBuildFolder            = "iOSBuilds";
    public const string    iOSBundleIdentifierFull   = "com.examplestudio.majormayhem";
    public const string    iOSBundleIdentifierLite   = "com.examplestudio.majormayhemlite";
    public const string    iOSFullBuildName          = "MajorMayhemFull";
    public const string    iOSFullProductName        = "Mayhem";
    public const string    iOSLiteBuildName          = "MajorMayhemLite";
    public const string    iOSLiteProductName        = "Mayhem Lite";
    public const string    iOSVersionFull            = "2.0.1";
    public const string    iOSVersionLite            = "2.0.1";
    public const string    iTunesIDFull              = "<ITUNES_APP_ID_FULL>";
    public const string    iTunesIDLite              = "<ITUNES_APP_ID_LITE>";
}
