/*
 * Covers localization, seasonal themes and the developer console. First it boots the whole game
 * and plays through it with commands, then it calls the underlying methods directly. Field reads
 * private instance fields by name through reflection. Child finds a descendant by name, inactive
 * ones included. Corner takes a rect's minimum corner to compare an atlas region with a mesh's UV
 * minima. Several tests check the error list with its contents as the failure message, so any
 * unexpected error is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Languages, seasons and the dev console, as the start command runs them; then the rules they rest on.</summary>
public class MetaTests : EngineTest
{
	static T Field<T>(object target, string name)
	{
		// If no field has that name, GetField returns null and the GetValue call throws, failing
		// the test.
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static GameObject Child(Component root, string name)
	{
		// Passing true includes inactive objects, since several checked objects are switched off;
		// First throws when no name matches.
		return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
	}

	static Vector2 Corner(Rect rect)
	{
		// A Rect's x and y are its minimum corner, which is compared with the smallest UV
		// coordinates of a mesh.
		return new Vector2(rect.x, rect.y);
	}

	[Fact]
	public void TheFirstStartAsksForALanguageAndEveryTextFollowsTheChoice()
	{
		// Boot is used instead of MainMenu, so no language is stored and the first start shows the
		// picker.
		Boot();
		Run("wait 20");
		var picker = UnityEngine.Object.FindObjectOfType<LanguagePicker>();
		var buttons = picker.GetComponentsInChildren<LanguageButton>().Select(b => b.name).ToList();
		// Exactly two languages are offered, in this order, and each shows its own name.
		Assert.Equal(new[] { "en-GB", "fr-FR" }, buttons);
		Assert.Equal("Français", Child(picker, "fr-FR").GetComponentInChildren<Text>().text);
		var canvas = picker.transform.parent;
		Assert.True(Child(canvas, "flag").activeSelf);

		// Choosing French stores the code, hides the picker, and switches the loading screen's
		// title to one of the French loading strings.
		Run("click fr-FR", "wait 1");
		Assert.Equal("fr-FR", PlayerPrefs.GetString("Language"));
		Assert.False(picker.gameObject.activeSelf);
		var french = GameLocalization.GetLanguageString("LOADING_STRINGS").strings;
		Assert.Contains(Field<Text>(UnityEngine.Object.FindObjectOfType<LoadScreen>(), "_title").text, french);
		// The canvas's texts take the game font, but the language names keep their own.
		foreach (var text in canvas.GetComponentsInChildren<Text>(true))
			Assert.Equal(text.CompareTag("Invariant") ? null : "Ashcan BB", text.font == null ? null : text.font.name);

		// Ten more seconds finish loading the main level. Its 3D label uses the French text, the
		// game font and fr-FR's 0.9 character size.
		Run("wait 10");
		Assert.Equal("mainLevel", SceneManager.GetActiveScene().name);
		var label = UnityEngine.Object.FindObjectOfType<LocalizedTextMesh>().textMesh;
		Assert.Equal("Vers la chaumière de Mamie", label.text);
		Assert.Equal("Ashcan BB", label.font.name);
		Assert.Equal(0.9f, label.characterSize, 4);

		// The next start's localization asset loads the saved language.
		Assert.Equal("fr-FR", ScriptableObject.CreateInstance<GameLocalization>().currentLocale.code);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void TheSeasonIsTheProfilesThemeAndReachesTilesAndScenery()
	{
		// The date themes, their windows open today, are unlocked when the new profile loads, and the last is chosen.
		PlayerPrefs.SetString("Language", "en-GB");
		Scenes.Register();
		// The unlock definitions are edited after Register but before Boot, so the first profile
		// created sees the changed days.
		foreach (var unlock in UnlockManager.Instance.unlocks.Where(u => u.unlockEvent == UnlockEvent.Date))
		{
			unlock.day = DateTime.Today.Day;
			unlock.month = DateTime.Today.Month;
		}
		EngineLoop.Boot();
		// 25 seconds covers boot and loading, and Start then enters play, where the tiles carry
		// the theme.
		Run("wait 25", "click buttonStart", "wait 2");
		Assert.Equal((int)Arena.Season.Halloween, ProfileController<Profiles, Profile>.CurrentProfile.theme);

		var woods = UnityEngine.Object.FindObjectOfType<SeasonHandler>();
		var lantern = UnityEngine.Object.FindObjectsOfType<SeasonLight>().First(l => l.name == "lantern").GetComponent<Light>();
		var sun = Child(woods, "sun").GetComponent<Light>();
		var flare = UnityEngine.Object.FindObjectOfType<bbFlare>().blobs[0];
		var ground = Arena.Instance.Tiles.First(t => t.tileType == "Ground");
		Func<string, bool> active = name => Child(woods, name).activeSelf;
		Func<Vector2> groundRegion = () =>
		{
			var uv = ground.graphic.GetComponent<MeshFilter>().sharedMesh.uv;
			return new Vector2(uv.Min(p => p.x), uv.Min(p => p.y));
		};
		// Atlas regions come in groups of six per season slot, one per ground variant. For
		// example, slot 4 with variant 2 is index 4 * 6 + 2 = 26.
		Func<int, Vector2> region = slot => Corner(ground.atlasData.regions[slot * 6 + (int)ground.groundVariant]);

		// Halloween uses slot 4 and its own scenery: pumpkins, autumn leaves, a 0.3 sun, an orange
		// lantern, no flare, and its own sky at 0.4 ambient light.
		Assert.Equal(region(4), groundRegion());
		Assert.True(active("pumpkins") && !active("snow") && !active("christmasTree") && !active("blossom"));
		Assert.Equal("leavesAutumn", Child(woods, "trees").GetComponent<Renderer>().sharedMaterial.name);
		Assert.Equal(0.3f, sun.intensity);
		Assert.Equal(new Color(1f, 0.5f, 0f), lantern.color);
		Assert.False(flare.enabled);
		Assert.Equal("skyHalloween", RenderSettings.skybox.name);
		Assert.Equal(0.4f, RenderSettings.ambientIntensity);

		// The player's pick goes through Arena.SetSeason, as a theme button does, and is saved.
		Arena.Instance.SetSeason((int)Arena.Season.Christmas);
		Wait(0.5f);
		Assert.Equal((int)Arena.Season.Christmas, ProfileController<Profiles, Profile>.CurrentProfile.theme);
		// Christmas takes Winter's slot 3 but uses the summer sky at 0.8 ambient light.
		Assert.Equal(region(3), groundRegion());
		Assert.True(!active("pumpkins") && active("snow") && active("christmasTree"));
		Assert.Equal("leavesBare", Child(woods, "trees").GetComponent<Renderer>().sharedMaterial.name);
		Assert.Equal(new Color(1f, 0.2f, 0.2f), lantern.color);
		Assert.Equal("skySummer", RenderSettings.skybox.name);
		Assert.Equal(0.8f, RenderSettings.ambientIntensity);
		var lights = Child(woods, "lights").GetComponent<MeshFilter>().sharedMesh;
		// Eight lights, each a quad of four vertices, make 32. At least one quad must have
		// distinct opposite corners, so the quads are not collapsed.
		Assert.Equal(8 * 4, lights.vertexCount);
		Assert.Contains(Enumerable.Range(0, 8), i => lights.vertices[i * 4] != lights.vertices[i * 4 + 2]);
		var baubles = Child(woods, "baubles");
		// The bauble particles sit at the points listed in the bauble sets, in the same order.
		Assert.Equal(baubles.GetComponent<ChristmasBaubles>().baubles.SelectMany(b => b.points).Select(p => p.position),
			baubles.GetComponent<ParticleEmitter>().particles.Select(p => p.position));
		// The baubles chase: a set shows at full brightness in its phase and dimmed in the others.
		var shades = new HashSet<Color>();
		// Sampling the first particle once per frame for 90 frames must yield exactly the full
		// yellow and the half-dimmed yellow.
		for (int i = 0; i < 90; i++, Wait(Program.FrameTime))
			shades.Add(baubles.GetComponent<ParticleEmitter>().particles[0].color);
		Assert.Equal(new HashSet<Color> { Color.yellow, Color.Lerp(Color.yellow, Color.black, 0.5f) }, shades);
		// A light added to a set in the inspector gets its quad.
		var set = Child(woods, "lights").GetComponent<ChristmasLights>().lights[0];
		// One more position in the first set, then OnValidate as the editor would call it. A short
		// wait lets the mesh be rebuilt with 9 quads, 36 vertices.
		set.lightPositions = set.lightPositions.Append(Vector3.up).ToArray();
		Child(woods, "lights").SendMessage("OnValidate");
		Wait(0.02f);
		Assert.Equal(9 * 4, Child(woods, "lights").GetComponent<MeshFilter>().sharedMesh.vertexCount);

		// Spring shows blossom, a 0.5 lantern, a white sun, the flare back on, and the summer sky.
		Arena.Instance.SetSeason((int)Arena.Season.Spring);
		Wait(0.5f);
		Assert.True(active("blossom") && !active("snow") && !active("christmasTree"));
		Assert.Equal(0.5f, lantern.intensity);
		Assert.Equal(Color.white, sun.color);
		Assert.True(flare.enabled);
		Assert.Equal("skySummer", RenderSettings.skybox.name);

		// Mushrooms and rocks are drawn again on every change, within their designer's limits.
		var mushrooms = UnityEngine.Object.FindObjectOfType<RandomActive>();
		var rocks = UnityEngine.Object.FindObjectOfType<RandomMesh>();
		// Each season change must leave 1 to 4 mushrooms active and give every rock a mesh from
		// its allowed list.
		Assert.InRange(mushrooms.gameObjects.Count(g => g.activeSelf), 1, 4);
		Assert.All(rocks.filters, f => Assert.Contains(f.sharedMesh, rocks.sharedMeshes));
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void BackQuoteOpensTheConsoleAndTypedCommandsDoWhatTheyPrint()
	{
		MainMenu();
		var console = UnityEngine.Object.FindObjectOfType<DevConsole>();
		var output = Field<Text>(console, "_consoleOutput");
		Func<string> last = () => output.text.TrimEnd('\n').Split('\n').Last();
		var profile = ProfileController<Profiles, Profile>.CurrentProfile;
		Assert.False(Field<Canvas>(console, "_canvas").enabled);

		Run("key BackQuote", "type list");
		Assert.True(Field<Canvas>(console, "_canvas").enabled);
		// list prints the seven command names in alphabetical order, one per line.
		Assert.Contains("backstage\nfrontstage\nginjah\nlevels\nlist\nlog\nstars\n", output.text);

		// backstage enables cheats, and stars then gives three stars on each of the 60 levels, 180
		// in all.
		Run("type backstage", "type stars");
		Assert.Equal("Everything unlocked", last());
		Assert.Equal(180, profile.TotalStars);
		Run("type levels");
		Assert.Equal("Everything unlocked", last());
		// Reading the profile back from saved data shows both cheats were stored: 60 unlocked
		// levels and 180 stars.
		Profiles.profiles[0] = null;
		var saved = Profiles.LoadProfile(0);
		Assert.Equal(60, saved.unlockedLevels.Count);
		Assert.Equal(180, saved.TotalStars);

		// log makes the console mirror the game log, so the level's creation line appears after
		// Start.
		Run("type log", "click buttonStart", "wait 2");
		Assert.Contains("<b>LOG</b>: Create Level", output.text);
		Run("type log", "type ginjah");
		Assert.Equal("Showing Ginjah Tile", last());
		Assert.True(UnityEngine.Object.FindObjectOfType<GinjahTile>() != null);

		// frontstage disables cheats again, so levels is refused.
		Run("type frontstage", "type levels");
		Assert.Equal("Cheats are <color=red>disabled</color>", last());
		Run("key BackQuote");
		Assert.False(Field<Canvas>(console, "_canvas").enabled);

		// A console destroyed while it mirrors the log hears the log no more.
		console.ExecuteCommand("log");
		UnityEngine.Object.DestroyImmediate(console.gameObject);
		Debug.Log("after the console");
		Assert.DoesNotContain("after the console", output.text);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}

	[Fact]
	public void TheLogOverlayKeepsTheLogOnlyInDebugBuilds()
	{
		// Outside a debug build the overlay stays disabled and keeps no log list.
		Boot();
		var overlay = UnityEngine.Object.FindObjectOfType<DevConsole>().GetComponent<Console>();
		Assert.False(overlay.enabled);
		Assert.Null(overlay.logs);

		try
		{
			EngineLoop.Reset();
			// isDebugBuild is set before MainMenu so the overlay wakes as in a debug build. The
			// finally block puts it back, since tests run one at a time and the next one must
			// start outside debug.
			Debug.isDebugBuild = true;
			MainMenu();
			overlay = UnityEngine.Object.FindObjectOfType<Console>();
			// The overlay keeps messages logged while booting, but drops those starting with
			// "Skipping".
			Assert.Contains(overlay.logs, l => l.logString == "0 completed levels");
			Debug.Log("Skipping profile frame.");
			Assert.DoesNotContain(overlay.logs, l => l.logString.StartsWith("Skipping"));
			Run("key BackQuote");
			Assert.True(overlay.showConsoleButton);
			// 120 warnings leave only the newest 100, ending with warning 119.
			for (int i = 0; i < 120; i++)
				Debug.LogWarning("warning " + i);
			Assert.Equal(100, overlay.logs.Count);
			Assert.Equal("warning 119", overlay.logs.Last().logString);
		}
		finally
		{
			Debug.isDebugBuild = false;
		}
	}

	[Fact]
	public void TheRules()
	{
		MainMenu();
		Run("click buttonStart", "wait 2");
		var localization = GameLocalization.Instance;

		// An unknown locale falls back to en-GB and is not saved; an unknown id reads as itself.
		PlayerPrefs.SetString("Language", "fr-FR");
		// xx-XX fails to load and leaves en-GB active. The stored fr-FR stays, even after
		// SetLanguage is called with the unknown code.
		Assert.False(localization.LoadLanguageFromCode("xx-XX"));
		Assert.Equal("en-GB", localization.currentLocale.code);
		localization.SetLanguage("xx-XX");
		Assert.Equal("fr-FR", PlayerPrefs.GetString("Language"));
		Assert.Equal("NO_SUCH_ID", GameLocalization.GetString("NO_SUCH_ID"));

		// fr-FR extends en-GB: its own name, code, size, texts and lists win; the rest is en-GB's.
		var french = localization.LoadLanguageFromJson(GameLocalization.GetLanguageFile("fr-FR"));
		Assert.Equal(("fr-FR", "Français", 0.9f), (french.code, french.fullname, french.fontSize));
		string text;
		Assert.True(french.TryGetString("YES", out text) && text == "Oui");
		Assert.True(french.TryGetString("CONFIRM_CLEAR_PROFILE", out text) && text.StartsWith("Clear all"));
		// The YES entry from fr-FR replaces en-GB's instead of being listed twice.
		Assert.Single(french.strings, s => s.id == "YES");
		GameLocalization.LanguageString tips;
		Assert.True(french.TryGetString("LOADING_STRINGS", out tips));
		Assert.StartsWith("Touchez", tips.strings[0]);

		// A date unlock is open from seven days before its day to seven days after.
		Func<int, bool> open = days =>
		{
			// If adding the days would cross into another year, the offset is mirrored to the
			// other side of today, so the window never spans a year end.
			var date = DateTime.Today.Year == DateTime.Today.AddDays(days).Year ? DateTime.Today.AddDays(days) : DateTime.Today.AddDays(-days);
			return new UnlockManager.Unlock { day = date.Day, month = date.Month }.DateUnlocked();
		};
		Assert.True(open(0) && open(7) && !open(8) && !open(60));

		// Each season takes its slot of six atlas regions: Christmas shares Winter's looks at slot 3, Halloween has slot 4.
		var tile = Arena.Instance.Tiles.First(t => t.tileType == "Ground");
		// Unlocking themes 1 to 5 lets every season in the table be chosen.
		for (int i = 1; i < 6; i++)
			ProfileController<Profiles, Profile>.CurrentProfile.UnlockTheme(i);
		var slots = new Dictionary<Arena.Season, int>
		{
			{ Arena.Season.Spring, 0 }, { Arena.Season.Summer, 1 }, { Arena.Season.Autumn, 2 },
			{ Arena.Season.Winter, 3 }, { Arena.Season.Christmas, 3 }, { Arena.Season.Halloween, 4 }
		};
		foreach (var slot in slots)
		{
			Arena.Instance.SetSeason((int)slot.Key);
			var uv = tile.graphic.GetComponent<MeshFilter>().sharedMesh.uv;
			// The ground variant picks a region within the slot; for Halloween's slot 4 that is
			// region 24 plus the variant.
			Assert.Equal(Corner(tile.atlasData.regions[slot.Value * 6 + (int)tile.groundVariant]), new Vector2(uv.Min(p => p.x), uv.Min(p => p.y)));
		}

		// An unknown command is named back; a cheat needs backstage first.
		var console = UnityEngine.Object.FindObjectOfType<DevConsole>();
		// hello is named back as unknown. stars is refused because backstage was never typed, so
		// the total stays 0.
		console.ExecuteCommand("hello");
		console.ExecuteCommand("stars");
		Assert.EndsWith("Incorrect console command: 'hello'\nCheats are <color=red>disabled</color>\n", Field<Text>(console, "_consoleOutput").text);
		Assert.Equal(0, ProfileController<Profiles, Profile>.CurrentProfile.TotalStars);
		Assert.True(errors.Count == 0, string.Join("\n", errors));
	}
}
