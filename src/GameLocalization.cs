/*
 * Holds the active language's strings in a ScriptableObject loaded from Resources and answers
 * id-to-text lookups for the rest of the game. A language is a JSON file read into a Locale, first
 * from a loose file under the data folder and otherwise from a Resources text asset. A locale can
 * name another one in its extends field; that locale's strings are loaded first and then overlaid.
 * Loading the asset runs OnEnable, which records the instance and loads the code saved in
 * PlayerPrefs, and each successful load fires onLanguageChanged. Lookups that find no strings
 * loaded fall back to the default code before searching.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.IO;
using System.Collections.Generic;

public class GameLocalization : ScriptableObject
{
    //--------------------------------------------------------------
    // Subclasses (Serializable types)
    //--------------------------------------------------------------
    
    // Individual string data
    [Serializable]
    public class LanguageString
    {
        /// <summary>
        /// Key that lookups search for. TryGetString returns the first entry whose id matches.
        /// </summary>
        public string           id;
        /// <summary>
        /// Text that TextFromId returns after square brackets become angle brackets.
        /// </summary>
        public string           text;
        public float            fontSize;

        public List<string>     strings;

        /// <summary>
        /// GetLanguageString uses this to build an empty placeholder entry, and the strings list is
        /// left unset.
        /// </summary>
        public LanguageString(string newId, string newText, float newSize)
        {
            id = newId;
            fontSize = newSize;
            text = newText;
        }
    }

    // Locale specific data
    [Serializable]
    public class Locale
    {
        public string               fullname;
        /// <summary>
        /// Code of a base locale. Load reads that locale's file and lays this locale's strings over
        /// it.
        /// </summary>
        public string               extends;
        /// <summary>
        /// GetSupportedLocales treats two locales with the same code as one language.
        /// </summary>
        public string               code;

        public string               font;
        public float                fontSize;
        public Sprite               flag;

        public List<LanguageString> strings;

        List<string>                dependancyList;

        public Locale()
        {
            strings = new List<LanguageString>();
        }

        /// <summary>
        /// Builds the locale from JSON text through Load, including any chain of base locales.
        /// </summary>
        public Locale(string jsonText)
        {
            Load(jsonText);
        }

        public bool TryGetString(string id, out LanguageString languageString)
        {
            // Linear search by id. When ids repeat, the first matching entry wins.
            languageString = strings.Find((LanguageString s) => { return s.id == id; });
            return languageString != null;
        }

        public bool TryGetString(string id, out string text)
        {
            LanguageString languageString = strings.Find((LanguageString s) => { return s.id == id; });

            // On a miss the out text is an empty string, so callers never receive null for a
            // missing id.
            if (languageString != null)
                text = languageString.text;
            else
                text = string.Empty;

            return languageString != null;
        }

        public void Load(string jsonText, List<string> dependencies = null)
        {
            // JsonUtility overwrites this object's serialized fields with the JSON's values before
            // the base chain is resolved.
            JsonUtility.FromJsonOverwrite(jsonText, this);

            // dependencies carries the codes already on the current chain across the recursive
            // calls, so that a cycle stops.
            if (dependencies == null)
                dependencies = new List<string>();

            // Traced cycle: A extends B and B extends A. Loading A adds A and loads B. B's extends
            // is A, which is already listed, so B loads alone and the recursion ends.
            if (!string.IsNullOrEmpty(extends) && !dependencies.Contains(extends))
            {
                dependencies.Add(code);

                // A separate copy of the derived locale is parsed before the recursive load,
                // because that load overwrites this object's fields with the base locale's values.
                Locale extendLocale = JsonUtility.FromJson<Locale>(jsonText);
                // The base may itself extend another locale, and the same list passes down the
                // chain.
                Load(GetLanguageFile(extends), dependencies);

                // Derived strings now override base ones. Example: base {HELLO, BYE} and derived
                // {BYE', YES} give HELLO, BYE with the derived text, then YES.
                Join(extendLocale);
                // The base's load overwrote the name, code, font and size; the derived language keeps its own.
                fullname = extendLocale.fullname;
                code = extendLocale.code;
                font = extendLocale.font;
                fontSize = extendLocale.fontSize;
            }
        }

        /// <summary>
        /// Merges another locale's strings into this one. For a shared id the text and its list of
        /// strings are replaced, and the existing font size stays. Ids found only in the other
        /// locale are appended.
        /// </summary>
        public void Join(Locale join)
        {
            // Copying lets matched entries be removed without changing the other locale's list.
            // Each of its entries is used at most once, and whatever remains after the loop is
            // exactly the set of new ids.
            List<LanguageString> langStrings = new List<LanguageString>(join.strings);
            for (int i = 0; i < strings.Count; i++)
            {
                foreach (LanguageString langString in langStrings)
                {
                    if (strings[i].id == langString.id)
                    {
                        strings[i].text = langString.text;
                        strings[i].strings = langString.strings;
                        // The break right after the removal ends the enumeration, so the list is
                        // not enumerated again after it changes.
                        langStrings.Remove(langString);
                        break;
                    }
                }
            }

            strings.AddRange(langStrings);
        }

        public override bool Equals(object obj)
        {
            // Two locales compare equal by their code alone.
            return ((Locale)obj).code == this.code;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    //--------------------------------------------------------------
    // Const
    //--------------------------------------------------------------

    public const string LanguagePrefKey     = "Language";
    /// <summary>
    /// Fallback code used on first run, when files are missing, and for lookups made before any
    /// strings are loaded.
    /// </summary>
    public const string DefaultLanguageCode = "en-GB";

    /// <summary>
    /// ChangeLanguageCode sets this to the requested code whether or not its file loaded.
    /// </summary>
    public string       currentLanguage = DefaultLanguageCode;

    //--------------------------------------------------------------
    // Static
    //--------------------------------------------------------------
    static GameLocalization instance;
    /// <summary>
    /// Saved choice written by SetLanguage. It reads en-GB until a choice is saved.
    /// </summary>
    public static string    LocaleCode  { get { return PlayerPrefs.GetString(LanguagePrefKey, DefaultLanguageCode); } }
    /// <summary>
    /// True once any non-empty code is saved under the same "Language" key.
    /// </summary>
    public static bool      HasLocaleCode { get { return !string.IsNullOrEmpty(PlayerPrefs.GetString("Language", string.Empty)); } }

    /// <summary>
    /// Lazily loads the asset named GameLocalization from Resources. Loading it runs OnEnable,
    /// which also assigns instance. The result is null if no such asset exists.
    /// </summary>
    public static GameLocalization Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.Load<GameLocalization>("GameLocalization");

            return instance;
        }
    }

    public static string[] requests;

    //--------------------------------------------------------------
    // Members
    //--------------------------------------------------------------

    public Locale            currentLocale;
    /// <summary>
    /// Raised after every successful LoadLanguageFromCode, including the default fallback load.
    /// </summary>
    public static UnityAction onLanguageChanged;

    //--------------------------------------------------------------
    // Static Interface
    //--------------------------------------------------------------
    public static bool HasValue(string textValue)
    {
        // Looks for an exact match against the full text of each entry in the loaded locale.
        foreach (LanguageString s in instance.currentLocale.strings)
        {
            if (s.text == textValue)
                return true;
        }

        return false;
    }

    public static bool LocalizationAvailable()
    {
        // The languagePicker scene must be in the build before any locale is counted.
        if(!Application.CanStreamedLevelBeLoaded("languagePicker"))
        {
            Debug.Log("i18n: No Lanuage Picker");
            return false;
        }

        List<Locale> locales = new List<Locale>();
        // One locale from loose files or Resources is enough to return true.
        if (Instance.GetSupportedLocales(locales))
            return true;
        
        Debug.LogWarning("i18n: Not enough supported locales: " + locales.Count);

        return false;
    }

    public static string GetString(Text text, string stringId)
    {
        // Writes the localized text into the UI Text and also returns it.
        return text.text = GetString(stringId);
    }

    public static string GetString(Text text, string stringId, params object[] parameters)
    {
        string ret;

        // Two or more arguments go to the array overload of string.Format, while a single argument
        // is passed on its own. Example: "{0} of {1}" with 3 and 5 gives "3 of 5".
        if (parameters.Length > 1)
        {
            ret = string.Format(GetString(stringId), parameters);
            text.text = ret;
            return ret;
        }

        if (parameters.Length > 0)
        {
            ret = string.Format(GetString(stringId), parameters[0]);
            text.text = ret;
            return ret;
        }

        // With no arguments the text is not formatted, so any braces in it stay as written.
        ret = GetString(stringId);
        text.text = ret;
        return ret;
    }

    public static string GetString(TextMesh textMesh, string stringId)
    {
        return textMesh.text = GetString(stringId);
    }

    public static string GetString(string stringId)
    {
        // A missing instance yields a visible marker text instead of an exception.
        if (Instance != null)
        {
            return Instance.TextFromId(stringId);
        }
        else
        {
            return "! No localization object found !";
        }
    }

    public static LanguageString GetLanguageString(string stringId)
    {
        // The instance returns null for a missing id. The placeholder entry is returned only when
        // no instance exists.
        if (Instance != null)
        {
            return Instance.LanguageStringFromId(stringId);
        }
        else
        {
            return new LanguageString(stringId, string.Empty, 0.0f);
        }
    }

    public static string GetStringId(string text)
    {
        return Instance.IdFromText(text);
    }
    
	/// <summary>
	/// Re-reads the text of every LocalizedTextMesh found in the loaded scenes.
	/// </summary>
	public static void UpdateStrings ()
    {
        LocalizedTextMesh[] stringMeshes = (LocalizedTextMesh[])FindObjectsOfType(typeof(LocalizedTextMesh));

        foreach (LocalizedTextMesh textMesh in stringMeshes)
        {
            textMesh.UpdateText();
        }
    }

    //--------------------------------------------------------------
    // Non-Static Interface
    //--------------------------------------------------------------
    public string IdFromText(string text)
    {
        // Unset strings mean nothing has been loaded yet, so the default language is loaded first.
        if (currentLocale.strings == null)
            LoadLanguageFromCode(DefaultLanguageCode);

        if (!string.IsNullOrEmpty(text))
        {
            string ret = string.Empty;

            // There is no break, so when several entries share the text, the id of the last one is
            // returned. The result is an empty string when none match.
            foreach (LanguageString s in currentLocale.strings)
            {
                if (s.text == text)
                {
                    ret = s.id;
                }
            }

            return ret;
        }
        else
        {
            return string.Empty;
        }
    }
    
    public LanguageString LanguageStringFromId(string stringId)
    {
        if (currentLocale.strings == null)
            LoadLanguageFromCode(DefaultLanguageCode);

        LanguageString languageString;

        // Empty ids are rejected before the search, and a miss returns null.
        if(!string.IsNullOrEmpty(stringId) && currentLocale.TryGetString(stringId, out languageString))
        {
            return languageString;
        }

        return null;
    }

    public string TextFromId(string stringId)
    {
        if (currentLocale.strings == null)
            LoadLanguageFromCode(DefaultLanguageCode);

        string text;

        if (!string.IsNullOrEmpty(stringId) && currentLocale.TryGetString(stringId, out text))
        {
            if(text == null)
            {
                Debug.LogFormat("{0} not found", stringId);
            }
            
            // Square brackets become angle brackets, so "[b]Go[/b]" yields "<b>Go</b>" as a
            // rich-text tag.
            return text.Replace("[", "<").Replace("]", ">");
        }

        // Missing or empty ids come back unchanged, so absent strings show on screen as their ids.
        return stringId;
    }

    /// <summary>
    /// Lengthens a string with dashes equal to 30 percent of its length, rounded up. Example:
    /// "Hello" has 5 characters and ceil(1.5) = 2, giving "Hello--". Multi-line text first gets a
    /// trailing newline, so "ab\ncd" gives "ab\ncd\n--".
    /// </summary>
    public string ThirtyPercent(string textString)
    {
        string retString = textString;
        int addCharacterCount = Mathf.CeilToInt((retString.Length) * 0.3f);

        if (retString.Contains("\n"))
            retString += "\n";

        for (int i = 0; i < addCharacterCount; i++)
        {
            retString += "-";
        }
        return retString;
    }

    void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Makes this the shared instance and loads the saved language, or en-GB if none is saved.
    /// </summary>
    public void Initialize()
    {
        instance = this;
        LoadLanguageFromCode(PlayerPrefs.GetString(LanguagePrefKey, DefaultLanguageCode));
    }

    /// <summary>
    /// Fills locales with every loose JSON file in the data folder's languages directory and its
    /// subfolders. It then adds each Resources language whose code is not already present, so a
    /// loose file wins over a built-in one with the same code. Returns true when the list is not
    /// empty.
    /// </summary>
    public bool GetSupportedLocales(List<Locale> locales)
    {
        Locale locale = null;
        locales.Clear();

        if (Directory.Exists(Application.dataPath + "/languages/"))
        {
            string[] localeFiles = Directory.GetFiles(Application.dataPath + "/languages/", "*.json", SearchOption.AllDirectories);
            for(int i = 0; i < localeFiles.Length; i++)
            {
                locales.Add(LoadLanguageFromJson(File.ReadAllText(localeFiles[i])));
            }
        }
        
        List<UnityEngine.Object>    languages = new List<UnityEngine.Object>(Resources.LoadAll("languages"));
        // On mobile only assets whose name contains "_mob" are kept; other platforms keep only the
        // rest.
        if (GameController.IsMobile)
        {
            languages.RemoveAll((UnityEngine.Object l) => { return !l.name.Contains("_mob"); });
        }
        else
        {
            languages.RemoveAll((UnityEngine.Object l) => { return l.name.Contains("_mob"); });
        }
        
        for (int i = 0; i < languages.Count; i++)
        {
            // Every remaining Resources object under languages is read as a TextAsset.
            locale = LoadLanguageFromJson(((TextAsset)languages[i]).text);

            if (locales != null)
            {
                bool contains = false;

                foreach (Locale l in locales)
                {
                    if (l == null || locale == null)
                        continue;

                    // Duplicates are detected by code. A null locale is never matched, so it is
                    // added.
                    if (l == locale || l.code == locale.code)
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    locales.Add(locale);
                }
            }
        }

        return locales.Count > 0;
    }

    void LanguageDump()
    {
        foreach (LanguageString str in currentLocale.strings)
        {
            Debug.Log(string.Format("{0}, {1}\n", str.id, str.text));
        }
    }

    /// <summary>
    /// Looks for a loose file at dataPath/languages/&lt;code&gt;.json first, then the Resources
    /// text asset languages/&lt;code&gt;. Returns an empty string when neither exists.
    /// </summary>
    public static string GetLanguageFile(string languageCode)
    {
        string text = string.Empty;
        string path = string.Format("{0}/languages/{1}.json", Application.dataPath, languageCode);

        if (File.Exists(path))
        {
            StreamReader reader = new StreamReader(path);
            text = reader.ReadToEnd();
            reader.Close();
        }
        else
        {
            TextAsset look = (TextAsset)Resources.Load(string.Format("languages/{0}", languageCode));
            if (look != null)
            {
                text = look.text;
            }
        }

        return text;
    }

    public void SetLanguage(string code)
    {
        // The code is saved to PlayerPrefs only when its file was found, so an unknown code is not
        // stored.
        if (LoadLanguageFromCode(code))
        {
            PlayerPrefs.SetString(LanguagePrefKey, code);
        }
    }

    public bool LoadLanguageFromCode(string code)
    {
		// Mobile first tries a "_mob" variant: "fr-FR" looks for "fr-FR_mob" and then plain
		// "fr-FR".
		string localeCode = code + (GameController.IsMobile? "_mob" : string.Empty);
		string languageFile = GetLanguageFile(localeCode);

		if (string.IsNullOrEmpty(languageFile)) 
		{
			//attempt to load a generic locale
			localeCode = code;
			languageFile = GetLanguageFile(localeCode);
		}

		Debug.LogFormat("Attempting to Load {0}...", localeCode);
		if (!string.IsNullOrEmpty(languageFile))
		{
			currentLocale = LoadLanguageFromJson(languageFile);

			if (onLanguageChanged != null)
				onLanguageChanged();

			return true;
		}
		else
		{
			// When nothing was found, en-GB is loaded instead but the method still returns false.
			// This comparison stops the recursion when en-GB itself is missing.
			if (localeCode != DefaultLanguageCode)
				LoadLanguageFromCode(DefaultLanguageCode);

			return false;
		}
    }

    public static float ToFloat(string floatString, float fallback)
    {
        // Null gives the fallback. Any other text goes to float.Parse, which throws on text that
        // is not a number.
        if (floatString == null)
            return fallback;
        return float.Parse(floatString);
    }

    //------------------------------------------
    // LoadLanguageFromJson
    //
    // This initialises a language locale from
    // a language textfile.
    //------------------------------------------
    public Locale LoadLanguageFromJson(string jsonText)
    {
        return new Locale(jsonText);
    }

    //------------------------------------------
    // ChangeLanguageCode
    //
    // This changes the current language locale
    // to that of the provided language code.
    //------------------------------------------
    public void ChangeLanguageCode(string code)
    {
        // Unlike SetLanguage, this does not save the code to PlayerPrefs. currentLanguage takes
        // the requested code even when the default was loaded instead.
        LoadLanguageFromCode(code);

        currentLanguage = code;

        LocalizedTextMesh.UpdateTextLanugage();
    }
}
