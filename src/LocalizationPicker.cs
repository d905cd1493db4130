/*
 * Shows the current language as a flag and a name, and selects the entry matching the language the
 * localization data has loaded. Setting Current to a non-negative index loads that language and
 * refreshes fonts, strings and the flag. Accept saves the chosen code under the "Language"
 * preference and loads the scene named by level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LocalizationPicker : MonoBehaviour
{
    public GameLocalization localizationData;

    public Renderer flag;
    public TextMesh languageLabel;

    public Collider left;
    public Collider right;

    private bool mouseDownL = false;
    private bool mouseDownR = false;

    public string level;

    private List<GameLocalization.Locale> _locales = new List<GameLocalization.Locale>();
    private int _current = 0;

    public int Current
    {
        get
        {
            return _current;
        }
        set
        {
            // An unchanged value returns early, so reselecting the same entry does not reload the
            // language; negative values are stored without loading anything.
            if (_current == value)
                return;
            _current = value;
            if (value >= 0)
            {
                GameLocalization.Instance.LoadLanguageFromCode(Locale.code);
                LocalizedFontSwitcher.UpdateAllFonts();
                GameLocalization.UpdateStrings();

                flag.material.mainTexture = Locale.flag.texture;
            }
        }
    }

    public GameLocalization.Locale Locale
    {
        get
        {
            if (_locales == null)
                return null;
            return _locales[_current];
        }
    }

    public Color colDefault = Color.white;
    public Color colHighlight = Color.grey;

    void Accept()
    {
        // PlayerPrefs.Save writes the choice out now rather than when the application quits.
        PlayerPrefs.SetString("Language", Locale.code);
        PlayerPrefs.Save();

        SceneManager.LoadScene(level);
    }

    void Start()
    {
        localizationData.GetSupportedLocales(_locales);
        // Setting -1 first makes the index found below differ from the stored one, so it triggers
        // a full load even when the match is at index 0.
        Current = -1;

        // Selects the language the localization loaded: the saved one, or "en-GB" when none is saved
        // or the saved one has no table.
        string lang = localizationData.currentLocale.code;

        for (int i = 0; i < _locales.Count; i++)
        {
            if (lang == _locales[i].code)
            {
                Current = i;
                break;
            }
        }

        UpdateLabel();
    }

    void UpdateLabel()
    {
        languageLabel.text = string.Format("{0}", Locale.fullname);
    }
}
