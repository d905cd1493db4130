/*
 * Uses a ParticleEmitter as strings of lights, with one particle for each bauble point. While the
 * season is Christmas, a coroutine moves the highlight to the next set every phaseDuration.
 * UpdateBaubles rebuilds the whole particle array every frame and on each step.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class ChristmasBaubles : MonoBehaviour 
{
	[System.Serializable]
	public class BaubleSet
	{
		public string name;
		public Transform[] points;
		public Color color;
	}

	public BaubleSet[] baubles;

	public Flare ledFlare;
	
	public float phaseDuration = 0.5f;
	public float baubleSize = 0.05f;

	public float brightness = 1;

	int currentSet = 0;

	int baubleCount;

	void Awake()
	{
		baubleCount = 0;
		// The total point count, taken once here, sets the length of the particle array.
		foreach(BaubleSet bauble in baubles)
		{
			baubleCount += bauble.points.Length;
		}
	}

	void SetSeasonMessage(MessageSetSeason message)
	{
		StopCoroutine("Start");
		StartLights();
	}

	void Start()
	{
		StartLights();
	}

	void StartLights()
	{
		if(Arena.CurrentSeason == Arena.Season.Christmas)
		{
			StartCoroutine(Lights());
		}
	}

	IEnumerator Lights()
	{
		while(true)
		{
			// Wraps the index; with 3 sets the highlight goes 1, 2, 0, 1 and so on.
			currentSet = (currentSet + 1) % baubles.Length;
			UpdateBaubles();
			yield return new WaitForSeconds(phaseDuration);
		}
	}
	
	void Update()
	{
		UpdateBaubles();
	}

	void UpdateBaubles()
	{
		// Particles are filled set by set in array order, so index i follows the points in the
		// same order counted in Awake.
		Particle[] particles = new Particle[baubleCount];

		int i = 0;
		foreach(BaubleSet bauble in baubles)
		{			
			foreach(Transform pt in bauble.points)
			{
				particles[i] = new Particle();
				particles[i].position = pt.position;
				// The current set shows at its brightness; the others are dimmed to half toward black.
				particles[i].color = bauble == baubles[currentSet] ? bauble.color * brightness : Color.Lerp(bauble.color, Color.black, 0.5f);
				particles[i].energy = 1;
				particles[i].size = baubleSize;
				i++;
			}
		}

		ParticleEmitter emitter = GetComponent<ParticleEmitter>();
		emitter.particles = particles;
	}
}
