/*
 * A collectable whose graphic flies along a curved tween from a world position to its GUI slot,
 * and which can later be shown as lost or reset. collectedOn stores Arena.Instance.Moves at
 * collection time. Stop compares that value with the current move count to halt tweens and trails.
 * iTween calls Landed, MidPoint and LostMidPoint by name when a tween stage finishes. The seasonal
 * renderer variant follows Arena.CurrentSeason and a season message.
 */
using UnityEngine;

public class Collectable : MonoBehaviour, IVariable
{
	[System.Serializable]
	public class SeasonalVariants
	{
		public Arena.Season season;
		public Renderer[] renderers;
	}
	
	public GameObject	graphic;
	public GameObject	graphicLost;
	
	public Renderer[] 	defaultVariants;
	public	SeasonalVariants[]	seasonalVariants;

	public GameObject	shadow;
	public Camera		guiCamera;

	private bool		inTransition;

	[System.NonSerialized]
	public bool			collected;
	[System.NonSerialized]
	public int			collectedOn = -1;
	private int 		variant = 0; 
	private GameObject 	trail;

	public bool 		InTransition{get{return inTransition;}set{inTransition = value;}}

	/// <summary>
	/// Returns the first renderer set whose season matches the current one, or the default set if
	/// none matches.
	/// </summary>
	public Renderer[] variants
	{
		get
		{
			foreach(var variant in seasonalVariants)
			{
				if(variant.season == Arena.CurrentSeason)
				{
					return variant.renderers;
				}
				
			}

			return defaultVariants;
		}
	}
	/// <summary>
	/// Toggles this renderer and the shadow, hides the lost graphic, and resets the collected
	/// state. When the game is over, it also hides the graphic and every variant.
	/// </summary>
	public void Show( bool visible )
	{
		this.GetComponent<Renderer>().enabled = visible;

		if( this.shadow != null )
		{
			this.shadow.GetComponent<Renderer>().enabled = visible;
		}

		if( Arena.Instance.GameOver && this.graphic.GetComponent<Renderer>() )
		{
			this.graphic.GetComponent<Renderer>().enabled = false;
		}
		if(graphicLost && graphicLost.GetComponent<Renderer>())
		{
			graphicLost.GetComponent<Renderer>().enabled = false;
		}

		if(Arena.Instance.GameOver && variants != null)
		{
			ClearAllVariants();
		}

		this.collectedOn = -1;
		this.collected = false;
	}


	/// <summary>
	/// Acts only on collectables whose collection move is greater than the current Moves count. It
	/// stops their tweens and destroys their trails.
	/// </summary>
	public static void Stop()
	{

		Collectable[] collectables = Object.FindObjectsOfType(typeof(Collectable)) as Collectable[];
		foreach( var collectable in collectables )
		{
			if( collectable.collectedOn > Arena.Instance.Moves )
			{
				if( collectable.graphic )
				{
					iTween.Stop( collectable.graphic );
				}
				
				if( collectable.graphicLost )
				{
					iTween.Stop( collectable.graphicLost );
				}
				
				if( collectable.trail )
				{
					UnityEngine.Object.Destroy(collectable.trail);
				}
			}
		}
	}


	public void Uncollect()
	{
		if( this.graphic.GetComponent<Renderer>() )
		{
			this.graphic.GetComponent<Renderer>().enabled = false;
		}

		if(graphicLost && graphicLost.GetComponent<Renderer>())
		{
			graphicLost.GetComponent<Renderer>().enabled = false;
			iTween.Stop( graphicLost );
		}

		ClearAllVariants();

		this.collectedOn = -1;
		this.collected = false;

		if(trail != null)
		{
			Destroy(trail);
		}
	}

