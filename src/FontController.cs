using UnityEngine;

/// <summary>
/// Looks up a font and a material by name in the Resources "fonts" folder and binds them to a
/// TextMesh. A name that is not found leaves the TextMesh as it is.
/// </summary>
public static class FontController
{
	public static void GetFont(string font, string material, TextMesh textMesh)
	{
		Font found = Resources.Load("fonts/" + font) as Font;
		if (found == null)
			return;

		textMesh.font = found;
		Material foundMaterial = Resources.Load("fonts/" + material) as Material;
		textMesh.GetComponent<Renderer>().sharedMaterial = foundMaterial != null ? foundMaterial : found.material;
	}
}
