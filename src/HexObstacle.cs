/*
 * Obstacle tile whose state string drives its obstacle model. "removed" tips the model over in a
 * random direction, lifts it slightly, shrinks it away and hides its decor and particles. The
 * empty state restores the transform captured in Awake and turns everything back on. Each change
 * also toggles Fixed, and for ScaryTree tiles BlockGirl, so a removed obstacle stops blocking.
 * Removal is asked for by name through RemoveObstacle, which also queues TileAction on the shared
 * action list to play the removal sound.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Obstacle")]
public class HexObstacle : HexTile
{
	public const float obstacleFallTime = 0.75f;
	public GameObject obstacle;
	public GameObject decor;
	public string removeSound;
	public Material[] materials;
	public Material winterMaterial;
	public Material material;

	private Vector3 _originalObstaclePosition;
	private Vector3 _originalObstacleScale;
	private Quaternion _originalObstacleRotation;

	/// <summary>
	/// Random.Range with integer bounds excludes the upper bound, so one of the four horizontal
	/// axes is picked; times 90 it becomes a quarter-turn tip-over.
	/// </summary>
	public static Vector3 angle
	{
		get
		{
			switch( Random.Range(0,4) )
			{
				case 0: return Vector3.forward;
				case 1: return Vector3.back;
				case 2: return Vector3.left;
				case 3: return Vector3.right;
			}
			return Vector3.left;
		}
	}

	/// <summary>
	/// Keeps the obstacle's local transform so SetState("") can put it back after a removal
	/// animation.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		if (obstacle != null)
		{
			_originalObstaclePosition = obstacle.transform.localPosition;
			_originalObstacleRotation = obstacle.transform.localRotation;
			_originalObstacleScale = obstacle.transform.localScale;
		}
	}

	/// <summary>
	/// The sound plays only if the tile is still "removed" when the queued action runs.
	/// </summary>
	public void TileAction()
	{
		if ( removeSound != string.Empty && state == "removed" )
		{
			SoundFactory.Prefetch(removeSound).SetPosition(transform.position).Play();		
		}		
	}

	/// <summary>
	/// Reached by name through SendMessage.
	/// </summary>
	private void RemoveObstacle()
	{
		AddAction( TileAction );
		state = "removed";
	}

	private void EnableParticles(bool argEnable)
	{
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		if (particleSystems != null)
		{
			for (int i = 0; i < particleSystems.Length; ++i)
			{
				ParticleSystem.EmissionModule emission = particleSystems[i].emission;
				emission.enabled = argEnable;
			}
		}
	}

	public override void SetState(string argState)
	{
		SelneVio.StopAll( obstacle, "remove" );

		// The state property calls this method before storing argState, so state below still holds
		// the previous value and a repeated "removed" does not replay the fall.
		if (argState == "removed")
		{
			EnableParticles(false);

			_flags &= ~Fixed;
			if (tileType == "ScaryTree")
			{
				_flags &= ~BlockGirl;
			}

			// Move obstacle, then hide
			if( obstacle != null && state != "removed" )
			{
				if( ( _flags & Fixed ) == 0)
				{
					Vector3 p0 = obstacle.transform.localPosition;
					Vector3 p1 = obstacle.transform.localPosition + Vector3.up * 0.25f;
					// Rotates over obstacleFallTime with bounce easing while the extra function
					// lerps the position up by 0.25; the end callback starts ScaleDown.
					SelneVio.RotateBy( obstacle, Quaternion.Euler(angle * 90), obstacleFallTime, 
						SelneVio.Options.ExtraJuice( (float t) => { obstacle.transform.localPosition = RetroMath.Lerp(p0, p1, t); } ).TweenBounceOut().CallbackEnd( (object o) => { ScaleDown(); } ).UseLocalSpace().Single("remove") );

				}

				if (decor != null)
				{
					Renderer[] decorRenderers = decor.GetComponentsInChildren<Renderer>(true);
					foreach (Renderer decorRenderer in decorRenderers)
					{
						decorRenderer.enabled = false;
					}
				}
			}
		} else
		if (argState == string.Empty)
		{
			// Show obstacle
			if( obstacle != null )
			{
				// Stopping every tween keeps a pending fall or shrink from overwriting the
				// restored transform or deactivating the obstacle.
				SelneVio.StopAll( obstacle );
				obstacle.SetActive(true);
				obstacle.GetComponent<Renderer>().enabled = true;

				obstacle.transform.localPosition = _originalObstaclePosition;
				obstacle.transform.localRotation = _originalObstacleRotation;
				obstacle.transform.localScale = _originalObstacleScale;

				if (decor != null)
				{
					Renderer[] decorRenderers = decor.GetComponentsInChildren<Renderer>(true);
					foreach (Renderer decorRenderer in decorRenderers)
					{
						decorRenderer.enabled = true;
					}
				}
			}

			EnableParticles(true);

			_flags |= Fixed;
			if (tileType == "ScaryTree")
			{
				_flags |= BlockGirl;
			}
		}
	}

	private void HideObstacle()
	{
		if( obstacle != null )
		{
			obstacle.GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// Shrinks over half the fall time, then deactivates; skipped once a reset has made the tile
	/// Fixed again.
	/// </summary>
	private void ScaleDown()
	{
		if (obstacle != null && (_flags & Fixed) == 0u)
		{
			SelneVio.ScaleTo(obstacle, Vector3.zero, obstacleFallTime/2, SelneVio.Options.CallbackEnd((object o) => { obstacle.SetActive(false); }).Single("remove"));
		}
	}

	/// <summary>
	/// Winter and Christmas use winterMaterial when it is set; otherwise material is used if
	/// present. Assigning sharedMaterial avoids a per-renderer material copy.
	/// </summary>
	public override void TileSetSeason( Arena.Season season )
	{
		if ( ( season == Arena.Season.Winter || season == Arena.Season.Christmas ) && winterMaterial != null )
		{
			obstacle.GetComponent<Renderer>().sharedMaterial = winterMaterial;
		}
		else
		{
			if ( material != null)
			{
				obstacle.GetComponent<Renderer>().sharedMaterial = material;
			}
		}
	}

}
