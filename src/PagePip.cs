/*
 * Tags a page indicator with its page number and passes that number to onPress when a press
 * begins; Get looks the component up on another component, returning false for a null argument.
 */
using System;
using UnityEngine;

public class PagePip : MonoBehaviour
{
  public int page;
  public Action<int> onPress;
  
  public static bool Get(Component component, out PagePip pip)
  {
    if(component == null)
    {
      pip = null;
      return false;
    }

    pip = component.GetComponent<PagePip>();
    return pip != null;
  }

  void OnPress(bool pressed)
  {
    if(pressed && onPress != null)
    {
      onPress(page);
    }
  }
}
