/*
 * Holds a single season value set in the inspector and has no behaviour.
 */
using UnityEngine;

public class SeasonTester : MonoBehaviour
{
	public Arena.Season start;
}
