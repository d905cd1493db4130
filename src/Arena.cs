/*
 * Runs the hex sliding-tile puzzle. It builds a level from LevelSet data by spawning tile prefabs
 * at grid slots, tracks collectables and moves, and plays player moves. Update turns pointer or
 * joystick input into grid indices that QueueAdd appends to a queue. While the queue is unlocked,
 * MoveTile swaps the front tile with the sprite tile, tests every tile's adjacency rules, and then
 * either keeps the move (recording it for replay) or rolls it back from the undo stack.
 * GameOverStart scores the finished level into the profile and starts the NextLevel coroutine.
 * Much of the state is shared: HexTile statics, the static Instance, the queue and its lock
 * counter, and the undo array, which is kept the same length as the replay list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zalmeLio;
using zalmeLio.Collections;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[ AddComponentMenu("A Day in the Woods/Arena")]
public class Arena : MonoBehaviour 
{
	#region Declarations

	public enum Season
	{
		Spring,
		Summer,
		Autumn,
		Winter,
		Christmas,
		Halloween,
	}

	public enum NextLevelResult
	{
		GameOver,
		NextLevel,
		NotEnoughStars,
	}
	
	[Serializable]
	public class UndoState
	{
		[Serializable]
		public class TileState
		{
			public Vector3 position = Vector3.zero;
			public Quaternion rotation;
			public string state = string.Empty;
			public int lastMove;
		}

		public TileState[] tiles;
		public int collectedBerries;
		public int collectedFlowers;
		public int moves;

		public UndoState()
		{
			// Sizes the snapshot for the largest possible board; slot i holds the state of
			// tiles[i], so restoring depends on the tile list keeping its order.
			tiles = new TileState[Arena.maxTiles];
		}
	}

	#region Events

	public static UnityEvent onUndo = new UnityEvent();
	public static UnityEvent onUsedLife = new UnityEvent();
	public static UnityEvent onBuildLevel = new UnityEvent();

	#endregion Events

	private const int maxTiles                      = 64;
	private const int undoSteps                     = 500;

	private static Arena    _instance               = null;
	/// <summary>
	/// Grid index of the last cell QueueAdd saw. Grid indices run from 0 to 63, so any other
	/// starting value in that range would swallow the first press on that cell; it is set back to
	/// -1 when a single touch is released.
	/// </summary>
	private static  int lastClosest                 = -1;               // Can cause problems if not -1

	#region Inspector

	[SerializeField] private LevelSet _levelSet     = null;
	[SerializeField] private int _currentLevel      = 0;

	#endregion Inspector

	#region Properties

	public static int CurrentUndoCount { get; private set; }
	
	/// <summary>
	/// Returns true unconditionally, so UndoMove's limited-undo branch is not reached.
	/// </summary>
	public static bool CanUndo
	{ get { return true; } }

	#endregion Properties

	public const int MaxUndos = 6;
	/// <summary>
	/// In demo mode, CurrentLevel is clamped to levels 0 through 15 and LevelNext treats 16 as the
	/// level count.
	/// </summary>
	public const int demoLevels = 16;
	public string analyticsUrl = string.Empty;
	public const string demoPurchaseUrl = "http://store.example/a-day-in-the-woods/#buynow";

	public Camera gameCamera;
	
	public Texture2D[] matTextures;
	public Texture2D[] backTextures;
	public MeshRenderer mat;
	public MeshRenderer back;

	private UndoState[] undo;
	private HelpManager manager;
	private int collectedBerries;
	private int collectedFlowers;
	private int berries;
	private int flowers;
	private int moves;
	private UnityEngine.Random.State randomState;
	private float fadeOpacity;
	public Texture2D fadeTex;
	private HexTile girl;
	private HexTile overTile;
	private List<HexTile> tiles;
	private bool isDebrief;
	private Vector3[] hexGrid;
	private int queueLock;
	private List<int> queue;
	private bool replaying;
	private CameraLookAt look;
	private HexTile clickTile;
	private Vector3 downPosition;
	private bool retry;
	private OrbitCamera orbit;
	public static int lastTotalStars;
	private float cameraFadeTime;
	public GUISkin skin;
	private bool fullStarRating;
	private GameObject cursor;
	private bool gameOver = true;
	private bool queueEnabled = true;
	private List<int> _replay = new List<int>();

	#endregion Declarations

	public List<HexTile> Tiles { get { return tiles; } }
	public static Arena Instance { get { return _instance; } }
	public static string Runtime { get { return Mathf.RoundToInt(Time.realtimeSinceStartup).ToString(); } }
	/// <summary>
	/// Sums each level's star metric, keyed by its two-digit index ("00", "07", ...). Returns 0
	/// when there is no Arena or no level set.
	/// </summary>
	public static int TotalStars 
	{ 
		get 
		{ 
			int countTotal = 0;
			if (Instance != null && Instance.levels != null)
			{
				for (int i=0; i<Instance.levels.Count; i++)
				{				
					countTotal += ProfileController<Profiles, Profile>.CurrentProfile.stars.MetricGet(i.ToString("00"), 0);
				}
			}
			return countTotal;
	} }
	public static int MaxUnlockedLevel { get { return Mathf.Max(ProfileController<Profiles, Profile>.CurrentProfile.unlockedLevels.ToArray()); } }
	public int BerriesLevelCount { get { return berries; } }
	public int BerriesCollectedCount { get { return collectedBerries; } }

	public CameraLookAt CameraLook
	{
		get
		{
			if (null == look)
			{
				look = gameCamera.GetComponent<CameraLookAt>();
			}
			return look;
		}
	}
	public int Columns { get { return null != CurrentLevelData ? CurrentLevelData.columns : 0; } }
	public int CurrentLevel
	{
		// In demo mode both get and set clamp; for example, setting 20 stores 15.
		get { return GameController.Demo ? Mathf.Clamp(_currentLevel, 0, demoLevels - 1) : _currentLevel; }
		set { if (GameController.Demo) { _currentLevel = Mathf.Clamp(value, 0, demoLevels - 1); } else { _currentLevel = value; } }
	}
	public int Flowers { get { return flowers; } }
	public int FlowersCollectedCount { get { return collectedFlowers; } }
	public LevelSet levels { get { return _levelSet; } }
	public LevelData CurrentLevelData
	{
		get
		{
			// Returns null, after printing a notice, when the index is outside the level set;
			// Columns and Rows then report 0.
			if (levels != null && CurrentLevel < levels.Count && CurrentLevel >= 0)
			{   
				return levels[CurrentLevel];
			}
			else
			{
				print("Not found");
				return null;
			}
		}
	}
	/// <summary>
	/// Unlike CurrentLevelData, this indexes the set directly, so CurrentLevel must be in range.
	/// </summary>
	public string CurrentLevelDefinition { get { return string.Format("{0} - {1} ({2})", CurrentLevel, levels[CurrentLevel].levelName, levels[CurrentLevel].name); } }
	public static Season CurrentSeason
	{
		get
		{
			// If the stored theme is locked, falls back to the highest unlocked theme and writes
			// that back through the setter, so later reads agree.
			int season = ProfileController<Profiles, Profile>.CurrentProfile.theme;
			if (!UnlockManager.Instance.IsUnlocked(Unlockable.Theme, season))
			{
				season = UnlockManager.Instance.GetHighestUnlock(Unlockable.Theme);
				CurrentSeason = (Season) season;
			}
			return (Season) season;
		}
		set { ProfileController<Profiles, Profile>.CurrentProfile.SetTheme(value); }
	}
	public bool GameOver
	{
		get { return gameOver; }
		set
		{
			// Ending play also clears every tile highlight except the hovered tile.
			gameOver = value;
			if (gameOver && tiles != null)
			{
				DeselectTiles(null);
			}
		}
	}
	public bool IsDebrief
	{
		get { return isDebrief; }
		set
		{
			isDebrief = value;
			// Entering the debrief drops the undo history, so no undo can reach back into a
			// finished level.
			if (isDebrief) { UndoClear(); }
		}
	}
	public bool IsGirlSafe
	{
		get
		{
			// False when the level has no girl tile. Otherwise true only if none of the tiles
			// within one hex of her is a hazard.
			bool isSafe = false;
			if (girl != null)
			{
				isSafe = true;
				List<HexTile> list = ListPool<HexTile>.Get();
				GetAdjacentTiles(girl, 1, list);
				foreach (HexTile tile in list)
				{
					if (tile.isHazard)
					{
						isSafe = false;
						break;
					}
				}
				ListPool<HexTile>.Release(list);
			}
			return isSafe;
		}
	}
	public int Moves { get { return moves; } }
	public bool QueueIsLocked { get { return queueLock != 0; } }
	public int QueueLength { get { return null == queue ? 0 : queue.Count;; } }
	public bool Retry { get { return retry; } set { retry = value; } }
	public bool ReplaySpeedup { get; private set; }
	public bool Replaying
	{
		get { return replaying; }
		private set
		{
			// Every assignment posts a start or end signal, including the false set in Awake, and
			// it always cancels any speed-up.
			replaying = value;
			ReplaySpeedup = false;
			Messenger.Post(replaying ? GameSignals.ReplayStart : GameSignals.ReplayEnd);
		}
	}
	public int Rows { get { return null != CurrentLevelData ? CurrentLevelData.rows : 0; } }

	// private functions...
	private void Awake()
	{
		// Caches the orbit camera; ResetCamera and RecenterCamera drive it later.
		CameraLookAt camLook = gameCamera.GetComponent<CameraLookAt>();
		orbit = camLook.orbit;
		Replaying = false;

		fadeOpacity = 0;

		// Set up hex grid viewing coords
		hexGrid = new Vector3[maxTiles];
		// Precomputes the world position of each of the 64 grid slots. ClosestGrid searches these,
		// and queue entries are looked up through them.
		for (int i=0; i<maxTiles; i++)
		{
			hexGrid[i] = LevelData.GetTilePosition(i);
		}
	}
	private void Start()
	{
		// Captures the random state once; StartClearArena restores it, so every clear starts from
		// the same random sequence.
		randomState = UnityEngine.Random.state;
	}

	/// <summary>
	/// Returns the tiles index of the highlightable tile whose horizontal squared distance to the
	/// point is smallest and below 1, or -1 if there is none. For example, a tile 0.8 away (0.64)
	/// qualifies, while one 1.2 away (1.44) does not.
	/// </summary>
	public int ClosestTile(Vector3 argPoint)
	{
		int index   = -1;
		float sqrDist     = 1;
		float tempDist;

		int loop    = 0;
		foreach (HexTile myTile in tiles)
		{
			if (myTile.allowHighlight)
			{
				Transform t = myTile.transform;
				tempDist = bbGeometryUtility.SqrDistanceXZ(t.position, argPoint);
				if (tempDist < sqrDist)
				{
					index = loop;
					sqrDist = tempDist;
				}
			}
			loop++;
		}
		return index;
	}

	/// <summary>
	/// Same search over grid slots, but it defaults to slot 0 rather than -1 when no slot lies
	/// within one unit.
	/// </summary>
	public int ClosestGrid(Vector3 argPoint)
	{
		int index   = 0;
		float sqrDist = 1;
		float tempDist;

		int loop    = 0;
		foreach (Vector3 position in hexGrid)
		{
			tempDist = bbGeometryUtility.SqrDistanceXZ(position, argPoint);
			if (tempDist < sqrDist)
			{
				index = loop;
				sqrDist = tempDist;
			}
			loop++;
		}
		return index;
	}


	public void LostBerry()
	{
	}
	public void Collect(string argCollectable)
	{
		// The strings match tile type names; any other value changes nothing.
		if (argCollectable == "Flowers")
		{
		    collectedFlowers++;
		}
		if (argCollectable == "BerryBush")
		{
		    collectedBerries++;
		}
	}
	public void ConstrainWebDemo()
	{
		// Leaves fullscreen before opening the external page, so the browser can come to the
		// front.
		if (GameController.isWebPlayer && Screen.fullScreen)
		{
			Screen.fullScreen = false;
			Application.OpenURL(demoPurchaseUrl);
		}
	}
	public void StartCreateLevel(string levelStartType)
	{
		// The argument is only logged; each caller passes its own reason.
		Debug.LogFormat("Start level: {0}", levelStartType);
		StartCoroutine(CreateLevel());
	}
	public void ClearArena()
	{
		StartCoroutine(StartClearArena(false));
	}
	public void ClearArenaAsync()
	{
		StartCoroutine(StartClearArena(true));
	}
	/// <summary>
	/// With asynchronous false, no yield is reached, so the whole body runs inside the
	/// StartCoroutine call. CreateLevel relies on this to have the board empty before it spawns new
	/// tiles.
	/// </summary>
	private IEnumerator StartClearArena(bool asynchronous)
	{
		BubbleController.Instance.Clear();

		QueueClear();

		GameOver = true;
		IsDebrief = false;
		UnityEngine.Random.state = randomState;
		HexTile.lastMovedTile = null;
		girl = null;
		HexTile.spriteTile = null;
		collectedBerries = 0;
		collectedFlowers = 0;
		moves = 0;
		flowers = 0;
		berries = 0;
		queueLock = 0;
		// The old tiles are copied out before tiles is nulled. Update, QueueClear and the other
		// board methods then see no board while the old pieces are recycled or animated away.
		List<HexTile> oldTiles = null;
		if (null != tiles)
		{
			oldTiles = new List<HexTile>(tiles);
		}
		tiles = null;
		overTile = null;
		HexTile.spriteTile = null;

		if (null != manager)
		{
			Destroy(manager.gameObject);
			if (asynchronous)
			{
				yield return null;
			}
		}

        if (null != oldTiles)
        {
            foreach (HexTile t in oldTiles)
            {
                if (asynchronous)
                {
                    // Staggers each removal by a random wait of up to 0.01 s. Because of the
                    // restored random state, the stagger pattern is the same on every clear.
                    yield return new WaitForSeconds(UnityEngine.Random.value * 0.01f);
                    RemoveTileAsync(t);
                }
                else
                {
                    ObjectFactory.Recycle(t.gameObject);
                }
            }
        }
		
	}
	/// <summary>
	/// Tips the tile -90 degrees on X while sliding it 1 up and 20 back on Z over 1.5 s. The tile
	/// is recycled only when the move tween ends.
	/// </summary>
	private void RemoveTileAsync(HexTile t)
	{
		float delay                 = 1.5f;
		SelneVioOptions s   = SelneVio.Options.TweenCubicOut();
		SelneVio.MoveBy(t.gameObject, new Vector3(0, 1, -20), delay, s.CallbackEnd(o => ObjectFactory.Recycle(t.gameObject)));
		SelneVio.RotateBy(t.gameObject, Quaternion.Euler(-90, 0, 0), delay, SelneVio.Options.TweenCubicOut());
	}

    /// <summary>
    /// Counts CreateLevel calls; each call keeps the value it incremented as its own license.
    /// </summary>
    public static int createLevelLicense { get; private set; }

	/// <summary>
	/// Builds the current level from scratch. It clears the queue and board, spawns each tile at
	/// its index's grid slot, and records the girl, sprite and cottage tiles in their fields. It
	/// also counts berries and flowers, resets the HUD, resolves adjacencies, resets the camera and
	/// undo history, highlights valid moves and fires onBuildLevel. If the profile holds saved
	/// progress for this level, it then asks whether to replay it.
	/// </summary>
	public IEnumerator CreateLevel()
    {
		int license = ++createLevelLicense;
		_replay = new List<int>();

        Debug.Log("Create Level");

        if (license != createLevelLicense) { yield break; }

		ProfileController<Profiles, Profile>.CurrentProfile.lastLevel = CurrentLevel;
		Input.ResetInputAxes();
		QueueClear();
		ClearArena();

		if (CurrentLevelData.helpManager != null)
		{
			manager = Instantiate(CurrentLevelData.helpManager);
		}

		// Pre-sizes the list to columns × rows.
		tiles = new List<HexTile>(Columns * Rows);
		GameController.Instance.statePlay.SetMoves(moves);
		GameController.Instance.statePlay.SetPar(CurrentLevelData.par);
		GameController.Instance.statePlay.SetLevel(CurrentLevelName());
		Vector3 pos = Vector3.zero;
		// Reapplies the season so the mat and backdrop textures match the profile before any tiles
		// are spawned.
		SetSeason((int)CurrentSeason);
        
		for (int i = 0; i < CurrentLevelData.tiles.Length; i++)
		{
			pos = LevelData.GetTilePosition(i);
			// Tile i starts at the slot that hexGrid[i] also holds, because both come from
			// LevelData.GetTilePosition.
			HexTile tile = CreateTile(CurrentLevelData.tiles[i].tileType, CurrentLevelData.tiles[i].variant, pos, CurrentLevelData.tiles[i].rotation);
			if (tile.tileType == "Girl")
			{
				girl = tile;
			}
			else if (tile.tileType == "Sprite")
			{
				HexTile.spriteTile = (HexEmpty)tile;
			}
			else if (tile.tileType == "Cottage")
			{
				HexTile.cottageTile = (HexCottage)tile;
			}
            else if (tile.tileType == "BerryBush")
            {
                berries++;
            }
            else if (tile.tileType == "Flowers")
            {
                flowers++;
            }
            tiles.Add(tile);
		}
		
		if (MusicManager.Instance)
		{
			MusicManager.Instance.ReevaluateTracks();
		}

		GameController.Instance.statePlay.ShowBerry(berries > 0);
		GameController.Instance.statePlay.SetBerryCollected(false);
		GameController.Instance.statePlay.SetBerryLost(false);
		GameController.Instance.statePlay.ShowFlowers(flowers);
		GameController.Instance.statePlay.SetFlowersCollected(0);
		GameController.Instance.statePlay.ResetGui();
		RecomputeAdjacentTiles();
		ResolveAllTiles();
		HexTile.RotateTrims();
		ResetCamera();
		// Moves are only accepted once the board, adjacencies and camera are fully set up.
		GameOver = false;
		UndoClear();
		SoundFactory.Prefetch("sfxLevelStart").Play();
		ShowValidMoves();

		if (onBuildLevel != null)
		{
			onBuildLevel.Invoke();
		}

		if (ProfileController<Profiles, Profile>.CurrentProfile.HasReplayLevel(CurrentLevel))
		{
			// Recover previous progress
			Debug.Log("Load level progress");
			
			// 0 means no answer yet, 1 means replay and -1 means discard; the loop below polls it
			// once per frame.
			int doReplay = 0;
			GameController.Instance.ShowConfirmation("LEVEL_PROGRESS", "YES", "NO",
				()=> { doReplay = 1; },
				()=> { doReplay = -1; },
				null );

			while (doReplay == 0) { yield return null; }

			if (doReplay == 1)
			{
				// Replays the saved moves on the board just built, without another reset.
				_replay = ProfileController<Profiles, Profile>.CurrentProfile.GetReplay(CurrentLevel);
				StartCoroutine(Replay(false));
			}
			else
			{
				ProfileController<Profiles, Profile>.CurrentProfile.ClearReplayLevel(CurrentLevel);
			}

		}
		else
		{
			// With no saved progress to restore, this draws attention to the collectables instead.
			PingCollectables(true, true, true);
		}
    }

	public string CurrentLevelName()
	{
		return string.Format("{0} - {1}", (CurrentLevel + 1), CurrentLevelData.levelName);
	}

	public static void PingCollectables(bool flower, bool berry, bool delay)
	{
		// && binds tighter than ||, so berry obstacle tiles match whenever berry is true, whatever
		// their state.
		List<HexTile> collectables = Instance.Tiles.FindAll(t=>{return t.state == string.Empty && flower && t is HexCollectable || berry && t is HexCollectableObstacle; });
		if (delay)
		{
			for (int i=0; i<collectables.Count; i++)
			{
				// Staggers the nudges, so the first starts at 1.1 s, the second at 1.3 s, the
				// third at 1.5 s, and so on.
				collectables[i].AttentionNudge(1.1f + i * 0.2f);
			}
		}
		else
		{
			for (int i=0; i<collectables.Count; i++)
			{
				collectables[i].AttentionNudge(0);
			}
		}
	}

	/// <summary>
	/// Looks up the prefab by type and variant and returns null if there is none. Rotation is given
	/// in hex steps of 60 degrees, so 2 gives 120 degrees. The variant and season texture are
	/// applied before Spawn.
	/// </summary>
	public HexTile CreateTile(string argType, int argVariant, Vector3 argPosition, int argRotation)
    {
		GameObject largeScenery = ObjectRegistry.GetPrefab( argType, argVariant );
		if (largeScenery)
		{
			ObjectFactorySpawnHandler handler = ObjectFactory.Prefetch(largeScenery.name).Parent(transform).Position(argPosition).Rotation(Quaternion.Euler(0, argRotation * 60, 0));
			IVariable v = handler.instance.GetComponent<IVariable>();
			if (v != null)
			{
				v.SetVariant(argVariant);
			}
			HexTile tile = handler.GetComponent<HexTile>();
			tile.SetBaseTexture(Arena.Instance, CurrentSeason);
			handler.Spawn();
			return tile;
		}
		return null;
    }
	/// <summary>
	/// Clears the trim on every tile except the excluded ones and the hovered tile. RefreshBoard
	/// passes in the tiles ShowValidMoves just highlighted, so those keep their trims.
	/// </summary>
	private void DeselectTiles(List<HexTile> excludeTiles)
	{
		if (tiles != null)
		{
			foreach (HexTile tile in tiles)
			{
				if (excludeTiles != null && excludeTiles.Contains(tile))
				{
					continue;
				}
				if (tile == overTile)
				{
					continue;
				}
				tile.trim = HexTile.Trim.None;
			}
		}
	}
	/// <summary>
	/// Locks input and removes every highlight, including the hover.
	/// </summary>
	private void GameLock()
	{
		GameController.InputLock();
		overTile = null;
		DeselectTiles(null);
	}
	/// <summary>
	/// Releases input and re-highlights the tiles next to the sprite.
	/// </summary>
	private void GameUnlock()
	{
		GameController.InputUnlock();
		ShowValidMoves();
	}
	/// <summary>
	/// Returns true if the game was already over or the level is now complete, and false while
	/// flowers remain. Scoring gives 1 star for all flowers, plus 1 for all berries and 1 for
	/// finishing within par. For example, all flowers, 1 of 2 berries and 12 moves against a par of
	/// 14 gives 2 stars.
	/// </summary>
	public bool GameOverStart()
	{
		if (gameOver)
		{
			return true;
		}

		ProfileController<Profiles, Profile>.CurrentProfile.ClearReplayLevel(CurrentLevel);

		if (flowers == collectedFlowers)
		{
			// Next Level	   
			int nLevelStars = 1;

			if (BerriesLevelCount == BerriesCollectedCount)
			{
				Analytics.CustomEvent("LevelMetric", new Dictionary<string, object>{ {"Level", Arena.Instance.CurrentLevel}, { "Berries", BerriesLevelCount } });
				nLevelStars++;	
			}

			if (moves <= CurrentLevelData.par)
			{
				Analytics.CustomEvent("LevelMetric", new Dictionary<string, object>{ {"Level", Arena.Instance.CurrentLevel}, { "Moves", moves } });
				nLevelStars++;
			}

			Analytics.CustomEvent("LevelMetric", new Dictionary<string, object>{ {"Level", CurrentLevel}, { "Stars", nLevelStars } });

			lastTotalStars = TotalStars;

			int levelStars = ProfileController<Profiles, Profile>.CurrentProfile.stars.MetricGet(CurrentLevel.ToString("00"), 0);
			// Writes the result only if it has at least the stored stars. It is then saved when it
			// has fewer or equal moves than the stored best, when no best is stored (-1 by
			// default), or when the stars improved. For example, with 2 stars stored at 20 moves,
			// 2 stars in 18 moves is saved and 2 stars in 22 is not.
			if (levelStars <= nLevelStars)
			{
                int currentBestLevelMoves = ProfileController<Profiles, Profile>.CurrentProfile.moves.MetricGet(CurrentLevel.ToString("00"), -1);
                if (currentBestLevelMoves >= this.moves || currentBestLevelMoves <= 0 || levelStars < nLevelStars)
				{
					ProfileController<Profiles, Profile>.CurrentProfile.LevelCompleted(CurrentLevel);
					ProfileController<Profiles, Profile>.CurrentProfile.moves.MetricSet(CurrentLevel.ToString("00"), moves);
					ProfileController<Profiles, Profile>.CurrentProfile.stars.MetricSet(CurrentLevel.ToString("00"), nLevelStars);
					ProfileController<Profiles, Profile>.CurrentProfile.berry.MetricSet(CurrentLevel.ToString("00"), collectedBerries);
				}
			}

			uint crownSum = 0;
			// Counts the crowned levels among the first 60 and logs only when all 60 are crowned.
			for (int i=0; i<60; i++)
			{
				if (ProfileController<Profiles, Profile>.CurrentProfile.IsCrowned(i))
				{
					crownSum += 1;
				}
			}
			if (crownSum == 60) Debug.Log("Got CROWN 60");

			// Advance to next level....
			// This is started by name so that NextLevelCancel can stop it with
			// StopCoroutine(string).
			StartCoroutine("NextLevel");
			return true;
		}
		return false;
	}
	/// <summary>
	/// The list parameter hides the field, so this.tiles is the board. It picks tiles whose
	/// horizontal squared distance is below 3·distance + 0.01, which is 3.01 for one step; the 0.01
	/// margin absorbs float error at exactly 3. The list is cleared first.
	/// </summary>
	private void GetAdjacentTiles(HexTile argTile, int argDistance, List<HexTile> tiles)
	{
		tiles.Clear();
		foreach (HexTile myTile in this.tiles)
		{
			if (myTile == argTile)
			{
				continue;
			}
			if (Vector3.ProjectOnPlane(myTile.transform.position - argTile.transform.position, Vector3.up).sqrMagnitude < 3*argDistance + 0.01f)
			{
				tiles.Add(myTile);
			}
		}
	}
	private IEnumerator CompletedGame(string argTargetLevel)
	{
		// Fades to black over cameraFadeTime, which NextLevel sets from the end sound's length,
		// before loading the scene by name.
		yield return CameraFade.FadeCameraOut(Camera.main, new Color(0, 0, 0), 0.0f, cameraFadeTime, null, null);
		SceneManager.LoadScene(argTargetLevel);
	}
	/// <summary>
	/// Beyond the last level, it plays the end scene and returns GameOver; for example, demo level
	/// 15 gives next 16, which is at least 16. Otherwise the next level's world must be unlocked,
	/// or nothing changes and NotEnoughStars is returned.
	/// </summary>
	public NextLevelResult LevelNext()
	{
		int nextLevel = CurrentLevel + 1;
		int maxLevel = GameController.Demo ? demoLevels : levels.Count;
        
        // Level Up bing!!
		if (nextLevel >= maxLevel)
		{
			if (GameController.Demo)
			{
				Analytics.CustomEvent("DemoComplete", null);
			}
			else
			{
				Analytics.CustomEvent("GameComplete", null);
			}
			StartCoroutine(CompletedGame(GameController.Demo ? "demoEnd" : "endGameCredits"));
			return NextLevelResult.GameOver;
		}

		if (!levels.worlds[levels[nextLevel].world].IsUnlocked())
		{
			return NextLevelResult.NotEnoughStars;
		}

		// Make it so...
		CurrentLevel = nextLevel;
		StartCreateLevel("Next Level");
		return NextLevelResult.NextLevel;
	}
	public void LevelPrevious()
	{
		// Wraps around, so from level 0 it goes to the last level.
		CurrentLevel = ((CurrentLevel - 1) + levels.Count) % levels.Count;
		StartCreateLevel("Previous Level");
	}
	public void LevelRetry()
	{
		StartCreateLevel("Retry Level");
	}
	/// <summary>
	/// A tile can move only if it is not the sprite, is not flagged Fixed, is marked isMovable, and
	/// sits next to the sprite tile. Tiles are moved by swapping them with the sprite tile.
	/// </summary>
	private bool Movable(HexTile argTile)
	{
		if (argTile == HexTile.spriteTile || (argTile.flags & HexTile.Fixed) > 0)
		{
			// Sprite is never movable!
			return false;
		}

		if (argTile.isMovable)
		{
			List<HexTile> tList = ListPool<HexTile>.Get();
			GetAdjacentTiles(argTile, 1, tList);
			if (null != tList)
			{
				foreach (HexTile t in tList)
				{
					if (t == HexTile.spriteTile)
					{
						// The pooled list is released on both exits.
						ListPool<HexTile>.Release(tList);
						return true;
					}
				}
			}
			ListPool<HexTile>.Release(tList);
		}
		return false;
	}
	public void RefreshBoard()
	{
		DeselectTiles(ShowValidMoves());
	}
	/// <summary>
	/// Plays the move at the front of the queue as a trial. It snapshots the board, swaps the tile
	/// with the sprite, recomputes adjacencies and tests every tile. If the test passes, the
	/// positions are put back so JumpTo can animate the move, and the move is logged for replay and
	/// taken off the queue. If it fails, the snapshot is popped back and the conflicting tiles are
	/// nudged.
	/// </summary>
	private void MoveTile()
	{
		if (!queueEnabled)
		{
			return;
		}

		GameController.Instance.statePlay.ShowMustCollectFlowers(false);

		HexTile moveTile = QueueTileNext();
		if (!Movable(QueueTileNext()) || GameOver)
		{
			// An illegal or late move drops the whole queue, not just this entry.
			QueueClear();
			queue = null;
			return;
		}
		else
		{
			RefreshBoard();
			// Pushed before the swap, so a failed test can be undone by popping this snapshot.
			UndoPush();
			HexTile.lastMovedTile = null;
	
			// Actually move
			Vector3 current = moveTile.transform.position;
			Vector3 hole = HexTile.spriteTile.transform.position;
			moveTile.transform.position = hole;
			HexTile.spriteTile.transform.position = current;
			moves++;
			
			RecomputeAdjacentTiles();
			ResolveAllTiles();
			ResolveAllTiles();

			HexTile.lastMovedTile = moveTile;

			bool passed = TestAllTiles();

			if (passed)
			{
				RefreshBoard();

				// Move back
				moveTile.transform.position = current;
				HexTile.spriteTile.transform.position = hole;
				// The sprite is returned to its own position first, so JumpTo starts from the
				// pre-move layout; it is then parked at the tile's old spot.
				moveTile.JumpTo(HexTile.spriteTile);
				HexTile.spriteTile.transform.position = current;
				
				RecomputeAdjacentTiles();
				ResolveAllTiles();
				HexTile.RotateTrims();

				if (!replaying && !gameOver)
				{
					// Log replay and save.
					_replay.Add(queue[0]);
					ProfileController<Profiles, Profile>.CurrentProfile.SetReplay(CurrentLevel, _replay);
				}

				queue.RemoveAt(0);

				// Apply any accumulated actions...
				if (HexTile.actions != null)
				{
					foreach (var tileActionFunc in HexTile.actions)
					{
						tileActionFunc();
					}
						
					HexTile.actions = null;
				}

				// Raises the lock so Update starts no further queued move until QueueUnlock lowers
				// it again.
				QueueLock();
			}
			else
			{
				// Restores the snapshot pushed above and trims the replay back to the undo count,
				// leaving the move counter unchanged.
				UndoPop(false);
				
				QueueClear();
				RecomputeAdjacentTiles();
				ResolveAllTiles();

				if (HexTile.conflicts != null)
				{
					foreach (HexTile conflict in HexTile.conflicts)
					{
						conflict.Nudge();
					}
				}
				HexTile.actions = null;
			}
		}
		GameController.Instance.statePlay.SetMoves(moves);
	}
	private void NextLevelCancel()
	{
		// Works because GameOverStart starts the coroutine by its string name.
		StopCoroutine("NextLevel");
	}
	/// <summary>
	/// Runs the end-of-level sequence. Setting GameOver first blocks input and clears highlights,
	/// and the coroutine then waits for the "collect" animations to finish. On the last level, if
	/// the crowning message has not been seen, it zooms to the cottage and hands over to LevelNext.
	/// Otherwise it plays the door sound, prompts the player to continue, shows the optional sound
	/// and tip, and opens the debrief.
	/// </summary>
	private IEnumerator NextLevel()
	{
		if (GameOver)
		{
			yield break;
		}

		// Read before anything else so the last-level check later uses the level that was just
		// finished.
		int nextLevel = CurrentLevel + 1;
		int maxLevels = GameController.Demo ? demoLevels : levels.Count;
		retry = false;
		GameOver = true;

		yield return new WaitForSeconds(0.3f);

		// Wait for any remaining juices to complete, ie. animations in flight.
		while (SelneVio.Instance.juices.Find(j=>{ return j.identifier == "collect"; }) != null)
		{
			yield return new WaitForSeconds(0.3f);
		}

        GameController.Instance.BlankState();

		yield return new WaitForSeconds(0.5f);
		GameController.Instance.GameEnd();
		yield return new WaitForSeconds(0.3f);
		Instance.ResetCamera();

        while (GameController.Instance.statePlay.InTransition)
        {
            yield return null;
        }

        if (nextLevel >= maxLevels && !ProfileController<Profiles, Profile>.CurrentProfile.seenCrowningMessage)
        {
			IsDebrief = true;
			GameController.Instance.BlankState();
			cameraFadeTime = SoundFactory.Prefetch("sfxLevelEnd").Play().LengthFromPitch;

			GameController.Instance.stateDebrief.ZoomToCottage(false, cameraFadeTime);
			LevelNext();
			yield break;
        }
		SoundFactoryHandle source = SoundFactory.Prefetch("sfxDebriefDoor").Play();
		// Posts the prompt three quarters of the way through the door sound.
		yield return new WaitForSeconds(source.instance.length * 0.75f);
		Messenger.Post(GameSignals.TapToContinue);

		// Say? Latish the better to see the tap to continue...
		if (Instance.CurrentLevelData.completeSound != string.Empty)
		{
			SoundFactory.Prefetch(Instance.CurrentLevelData.completeSound).Play();
		}

		// Show Tip!
		if (Instance.CurrentLevelData.completeString != string.Empty)
		{
			HexTile.cottageTile.ShowMessage();
		
			GameController.Instance.statePlay.PressAnyKey = true;
			// Holds here until the cottage bubble closes.
			while ( HexTile.cottageTile.BubbleShowing )
			{
				yield return null;
			}
			GameController.Instance.statePlay.PressAnyKey = false;
		}

		// Instantiate Debrief / close door
		yield return new WaitForSeconds(0.05f);
		IsDebrief = true;
		SoundFactory.Prefetch("sfxLevelEnd").Play();
		GameController.Instance.Debrief();
	}
	private void HandleLostBerry(MessageLostBerry message)
	{
		// The HUD shows the berry-lost state both ways, but the sound plays only when a berry is
		// lost.
		GameController.Instance.statePlay.SetBerryLost(message.lost);
		if (message.lost)
		{
			SoundFactory.Prefetch("sfxBerriesLost").Play();
		}
	}

	// MonoBehaviour Interface...

	private void OnEnable()
	{
		// The first Arena to be enabled becomes Instance; later ones do not replace it.
		if (_instance == null)
		{
			_instance = this;
		}

		Messenger.AddListener<MessageLostBerry>(HandleLostBerry);
	}
	private void OnDisable()
	{
		Messenger.RemoveListener<MessageLostBerry>(HandleLostBerry);
	}
	private void OnGUI()
	{
		if (fadeOpacity > 0)
		{
			// Draws a black overlay whenever fadeOpacity is above zero; the rectangle overshoots
			// the screen edges so none show at the borders.
			GUI.color = Color.black * fadeOpacity;

			GUI.DrawTexture(new Rect(-10, -10, Screen.width + 50, Screen.height + 50), fadeTex, ScaleMode.StretchToFill);
		}
	}

	#region Queue functionality????

	/// <summary>
	/// Returns false only when the tile at that slot has type "Null". It returns true when the slot
	/// is queued, when the index repeats the last one (so dragging over a cell queues it once), or
	/// when no tile is near.
	/// </summary>
	private bool QueueAdd(int index)
	{
		if (queue == null)
		{
			queue = new List<int>();
		}
		
		// Performance optimization - don't do anything is index is same as last
		// So mouse move doesn't continually put stuff into queue
        if (index == lastClosest)
        {
            return true;
        }
        // Updated before the tile check, so a cell that was just rejected returns true if it is
        // reached again straight away.
        lastClosest = index;
        
		int n = ClosestTile(hexGrid[index]);
		if (n < 0)
		{
			return true;
		}
		HexTile tile = tiles[n];
		if (tile.type != "Null")
		{
			queue.Add(index);
			return true;
		}
		return false;
	}
	private void QueueClear()
	{
		// Also clears each tile's queue marker and resets the lock, so a cleared queue never stays
		// locked.
		if (tiles != null)
		{
			foreach (HexTile tile in tiles)
			{
				if (null != tile)
				{
					tile.QueueRemove();
				}
			}
		}
		queueLock = 0;
		queue = null;
	}
	public void QueueLock()
	{
		queueLock++;
	}
	/// <summary>
	/// Grid indices refer to places, not tiles. Tiles move, so this finds whichever tile now sits
	/// at the front index's slot.
	/// </summary>
	public HexTile QueueTileNext()
	{
		if (queue == null || queue.Count == 0)
		{
			return null;
		}
		int n = ClosestTile(hexGrid[queue[0]]);
		if (n < 0)
		{
			return null;
		}
		return tiles[n];
	}
	public void QueueUnlock()
	{
		// The counter never goes below zero.
		if (queueLock == 0)
		{
			return;
		}
		queueLock--;
	}

	#endregion Queue functionality

	private void RecomputeAdjacentTiles()
	{
		// Allocates each adjacency list once with room for six hex neighbours, then refills it.
		// Every tile is compared against every other, so the cost grows with the square of the
		// tile count.
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].adjacent == null)
			{
				tiles[i].adjacent = new List<HexTile>(6);
			}
			GetAdjacentTiles(tiles[i], 1, tiles[i].adjacent);
		}
	}
	public void ResetCamera()
	{
		CameraLookAt cameraLook = gameCamera.GetComponent<CameraLookAt>();
		orbit = cameraLook.orbit;

		// Distance, default distance and focus all come from the level data, so the reset view
		// differs per level.
		orbit.orbitDistance = levels[CurrentLevel].cameraDistance;
		orbit.orbitDistanceDefault = levels[CurrentLevel].cameraDistance;
		orbit.orbitPosition = levels[CurrentLevel].cameraFocus;
		orbit.Recenter();

		GameController.Instance.lookAtTarget.position = levels[CurrentLevel].cameraFocus;

		// In the editor outside play mode, copies the orbit pose straight onto the camera.
		if (Application.isEditor && !Application.isPlaying)
		{
			cameraLook.transform.position = orbit.transform.position;
			cameraLook.transform.rotation = orbit.transform.rotation;
		}
	}
	public void RecenterCamera(HexTile argTile)
	{
		// Moves the orbit pivot and the look-at target together, so the camera frames the clicked
		// tile.
		orbit.orbitPosition = argTile.transform.position;
		GameController.Instance.lookAtTarget.position = argTile.transform.position;
	}
	/// <summary>
	/// Plays the recorded moves through the normal queue. With doReset, it first rebuilds the
	/// level, and because CreateLevel replaces _replay with a fresh list, the moves are held aside
	/// and restored afterwards. Input stays locked until the queue empties, and touching the screen
	/// sets ReplaySpeedup.
	/// </summary>
	private IEnumerator Replay(bool doReset)
	{
		if (doReset)
		{
			List<int> replay = _replay;
			yield return ResetLevel(0);
			_replay = replay;
			HexTile.spriteTile.Snap();
			Replaying = true;
			yield return new WaitForSeconds(1.0f);
		}
		else
		{
			yield return new WaitForSeconds(0.125f);
			Replaying = true;
			yield return new WaitForSeconds(1.0f);
		}
		// This is a copy, because MoveTile takes each move off the queue as it plays it.
		queue = new List<int>(_replay.ToArray());

		// Short pause at the beginning.
		GameController.InputLock();
		ReplaySpeedup = false;
		while (null != queue && queue.Count > 0)
		{
			ReplaySpeedup = UserInput.Touches() > 0;
			yield return null;
		}
		ReplaySpeedup = false;
		if (GameOver)
		{
			yield return ResetLevel(0);
		}
		if (!doReset)
		{
			yield return new WaitForSeconds(1.5f);
		}
		GameController.InputUnlock();
		Replaying = false;
	}
	/// <summary>
	/// Returns the Coroutine so callers can yield on it. It does nothing outside a session or once
	/// the game is over, and any positive resetTime waits a fixed 0.3 s; ResetLevel(2) still waits
	/// 0.3 s.
	/// </summary>
	public Coroutine ResetLevel(float resetTime)
	{
		return StartCoroutine(ResetLevelCoroutine(resetTime));
	}
	private IEnumerator ResetLevelCoroutine(float resetTime)
	{
		if (!GameController.GameInSession || GameOver)
		{
			yield break;
		}

		// Starting over discards the saved progress for this level.
		ProfileController<Profiles, Profile>.CurrentProfile.ClearReplayLevel(CurrentLevel);

		HelpManager.HideAll();
		GameOver = true;
		if (resetTime > 0)
		{
			yield return new WaitForSeconds(0.3f);
		}
		StartCreateLevel("Reset Level Coroutine");
	}
	private void ResolveAllTiles()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			tiles[i].ResolveTileAdjacencies();
		}
	}

    public bool SetSeason(int season)
    {
		// An unknown season falls back to the first enum value; for example, 9 becomes Spring. The
		// value then indexes matTextures and backTextures, so each array needs one entry per
		// Season.
		int[] seasons = Enum.GetValues(typeof(Season)) as int[];
		bool found = false;
		for (int i=0; i<seasons.Length; i++)
		{
			if (season == seasons[i])
			{
				found = true;
				break;
			}
		}
		if (!found)
		{
			season = seasons[0];
		}
		// Returns whether the season actually changed; the textures and the tile updates are
		// applied either way.
		bool change = CurrentSeason != (Season) season;
        CurrentSeason = (Season) season;
        mat.material.mainTexture = matTextures[season];
        back.material.mainTexture = backTextures[season];
		MessageSetSeason.Send((Season)season);

		if (null != Tiles)
		{
			foreach (HexTile tile in Tiles)
			{
				if (tile != null)
				{
					tile.SetBaseTexture(Arena.Instance, CurrentSeason);
				}
			}
		}
		
		return change;
    }
	private void ClearValidMoves()
	{
		foreach (HexTile myTile in Tiles)
		{
			myTile.trim = HexTile.Trim.None;
		}
	}
	/// <summary>
	/// Marks each neighbour of the sprite: the hovered one as Edit, the others as Valid or Conflict
	/// by isMovable. It returns a fresh list rather than a pooled one because RefreshBoard hands it
	/// on to DeselectTiles.
	/// </summary>
	private List<HexTile> ShowValidMoves()
	{
		List<HexTile> highlights = new List<HexTile>();
		if (HexTile.spriteTile != null)
		{
			List<HexTile> adjacent = ListPool<HexTile>.Get();
			GetAdjacentTiles(HexTile.spriteTile, 1, adjacent);
			if (null != adjacent)
			{
				foreach (HexTile myTile in adjacent)
				{
					if (myTile == overTile)
					{
						myTile.trim = HexTile.Trim.Edit;
					}
					else
					{
						myTile.trim = myTile.isMovable ? HexTile.Trim.Valid : HexTile.Trim.Conflict;
					}
					highlights.Add(myTile);
				}
			}
			ListPool<HexTile>.Release(adjacent);
		}
		return highlights;
	}
	public void GameSessionRestart()
	{
		StartCreateLevel("Session Restart");
	}
	private bool TestAllTiles()
	{
		HexTile.conflicts = null;
		bool passed = true;
		for (int i = 0; i < tiles.Count; i++)
		{
			// &= always evaluates the right side, so every tile is tested and can add to
			// HexTile.conflicts even after a failure.
			passed &= tiles[i].TestTileAdjacencies();
		}
		return passed;
	}
	public void UndoClear()
	{
		undo = null;
		CurrentUndoCount = 0;
	}
	public void UndoMove()
	{
		// A successful pop counts the undo, fires onUndo, and plays the flash and sound.
		if (CanUndo && UndoPop(true))
		{
			CurrentUndoCount++;
			if (null != onUndo)
			{
				onUndo.Invoke();
			}
			GameController.Instance.statePlay.ShowFlash();
			SoundFactory.Prefetch("sfxUndo").Play();
		}
		else if (!CanUndo)
		{
			SoundFactory.Prefetch("sfxMoveIllegal").Play();

			if (ProfileController<Profiles, Profile>.HasCurrentProfile && !ProfileController<Profiles, Profile>.CurrentProfile.seenLimitedUndoMessage)
			{
				GameController.Notify("LIMITEDUNDOS");
				ProfileController<Profiles, Profile>.CurrentProfile.seenLimitedUndoMessage = true;
            }
		}
	}
	/// <summary>
	/// Restores the latest snapshot and removes it. It returns false when there is none or the game
	/// is over. stopAnimations is true for a player undo and false for MoveTile's rollback of a
	/// failed trial.
	/// </summary>
	private bool UndoPop(bool stopAnimations)
	{
		if (undo == null || undo.Length == 0 || GameOver)
		{
			return false;
		}

		QueueClear();
		iTween.Stop(gameObject, true);

		HexTile.lastMovedTile = null;
		
		int last = undo.Length - 1;
		UndoState state = undo[last];

		// Goals etc...
		collectedBerries = state.collectedBerries;
		collectedFlowers = state.collectedFlowers;
		moves = state.moves;

		// Reset board positions
		for (int i = 0; i < tiles.Count; i++)
		{
			tiles[i].transform.position = state.tiles[i].position;
			tiles[i].graphic.transform.rotation = state.tiles[i].rotation;
			tiles[i].state = state.tiles[i].state;
			tiles[i].MovedTurn = state.tiles[i].lastMove;
			SelneVio.StopAll(tiles[i].graphic);
			// Sets the sprite tile's graphic half a unit up and every other graphic at its origin,
			// since stopping the tweens can leave them mid-hop.
			tiles[i].graphic.transform.localPosition = (tiles[i] == HexTile.spriteTile) ? (Vector3.up * 0.5f) : Vector3.zero;
		}

		if (stopAnimations)
		{
			GameController.Instance.statePlay.StopCollectableAnimations();
		}

		GameController.Instance.statePlay.SetBerryCollected(collectedBerries > 0);
		GameController.Instance.statePlay.SetFlowersCollected(collectedFlowers);
		GameController.Instance.statePlay.SetMoves(moves);
		undo = bbArrayUtility<UndoState>.Deleted(undo, last, 1);

		overTile = null;
		RecomputeAdjacentTiles();
		ResolveAllTiles();
		HexTile.RotateTrims();
		ClearValidMoves();
		ShowValidMoves();

		// Remove undone moves from the replay...
		while (_replay.Count > undo.Length)
		{
			_replay.RemoveAt(_replay.Count - 1);
		}

		return true;
	}
	
	/// <summary>
	/// Builds the same snapshot as UndoPush without adding it to the history.
	/// </summary>
	private UndoState GetBoardState()
	{
		UndoState state = new UndoState();
		state.collectedBerries = collectedBerries;
		state.collectedFlowers = collectedFlowers;
		state.moves = moves;
		for (int i = 0; i < tiles.Count; i++)
		{
			state.tiles[i] = new UndoState.TileState();
			state.tiles[i].position = tiles[i].transform.position;
			state.tiles[i].rotation = tiles[i].graphic.transform.rotation;
			state.tiles[i].state = tiles[i].state;
			state.tiles[i].lastMove = tiles[i].MovedTurn;
		}
		return state;
	}
	private void UndoPush()
	{
		// History stops at 500 snapshots; beyond that, moves are not recorded for undo.
		if (undo != null && undo.Length >= undoSteps)
		{
			return;
		}
	
		UndoState state = new UndoState();
		state.collectedBerries = collectedBerries;
		state.collectedFlowers = collectedFlowers;
		state.moves = moves;
		for (int i = 0; i < tiles.Count; i++)
		{
			state.tiles[i] = new UndoState.TileState();
			state.tiles[i].position = tiles[i].transform.position;
			state.tiles[i].rotation = tiles[i].graphic.transform.rotation;
			state.tiles[i].state = tiles[i].state;
			state.tiles[i].lastMove = tiles[i].MovedTurn;
		}
		undo = bbArrayUtility<UndoState>.Appended(undo, state);
	}
	/// <summary>
	/// Ignored outside a session, while input is locked, or while the undo flash plays. Since U is
	/// read with GetKey every frame, holding it undoes once per flash rather than once per frame.
	/// </summary>
	public void UndoLastMove()
	{
		if (!GameController.GameInSession || GameController.InputLocked)
		{
			return;
		}

		if (!GameController.Instance.statePlay.Flashing)
		{
			UndoMove();
		}
	}
	/// <summary>
	/// Handles hotkeys and runs one queued move per frame while the queue is unlocked. It also lets
	/// a click recenter the camera and turns pointer hover and presses into highlights and queue
	/// entries. A press and release on the same tile within 10 pixels recenters; for example, an
	/// 8-pixel drift gives 64, which is below 100.
	/// </summary>
	private void Update()
	{
		// Cheat hotkeys???
		if (DevConsole.cheats)
		{
			if (Input.GetKeyUp(KeyCode.KeypadMinus))
			{
				LevelPrevious();
			}
			if (Input.GetKeyUp(KeyCode.KeypadPlus))
			{
				LevelNext();
			}
			if (Input.GetKeyUp(KeyCode.KeypadMultiply))
			{
				fullStarRating = true;
				GameOverStart();
			}
			if (Input.GetKeyUp(KeyCode.P))
			{
				// Replay Saved
				StartCoroutine(Replay(true));
			}
			if (Input.GetKeyUp(KeyCode.R))
			{
				// Clickthrough!
				_replay.Clear();
			}
		}
		
		// Outside the cheat block, R also always triggers the controller reset.
		if (Input.GetKeyUp(KeyCode.R))
		{
			GameController.Instance.OnReset();
		}
		if (Input.GetKey(KeyCode.U))
		{
			UndoLastMove();
		}
		if (Input.GetButtonUp("Reset Camera"))
		{
			ResetCamera();
		}

		// Run any moves in the queue
		if (queue != null && queue.Count > 0 && !QueueIsLocked)
		{
			MoveTile();
		}
		else if (queue != null && queue.Count == 0)
		{
			if (replaying)
			{
				Replaying = false;
			}
		}

		// Hover tile...
		Vector3 mouse;
		// This recenter pass runs even while input is locked, but only inside the orbit's active
		// input rectangle.
		if (!gameOver && tiles != null && bbCameraUtility.MouseOnPlane(out mouse, Vector3.up, 0))
		{
			int closestTile = ClosestTile(mouse);
			HexTile tile = null;
			if (closestTile >= 0)
			{
				tile = tiles[closestTile];
			}
			else
			{
				// With no tile under the pointer, this returns from Update altogether, skipping
				// the input handling below.
				return;
			}
			// && binds before ||: a right press on a tile whose type is not "Null", or a left
			// press inside the orbit area.
			if (tile.tileType != "Null" && UserInput.Down(1) || UserInput.Down(0) && orbit.enabled && orbit.activeInputRectangle.Contains(UserInput.Position(0)))
			{
				clickTile = tile;
				downPosition = UserInput.Position(0);
			}
			if (UserInput.Up(1) || UserInput.Up(0) && orbit.enabled && orbit.activeInputRectangle.Contains(UserInput.Position(0)))
			{
				if (Vector3.SqrMagnitude(downPosition - UserInput.Position(0)) < 100 && clickTile == tile)
				{
					RecenterCamera(clickTile);
				}
				clickTile = null;
			}
		}

		if (!gameOver && !GameController.InputLocked)
		{
			ControllerInput();
			SteamControllerInput();
			RefreshBoard();

			if (bbCameraUtility.MouseOnPlane(out mouse, Vector3.up, 0))
			{
				int closestTile = ClosestTile(mouse);
				HexTile tile = null;
				if (closestTile >= 0)
				{
					tile = tiles[closestTile];
				}
				else
				{
					return;
				}
				if (tile.tileType != "Null" && UserInput.Down(1) || UserInput.Down(0) && orbit.enabled)
				{
					clickTile = tile;
					downPosition = UserInput.Position(0);
				}
				if (UserInput.Up(1) || UserInput.Up(0) && orbit.enabled)
				{
					if (Vector3.SqrMagnitude(downPosition - UserInput.Position(0)) < 100 && clickTile == tile)
					{
						RecenterCamera(clickTile);
					}
					clickTile = null;
				}

				if (UserInput.Up(0) && UserInput.Touches() == 1)
				{
					// Releasing a single touch forgets the last queued cell, so pressing the same
					// cell again queues it.
					lastClosest = -1;
				}

				int index = ClosestGrid(mouse);
				if (overTile != tile)
				{
					overTile = tile;
					if (overTile != null && overTile != HexTile.spriteTile)
					{
						if (Movable(overTile))
						{
							overTile.trim = HexTile.Trim.Edit;
						}
						else if (overTile.isMovable)
						{
							overTile.trim = HexTile.Trim.ValidOver;
						}
						else
						{
							overTile.trim = HexTile.Trim.ConflictOver;
						}
					}
				}
				if (UserInput.Stay(0) || UserInput.Down(0))
				{
					// Queues only for single-touch input that is not over a speech bubble, which
					// keeps pinches and bubble taps from queuing moves.
					if (UserInput.Touches() == 1 && !Bubble.Raycast(UserInput.Position(0)))
					{
						if (!QueueAdd(index))
						{
							SoundFactory.Prefetch("sfxMoveIllegal").Play();
						}
						else if ( UserInput.Down(0) && !overTile.adjacent.Contains(HexTile.spriteTile) && overTile != HexTile.spriteTile && queue.Count < 2 )
						{
							SoundFactory.Prefetch("sfxNoMove").SetPosition(mouse).Play();
						}
					}
				}
			}
		}
	}

	private void SteamControllerInput()
	{
	}

	/// <summary>
	/// Does nothing unless a joystick is connected. The stick direction places a cursor 1.3 units
	/// from the sprite tile and hovers the tile there; Fire1 queues that slot only on a frame when
	/// the hover did not change.
	/// </summary>
	private void ControllerInput()
	{
		string[] joysticks = Input.GetJoystickNames();
		if (null == joysticks || joysticks.Length == 0)
		{
			return;
		}

		Vector3 vector = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized;
		// A centred stick gives a zero vector, so the position is the sprite tile itself and the
		// cursor shrinks to zero size.
		Vector3 position = vector * 1.3f + HexTile.spriteTile.transform.position;
		ShowCursor(position, vector);

		int closestTile = ClosestTile(position);
		HexTile tile = null;
		if (closestTile >= 0)
		{
			tile = tiles[closestTile];
		}
		else
		{
			return;
		}
		if (tile.tileType != "Null" && UserInput.Down(1) )
		{
			clickTile = tile;
			downPosition = Input.mousePosition;
		}

		// Hover tile...
		if (overTile != tile)
		{
			overTile = tile;
			if (overTile != null && overTile != HexTile.spriteTile)
			{
				if (Movable(overTile))
				{
					overTile.trim = HexTile.Trim.Edit;
				}
				else if (overTile.isMovable)
				{
					overTile.trim = HexTile.Trim.ValidOver;
				}
				else
				{
					overTile.trim = HexTile.Trim.ConflictOver;
				}
			}
		}
		else if (Input.GetButtonDown("Fire1"))
		{
			if (!QueueAdd(ClosestGrid(position)))
			{
				SoundFactory.Prefetch("sfxMoveIllegal").Play();
			}
		}
	}

	private void ShowCursor(Vector3 position, Vector3 direction)
	{
		// The cursor is spawned on first use and reused after that.
		if (null == cursor)
		{
			cursor = (GameObject) ObjectFactory.Prefetch("Cursor").Spawn();
		}

        float mag = direction.magnitude;
		cursor.transform.position = position + Vector3.up * 0.2f;
        // The rotation is left unchanged for a zero direction, where LookRotation has no facing to
        // use.
        if (mag > 0)
		{
		    cursor.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
		cursor.transform.localScale = Vector3.one * mag;
	}
}
