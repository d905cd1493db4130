/*
 * Declares a visibility flag and a shared cursor texture; Awake is empty.
 */
using UnityEngine;

#pragma warning disable 618,649
public class DisableCursorOnMobile : MonoBehaviour
{
	private bool		_visible;
	private static Texture2D	_cursorTex;

	private void	Awake()
	{
	}
}
