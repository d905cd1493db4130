// The language pieces of the scenes as a designer places them: the font the tables fall back to (Resources
// "fonts/Ashcan BB"), the load screen's font swap and the flag of the current language, shown when there is a
// choice of languages, and 3D labels in the current language's text, font and size. Placeholder art.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Languages
{
	/// <summary>Registers the default font of the localized texts, as the Resources folder holds it.</summary>
	public static void Load()
	{
		var atlas = new Texture2D(4, 4) { name = "Ashcan BB" };
		Resources.Register("fonts/Ashcan BB", new Font("Ashcan BB") { material = new Material((Shader)null) { name = "Ashcan BB", mainTexture = atlas } });
	}

	/// <summary>
	/// The load screen's canvas: its texts take the game font at start and on each language change, except the
	/// language names (tagged "Invariant": each is written in its own language); a flag of the current language.
	/// </summary>
	public static void LoadScreen(Transform canvas)
	{
		Designer.Set(canvas.gameObject.AddComponent<I18nController>(), "_font", Resources.Load<Font>("fonts/Ashcan BB"));
		foreach (var button in canvas.GetComponentsInChildren<LanguageButton>(true))
			button.GetComponentInChildren<Text>(true).tag = "Invariant";
		var flag = Designer.Ui<Image>("flag", canvas).gameObject.AddComponent<LanguageFlag>();
		Designer.Set(canvas.gameObject.AddComponent<LanguageHider>(), "_hideObjects", new List<GameObject> { flag.gameObject });
	}

	/// <summary>A 3D label showing the string stringId in the current language's font and size.</summary>
	public static TextMesh Label(string name, Transform parent, string stringId)
	{
		var label = Designer.Make(name, parent);
		var text = label.AddComponent<TextMesh>();
		label.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
		label.AddComponent<LocalizedTextMesh>().stringId = stringId;
		label.AddComponent<LocalizedFontSwitcher>();
		return text;
	}
}
