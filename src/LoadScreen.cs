/*
 * Runs the loading screen. It starts loading the "mainLevel" scene in the background with
 * activation held back, and first shows a language picker if no locale is chosen. It then moves a
 * progress marker and loading tips until the bar is full, fades out and lets the scene activate.
 * Start is a coroutine that drives the whole sequence, and UpdateProgress maps a 0 to 1 progress
 * value to the marker's anchor and a tip index. On non-mobile platforms Awake also sets a custom
 * cursor and forces the fade-in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

using UnityEngine.Serialization;

public class LoadScreen : MonoBehaviour
{
    [SerializeField]
    protected ObjectRegistry _objectRegistry;

    [FormerlySerializedAs("wisp"), SerializeField] protected Wisp _wisp;
    [FormerlySerializedAs("anchor"), SerializeField] protected RectTransform _anchor;
    [FormerlySerializedAs("title"), SerializeField] protected Text _title;

    [FormerlySerializedAs("startPosition"), SerializeField] protected Vector3 _startPosition;
    [FormerlySerializedAs("endPosition"), SerializeField] protected Vector3 _endPosition;

    [FormerlySerializedAs("wispCamera"), SerializeField] protected Camera _wispCamera;

    [FormerlySerializedAs("loadTime"), SerializeField] protected float _loadTime;

    [FormerlySerializedAs("titleTime"), SerializeField] protected float _titleTime = 1.67f;
    [FormerlySerializedAs("showTitles"), SerializeField] protected float _showTitles = 5f;

    [FormerlySerializedAs("cursor"), SerializeField] protected Texture2D _cursor;

    [FormerlySerializedAs("holdLoad"), SerializeField] protected bool _holdLoad;

    [SerializeField]
    protected bool _fadeIn;

    [SerializeField]
    private LanguagePicker _languagePicker;

    [SerializeField]
    protected Animator _splashScreens;

    void Awake()
    {
        if (!Application.isMobilePlatform)
        {
            // Hotspot (16, 4) is the click point inside the cursor texture, in pixels from its
            // top-left corner.
            Cursor.SetCursor(_cursor, new Vector2(16, 4), CursorMode.Auto);
            _fadeIn = true;
        }
        // Places the marker at the start before the first frame; tips are not updated because
        // titles is still null here.
        UpdateProgress(0f, false);
    }

    List<string> titles;

    private float _target;

    IEnumerator Start()
    {
        _title.text = string.Empty;
        _languagePicker.gameObject.SetActive(false);

        if (_fadeIn)
        {
            CameraFade.BlockCamera(_wispCamera, Color.black);
        }

        _wisp.xDivergance = 0.5f;
        _wisp.yDivergance = 0.5f;
        _wisp.zDivergance = 0.5f;
        _wisp.inert = true;


        yield return null;

        _target = 0f;
        UpdateProgress(_target, false);

        AsyncOperation load = SceneManager.LoadSceneAsync("mainLevel");
        // With activation off, the load's progress stops at 0.9 and the scene only switches in
        // once this flag is set at the end.
        load.allowSceneActivation = false;

        _splashScreens.gameObject.SetActive(false);

        if (_fadeIn)
        {
            yield return CameraFade.FadeCameraIn(_wispCamera, Color.black);
        }

        if (!GameLocalization.HasLocaleCode)
        {
            _languagePicker.gameObject.SetActive(true);
            _wisp.gameObject.SetActive(false);
            // Polls each frame until the picker object is deactivated, keeping the wisp hidden
            // meanwhile.
            while(_languagePicker.gameObject.activeSelf)
            {
                yield return null;
            }
            _wisp.gameObject.SetActive(true);
        }
        else
        {
            _languagePicker.gameObject.SetActive(false);
        }

        titles = new List<string>(GameLocalization.GetLanguageString("LOADING_STRINGS").strings);

        for (int i = 0; i < titles.Count; i++)
        {
            titles[i] = titles[i].Trim();
        }

        // Tips that held only whitespace are empty after trimming and are dropped here.
        titles.RemoveAll(string.IsNullOrEmpty);

        // Each tip is given one random key, so the tips are shuffled.
        titles = titles.OrderBy(x => Random.value).ToList();

        RectTransform rect = _title.rectTransform;

        // Tweens the title's pivot y from 1 toward 0 over half a second with a back-in ease, then
        // deactivates the picker. LerpUnclamped lets the eased value overshoot past 0.
        SelneVio.Juice((object)_languagePicker,
            t => rect.pivot = new Vector2(0, Mathf.LerpUnclamped(1, 0, t)),
            0.5f,
            SelneVio.Options.CallbackEnd(
                o => _languagePicker.gameObject.SetActive(false)
            ).TweenBackIn()
        );


        // Progress chases load.progress at most 1/_loadTime per second, so the bar never runs
        // ahead of the real load; with _loadTime 2 it moves at most 0.5 per second. _holdLoad
        // freezes it, and since held progress stops at 0.9 this loop ends there.
        while (_target < 0.9f)
        {
            if (!_holdLoad)
            {
                _target = Mathf.MoveTowards(_target, load.progress, Time.deltaTime / _loadTime);
            }
            UpdateProgress(_target, true);
            yield return null;
        }

        // Once activation is held, the bar fills the rest of the way to 1.
        while (_target < 1f)
        {
            if (!_holdLoad)
            {
                _target = Mathf.MoveTowards(_target, 1f, Time.deltaTime / _loadTime);
            }
            UpdateProgress(_target, true);
            yield return null;
        }

        yield return CameraFade.FadeCameraOut(_wispCamera, Color.black);

        load.allowSceneActivation = true;
    }

    void UpdateProgress(float target, bool updateTitles)
    {
        // SmoothStep eases the marker in and out between the two positions, and setting anchorMin
        // and anchorMax to one point keeps the marker from stretching.
        _anchor.anchorMax = _anchor.anchorMin = RetroMath.Lerp(_startPosition, _endPosition, Mathf.SmoothStep(0f, 1f, target));
        if (updateTitles)
        {
            // With _showTitles 5 the index runs from 0 to 5 as progress goes from 0 to 1, changing
            // about every 0.2; progress 0.34 gives RoundToInt(1.7) = 2. The list must therefore
            // hold more tips than that top index.
            _title.text = titles[Mathf.RoundToInt(target * _showTitles)];
        }
    }
}
