/*
 * Clones a prototype button once per supported locale under the prototype's parent, sets each up
 * with its locale and this picker, then hides the prototype; Hide animates the panel shut and
 * deactivates it.
 */
using System.Collections.Generic;
using QualaTorUnitySDK.GameLocalizationSystem;
using QualaTorUnitySDK.Utils;
using UnityEngine;
using UnityEngine.UI;

public class LanguagePicker : MonoBehaviour
{
    [SerializeField]
    private LanguageButton _prototype;

    private List<GameLocalization.Locale> _locales = new List<GameLocalization.Locale>();

    private List<LanguageButton> _buttons = new List<LanguageButton>();
    void Start()
    {
        GameLocalization.Instance.GetSupportedLocales(_locales);
        // The prototype is shown only while cloning and hidden afterwards, so only the clones
        // remain visible.
        _prototype.gameObject.SetActive(true);
        LanguageButton spawn = null;
        for(int i = 0; i < _locales.Count; i++)
        {
            spawn = Instantiate(_prototype, _prototype.transform.parent);
            spawn.gameObject.SetActive(true);

            spawn.Setup(_locales[i], this);
            _buttons.Add(spawn);
        }
        _prototype.gameObject.SetActive(false);
    }

    public void Hide()
    {
        RawImage image = GetComponent<RawImage>();
        var rect = image.rectTransform;
        var start = rect.anchorMax.y;
        float v = 0;
        // Each step lerps anchorMax.y from its starting value to 0 over 0.25, with x forced to 1;
        // e.g. start 1 at t 0.5 gives 0.5, and the end callback deactivates this object.
        SelneVio.Juice(rect, t => {
            v = Mathf.LerpUnclamped(start, 0, t);
            rect.anchorMax = new Vector2(1, v);
        }, 0.25f, SelneVio.Options.CallbackEnd(o => gameObject.SetActive(false)).TweenCubicIn());
    }
}
