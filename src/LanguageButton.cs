/*
 * One entry in the language list: LanguagePicker calls Setup to store a locale and itself and to
 * show the locale's full name; a pointer click then sets that locale's code as the language and
 * hides the picker, so Setup must run first.
 */
using QualaTorUnitySDK.GameLocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Text _languageName;

    private GameLocalization.Locale _locale;

    private LanguagePicker _picker;

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log(name);
        Debug.Log(_locale);
        Debug.Log(GameLocalization.Instance);
        GameLocalization.Instance.SetLanguage(_locale.code);
        _picker.Hide();
    }

    public void Setup(GameLocalization.Locale locale, LanguagePicker picker)
    {
        _locale = locale;
        _picker = picker;

        _languageName.text = locale.fullname;
        Button button = GetComponent<Button>();
    }
}
