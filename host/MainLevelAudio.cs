// The game's sound, as a designer places it: in the boot scene the audio manager with the mixer's volume
// channels; in mainLevel the music manager with its tile, season and menu tracks, a volume slider per channel
// in the options menu, button sounds on the menu buttons, a proxy listener on the board, the forest ambience
// of play and the wisp's hum, which follows its speed. Every sound is a silent placeholder from the sound
// catalogue.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class MainLevelAudio
{
	/// <summary>The mixer's exposed volumes and their first-run values (linear). MusicManager reads "MusicVolume".</summary>
	static readonly (string parameter, float volume)[] Channels = { ("MasterVolume", 1f), ("MusicVolume", 0.8f), ("SfxVolume", 1f) };

	/// <summary>Tile types with a music stem, and the stem's volume per tile of that type on the board.</summary>
	static readonly Dictionary<string, float> TileStems = new Dictionary<string, float>
	{
		{ "Ground", 0.1f }, { "Flowers", 0.5f }, { "BerryBush", 0.5f }, { "Wolf", 0.5f }, { "Bear", 0.5f },
	};

	/// <summary>The menu tracks; MusicManager plays the one at randomTrack.</summary>
	static readonly string[] MenuTracks = { "MusicTrack02", "MusicTrack03" };

	/// <summary>Every music name the scene plays: the tile stems, a track per season and the menu tracks.</summary>
	public static IEnumerable<string> Music
	{
		get { return TileStems.Keys.Concat(System.Enum.GetNames(typeof(Arena.Season))).Select(s => "Music" + s).Concat(MenuTracks); }
	}

	/// <summary>The mixer, whose parameters the audio manager and the sliders set.</summary>
	public static AudioMixer Mixer { get; private set; }

	/// <summary>The boot scene's audio manager: its Start stores the first-run volumes before mainLevel's OnEnables read them.</summary>
	public static void Boot()
	{
		Mixer = new AudioMixer { name = "MainMixer" };
		Designer.Set(Designer.Add<AudioManager>("AudioManager"), "channels", Channels
			.Select(c => new AudioManager.AudioChannel { audioMixer = Mixer, parameter = c.parameter, defaultValue = c.volume }).ToList());
	}

	public static void Build(GameController controller, Transform canvas)
	{
		// Adding MusicManager in the editor runs its Reset: a track per tile type.
		var music = Designer.Add<MusicManager>("MusicManager");
		typeof(MusicManager).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(music, null);
		foreach (var track in music.musicTileTracks.Where(t => TileStems.ContainsKey(t.type)))
		{
			track.soundRegister = "Music" + track.type;
			track.volumePerTile = TileStems[track.type];
		}
		music.musicSeasonTracks = System.Enum.GetNames(typeof(Arena.Season)).Select(s => new MusicManager.MusicTrack { type = s, soundRegister = "Music" + s }).ToArray();
		music.musicTracks = MenuTracks.Select(s => new MusicManager.MusicTrack { soundRegister = s }).ToArray();

		var options = controller.stateOptions.menuSections[0].Anchor;
		foreach (var channel in Channels)
		{
			var slider = Designer.Ui<Slider>(channel.parameter + "Slider", options).gameObject.AddComponent<AudioMixerVolumeSlider>();
			Designer.Set(slider, "_minRange", 0f);
			Designer.Set(slider, "_maxRange", 1f);
			Designer.Set(slider, "_default", channel.volume);
			Designer.Set(slider, "_audioMixer", Mixer);
			Designer.Set(slider, "_parameter", channel.parameter);
		}

		foreach (var button in canvas.GetComponentsInChildren<Button>(true))
			button.gameObject.AddComponent<ButtonSounds>();

		// Board sounds are heard around the listener as they sit around the board.
		Object.FindObjectOfType<Arena>().gameObject.AddComponent<SoundFactoryProxyListener>();

		// The forest fades in while the play menu is up and fades out, then is dropped, when it goes.
		var ambience = Designer.Add<SoundFactorySpawner>("Ambience", controller.statePlay.menu.transform);
		Designer.Set(ambience, "_audioName", "sfxForestAmbience");
		Designer.Set(ambience, "_spawnType", SoundFactorySpawnType.OnEnable);
		Designer.Set(ambience, "_volume", 0f);
		Designer.Set(ambience, "_parentToThis", false);
		Designer.Set(ambience, "_positionToThis", false);
		Designer.Set(ambience, "_playLoop", true);
		Fade(ambience, "_startFade", 2f, 1f, SoundFactorySilenceBehaviour.Pause);
		Fade(ambience, "_disableFade", 1f, 0f, SoundFactorySilenceBehaviour.Destroy);

		// The wisp hums higher and louder the faster it flies.
		var wisp = Object.FindObjectOfType<Wisp>().gameObject;
		var hum = wisp.AddComponent<AudioSource>();
		hum.clip = AudioClip.Create("sfxWispHum", 2 * 44100, 1, 44100, false);
		hum.loop = true;
		var movement = wisp.AddComponent<MovementAudio>();
		Designer.Set(movement, "source", hum);
		Designer.Set(movement, "minSpeed", 0f);
		Designer.Set(movement, "maxSpeed", 10f);
		Designer.Set(movement, "minPitch", 0.8f);
		Designer.Set(movement, "maxPitch", 1.6f);
		Designer.Set(movement, "minVolume", 0.2f);
		Designer.Set(movement, "pitchCurve", AnimationCurve.Linear(0f, 0.8f, 10f, 1.6f));
		Designer.Set(movement, "volumeCurve", AnimationCurve.Linear(0f, 0.2f, 10f, 1f));
	}

	/// <summary>Sets the spawner's fade: to volume over seconds, then the silence behaviour if it reached 0.</summary>
	public static void Fade(SoundFactorySpawner spawner, string field, float seconds, float volume, SoundFactorySilenceBehaviour silence)
	{
		var fade = new SoundFactorySpawner.FadeSettings();
		Designer.Set(fade, "fadeTime", seconds);
		Designer.Set(fade, "fadeToVolume", volume);
		Designer.Set(fade, "silenceBehaviour", silence);
		Designer.Set(spawner, field, fade);
	}
}
