/*
 * Empty marker attribute; here it only tags the Credit.group field.
 */
using UnityEngine;

public class CreditGroupAttribute : PropertyAttribute
{
}
