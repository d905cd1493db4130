/*
 * Jitters the object's local position with Perlin noise. Each axis is sampled on its own row, at x
 * 0, 100 or 200, centred on zero and scaled by its divergence.
 */
using UnityEngine;

public class WispCrawl : MonoBehaviour {
	protected float phase;

	public float xDivergance = 1.0f; 
	public float yDivergance = 1.0f; 
	public float zDivergance = 1.0f;
	
	public float speed = 15.0f;

	// Use this for initialization
	void Start () {
		// A random start phase keeps separate crawlers out of step.
		phase = Random.value * 10000.0f;
	}
	
	// Update is called once per frame
	void Update () {
		transform.localPosition = new Vector3(
			(Mathf.PerlinNoise (0, phase) - 0.5f) * xDivergance,
			(Mathf.PerlinNoise (100, phase) - 0.5f) * yDivergance,
			(Mathf.PerlinNoise (200, phase) - 0.5f) * zDivergance
			);
		
		phase += Time.deltaTime * speed;
	}
}
