/*
 * Declares an empty component allowed only once per GameObject.
 */
using UnityEngine;


[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{

}
