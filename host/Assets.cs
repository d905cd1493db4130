// The game's assets, as its project held them: the data assets in Resources (localization, unlocks, version, the 60
// levels), the object registry with a prefab per tile type and wisp part, and the prefabs Initialize keeps across
// scenes (the factories and their catalogues, profiles, console). Placeholder art, silent sounds.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the game's data assets and prefabs in code and registers them under the names the game
/// loads from Resources. Load must run first. It reads the numbered level files into Levels and
/// makes the ground atlas. Then, in one CreateAssets block, it builds each tile prefab through Tile
/// and the other private builders. Register puts each prefab both in the ObjectRegistry and in the
/// shared _prefabs list. Prefab searches that list by name, and Persistent hands it to the
/// ObjectFactory, along with the sound, sprite, profile and console objects, so both depend on Load
/// having filled it.
/// </summary>
public static class Assets
{
	/// <summary>Every prefab spawned by name: the registry's variants and the factory's own.</summary>
	static readonly List<GameObject> _prefabs = new List<GameObject>();
	/// <summary>
	/// Set in Load before any tile is built; Tile copies it into every tile's atlasData.
	/// </summary>
	static AtlasData _atlas;

	/// <summary>
	/// Filled by Load; Sounds, Persistent's Profiles and the level loop's world list all read it.
	/// </summary>
	public static LevelSet Levels { get; private set; }

	/// <summary>Makes the data assets and the prefabs, and registers what the game loads from Resources.</summary>
	public static void Load()
	{
		Resources.Register("GameLocalization", ScriptableObject.CreateInstance<GameLocalization>());
		Languages.Load();
		// The manager's fields come from the JSON text of the "UnlockManager" text asset, applied
		// inside the creation callback.
		Resources.Register("UnlockManager", EngineLoop.CreateAsset<UnlockManager>(u => JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("UnlockManager").text, u)));
		Resources.Register("versionInfo", ScriptableObject.CreateInstance<VersionInfo>());

		Levels = ScriptableObject.CreateInstance<LevelSet>();
		Levels.name = "LevelSet";
		TextAsset level;
		// Reads level00, level01, and so on, until the first index with no text asset; a gap in
		// the numbering ends the loop there. With level00 to level59 present, i reaches 60, finds
		// nothing and stops.
		for (int i = 0; (level = Resources.Load<TextAsset>(string.Format("levels/level{0:00}", i))) != null; i++)
		{
			var data = EngineLoop.CreateAsset<LevelData>(d =>
			{
				d.name = level.name;
				JsonUtility.FromJsonOverwrite(level.text, d);
			});
			Levels.Add(data);
			// Grows worlds until index data.world exists, each new entry's index equal to its
			// position: world 2 on an empty list adds entries 0, 1 and 2, and a later level in
			// world 1 adds none.
			while (Levels.worlds.Count <= data.world)
				Levels.worlds.Add(new LevelSet.World { index = Levels.worlds.Count });
		}

