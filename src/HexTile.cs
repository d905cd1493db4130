/*
 * Hex board tile that turns its type string into a bitmask of gameplay flags, shows a highlight
 * trim and queue icon, animates jumps and remaps its ground mesh UVs per season. Awake records the
 * graphic's start transform and source mesh. OnSpawn derives flags from tileType, creates the trim
 * and icon, restores that transform and calls StartTile. JumpTo snaps the root to the target and
 * tweens only the graphic along a three-knot Curve; when it lands, Jumped hops neighbours,
 * resolves adjacencies and unlocks the arena queue. Static fields share the sprite tile, conflicts
 * and actions across tiles.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("A Day in the Woods/HexTile")]
public class HexTile : MonoBehaviour, ISpawnable
{
	public static string[] tileTypes = { "Null", "Sprite", "Bear", "BerryBush", "Boulder", "Bush", "CampFire", "Cottage", "Flowers", "Help", "Hive", "Ground", "Girl", "Rabbit", "ScaryTree", "Spider", "TreeStump", "Wolf", "WoodCutter" };

	public enum Trim
	{
		None,
		Edit,
		Conflict,
		ConflictOver,
		Valid,
		ValidOver
	}

	public delegate void TileActionFunc();

	public string tileType = string.Empty;

	[SoundPrototype]
	public string jumpSound = string.Empty;

	[SoundPrototype]
	public string landSound = string.Empty;

	[SoundPrototype]
	public string illegalSound = string.Empty;

	[SoundPrototype]
	public string attentionSound = string.Empty;

	public static HexCottage cottageTile;
	public static HexEmpty spriteTile;
	public static HexHelp helpTile;
	public static HexTile lastMovedTile;
	public static HexTile[] conflicts;
	public static HexTile.TileActionFunc[] actions;

	/// <summary>
	/// Bits combined into _flags by the type setter; a tile can carry several at once.
	/// </summary>
	public const uint BlockBeast		= 1u << 0;
	public const uint BlockGirl			= 1u << 1;
	public const uint BlockWoodcutter	= 1u << 2;
	public const uint Collectable		= 1u << 3;
	public const uint DistractBeast		= 1u << 4;
	public const uint Fixed				= 1u << 5;
	public const uint SteerRotation		= 1u << 6;
	public const uint Goal				= 1u << 7;
	public const uint NoHighlight		= 1u << 8;
	public const uint RemovableObstacle	= 1u << 9;

	public GameObject graphic;

	public enum GroundVariant
	{
		Dirt1,
		Dirt2,
		Dirt3,
		Grass1,
		Grass2,
		Grass3
	}

	/// <summary>
	/// Sizes of a hex with circumradius 1: width 2, height √3 (half √3/2), and a spacing of 1.5,
	/// three quarters of the width.
	/// </summary>
	public const float kTileHalfHeight = 0.8660254f; // Hex tile measurements
	public const float kTileHalfWidth = 1.0f;
	public const float kTileHeight = 1.7320508f;
	public const float kTileWidth = 2.0f;
	public const float kTileSpacing = 1.5f;

	public HexTile.GroundVariant groundVariant = HexTile.GroundVariant.Dirt1;
	public AtlasData atlasData;

	protected int _index = -1;	/// The index of the tile in the arena; for serialization
	protected System.Collections.Generic.List<HexTile> _adjacent;
	protected bool _disabled;
	protected uint _flags;
	/// <summary>
	/// -1 until spawned; OnSpawn sets 0 and JumpTo records the arena's move count.
	/// </summary>
	private int _movedTurn = -1;
	protected string _state = string.Empty;
	protected TileTrim _graphicTrim;
	protected Quaternion _targetRotation;
	protected HexTile.Trim _trim;
	protected string _type = "Null";
	protected int _variant;

	protected int _queue;
	protected GameObject _queueIcon;

	protected SoundFactoryInstance _illegalSource;

	protected float _fadePhase = 1.0f;
	protected Color _targetColor = Color.clear;
	protected Color _currentColor = Color.clear;

	// intial local transform
	protected Transform _startParent = null;
	protected Vector3 _startPosition = Vector3.zero;
	protected Quaternion _startRotation = Quaternion.identity;
	protected Vector3 _startScale = Vector3.zero;

	private Mesh sharedMesh = null;
	/// <summary>
	/// Per-instance cache of seasonal meshes keyed by the atlas index computed in SetSeason.
	/// </summary>
	private Dictionary<int, Mesh> meshUVReferences = new Dictionary<int, Mesh>();

	/// <summary>
	/// Appends to the static actions array through AppendedUniqueReference; that array is shared by
	/// every tile.
	/// </summary>
	public static void AddAction(TileActionFunc function)
	{
		actions = bbArrayUtility<HexTile.TileActionFunc>.AppendedUniqueReference( actions, function );
	}

	public int MovedTurn
	{
		get
		{
			return _movedTurn;
		}
		set
		{
			_movedTurn = value;
		}
	}
	
	/// <summary>
	/// True only when the last recorded move equals the arena's current move count.
	/// </summary>
	public bool MovedThisTurn
	{
		get
		{
			return _movedTurn == Arena.Instance.Moves;
		}
	}

	private static bool Approximately(Vector3 vec1, Vector3 vec2)
	{
		return Mathf.Approximately(vec1.x, vec2.x) && Mathf.Approximately(vec1.y, vec2.y) && Mathf.Approximately(vec1.z, vec2.z);
	}

	private static bool Approximately(Quaternion quat1, Quaternion quat2)
	{
		return Mathf.Approximately(Quaternion.Angle(quat1, quat2), 0.0f);
	}

	// Accessors
	public List<HexTile> adjacent
	{
		get { return _adjacent; }
		set { _adjacent = value; }
	}

	public bool allowHighlight
	{
		get { return (_flags & NoHighlight) == 0u; }
	}

	// Readers
	public bool disabled
	{
		get { return _disabled; }
	}

	public uint flags
	{
		get { return _flags; }
	}

	public bool isEmpty
	{
		get { return _type == "Sprite"; }
	}
	
	public bool IsFixed
	{
		get { return ((_flags & Fixed) != 0u); }
	}

	public bool isHazard
	{
		get { return ((_flags & BlockGirl) != 0u); }
	}

	/// <summary>
	/// The sprite tile is never movable, even without Fixed.
	/// </summary>
	public bool isMovable
	{
		get { return ((_flags & Fixed) == 0u) && (spriteTile != this); }
	}

	public virtual bool playJump
	{
		get { return true; }
	}
	
	public virtual bool playLand
	{
		get { return true; }
	}

	public string state
	{
		get { return _state; }
		// SetState runs before _state changes, so overrides can still read the old state through
		// state.
		set 
		{ 
			SetState(value); 
			_state = value; 
		}
	}

	public Trim trim
	{
		get { return _trim; }
		// RotateTrims runs on every assignment. NoHighlight tiles are forced to None with their
		// trim hidden; tiles without a trim keep their old value. For immovable tiles Edit becomes
		// ConflictOver and Valid becomes Conflict, so a fixed tile always shows as a conflict.
		set
		{
			RotateTrims();
			if (!allowHighlight)
			{
				_trim = HexTile.Trim.None;
				if (_graphicTrim)
				{
					_graphicTrim.SetActive(false);
				}
				return;
			}

			if (!_graphicTrim)
			{
				return;
			}

			_trim = value;
			if (_trim == HexTile.Trim.Edit && !isMovable)
			{
				_trim = HexTile.Trim.ConflictOver;
			}
			else if (_trim == HexTile.Trim.Valid && !isMovable)
			{
				_trim = HexTile.Trim.Conflict;
			}
			_graphicTrim.trim = _trim;
			_fadePhase = 0;
		}
	}

	public string type
	{
		get { return _type; }
		// Each assignment replaces all flags with the set for that type. Flags changed later, such
		// as by SetState, are lost when type is set again. Unlisted strings give 0.
		set 
		{ 
			_type = value;
			switch( _type )
			{
			case "Null": 		_flags = 0u | Fixed | NoHighlight; break;
			case "Basket":		_flags = 0u | Collectable | Fixed; break;
			case "Bear":		_flags = 0u | BlockGirl | BlockWoodcutter | SteerRotation; break;
			case "BerryBush":	_flags = 0u | Collectable | Fixed | RemovableObstacle; break;
			case "Boulder":		_flags = 0u | Fixed; break;
			case "Bush":		_flags = 0u | Fixed | RemovableObstacle; break;
			case "CampFire":	_flags = 0u | Fixed | BlockBeast; break;
			case "Cottage":		_flags = 0u | Fixed | Goal; break;
			case "Flowers":		_flags = 0u | Collectable | Fixed; break;
			case "Girl":		_flags = 0u | SteerRotation; break;
			case "Help":		_flags = 0u | Fixed; break;
			case "Hive":		_flags = 0u | DistractBeast | BlockWoodcutter;  break;
			case "Rabbit":		_flags = 0u | DistractBeast | SteerRotation;  break;
			case "ScaryTree":	_flags = 0u | BlockGirl | Fixed | RemovableObstacle; break;
			case "Spider":		_flags = 0u | BlockGirl | BlockWoodcutter | Fixed; break;
			case "TreeStump":	_flags = 0u | Fixed | RemovableObstacle; break;
			case "Wolf":		_flags = 0u | BlockGirl | SteerRotation;  break;
			case "WoodCutter":	_flags = 0u | SteerRotation; break;
			default: _flags = 0; break;
			}
		}
	}

	public int variant
	{
		get { return _variant; }
		// With one variant or none the stored value is 1. Otherwise negatives are raised by whole
		// counts and the result is wrapped: with 3 variants, -4 becomes -1, then 2; 5 becomes 2.
		// Reassigning type afterwards re-derives the flags.
		set
		{
			int variantMax = ObjectRegistry.GetVariantCount(type.ToString());
			if (variantMax <= 1)
			{ 
				_variant = 1;
			}
			else
			if (variantMax > 1)
			{
				_variant = value;
				while ( variant < 0 && variantMax > 0 )
				{
					_variant += variantMax;
				}
				_variant = _variant % variantMax;
			}
			type = _type;
		}
	}

	/// <summary>
	/// Aims the trim of each tile next to the sprite tile toward the sprite in the horizontal
	/// plane, with the (1,0,1) scale zeroing height, then turns it 60 degrees more about the
	/// vertical axis. It acts on the sprite's neighbours whichever tile calls it.
	/// </summary>
	public static void RotateTrims()
	{
		if( spriteTile != null )
		{ 	
			foreach( HexTile tile in spriteTile.adjacent )
			{
				if( tile._graphicTrim != null && spriteTile != null )
				{ 	
					tile._graphicTrim.rotation = Quaternion.Euler( 0, 60, 0 ) * Quaternion.LookRotation( Vector3.Scale(spriteTile.transform.position - tile.transform.position, new Vector3(1,0,1)) );
				}
			}
		}
	}

	/// <summary>
	/// Both tiles must accept each other. The &amp;&amp; skips the second check when the first
	/// fails, which matters because a check such as the woodcutter's also nudges both tiles.
	/// </summary>
	public static bool TestAdjacentTiles( HexTile argTile1, HexTile argTile2 )
	{
		return ( argTile1.ValidTileAdjacency( argTile2 ) && argTile2.ValidTileAdjacency( argTile1 ) );
	}

	/// <summary>
	/// Captures the graphic's parent and local transform so OnSpawn can undo any animation, and
	/// keeps the original mesh as the source for seasonal UV copies.
	/// </summary>
	public virtual void Awake()
	{
		_startParent = graphic.transform.parent;
		_startPosition = graphic.transform.localPosition;
		_startRotation = graphic.transform.localRotation;
		_startScale = graphic.transform.localScale;

		// Store shared mesh
		if (graphic != null && sharedMesh == null)
		{
			MeshFilter meshFilter = graphic.GetComponent<MeshFilter>();
			if (meshFilter != null)
			{
				sharedMesh = meshFilter.sharedMesh;
			}
		}
	}

	/// <summary>
	/// Tiles placed without an ObjectFactoryInstance component apply the Summer texture here.
	/// </summary>
	public virtual void Start()
	{
		if (GetComponent<ObjectFactoryInstance>() == null)
		{
			SetSeason( Arena.Season.Summer );
		}
	}

	/// <summary>
	/// Season messages are handled only while the tile is enabled.
	/// </summary>
	protected virtual void OnEnable()
	{
		Messenger.AddListener<MessageSetSeason>(HandleSetSeason);
	}

	protected virtual void OnDisable()
	{
		Messenger.RemoveListener<MessageSetSeason>(HandleSetSeason);
	}
		
	/// <summary>
	/// Dropping the trim reference makes the next OnSpawn create a fresh trim; tweens on both the
	/// root and the graphic stop before the Recycled hook.
	/// </summary>
	public virtual void OnRecycle()
	{
		_graphicTrim = null;

		SelneVio.StopAll( gameObject );
		SelneVio.StopAll( graphic );

		Recycled();
	}

	public virtual void OnSpawn()
	{
		// Flags come from the inspector-set tileType.
		type = tileType;
		_queue = 0;
		_movedTurn = 0;

		if((_flags & NoHighlight) == 0u)
		{
			if( _graphicTrim == null )
			{
				// The trim is spawned under the graphic with a clear colour; the queue icon below
				// is parented to it, so it follows the trim.
				_graphicTrim = ObjectFactory.Prefetch( "preTrim" ).Parent( graphic.transform ).LocalPosition( Vector3.zero ).LocalRotation( Quaternion.identity ).Spawn().GetComponent<TileTrim>();
				if( _graphicTrim != null )
				{
					_graphicTrim.color = Color.clear;
				}
			}

			if (_queueIcon == null)
			{
				_queueIcon = ObjectRegistry.Spawn("Queue");
				if (_queueIcon != null)
				{
					_queueIcon.transform.parent = _graphicTrim.transform;
					_queueIcon.transform.localPosition = Vector3.zero;
					_queueIcon.transform.localRotation = Quaternion.identity;
					_queueIcon.SetActive(false);
				}
			}

			_trim = HexTile.Trim.None;
		}

		// Reset transforms to start values
		graphic.transform.SetParent(_startParent);
		// Undoes any offset left on the graphic by jump, hop or punch tweens.
		graphic.transform.localPosition = _startPosition;
		graphic.transform.localRotation = _startRotation;
		graphic.transform.localScale = _startScale;

		StartTile();
	}

	private void HandleSetSeason( MessageSetSeason message )
	{
		SetSeason( message.arenaSeason );
	}

	/// <summary>
	/// Started when the jump tween ends. It plays the landing sound, lets each neighbour react and
	/// hops the movable, non-empty ones, then re-aims the trims. After 0.15 s it resolves
	/// adjacencies and has the arena unlock its queue and refresh the board.
	/// </summary>
	IEnumerator Jumped()
	{
		if (playLand)
		{
			PlayLandSound(1.0f);
		}

		foreach (HexTile tile in adjacent)
		{
			tile.TileJumped();
			if (tile.isEmpty)
			{
				continue;
			}
			if (tile.isMovable)
			{
				tile.Hop(); // Do not call occupant's this way (they are ... immovable)
			}
		}

		TileJumped();
		RotateTrims();
	
		yield return new WaitForSeconds(0.15f);

		ResolveTileAdjacencies();

		Arena.Instance.SendMessage("QueueUnlock");
		Arena.Instance.RefreshBoard();	
	}

	/// <summary>
	/// Skipped while any tween runs on the graphic. rnd lies in [0.5, 1] and sets both height and
	/// time: rnd 0.8 raises the middle knot by 0.04 for 0.08 s.
	/// </summary>
	void Hop()
	{
		if (SelneVio.IsJuicing(graphic))
		{
			return;
		}

		float rnd = 0.5f + UnityEngine.Random.value * 0.5f;
		if (graphic != null)
		{
			var verts = new Vector3[] {
				this.transform.position,
				this.transform.position + Vector3.up * (rnd * 0.05f),
				this.transform.position
			};
			var curve = new Curve(verts);		
		
			SelneVio.Juice(graphic, 
			(float t) => { 
				graphic.transform.position = curve.Sample(t);	
			}, 
			0.1f * rnd,
			SelneVio.Options.Single("move")
			.CallbackStart( 
			(object o) => { 
				SoundFactory.Prefetch("genericTileLand").SetPosition(transform.position)
				.SetPitch( UnityEngine.Random.Range(0.5f, 0.75f) )				
				.SetVolume( UnityEngine.Random.Range(0.25f, 0.5f) )				
				.Play();
			} 
			)			
			);
		}
	}

	public void JumpTo(HexTile argDestinationTile)
	{	
		JumpTo(argDestinationTile, false);
	}

	/// <summary>
	/// Rotate sets _targetRotation first. The early return fires when graphic is null, or when
	/// neither position nor rotation would change and force is false.
	/// </summary>
	public void JumpTo(HexTile argDestinationTile, bool force)
	{
		Vector3 start = transform.position;
	
		Rotate( argDestinationTile.transform.position - start );

		bool doMove = !Approximately(transform.position, argDestinationTile.transform.position);
		bool doRotate = !Approximately(graphic.transform.rotation, _targetRotation);
		if (graphic == null || ((!doMove) && (!doRotate)) && !force)
		{
			return;
		}

		// The root snaps to the destination at once; only the graphic is tweened from the old
		// spot.
		transform.position = argDestinationTile.transform.position;

		QueueRemove();

		if (playJump && !string.IsNullOrEmpty(jumpSound))
		{
			SoundFactory.Prefetch(jumpSound).SetPosition(transform.position).Play();
		}
		
		float duration = UnityEngine.Random.Range(0.18f, 0.22f);		
		if (doMove)
		{
			_movedTurn = Arena.Instance.Moves;

			var verts = new Vector3[] {
				start,
				start,
				transform.position
			};
			// The middle knot is the midpoint raised by 0.5 plus a random offset of up to 0.25.
			// From (0,0,0) to (1.5,0,0.866) it is (0.75,0.5,0.433) before the offset.
			verts[1] = (verts[0] + verts[2]) * 0.5f + Vector3.up * 0.5f + UnityEngine.Random.insideUnitSphere * 0.25f;
			var curve = new Curve(verts);		
			SelneVio.JuiceFunction move = null;
			// With a Rigidbody the tween moves rb.position instead of the transform.
			Rigidbody rb = graphic.GetComponent<Rigidbody>();
			if (rb != null)
			{
				move = (float t) => { rb.position = curve.Sample(t);	};
			}
			else
			{	
				move = (float t) => { graphic.transform.position = curve.Sample(t);	};
			}
			// The graphic is a child of the moved root, so it is put back at the start before the
			// tween begins.
			graphic.transform.position = start;

			// Runs in FixedUpdate under the "move" tag and starts Jumped when it ends.
			SelneVio.Juice(graphic, move,
			duration, 
			SelneVio.Options.Single("move")
			.UseFixedUpdate()
			.CallbackEnd( (object o) => { StartCoroutine(Jumped()); } )
			);
		}

		if (doRotate)
		{
			// Euler angles are interpolated per axis with RetroMath.LerpAngle.
			Vector3 rotStart = graphic.transform.eulerAngles;
			Vector3 rotTarget = _targetRotation.eulerAngles;

			SelneVio.JuiceFunction rotate = null;
			Rigidbody rb = graphic.GetComponent<Rigidbody>();
			if (rb != null)
			{
				rotate += (float t) => { rb.rotation = Quaternion.Euler(RetroMath.LerpAngle(rotStart, rotTarget, t)); };
			}
			else
			{
				rotate += (float t) => { graphic.transform.eulerAngles = RetroMath.LerpAngle(rotStart, rotTarget, t); };
			}
			SelneVio.Juice(graphic, rotate, duration, 
			SelneVio.Options.Single("rotate").UseFixedUpdate() );
		}

		// A hop in place when the position is unchanged; with force and a real move it is started
		// in addition to the move tween. The arc is 0.45–0.62 high when also turning, otherwise
		// 0.12–0.42, with the duration then cut to 0.1–0.125 s.
		if (!doMove || force)
		{		
			var verts = new Vector3[] {
				start,
				start,
				transform.position
			};
			verts[1] = (verts[0] + verts[2]) * 0.5f + Vector3.up * (doRotate ? UnityEngine.Random.Range(0.45f, 0.62f) : UnityEngine.Random.Range(0.12f, 0.42f));
			var curve = new Curve(verts);						
			SelneVio.JuiceFunction move = null;
			Rigidbody rb = graphic.GetComponent<Rigidbody>();
			if (rb != null)
			{
				move += (float t) => { rb.position = curve.Sample(t); };
			}
			else
			{
				move += (float t) => { graphic.transform.position = curve.Sample(t); };
			}	
			if (!doRotate)
			{//instant rotate, slower step
				duration = UnityEngine.Random.Range(0.1f, 0.125f);
			}
			SelneVio.Juice(graphic, move, 
				duration, 
				SelneVio.Options.Single("hop").UseFixedUpdate()				
			);		
		}
	}

	/// <summary>
	/// Same punch as Nudge, delayed by timer, with landing sounds at relative points 0.4, 0.7 and
	/// 1.0 at volumes 0.8, 0.4 and 0.2.
	/// </summary>
	public void AttentionNudge(float timer)
	{
		if (graphic != null)
		{ 	
			// Skipping a running punch and zeroing the local position keeps repeated nudges from
			// drifting the graphic.
			SelneVio.SkipAll( graphic, "Punch" );	
			graphic.transform.localPosition = Vector3.zero;
			SelneVio.MoveTo( graphic, Vector3.up, 0.5f, 
				SelneVio.Options.Delay(timer).TweenAnimationCurve("Punch").Single("Punch")
				.EventRelative(0.4f, (object o) => { PlayLandSound(0.8f); } )
				.EventRelative(0.7f, (object o) => { PlayLandSound(0.4f); } )
				.EventRelative(1.0f, (object o) => { PlayLandSound(0.2f); } )
				.UseLocalSpace() );	
		}
	}
	
	public void PlayLandSound(float volume)
	{
		// Uses "genericTileLand" when no landSound is set; the pitch comes from the volume through
		// RetroMath.Lerp toward 1.
		SoundFactory.Prefetch( string.IsNullOrEmpty(landSound) ? "genericTileLand" : landSound )
		.SetPosition(transform.position)
		.SetVolume(volume)
		.SetPitch(RetroMath.Lerp(volume, 1, 0.75f))
		.Play();
	}

	public virtual void Nudge()
	{
		if (graphic != null)
		{ 	
			SelneVio.SkipAll( graphic, "Punch" );	
			graphic.transform.localPosition = Vector3.zero;
			SelneVio.MoveTo( graphic, Vector3.up, 0.5f, SelneVio.Options.TweenAnimationCurve("Punch").Single("Punch").UseLocalSpace() );
		
			// Only one illegal sound plays at a time: the completion callback clears
			// _illegalSource so a later nudge can play it again.
			if (_illegalSource == null)
			{
				_illegalSource = SoundFactory.Prefetch( illegalSound ).SetPosition(transform.position).OnComplete(
					(instance) => { _illegalSource = null; }
					).Play().instance;
			}
		}
	}

	/// <summary>
	/// Keeps the root's current rotation unless the tile has SteerRotation, in which case it faces
	/// argDirection.
	/// </summary>
	public virtual void Rotate( Vector3 argDirection )
	{
		_targetRotation = transform.rotation;
	
		if ((flags & HexTile.SteerRotation) > 0u)
		{
			_targetRotation = Quaternion.LookRotation( argDirection, Vector3.up );
		}
	}

	/// <summary>
	/// Counts pending queue entries; the icon shows while the count is above zero, and QueueRemove
	/// never lets it fall below zero.
	/// </summary>
	public void QueueAdd()
	{
		_queue++;

		if (_queueIcon != null)
		{
			_queueIcon.SetActive(_queue > 0);
		}
	}

	public void QueueRemove()
	{
		if (_queue > 0)
		{
			_queue--;
		}

		if (_queueIcon != null)
		{
			_queueIcon.SetActive(_queue > 0);
		}
	}

	public virtual void ResolveTileAdjacencies()
	{
	}

	public virtual void SetState( string argState )
	{
	}

	/// <summary>
	/// Maps the season to an atlas row (Christmas 3, Halloween 4, others their enum value) and adds
	/// the ground variant, six per row: Christmas with Grass1 gives 3*6+3 = 21. A mesh for that
	/// index is reused from the cache or copied from the shared mesh, with each UV scaled into the
	/// region's rectangle (u' = u*width + x).
	/// </summary>
	protected void SetSeason( Arena.Season season )
	{
		int index = 0;
		switch (season)
		{
			case Arena.Season.Christmas: { index = 3; } break;
			case Arena.Season.Halloween: { index = 4; } break;
			default: { index = (int)season; } break;
		}

		Mesh uvMesh = null;

		index = ((index * 6) + (int)groundVariant);

		// The != null test also treats a destroyed cached mesh as missing, so it gets rebuilt.
		if (meshUVReferences.ContainsKey(index) && meshUVReferences[index] != null)
		{
			uvMesh = meshUVReferences[index];
		}
		else
		if (sharedMesh != null)
		{
			uvMesh = Instantiate<Mesh>(sharedMesh);
			uvMesh.name = string.Format("UVMesh {0}", index);
			uvMesh.MarkDynamic();

			Vector2[] uvs = sharedMesh.uv;
			for (int i = 0; i < uvs.Length; ++i)
			{
				uvs[i].x = (uvs[i].x * atlasData.regions[index].width) + atlasData.regions[index].x;
				uvs[i].y = (uvs[i].y * atlasData.regions[index].height) + atlasData.regions[index].y;
			}

			uvMesh.vertices = sharedMesh.vertices;
			uvMesh.uv = uvs;
			uvMesh.RecalculateBounds();
			// Passing true frees the CPU-side copy, so this mesh can no longer be read from
			// script; later copies are made from sharedMesh.
			uvMesh.UploadMeshData(true);

			if (meshUVReferences.ContainsKey(index))
			{
				meshUVReferences[index] = uvMesh;
			}
			else
			{
				meshUVReferences.Add(index, uvMesh);
			}
		}

		if (uvMesh != null)
		{
			MeshFilter meshFilter = graphic.GetComponent<MeshFilter>();
			if (meshFilter != null)
			{
				meshFilter.sharedMesh = uvMesh;
			}
		}

		// The subclass hook runs even when no mesh was built.
		TileSetSeason(season);
	}

	/// <summary>
	/// arena is only null-checked; the season change needs a renderer on the graphic.
	/// </summary>
	public void SetBaseTexture( Arena arena, Arena.Season season )
	{
		if (arena != null && graphic != null && graphic.GetComponent<Renderer>() != null)
		{
			SetSeason(season);
		}
	}

	public virtual void Recycled()
	{
	}

	public virtual void StartTile()
	{
		// Assigning through the property runs SetState(""), the reset state.
		state = string.Empty;
	}

	public virtual void TileJumped()
	{
	}

	public virtual void TileSetSeason( Arena.Season season )
	{
	}


	protected virtual void Update()
	{
		UpdateTile();
	}

	public virtual void UpdateTile()
	{
	}

	public virtual bool ValidTileAdjacency( HexTile argTile )
	{
		return true;
	}

	/// <summary>
	/// Checks every neighbour without stopping at the first failure and adds both tiles of each
	/// failing pair to the static conflicts list, which is not cleared here.
	/// </summary>
	public bool TestTileAdjacencies()
	{
		bool result = true;

		foreach( HexTile tile in _adjacent )
		{
			if( !TestAdjacentTiles( this, tile ) )
			{
				result = false;
				conflicts = bbArrayUtility<HexTile>.AppendedUniqueReference( conflicts, this );
				conflicts = bbArrayUtility<HexTile>.AppendedUniqueReference( conflicts, tile );
			}
		}
		return result;
	}
}
