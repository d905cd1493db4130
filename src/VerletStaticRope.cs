using UnityEngine;

/// <summary>
/// A rope whose simulation has been baked; IVerletDependant components read it.
/// </summary>
public class VerletStaticRope : MonoBehaviour {
}