	public bool	Visible
	{
		get
		{
			return this.GetComponent<Renderer>().enabled;
		}
	}
	
	
	public void Collect()
	{
		if( this.collected )
		{
			return;
		}
		
		if( this.graphic.GetComponent<Renderer>() )
		{
			this.graphic.GetComponent<Renderer>().enabled = true;
		}

		this.collectedOn = Arena.Instance.Moves;
		this.collected = true;
	}
	
	
	public void CollectFrom( Vector3 position )
	{		
		this.Collect();
		
		Vector3 finalPosition = this.graphic.transform.position;
		
		// Converts the world position to screen space through the main camera, then back into the
		// GUI camera's world space.
		var screen = this.guiCamera.ScreenToWorldPoint( Camera.main.WorldToScreenPoint( position ) );
		screen.z = finalPosition.z;
		this.graphic.transform.position = screen;

		// Swapping x and y and negating the new x gives a vector perpendicular to the flight line,
		// used to bow the path sideways.
		Vector3 distance = screen - this.graphic.transform.parent.position;
		distance.z = distance.x;
		distance.x = -distance.y;
		distance.y = distance.z;
		distance.z = 0;

		// Until the division below, the magnitude equals the start-to-slot distance.
		float time = distance.magnitude;
		
		distance /= time;

		// The offset is flipped so the path always bows toward positive y.
		if( distance.y < 0.0f )
		{
			distance = -distance;
		}

		distance  *= 0.5f;
		// A distance of 10 gives a 2-second flight. The graphic grows to three times its size over
		// the first second, and MidPoint shrinks it back over the second.
		time /= 5;

		Vector3[] trajectory = new Vector3[]
			{
				screen,
				Vector3.Lerp( screen, this.graphic.transform.parent.position, 0.5f ) + distance,
				this.graphic.transform.parent.position
			};

		// The trail is parented to the graphic so it travels with it.
		trail = ObjectRegistry.Spawn( "collectableTrailEffect", this.graphic.transform.position );
		trail.transform.parent = graphic.transform;
		

		// "oncompletetarget" sends the completion message to this object, so Landed runs on this
		// component.
		iTween.MoveTo( 
			this.graphic, 
			iTween.Hash
			(
				"path", trajectory, 
				"time", time, 
				"easetype", "easeInQuad",
				"oncomplete", "Landed",
				"oncompletetarget", this.gameObject
			) );

		iTween.ScaleTo( 
			this.graphic, 
			iTween.Hash
			(
				"scale", Vector3.one * 3.0f,
				"time", time * 0.5f, 
				"easetype", "linear",
				"oncomplete", "MidPoint",
				"oncompleteparams", time * 0.5f,
				"oncompletetarget", this.gameObject
			) );
		
		this.InTransition = true;
	}

	private void ClearAllVariants()
	{
		foreach(var variantSet in this.seasonalVariants)
		{
			foreach(var variant in variantSet.renderers)
			{
				variant.enabled = false;
			}
		}

		foreach(var variant in this.defaultVariants)
		{
			variant.enabled = false;
		}
	}

	/// <summary>
	/// CollectFrom sets collected first, so SetVariant can enable the chosen renderer.
	/// </summary>
	public void CollectVariantFrom( Vector3 position, int collectVariant )
	{
		CollectFrom(position);
		
		SetVariant(collectVariant);
	}

	private void Landed()
	{
		ObjectRegistry.Spawn("collectableLandEffect", this.graphic.transform.position);

		if( this.trail )
		{
			this.trail.GetComponent<ParticleSystem>().Stop(true);
		}

		this.InTransition = false;

		SoundFactory.Prefetch("sfxCollectGUI").SetPosition( this.transform.position, false ).Play();
	}
	
	public void Lost()
	{
		if( this.graphic.GetComponent<Renderer>() )
		{
			this.graphic.GetComponent<Renderer>().enabled = false;
		}
		
		if( this.graphicLost && this.graphicLost.GetComponent<Renderer>() )
		{
			this.graphicLost.GetComponent<Renderer>().enabled = true;
			this.graphicLost.transform.localScale = Vector3.zero;
			// Grows the lost graphic from zero to double size over 0.5 seconds, then LostMidPoint
			// takes over.
			iTween.ScaleTo( 
				this.graphicLost, 
				iTween.Hash
				(
					"scale", Vector3.one * 2.0f,
					"time", 0.5f, 
					"easetype", iTween.EaseType.easeOutCubic,
					"oncomplete", "LostMidPoint",
					"oncompletetarget", this.gameObject
				) );
		}
	}
	
	/// <summary>
	/// Restarts the scale from zero with an elastic ease to normal size, and plays the lost sound.
	/// </summary>
	public void LostMidPoint()
	{
		this.graphicLost.GetComponent<Renderer>().enabled = true;
		
		this.graphicLost.transform.localScale = Vector3.zero;
		iTween.ScaleTo( 
			this.graphicLost, 
			iTween.Hash
			(
				"scale", Vector3.one,
				"time", 0.5f, 
				"easetype", iTween.EaseType.easeOutElastic
			) );
		
		this.LostSound();
	}
	
	private void LostSound()
	{
		SoundFactory.Prefetch("sfxBerriesLost").Play();
	}
	
	private void MidPoint( float time )
	{
		iTween.ScaleTo( 
			this.graphic, 
			iTween.Hash
			(
				"scale", Vector3.one,
				"time", time, 
				"easetype", "linear"
			) );
	}

	/// <summary>
	/// Reapplies the stored variant so the renderer set for the new season is used.
	/// </summary>
	private void HandleSetSeason( Message message )
	{
		SetVariant(variant);
	}

	public void SetVariant(int collectVariant)
	{
		ClearAllVariants();
		
		this.variant = collectVariant;
		
		// Enables only the renderer at the stored index, and only while the item is collected.
		for( int i = 0; i < this.variants.Length; i++ )
		{
			this.variants[ i ].enabled = (i == this.variant && collected);
		}
	}

	void Start()
	{
		this.collected = false;
		this.collectedOn = -1;
		this.InTransition = false;
		// Subscribes to season changes so the visible variant tracks the current season.
		Messenger.AddListener< MessageSetSeason >( HandleSetSeason );
	}
}
