/*
 * Fills a TextMesh with the localized string for stringId each time the object is enabled.
 * UpdateTextLanugage refreshes every active instance, for example after the language changes.
 */
using UnityEngine;

public class LocalizedTextMesh : MonoBehaviour
{
    public string text;
    public string stringId;

    public TextMesh textMesh
    {
        get
        {
            return GetComponent<TextMesh>();
        }
    }

    public float fontSize
    {
        get
        {
            return textMesh.fontSize;
        }
    }

    public static void UpdateTextLanugage()
    {
        LocalizedTextMesh[] all = (LocalizedTextMesh[])FindObjectsOfType(typeof(LocalizedTextMesh));
        foreach (LocalizedTextMesh l in all)
        {
            l.UpdateText();
        }
    }

    void OnEnable()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        GameLocalization.GetString(textMesh, stringId);
    }

}
