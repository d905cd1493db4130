/*
 * Declares a component with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class I18nScreenshot : MonoBehaviour
{
}
