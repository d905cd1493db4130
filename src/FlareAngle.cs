/*
 * Empty component; RequireComponent makes a bbFlare present beside it.
 */
using UnityEngine;

[RequireComponent(typeof(bbFlare))]
public class FlareAngle : MonoBehaviour
{
}
