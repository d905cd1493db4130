/*
 * Applies a configured font to every Text under this object, inactive ones included, on start, on
 * editor validation, and on each GameLocalization language change; it unsubscribes when destroyed.
 */
using System.Collections.Generic;
using QualaTorUnitySDK.GameLocalizationSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class I18nController : MonoBehaviour
{
    [SerializeField]
    private Font _font;
    
    [SerializeField]
    private int _blah;
    // Use this for initialization
    void Start ()
    {
        UpdateLanguage();
        GameLocalization.onLanguageChanged += UpdateLanguage;
    }

    void OnDestroy()
    {
        GameLocalization.onLanguageChanged -= UpdateLanguage;
    }

    private List<Text> _texts;
    void UpdateLanguage()
    {
        // Texts are gathered only while the cache is empty, so ones added later are missed until
        // all cached entries are gone.
        if (_texts == null || _texts.Count == 0)
        {
            _texts = new List<Text>();
            GetComponentsInChildren<Text>(true, _texts);
        }
        // Destroyed Texts compare equal to null in Unity and are dropped here.
        _texts.RemoveAll(t => t == null);

        //Faz o replace da fonte
        if (_font != null)
        {
            for (int i = 0; i < _texts.Count; i++)
            {
                // Texts tagged Invariant keep their own font.
                if (_texts[i].CompareTag("Invariant"))
                    continue;
                _texts[i].font = _font;
            }
        }

        if(!Application.isPlaying)
        {
            List<Font> fonts = new List<Font>();
            for(int i = 0; i < _texts.Count; i++)
            {                
                // In edit mode, Texts with no font or an Arial font are logged with the Text as
                // the context object.
                if(_texts[i].font == null || _texts[i].font.name.Contains("Arial"))
                {
                    Debug.LogFormat(_texts[i],"{0} '{1}'", _texts[i].name, _texts[i].font);
                }

                if(!fonts.Contains(_texts[i].font))
                    fonts.Add(_texts[i].font);
            }
        }
    }
    void OnValidate()
    {
        UpdateLanguage();
    }
}
