/*
 * Turns the referenced particle system's emission on while this component is enabled and off while
 * disabled; writing through the module copy changes the system.
 */
using UnityEngine;

public class ParticleEmissionOnEnabled : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    void OnEnable()
    {
        ParticleSystem.EmissionModule emission = _particleSystem.emission;
        emission.enabled = true;
    }

    void OnDisable()
    {
        ParticleSystem.EmissionModule emission = _particleSystem.emission;
        emission.enabled = false;
    }
}
