using UnityEngine;

/// <summary>
/// Acts on chosen points and joints of a VerletStructure through a modifier: once when the
/// structure is built, before integration and after it in every step.
/// </summary>
public abstract class VerletEffector : MonoBehaviour {

	public abstract void InitializeEffector (VerletStructure verlet, VerletStructure.VerletModifier modifier);

	public abstract void UpdateEffector (VerletStructure verlet, VerletStructure.VerletModifier modifier);

	public abstract void LateUpdateEffector (VerletStructure verlet, VerletStructure.VerletModifier modifier);
}
