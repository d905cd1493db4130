/*
 * Holds references to an ObjectRegistry and a GameLocalization.
 */
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
	public	ObjectRegistry		objectRegistry;
	public	GameLocalization	localization;
}
