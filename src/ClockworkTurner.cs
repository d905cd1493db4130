/*
 * Spins the object about its axis in physics steps, starting from a random angle. Steps are
 * randomly skipped or stretched so the motion stutters.
 */
using UnityEngine;

public class ClockworkTurner : MonoBehaviour {

	[SerializeField] private float _speed = 1.0f;
	[SerializeField] private Vector3 _axis = Vector3.up;
	[SerializeField] private float _eccentricity = 0.1f;
	[SerializeField, Range(0.0f, 1.0f)] private float _irregularity = 0.1f;
	
	private void OnEnable()
	{
		this.transform.Rotate( this._axis * UnityEngine.Random.Range(-180.0f, 180.0f) );
	}
	private void FixedUpdate()
	{
		// Each step is skipped with probability _irregularity.
		if( UnityEngine.Random.value > this._irregularity )
		{
			// With an eccentricity of 0.1, the step time is scaled by a random factor between 0.9
			// and 1.1.
			float dt = Time.fixedDeltaTime * UnityEngine.Random.Range(Mathf.Max(0.0f, 1.0f - this._eccentricity), 1.0f + this._eccentricity);
			
			this.transform.Rotate(this._axis * dt * this._speed, Space.Self);
		}
	}
}
