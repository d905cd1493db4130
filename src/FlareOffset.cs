/*
 * Each frame, offsets this object by its parent's viewport position, remapped to −1..1 with y
 * flipped and multiplied by offset.
 */
using UnityEngine;

public class FlareOffset : MonoBehaviour 
{
	public float offset = 1;

	private void Update()
	{
		var ray = Camera.main.WorldToViewportPoint(transform.parent.position);
		
		ray.x = (ray.x * 2) - 1;
		ray.y = -((ray.y * 2) - 1);
		ray.z = 0;
		
		transform.localPosition = ray * offset;
	}
}
