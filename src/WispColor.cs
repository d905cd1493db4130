/*
 * On spawn, sets every child particle system's start color to the GameController palette entry at
 * the profile's color index for type.
 */
using UnityEngine;

public class WispColor : MonoBehaviour, ISpawnable {
	public string type = "WispFlare";

	public void OnSpawn(){
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem sys in particles){
			sys.startColor = GameController.Instance.colors[ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet(type)];
		}
	}

	public void OnRecycle(){
	}
}
