/*
 * Swaps a TextMesh to the font the current locale names, loaded from Resources under "fonts/", and
 * scales its character size by the locale's font size. UpdateAllFonts applies this to every active
 * switcher in the scene, for example after a language change.
 */
using UnityEngine;

public class LocalizedFontSwitcher : MonoBehaviour
{
    public TextMesh textMesh
    {
        get
        {
            return GetComponent<TextMesh>();
        }
    }

    public bool lockCharacterSize = false;

    float characterSize;

    public static void UpdateAllFonts()
    {
        LocalizedFontSwitcher[] all = (LocalizedFontSwitcher[])FindObjectsOfType(typeof(LocalizedFontSwitcher));
        foreach (LocalizedFontSwitcher l in all)
        {
            l.UpdateFont();
        }
    }

    void Awake()
    {
        // The size captured here is the base for scaling, so repeated updates scale from the
        // original size instead of compounding.
        characterSize = textMesh.characterSize;
    }

    void Start()
    {
        UpdateFont();
    }

    void UpdateFont()
    {
        string fontPath = GameLocalization.Instance.currentLocale.font;
        Font font;
        // An empty or missing font name falls back to the default font resource.
        if (fontPath == null || fontPath == string.Empty)
        {
            font = (Font)Resources.Load("fonts/Ashcan BB");
        }
        else
        {
            font = (Font)Resources.Load("fonts/" + fontPath);
        }

        if (font == null || textMesh == null)
        {
            return;
        }


        textMesh.font = font;
        if (!lockCharacterSize)
        {
            textMesh.characterSize = characterSize * GameLocalization.Instance.currentLocale.fontSize;
        }

        // The renderer's material must use the new font's texture atlas, or glyphs would be drawn
        // from the old one.
        GetComponent<Renderer>().material.mainTexture = font.material.mainTexture;
    }
}
