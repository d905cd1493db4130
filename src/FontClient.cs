/*
 * Keeps a TextMesh's font and material in line with names stored here. Setting either name, or
 * editing it in the inspector, passes both names to FontController.GetFont. Reset seeds the names
 * from the mesh's current font and material.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class FontClient : MonoBehaviour 
{
	[SerializeField]
	private string font;
	
	[SerializeField]
	private string material;

	public TextMesh textMesh;
	
	public string FontName
	{
		get { return font; }
		set
		{
			font = value;
			Validate();
		}
	}
	
	public string MaterialName
	{
		get { return material; }
		set
		{
			material = value;
			Validate();
		}
	}
	
	private void Reset()
	{
		textMesh = GetComponent<TextMesh>();
		font = textMesh.font.name;
		material = textMesh.GetComponent<Renderer>().sharedMaterial.name;
	}
	
	public void Validate()
	{
		FontController.GetFont(font, material, textMesh);
	}
	
	private void OnValidate()
	{
		Validate();
	}
}
