/*
 * An asset that holds an array of textures set in the editor.
 */
using UnityEngine;

public class TextureManager : ScriptableObject 
{
    public Texture2D[] textures;
}
