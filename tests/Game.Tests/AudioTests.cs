/*
 * Drives the game through host commands (clicks, keys, waits) and checks its audio: which sounds
 * are logged as played, how music track volumes follow the board, season and menus, how volume
 * settings persist through PlayerPrefs and the mixer, where the wisp companion goes and how it is
 * coloured, and that every sound name the game uses resolves in the sound factory. Each test
 * starts from the main menu, some with the Board layout, and most end by asserting that no errors
 * were recorded. Named and Track are shared lookups for scene components by name and for music
 * tracks by sound register.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Sounds, music, volume settings and the wisp companion, through the host's commands.</summary>
public class AudioTests : EngineTest
{
	/// <summary>
	/// Pairs of tile number and tile name handed to MainMenu. Three entries share the name Ground,
	/// and the music tests expect MusicGround's count to be 3 with this board.
	/// </summary>
	static readonly (int, string)[] Board = { (26, "Girl"), (27, "Sprite"), (28, "Cottage"), (35, "Flowers"), (20, "Ground"), (21, "Ground"), (22, "Ground") };

	/// <summary>
	/// Returns the first live component of type T whose name matches, or null if there is none. A
	/// null result is itself asserted where a sound instance should have gone back to the factory.
	/// </summary>
	static T Named<T>(string name) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
	}

	/// <summary>
	/// Searches the tile, season and plain track lists in that order. First throws when no track
	/// has the register, so a wrong name fails the test with an exception rather than a null.
	/// </summary>
	static MusicManager.MusicTrack Track(string sound)
	{
		var music = MusicManager.Instance;
		return music.musicTileTracks.Concat(music.musicSeasonTracks).Concat(music.musicTracks).First(t => t.soundRegister == sound);
	}

	[Fact]
	public void MenusWarpsAndPlayHaveTheirSounds()
	{
		MainMenu(Board);
		// Visits the customize screen and returns before starting play, so both the menu and the
		// warp sounds get logged; the ambience is checked at full volume while play is running.
		Run("click buttonCustomize", "wait 2", "key Escape", "wait 2", "click buttonStart", "wait 3");
		Assert.Equal(1f, Named<SoundFactoryInstance>("sfxForestAmbience").Volume);
		Run("key Escape", "wait 2");

		foreach (var sound in new[] { "sfxButtonOver", "sfxButtonDown", "sfxWarpOut", "sfxWarpIn", "sfxForestAmbience", "sfxWispHum", "sfxLevelStart" })
			Assert.Contains("Audio: play " + sound, log);
		// Out of play the ambience faded out and went back to the factory.
		Assert.Null(Named<SoundFactoryInstance>("sfxForestAmbience"));
		// A name missing from the factory shows up only as this log line, so it is checked
		// separately from errors.
		Assert.DoesNotContain(log, l => l.Contains("does not exist in the sound factory"));
		Assert.Empty(errors);
	}

	[Fact]
	public void TheMusicFollowsTheBoardTheSeasonAndTheMenus()
	{
		// Saved before the menu loads, so every expected volume below is scaled by 0.5: menu track
		// 02 plays at 0.5 and track 03 is silent.
		PlayerPrefs.SetFloat("MusicVolume", 0.5f);
		MainMenu(Board);
		Assert.Equal(0.5f, Track("MusicTrack02").source.Volume);
		Assert.Equal(0f, Track("MusicTrack03").source.Volume);

		Run("click buttonStart", "wait 3");
		// 3 Ground tiles × 0.1 × 0.5 = 0.15, compared to 4 decimals. Only the season in play
		// (Spring) is audible, and the menu music is paused rather than stopped.
		Assert.Equal(3 * 0.1f * 0.5f, Track("MusicGround").source.Volume, 4);
		Assert.Equal(0.5f * 0.5f, Track("MusicFlowers").source.Volume, 4);
		Assert.Equal(0f, Track("MusicWolf").source.Volume);
		Assert.Equal(0.5f, Track("MusicSpring").source.Volume);
		Assert.Equal(0f, Track("MusicWinter").source.Volume);
		Assert.Equal(0f, Track("MusicTrack02").source.Volume);
		// Held across the Escape so the same instance can be checked as resumed at full volume.
		var menuMusic = GameController.menuMusic.instance;
		Assert.Equal(SoundFactoryInstanceState.Paused, menuMusic.state);

		Run("key Escape", "wait 2");
		Assert.Equal(0.5f, Track("MusicTrack02").source.Volume);
		Assert.Equal(1f, menuMusic.Volume);
		Assert.Equal(SoundFactoryInstanceState.Playing, menuMusic.state);
		Assert.Empty(errors);
	}

	[Fact]
	public void AVolumeSetInTheOptionsIsAppliedOnTheNextStart()
	{
		MainMenu();
		Run("click buttonOptions", "wait 1");
		var slider = Named<Slider>("MusicVolumeSlider");
		// 0.8 is the default music volume. After EngineLoop.Reset the fresh menu must read 0.25
		// back, and the mixer must get its dB value from RetroMath.VolumeToDB.
		Assert.Equal(0.8f, slider.value);
		slider.value = 0.25f;
		Run("key Escape", "wait 1");

		EngineLoop.Reset();
		MainMenu();
		float db;
		Assert.True(MainLevelAudio.Mixer.GetFloat("MusicVolume", out db));
		Assert.Equal(RetroMath.VolumeToDB(0.25f), db);
		Assert.Equal(0.25f, MusicManager.Instance.volume);
		Assert.Empty(errors);
	}

	[Fact]
	public void TheWispFollowsTheMenuTheHoleAndTheCustomizeTargetInTheChosenColours()
	{
		MainMenu(Board);
		var wisp = Wisp.instance;
		Assert.Equal("WispMenuTarget", wisp.target.name);

		Run("click buttonStart", "wait 3");
		// In play the wisp targets the Sprite tile's graphic and has reached it exactly by the end
		// of the 3-second wait.
		Assert.Same(Tile("Sprite").graphic.transform, wisp.target);
		Assert.Equal(wisp.target.position, wisp.wispTransform.position);

		// The warp's particles take the flare colour WispColor reads from the profile ("WispFlare").
		ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricSet("WispFlare", 3);
		Run("key Escape", "wait 2", "click buttonCustomize", "wait 1");
		Assert.Equal("WispCustomizeTarget", wisp.target.name);
		Assert.Equal(wisp.target.position, wisp.wispTransform.position);
		// With flare index 3 stored in the profile, every WispColor's particles start green.
		Assert.All(UnityEngine.Object.FindObjectsOfType<WispColor>(), c => Assert.Equal(Color.green, c.GetComponent<ParticleSystem>().startColor));

		Run("click customize1", "wait 1", "click paint2", "wait 1");
		// Painting with paint2 sets wing colour index 2. The wing tint is compared with yellow on
		// r, g and b only, so alpha is ignored.
		Assert.Equal(2, wisp.WingColorIndex);
		var wing = wisp.GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("WispWing"));
		var tint = wing.GetComponentInChildren<Renderer>().material.GetColor("_TintColor");
		Assert.True(new Vector3(tint.r - Color.yellow.r, tint.g - Color.yellow.g, tint.b - Color.yellow.b).magnitude < 1e-4f);
		Assert.NotNull(wisp.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name.StartsWith("WispFlare")));
		Assert.NotNull(wisp.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name.StartsWith("WispTrail")));

		// The trim spins in a palette colour and the spark crawls about the wisp.
		var trim = wisp.GetComponentInChildren<WispTrim>();
		var spark = wisp.GetComponentInChildren<WispCrawl>().transform;
		var turn = trim.transform.localRotation;
		var crawl = spark.localPosition;
		Run("key Escape", "wait 2");
		// Two seconds of frames must have both turned the trim and moved the spark.
		Assert.NotEqual(turn, trim.transform.localRotation);
		Assert.NotEqual(crawl, spark.localPosition);
		Assert.Contains(trim.GetComponent<Renderer>().material.color, wisp.colors);
		Assert.Equal("WispMenuTarget", wisp.target.name);
		Assert.Equal(wisp.target.position, wisp.wispTransform.position);
		Assert.Empty(errors);
	}

	/// <summary>Every sound name in src's Prefetch and GetPrototype calls, and every [SoundPrototype] field of the prefabs and the scene, is in the catalogue.</summary>
	[Fact]
	public void TheCatalogueHoldsEverySoundTheGameNames()
	{
		MainMenu();
		var root = new DirectoryInfo(AppContext.BaseDirectory);
		// Climbs from the test output directory to the folder holding Game.sln, so the scan reads
		// the game's src sources.
		while (!File.Exists(Path.Combine(root.FullName, "Game.sln")))
			root = root.Parent;
		// For each line holding a Prefetch or GetPrototype call, every double-quoted word after
		// the call's opening parenthesis is taken. Names passed through variables are not seen by
		// this scan.
		var names = Directory.GetFiles(Path.Combine(root.FullName, "src"), "*.cs")
			.SelectMany(File.ReadAllLines)
			.Select(l => Regex.Match(l, @"SoundFactory\.(Prefetch|GetPrototype)\((.*)"))
			.Where(m => m.Success)
			.SelectMany(m => Regex.Matches(m.Groups[2].Value, "\"(\\w+)\"").Select(s => s.Groups[1].Value)).ToList();
		// Proves the scan found the source files at all.
		Assert.Contains("sfxDebriefDoor", names);

		var prefabs = UnityEngine.Object.FindObjectOfType<ObjectFactory>().prototypes;
		var components = prefabs.SelectMany(p => p.GetComponentsInChildren<MonoBehaviour>(true)).Concat(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>());
		foreach (var component in components)
		{
			var fields = component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// Reads public and private [SoundPrototype] fields by reflection, from inactive prefab
			// children as well as live scene objects.
			names.AddRange(fields.Where(f => f.IsDefined(typeof(SoundPrototypeAttribute))).Select(f => (string)f.GetValue(component)));
		}
		var music = MusicManager.Instance;
		names.AddRange(music.musicTileTracks.Concat(music.musicSeasonTracks).Concat(music.musicTracks).Select(t => t.soundRegister));
		names.AddRange(Assets.Levels.Cast<LevelData>().Select(l => l.completeSound));

		// Null or empty names (unset fields) are dropped and duplicates removed before each name
		// is looked up.
		Assert.DoesNotContain(names.Where(n => !string.IsNullOrEmpty(n)).Distinct(), n => SoundFactory.GetPrototype(n) == null);
		Assert.True(SoundFactory.Prefetch("sfxDebriefDoor").Play().instance.length > 0f);
	}

	[Fact]
	public void TheSoundRules()
	{
		MainMenu();

		// A fade to silence pauses (a fade up resumes), stops, or removes the sound.
		var paused = SoundFactory.Prefetch("sfxForestAmbience").PlayLoop().Fade(0f, 0.5f, SoundFactorySilenceBehaviour.Pause);
		var stopped = SoundFactory.Prefetch("sfxForestAmbience").PlayLoop().Fade(0f, 0.5f, SoundFactorySilenceBehaviour.Stop);
		var removed = SoundFactory.Prefetch("sfxForestAmbience").PlayLoop().Fade(0f, 0.5f, SoundFactorySilenceBehaviour.Destroy);
		// Halfway through a 0.5 s fade from full volume, the paused sound should be near 0.5,
		// checked to one decimal.
		Wait(0.25f);
		Assert.Equal(0.5f, paused.instance.Volume, 1);
		Wait(0.5f);
		Assert.Equal(SoundFactoryInstanceState.Paused, paused.instance.state);
		Assert.Equal(SoundFactoryInstanceState.Stopped, stopped.instance.state);
		Assert.False(removed.IsValid());
		paused.Fade(1f, 0.5f, SoundFactorySilenceBehaviour.Pause);
		// Fading a paused sound back up restarts its AudioSource.
		Assert.True(paused.instance.GetComponent<AudioSource>().isPlaying);

		// A spawner plays when its spawn type says: awake, each enable, start; OnSpawn waits for the factory (the warps).
		log.Clear();
		var spawners = new[] { (SoundFactorySpawnType.OnAwake, "sfxUndo"), (SoundFactorySpawnType.OnEnable, "sfxNoMove"),
			(SoundFactorySpawnType.OnStart, "sfxSignOver"), (SoundFactorySpawnType.OnSpawn, "sfxCollectGUI") }.Select(s =>
		{
			var go = new GameObject(s.Item2);
			go.SetActive(false);
			var spawner = go.AddComponent<SoundFactorySpawner>();
			Designer.Set(spawner, "_spawnType", s.Item1);
			Designer.Set(spawner, "_audioName", s.Item2);
			go.SetActive(true);
			return go;
		}).ToList();
		// Right after activation only the OnAwake and OnEnable spawners have played. OnStart needs
		// a frame, and OnSpawn stays silent because these objects were not made by the factory.
		Assert.Equal(new[] { "Audio: play sfxUndo", "Audio: play sfxNoMove" }, log);
		spawners[1].SetActive(false);
		spawners[1].SetActive(true);
		Wait(0.1f);
		// Re-enabling plays sfxNoMove again, and the wait lets Start run for sfxSignOver.
		Assert.Equal(new[] { "Audio: play sfxUndo", "Audio: play sfxNoMove", "Audio: play sfxNoMove", "Audio: play sfxSignOver" }, log);
		// With the Destroy behaviour and no fade time, a disable removes the sound at once.
		var looped = new GameObject("looped");
		looped.SetActive(false);
		var loopSpawner = looped.AddComponent<SoundFactorySpawner>();
		Designer.Set(loopSpawner, "_spawnType", SoundFactorySpawnType.OnEnable);
		Designer.Set(loopSpawner, "_audioName", "sfxForestAmbience");
		Designer.Set(loopSpawner, "_playLoop", true);
		MainLevelAudio.Fade(loopSpawner, "_disableFade", 0f, 0f, SoundFactorySilenceBehaviour.Destroy);
		looped.SetActive(true);
		// Captured before the disable so its state can be read after the sound is removed.
		var loop = looped.GetComponentInChildren<SoundFactoryInstance>();
		looped.SetActive(false);
		Assert.Equal(SoundFactoryInstanceState.Stopped, loop.state);

		// Board sounds sit around the listener as they sit around the board's proxy listener.
		var tile = new Vector3(2f, 0f, 1f);
		var listener = SoundFactory.Listener.transform;
		var handle = SoundFactory.Prefetch("sfxTileJump").SetPosition(tile);
		// Expected position: the tile is taken into the Arena's local space, then placed by that
		// offset in the listener's space.
		Assert.Equal(listener.TransformPoint(Arena.Instance.transform.InverseTransformPoint(tile)), handle.instance.transform.position);

		// The wisp's hum follows its speed: 0.8 to 1.6 in pitch and 0.2 to 1 in volume from 0 to 10 units a second.
		var hum = Wisp.instance.GetComponent<AudioSource>();
		var mover = new GameObject("mover");
		mover.SetActive(false);
		var movement = mover.AddComponent<MovementAudio>();
		// Copies the wisp's serialized MovementAudio settings so the test mover uses the same
		// ranges, then gives it its own AudioSource.
		foreach (var field in typeof(MovementAudio).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
			field.SetValue(movement, field.GetValue(Wisp.instance.GetComponent<MovementAudio>()));
		Designer.Set(movement, "source", mover.AddComponent<AudioSource>());
		mover.SetActive(true);
		for (int i = 0; i < 5; i++)
		{
			mover.transform.position += new Vector3(0.05f, 0f, 0f);
			EngineLoop.Step(Program.FrameTime);
		}
		// The slope is 0.08 per unit a second (0.8 over 10), so both values mean a speed of 3
		// units a second from the 0.05 moved each frame: pitch 1.04, volume 0.44.
		Assert.Equal(0.8f + 0.08f * 3f, mover.GetComponent<AudioSource>().pitch, 3);
		Assert.Equal(0.2f + 0.08f * 3f, mover.GetComponent<AudioSource>().volume, 3);
		Assert.True(hum.isPlaying);
		Assert.Empty(errors);
	}

	[Fact]
	public void TheMusicAndVolumeRules()
	{
		// With no volume saved a music manager keeps its own; the first start writes each channel's default before
		// the main level's music reads it.
		var unsaved = new GameObject("unsaved").AddComponent<MusicManager>();
		// A fresh manager with no saved volume reports 1.
		Assert.Equal(1f, unsaved.volume);
		UnityEngine.Object.DestroyImmediate(unsaved.gameObject);
		MainMenu(Board);
		// The first start has written defaults of 1 for master and 0.8 for music, and the menu
		// track picks up 0.8.
		Assert.Equal(1f, PlayerPrefs.GetFloat("MasterVolume"));
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(0.8f, Track("MusicTrack02").source.Volume);
		Run("click buttonStart", "wait 2");

		// A track's target is count x volumePerTile x volume, reached at 1/transitionTime a second; counts are recounted, not added.
		var music = MusicManager.Instance;
		var ground = Track("MusicGround");
		Assert.Equal(3 * 0.1f * 0.8f, ground.source.Volume, 4);
		// Volume 2 gives a target of 3 × 0.1 × 2 = 0.6, and a transition time of 2 gives a rate of
		// 0.5 a second. The second ReevaluateTracks call must leave the count at 3.
		music.volume = 2f;
		ground.transitionTime = 2f;
		music.ReevaluateTracks();
		music.ReevaluateTracks();
		Assert.Equal(3, ground.count);
		Wait(0.5f);
		// From 0.24, half a second adds 0.25. The next half second would reach 0.74, but the
		// volume stops at the 0.6 target.
		Assert.Equal(0.24f + 0.25f, ground.source.Volume, 2);
		Wait(0.5f);
		Assert.Equal(0.6f, ground.source.Volume, 2);

		// A slider saves and applies each change while the options menu is open, and not once it is closed.
		Run("key Escape", "wait 2", "click buttonOptions", "wait 1");
		var slider = Named<Slider>("SfxVolumeSlider");
		// While the options menu is open, a change is saved to PlayerPrefs and pushed to the mixer
		// at once.
		slider.value = 0.5f;
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SfxVolume"));
		float db;
		MainLevelAudio.Mixer.GetFloat("SfxVolume", out db);
		Assert.Equal(RetroMath.VolumeToDB(0.5f), db);
		Run("key Escape", "wait 2");
		// Once the menu is closed, the slider no longer saves, so the stored value stays 0.5.
		slider.value = 0.1f;
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SfxVolume"));
		Assert.Empty(errors);
	}
}
