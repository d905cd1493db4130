/*
 * Holds references to the flower, stem, effect parent and loot particles.
 */
using UnityEngine;

public class FlowerAnimator : MonoBehaviour 
{
	public Transform		flower;
	public Transform		stem;
	public Transform		effectParent;
	public GameObject		lootParticles;
}