		// Atlas regions: six ground variants for each of five season slots (HexTile.SetSeason).
		_atlas = EngineLoop.CreateAsset<AtlasData>(a =>
		{
			a.atlas = new Texture2D(4, 4) { name = "groundAtlas" };
			// Region i sits in column i % 6 and row i / 6 (integer division), each cell 1/6 wide
			// and 1/5 high; i = 13 gives column 1, row 2, so x = 1/6 and y = 2/5.
			a.regions = Enumerable.Range(0, 30).Select(i => new Rect(i % 6 / 6f, i / 6 / 5f, 1 / 6f, 1 / 5f)).ToArray();
		});
		// Register appends to _prefabs, so clearing first keeps a second Load from leaving the
		// first load's prefabs in the list.
		_prefabs.Clear();
		EngineLoop.CreateAssets(() =>
		{
			// Each Register call appends its variants to _prefabs as the initializer runs, so the
			// list follows this order.
			var registers = new List<ObjectRegistry.ObjectRegister>
			{
				Register("Null", Tile<HexSimple>("Null")),
				Register("Ground", System.Enum.GetValues(typeof(HexTile.GroundVariant)).Cast<HexTile.GroundVariant>().Select(v =>
				{
					// One prefab per GroundVariant value, named "Ground" plus the value's name,
					// all sharing tileType "Ground" under a single register.
					var ground = Tile<HexSimple>("Ground", "Ground" + v);
					ground.groundVariant = v;
					return ground;
				})),
				Register("Sprite", Tile<HexEmpty>("Sprite")),
				Register("Girl", Tile<HexGirl>("Girl")),
				Register("Cottage", Cottage()),
				Register("Flowers", Enumerable.Range(0, 3).Select(i =>
				{
					// Names run Flowers1 to Flowers3, while collectableVariant runs 0 to 2.
					var flowers = Tile<HexCollectable>("Flowers", "Flowers" + (i + 1));
					flowers.collectable = Designer.Model("collectable", flowers.graphic.transform).gameObject;
					flowers.collectableVariant = i;
					flowers.collectSound = "sfxCollectFlower";
					return flowers;
				})),
				Register("BerryBush", BerryBush()),
				Register("WoodCutter", Tile<HexWoodCutter>("WoodCutter")),
				Register("Bush", Obstacle("Bush")),
				Register("TreeStump", Obstacle("TreeStump")),
				Register("ScaryTree", Obstacle("ScaryTree")),
				Register("Boulder", Tile<HexSimple>("Boulder")),
				Register("CampFire", Tile<HexSimple>("CampFire")),
				Register("Wolf", Beast("Wolf", "Rabbit", "sfxWolfGrowl")),
				Register("Bear", Beast("Bear", "Hive", "sfxBearGrowl")),
				Register("Rabbit", Distraction("Rabbit")),
				Register("Hive", Distraction("Hive")),
				Register("Spider", Tile<HexSimple>("Spider")),
				Register("Basket", Tile<HexSimple>("Basket")),
				Register("Help", Help()),
				Register("Queue", Designer.Model("Queue", null)),
				Register("collectableTrailEffect", Designer.Add<ParticleSystem>("collectableTrailEffect")),
				Register("collectableLandEffect", Designer.Add<ParticleSystem>("collectableLandEffect")),
			};
			// Fifteen prefabs, WispWing1 to WispTrail5; only the wing parts are made without
			// particles.
			foreach (var part in new[] { "WispWing", "WispFlare", "WispTrail" })
				registers.Add(Register(part, Enumerable.Range(1, 5).Select(i => WispPart(part + i, part != "WispWing"))));
			// Made after the list is complete, so the registry holds every register above, the
			// wisp parts included.
			EngineLoop.CreateAsset<ObjectRegistry>(r => r.registers = registers.ToArray());

			// The prefabs below go into _prefabs directly: Prefab and the ObjectFactory find them
			// by name, but the registry does not list them.
			var trim = Designer.Add<TileTrim>("preTrim");
			Designer.Model("ring", trim.transform);
			_prefabs.Add(trim.gameObject);
			var bubble = Designer.Ui<Bubble>("Bubble", null);
			Designer.Fill(bubble, bubble.transform);
			_prefabs.Add(bubble.gameObject);
			_prefabs.Add(Designer.Model("Cursor", null).gameObject);
			foreach (var effect in new[] { "preExclamation", "StarReveal", "CollectableLand", "WarpOut", "WarpIn" })
				_prefabs.Add(Designer.Add<ParticleSystem>(effect).gameObject);
			// The wisp's warp: a sound, and particles in the wisp's flare colour (WispColor's own "WispFlare").
			foreach (var warp in new[] { "WarpOut", "WarpIn" })
			{
				// Prefab finds the particle prefabs the loop above added under these names. The
				// audio names become sfxWarpOut and sfxWarpIn, which Sounds defines.
				Designer.Set(Prefab(warp).AddComponent<SoundFactorySpawner>(), "_audioName", "sfx" + warp);
				Prefab(warp).AddComponent<WispColor>();
			}
			// The links the main menu opens (LinkOnPress), a prefab loaded by name on first use.
			var links = Designer.Add<LinkFactory>("LinkFactory");
			// The link names are the keys MainLevel's LinkOnPress components are given.
			Designer.Set(links, "_links", new List<LinkFactory.Link>
			{
				new LinkFactory.Link { name = "twitter", url = "https://twitter.com" },
				new LinkFactory.Link { name = "facebook", url = "https://www.facebook.com" },
			});
			// Kept out of _prefabs, so the ObjectFactory never gets it as a prototype; it is
			// reached only through Resources.
			Resources.Register("LinkFactory", links.gameObject);
		});
	}

	/// <summary>A prefab spawned by name (a registry variant or a factory prototype), or null.</summary>
	public static GameObject Prefab(string name)
	{
		// Linear search. With duplicate names, the first prefab added wins.
		return _prefabs.Find(p => p.name == name);
	}

	/// <summary>The prefabs Initialize copies and keeps across scenes. Call Load first.</summary>
	public static List<GameObject> Persistent()
	{
		// Each call makes new objects, but the factory's prototypes are the same prefab objects
		// held in _prefabs.
		var prefabs = new List<GameObject>();
		EngineLoop.CreateAssets(() =>
		{
			var selneVio = new GameObject("SelneVio").AddComponent<SelneVio>();
			// Fields come from the JSON of the text asset with the same name.
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("SelneVio").text, selneVio);
			prefabs.Add(selneVio.gameObject);

			var objects = new GameObject("ObjectFactory").AddComponent<ObjectFactory>();
			// Before Load this list is empty, and the factory would get no prototypes.
			objects.prototypes.AddRange(_prefabs);
			prefabs.Add(objects.gameObject);

			var sounds = new GameObject("SoundFactory").AddComponent<SoundFactory>();
			// Sounds reads Levels, so this needs Load to have run.
			sounds.prototypes.AddRange(Sounds());
			prefabs.Add(sounds.gameObject);

			var sprites = new GameObject("SpriteFactory").AddComponent<SpriteFactory>();
			foreach (var sprite in new[] { "ingame_collectable_flower_{0}", "ingame_shaddow_collectable_flower_{0}" })
				for (int i = 1; i <= 3; i++)
				{
					// Six placeholders in all: two name patterns times indexes 1 to 3, e.g.
					// ingame_shaddow_collectable_flower_2.
					var placeholder = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
					placeholder.name = string.Format(sprite, i);
					sprites.sprites.Add(placeholder);
				}
			prefabs.Add(sprites.gameObject);

			var profiles = new GameObject("Profiles").AddComponent<Profiles>();
			Designer.Set(profiles, "_levelSet", Levels);
			prefabs.Add(profiles.gameObject);

			var console = new GameObject("DevConsole").AddComponent<DevConsole>();
			var canvas = Designer.Ui<Canvas>("Canvas", console.transform);
			Designer.Set(console, "_canvas", canvas);
			Designer.Fill(console, canvas.transform);
			// Ending an edit in the console's input field calls ExecuteCommand on the console.
			console.GetComponentInChildren<UnityEngine.UI.InputField>(true).onEndEdit.AddPersistentListener(console, "ExecuteCommand");
			console.gameObject.AddComponent<Console>();
			var screen = console.gameObject.AddComponent<ConsoleScreen>();
			screen.canvas = canvas;
			screen.output = console.GetComponentInChildren<UnityEngine.UI.Text>(true);
			prefabs.Add(console.gameObject);

			prefabs.Add(new GameObject("SteamManager", typeof(SteamManager)));
		});
		return prefabs;
	}

	/// <summary>A sound for every name the game plays, each a silent clip of a plausible length in seconds.</summary>
	static IEnumerable<SoundFactoryPrototype> Sounds()
	{
		// Lengths in seconds. Dictionary.Add throws on a key already present, so each music name
		// added below must differ from these keys and from each other.
		var lengths = new Dictionary<string, float>
		{
			{ "sfxLevelStart", 1f }, { "sfxLevelEnd", 2f }, { "sfxDebriefDoor", 1.5f }, { "sfxBerriesLost", 1f },
			{ "sfxUndo", 0.4f }, { "sfxMoveIllegal", 0.4f }, { "sfxNoMove", 0.3f }, { "sfxCollectGUI", 0.5f },
			{ "sfxCollectCrown", 1f }, { "sfxWoosh", 0.5f }, { "sfxButtonDown", 0.2f }, { "sfxButtonOver", 0.2f },
			{ "sfxUnlockScreen", 1.5f }, { "sfxWolfGrowl", 1.2f }, { "sfxBearGrowl", 1.2f }, { "sfxSignDown", 0.5f },
			{ "sfxSignOver", 0.3f }, { "sfxGirlAtHouse", 1.2f }, { "sfxGirlAtHouseNoFlowers", 1f }, { "flip", 0.3f },
			{ "flipBack", 0.3f }, { "laugh", 1.5f }, { "genericTileLand", 0.3f }, { "sfxTileJump", 0.3f },
			{ "sfxTileNudge", 0.4f }, { "sfxCollectFlower", 0.6f }, { "sfxCollectBerry", 0.6f }, { "sfxBushRemove", 0.8f },
			{ "sfxObstacleRemove", 0.8f }, { "sfxDistractionRemove", 0.8f }, { "sfxWarpOut", 0.5f }, { "sfxWarpIn", 0.5f },
			{ "sfxForestAmbience", 20f }, { "MusicTrack01", 60f },
		};
		foreach (var music in MainLevelAudio.Music)
			lengths.Add(music, 60f);
		// A level's complete sound is added only when it is not already present, so levels sharing
		// a sound add one entry, of 1.5 s.
		foreach (LevelData level in Levels)
			if (!string.IsNullOrEmpty(level.completeSound) && !lengths.ContainsKey(level.completeSound))
				lengths.Add(level.completeSound, 1.5f);
		foreach (var sound in lengths)
			yield return Sound(sound.Key, sound.Value, 1);
		// Three clips played in turn, one per star revealed; the debrief rewinds the cycle.
		yield return Sound("sfxCollectStar", 0.6f, 3);
	}

	/// <summary>
	/// Each clip is mono at 44100 Hz, with seconds × 44100 samples truncated: 0.6 s gives 26460.
	/// With more than one clip, the names get a suffix from 1, as in sfxCollectStar1 to
	/// sfxCollectStar3; a single clip keeps the bare name.
	/// </summary>
	static SoundFactoryPrototype Sound(string name, float seconds, int clips)
	{
		var sound = new SoundFactoryPrototype { name = name };
		for (int i = 0; i < clips; i++)
			sound.clips.Add(AudioClip.Create(clips > 1 ? name + (i + 1) : name, (int)(seconds * 44100), 1, 44100, false));
		return sound;
	}

	static ObjectRegistry.ObjectRegister Register(string name, params Component[] variants)
	{
		return Register(name, variants.AsEnumerable());
	}

	/// <summary>A register whose variants get SetVariant when spawned, if they take it.</summary>
	static ObjectRegistry.ObjectRegister Register(string name, IEnumerable<Component> variants)
	{
		// ToArray runs the variant builders once; enumerating the lazy Select twice would build
		// each prefab again. An empty sequence makes objects[0] throw, and only the first variant
		// decides the message.
		var objects = variants.Select(v => v.gameObject).ToArray();
		_prefabs.AddRange(objects);
		return new ObjectRegistry.ObjectRegister(name)
		{
			variants = objects.Select(o => new ObjectRegistry.ObjectVariant(o)).ToArray(),
			gameObjects = new GameObject[0],
			variantIds = new int[0],
			variantMessage = objects[0].GetComponent<IVariable>() != null ? "SetVariant" : ""
		};
	}

	/// <summary>A tile prefab: the root with its HexTile, and the graphic that moves, a hex model on the ground atlas.</summary>
	static T Tile<T>(string type, string name = null) where T : HexTile
	{
		// The object name defaults to the type, but tileType is always the type, so every variant
		// of a register shares it.
		var tile = new GameObject(name ?? type).AddComponent<T>();
		tile.tileType = type;
		tile.graphic = Designer.Model("graphic", tile.transform).gameObject;
		tile.atlasData = _atlas;
		tile.jumpSound = "sfxTileJump";
		tile.illegalSound = "sfxTileNudge";
		return tile;
	}

	static HexCottage Cottage()
	{
		var cottage = Tile<HexCottage>("Cottage");
		// The end camera sits 2.5 up and 5 back from the cottage, aimed at a target 1 up.
		cottage.endCamera = Designer.Make("endCamera", cottage.transform).transform;
		cottage.endCamera.localPosition = new Vector3(0f, 2.5f, -5f);
		cottage.endCameraTarget = Designer.Make("endCameraTarget", cottage.transform).transform;
		cottage.endCameraTarget.localPosition = new Vector3(0f, 1f, 0f);
		cottage.knockCenter = Designer.Make("knockCenter", cottage.transform).transform;
		cottage.knockAxis = Designer.Make("knockAxis", cottage.knockCenter).transform;
		cottage.knockAnimation = cottage.knockAxis.gameObject.AddComponent<Animator>();
		// The Knock clip lasts 1 s and ends with KnockEnd. DoorKnockEnd sits on the same object as
		// the Animator that plays it.
		cottage.knockAnimation.runtimeAnimatorController = new RuntimeAnimatorController(Designer.Clip("Knock", 1f, "KnockEnd"));
		var knockEnd = cottage.knockAxis.gameObject.AddComponent<DoorKnockEnd>();
		Designer.Set(knockEnd, "_cottage", cottage);
		Designer.Set(knockEnd, "_axis", cottage.knockAxis);
		return cottage;
	}

	static HexCollectableObstacle BerryBush()
	{
		var bush = Tile<HexCollectableObstacle>("BerryBush");
		// Both models hang under graphic, so they move with it. Fill then gives three placeholders
		// to each still-empty array or list.
		bush.obstacle = Designer.Model("obstacle", bush.graphic.transform).gameObject;
		bush.collectable = Designer.Model("collectable", bush.graphic.transform).gameObject;
		bush.collectSound = "sfxCollectBerry";
		bush.removeSound = "sfxBushRemove";
		Designer.Fill(bush, bush.graphic.transform, 3);
		return bush;
	}

	static HexObstacle Obstacle(string type)
	{
		var obstacle = Tile<HexObstacle>(type);
		obstacle.obstacle = Designer.Model("obstacle", obstacle.graphic.transform).gameObject;
		obstacle.removeSound = "sfxObstacleRemove";
		Designer.Fill(obstacle, obstacle.graphic.transform, 3);
		return obstacle;
	}

	static HexBeast Beast(string type, string distractor, string attackSound)
	{
		var beast = Tile<HexBeast>(type);
		beast.beast = Designer.Model("beast", beast.graphic.transform).gameObject;
		beast.animationObject = beast.beast.AddComponent<Animation>();
		// The idle clip loops over 2 s; attack and nudge are 1 s clips stored under their own
		// names, which the string fields below repeat.
		beast.animationObject.clip = Designer.Clip("idle", 2f);
		beast.animationObject.clip.wrapMode = WrapMode.Loop;
		foreach (var clip in new[] { "attack", "nudge" })
			beast.animationObject.AddClip(Designer.Clip(clip, 1f), clip);
		beast.idleAnimation = "idle";
		beast.attackAnimation = "attack";
		beast.nudgeAnimation = "nudge";
		beast.distractorType = distractor;
		beast.attackSound = attackSound;
		Designer.Fill(beast, beast.graphic.transform, 3);
		return beast;
	}

	static HexDistraction Distraction(string type)
	{
		var distraction = Tile<HexDistraction>(type);
		// The field is private, so it is set by reflection.
		Designer.Set(distraction, "_localDistractionObject", Designer.Model("distraction", distraction.graphic.transform).gameObject);
		distraction.removeSound = "sfxDistractionRemove";
		Designer.Fill(distraction, distraction.graphic.transform, 3);
		return distraction;
	}

	static HexHelp Help()
	{
		var help = Tile<HexHelp>("Help");
		// The collider covers one tile's footprint and stands 2 units high.
		help.gameObject.AddComponent<BoxCollider>().size = new Vector3(HexTile.kTileWidth, 2f, HexTile.kTileHeight);
		help.target = Designer.Make("target", help.transform).transform;
		help.target.localPosition = new Vector3(0f, 1f, 0f);
		help.cameraPosition = Designer.Make("cameraPosition", help.transform).transform;
		help.cameraPosition.localPosition = new Vector3(0f, 3f, -4f);
		help.sign = Designer.Model("sign", help.graphic.transform).gameObject;
		help.questionMark = Designer.Model("questionMark", help.sign.transform);
		help.emitter = Designer.Add<ParticleSystem>("emitter", help.graphic.transform);
		var instructions = Designer.Ui<Canvas>("instructions", help.sign.transform);
		help.group = instructions.gameObject.AddComponent<CanvasGroup>();
		help.mouseOver = "sfxSignOver";
		help.mouseDown = "sfxSignDown";
		// instructions is a RectTransform, so the empty fields Fill meets get UI children under
		// it.
		Designer.Fill(help, instructions.transform);
		return help;
	}

	/// <summary>A wisp part: models tinted with the part's colour ("ColourMod"), and particles for flares and trails.</summary>
	static Transform WispPart(string name, bool particles)
	{
		var part = Designer.Make(name);
		// The tag marks the model that takes the part's colour.
		Designer.Model("model", part.transform).tag = "ColourMod";
		if (particles)
			Designer.Add<ParticleSystem>("particles", part.transform);
		return part.transform;
	}
}
