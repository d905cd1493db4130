/*
 * Version and build-date data held in an asset that is loaded from Resources on first use and then
 * cached in a static field. The static accessors return an empty string when the asset cannot be
 * loaded, and the obsolete methods forward to them.
 */
using UnityEngine;

public class VersionInfo : ScriptableObject {

    public static VersionInfo Instance
    {
        get
        {
            // A failed load leaves this null, so each later access tries the load again.
            if(_instance == null)
            {
                _instance = (VersionInfo)Resources.Load("versionInfo");
            }

            return _instance;
        }
    }

    /// <summary>
    /// The same asset as the "versionInfo" resource name loaded above.
    /// </summary>
    public const string assetPath = "Assets/Resources/versionInfo.asset";
    private static VersionInfo _instance;

    public string bundleVersion = "0.0.0";
    public string buildDate = string.Empty;

    public static string BuildDate
    {
        get
        {
            // Reading Instance performs the load, so _instance is set before it is read on the
            // next line.
            if(Instance == null)
            {
                return string.Empty;
            }

            return _instance.buildDate;
        }
    }

    public static string BundleVersion
    {
        get
        {
            if(Instance == null)
            {
                return string.Empty;
            }
            return _instance.bundleVersion;
        }
    }

    /// <summary>
    /// Depricated, use VersionInfo.BuildDate instead
    /// </summary>
    [System.Obsolete("Depricated, use VersionInfo.BuildDate instead")]
    public static string GetRevisionNumber()
    {
        return BuildDate;
    }

    /// <summary>
    /// Depricated, use VersionInfo.BundleVersion instead
    /// </summary>
    [System.Obsolete("Depricated, use VersionInfo.BundleVersion instead")]
    public static string GetVersionNumber()
    {
        return BundleVersion;
    }

    /// <summary>
    /// Depricated, use VersionInfo.BundleVersion instead
    /// </summary>
    [System.Obsolete("Depricated, use VersionInfo.BundleVersion instead")]
    public static string GetVersionFull()
    {
        // Returns the same value as GetVersionNumber.
        return BundleVersion;
    }
}
