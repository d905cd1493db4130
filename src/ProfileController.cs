using UnityEngine;
using System;
using System.Linq;
using System.Text;
using PelviVio;

/// <summary>
/// Singleton class to store profile settings and profile data from and to disk
/// </summary>
/// <typeparam name="T">Custom ProfileData</typeparam>
/// <typeparam name="P">The type this ProfileController belongs to.</typeparam>
/// <remarks>
/// Example:
/// <code>
/// class[Game] ProfileController<Game, GameProfile>
/// </code>
/// </remarks>
public class ProfileController<P, T> : GlobalObject<P>
    where P : ProfileController<P, T>
    where T : ProfileData, new()
{
    /// <summary>
    /// Public access to the array of profiles.
    /// </summary>
    public static T[] profiles { get { return Instance._profiles; } set { Instance._profiles = value; } }

    /// <summary>
    /// Profile data storage
    /// </summary>
    [SerializeField]
    private T[] _profiles;

    /// <summary>
    /// Current profile settings
    /// </summary>
    private T currentProfile;

    /// <summary>
    /// Maximum number of profiles for this game
    /// </summary>
    public int maxProfiles = 4;

    /// <summary>
    /// Autogenerate a profile if no records exist to create
    /// </summary>
    public bool autoCreateProfiles = true;

    /// <summary>
    /// What profiles should look like to find on platform
    /// </summary>
    public string baseProfileName = "Profile{0:00}";

    /// <summary>
    /// Let's just make a little security from hackers.
    /// </summary>
    public string salt = "Add salt in your overloaded class";

    /// <summary>
    /// Current profile index accessor
    /// </summary>
    public static int CurrentProfileIndex
    {
        get
        {
            // Reads -1 when there is no current profile.
            return (Instance.currentProfile != null) ? Instance.currentProfile.index : -1;
        }

        set
        {
            // Loads the profile, or creates it if missing. An out-of-range index yields null and
            // leaves the current profile unchanged.
            var tempProfile = GetProfile(value, true);

            if (tempProfile != null)
            {
                Instance.currentProfile = tempProfile;
            }
        }
    }

    /// <summary>
    /// This helps us to get around strict null exceptions inside event handlers.
    /// </summary>
    public static bool HasCurrentProfile
    {
        // Unlike CurrentProfile, this never creates a profile and tolerates a missing Instance.
        get
        {
            return Instance != null && Instance.currentProfile != null;
        }
    }

    public static T CurrentProfile
    {
        get
        {
            // On first access with auto-create on, this loads or creates slot 0.
            if (Instance.currentProfile == null &&
                Instance.autoCreateProfiles == true)
            {
                Instance.currentProfile = GetProfile(0, true);
            }
            return Instance.currentProfile;
        }

        protected set
        {
            // Saves the outgoing profile before the swap. Reading CurrentProfile can itself create
            // slot 0 first.
            if (CurrentProfile != null)
            {
                SaveCurrentProfile();
            }
            Instance.currentProfile = value;
        }
    }

    /// <summary>
    /// Get profile name not relative to platform
    /// </summary>
    public static string ProfileName(int index)
    {
        return string.Format(Instance.baseProfileName, index);
    }

    /// <summary>
    /// Get Profile Name relative to the platform
    /// </summary>
    public static string ProfileFilename(int index)
    {
        // "Profile{0:00}" with index 3 gives "Profile03.prf". Storage uses ProfileName without the
        // extension.
        return string.Format(Instance.baseProfileName, index) + ".prf";
    }

    public static T GetProfile(int profileIndex, bool createIfMissing = false)
    {
        // The cached copy wins. Only an empty slot triggers a read from preferences.
        if (profiles != null && profileIndex >= 0 && profiles.Length > profileIndex && profiles[profileIndex] != null)
        {
            return profiles[profileIndex];
        }

        var profile = LoadProfile(profileIndex);

        if (profile == null && createIfMissing)
        {
            // Creates and saves a new profile, then reloads it so that it passes the same hash
            // check and parse path as any stored profile.
            profile = CreateProfile(profileIndex);
            return LoadProfile(profileIndex);
        }

        return profile;
    }

    /// <summary>
    /// Allocates maxProfiles slots on first use. An index outside that range throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static void Add(int profileIndex, T profile)
    {
        if (profiles == null || profiles.Length == 0)
        {
            profiles = new T[Instance.maxProfiles];
        }

        if (profiles[profileIndex] != null)
        {
            profiles[profileIndex] = profile;
        }
        else
        {
            profiles[profileIndex] = profile;
        }
    }

    public static T CreateProfile(int profileIndex)
    {
        if (profileIndex < 0 || profileIndex >= Instance.maxProfiles)
        {
            return null;
        }

        Debug.Log(string.Format("Creating profile {0} ...", profileIndex));

        T newProfile = new T();

        newProfile.Initialize(profileIndex);

        SaveProfile(newProfile);

        Add(profileIndex, newProfile);

        return newProfile;
    }
    public static T LoadProfile(int profileIndex)
    {
        if (profileIndex < 0 || profileIndex >= Instance.maxProfiles)
        {
            Debug.LogWarning(string.Format("Profile Index out of range, {0}.", profileIndex));
            return null;
        }

        string stringData = string.Empty;

        if (PlayerPrefs.HasKey(ProfileName(profileIndex)))
        {
            Debug.Log(string.Format("Loading profile {0} from Local...", profileIndex));
            stringData = PlayerPrefs.GetString(ProfileName(profileIndex));
        }
        else
        {
            return null;
        }

        // Stored as "<hex hash>.<json>". Dots inside the JSON were escaped on save, so a valid
        // record splits into exactly two parts.
        var splits = stringData.Split('.');
        // The hash is checked against the escaped text, the same text it was computed from on
        // save.
        if (splits.Length != 2 || splits[0] != CalculateMD5Hash(splits[1], Instance.salt))
        {
            // this profile has been tampered with - what a jerk, totally invalidate and cheater must be punished.
            Debug.LogWarning(string.Format("Profile [{0}] has been tampered with, not going to load.\n{1}", ProfileName(profileIndex), stringData));
            return null;
        }

        // The escaping is undone only after the hash check passes.
        stringData = splits[1].Replace("&fullstop;", ".");

        JsonElement element = Json.DeserializeToElement(stringData);

        JsonObject jsonObj = null;

        if (element.IsJsonObject)
        {
            jsonObj = element.AsJsonObject();
        }
        else
        {
            Debug.LogWarning(string.Format("Profile {0} is not a json object: {1}", profileIndex, stringData));
            return null;
        }

        T profileData = new T();

        profileData.Initialize(profileIndex);

        profileData.FromJsonObject(jsonObj);

        Add(profileIndex, profileData);

        return profileData;

    }

    public static T DeleteProfile(T profileData)
    {
        if (profileData == null)
        {
            return profileData;
        }

        int index = profileData.index;
        PlayerPrefs.DeleteKey(ProfileName(index));

        profileData.Initialize(index);

        return profileData;
    }

    public static void SaveProfile(T profileData)
    {
        if (profileData == null)
        {
            Debug.LogWarning("Profile data is null");
            return;
        }

        JsonObject obj = profileData.ToJsonObject();

        if (obj == null)
        {
            Debug.LogWarning("JSON is invalid");
            return;
        }

        string stringData = obj.ToString();
        // Escapes dots so that the one separator dot stays unique. This must mirror the unescape
        // done on load.
        stringData = stringData.Replace(".", "&fullstop;");

        stringData = string.Format("{0}.{1}", CalculateMD5Hash(stringData, Instance.salt), stringData);

        PlayerPrefs.SetString(ProfileName(profileData.index), stringData);
    }

    public static void SaveCurrentProfile()
    {
        SaveProfile(CurrentProfile);
    }

    /// <summary>
    /// Create simple md5 string
    /// </summary>
    public static string CalculateMD5Hash(string input, string salt = "")
    {
        // step 1, calculate MD5 hash from input
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        // Encoding is ASCII, so non-ASCII characters become '?' before hashing; texts differing
        // only in those characters hash alike.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input + salt);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "X2" writes uppercase hex, giving 32 characters for the 16-byte hash.
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    private void OnEnable()
    {

    }

    private void OnDestroy()
    {

    }

    private void OnDisable()
    {
        // Saves on disable. Through CurrentProfile, this can create slot 0 if auto-create is on.
        ProfileController<P, T>.SaveCurrentProfile();
    }



    private static bool steamSave = true;
}
