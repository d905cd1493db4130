/*
 * Each frame, resizes a particle system's particles by their distance to a camera, measured in
 * this object's local space. Near particles grow large, and far ones shrink to a minimum size. It
 * also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DOFParticles : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem _system;

	[SerializeField]
	private Camera _camera;

	[SerializeField]
	private float _maxDistance = 50;
	[SerializeField]
	private float _minSize = 0.1f;
	[SerializeField]
	private float _size = 10.1f;

	[SerializeField]
	private float _power = 3;

	private ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];

	private void Update()
	{
		int numParticles = _system.GetParticles(particles);
		
		var cameraPosition = transform.InverseTransformPoint(_camera.transform.position);
		
		Debug.Log(particles.Length);
		
		for(int i = 0; i < numParticles; i++)
		{
			// base_ falls from 1 at the camera to 0 at _maxDistance. At 25 units with the
			// defaults: base 0.5, then 0.5^3 × 10.1 + 0.1 ≈ 1.36. At 50 units or more, the size is
			// 0.1.
			float base_ = 1 - Mathf.Clamp01(((cameraPosition - particles[i].position).magnitude / _maxDistance));
			
			particles[i].startSize = Mathf.Pow(base_, _power) * _size + _minSize;
		}
		
		_system.SetParticles(particles, numParticles);
	}
}
