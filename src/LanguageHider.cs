/*
 * On enable, shows the listed objects only when GetSupportedLocales returns true and yields more
 * than one locale, and hides them otherwise.
 */
using System.Collections.Generic;
using QualaTorUnitySDK.GameLocalizationSystem;
using UnityEngine;

public class LanguageHider : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _hideObjects;

    void OnEnable()
    {
        List<GameLocalization.Locale> locales = new List<GameLocalization.Locale>();
        bool show = GameLocalization.Instance.GetSupportedLocales(locales);
        show = show && locales.Count > 1;
        
        foreach(GameObject obj in _hideObjects)
        {
            obj.SetActive(show);
        }
    }
}
