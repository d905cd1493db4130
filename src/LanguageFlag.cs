/*
 * Keeps an Image's sprite equal to the current locale's flag while enabled, updating at once on
 * enable and on each language change.
 */
using QualaTorUnitySDK.GameLocalizationSystem;
using UnityEngine;
using UnityEngine.UI;

public class LanguageFlag : MonoBehaviour
{
    private Image _image;
    
	void OnEnable ()
    {
        _image = GetComponent<Image>();
        // Removing before adding means the handler is never registered twice.
        GameLocalization.onLanguageChanged -= HandleLanguageChanged;
        GameLocalization.onLanguageChanged += HandleLanguageChanged;
        HandleLanguageChanged();
    }

    void OnDisable()
    {
        GameLocalization.onLanguageChanged -= HandleLanguageChanged;
    }

    void HandleLanguageChanged()
    {
        // The sprite is left unchanged while there is no instance or no current locale.
        if(GameLocalization.Instance != null && GameLocalization.Instance.currentLocale != null)
            _image.sprite = GameLocalization.Instance.currentLocale.flag;
    }
}
