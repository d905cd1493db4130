using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start, and levels played by clicking tiles as a person does through the host's commands.</summary>
public class PlayTests : EngineTest
{
	[Fact]
	public void TheStartReachesTheMainMenu()
	{
		PlayerPrefs.SetString("Language", "en-GB");
		Boot();
		Wait(25f);

		Assert.Equal("mainLevel", SceneManager.GetActiveScene().name);
		Assert.IsType<GameController.MainMenuState>(GameController.Instance.state);
		Assert.Empty(errors);
	}

	[Fact]
	public void AWonLevelIsScoredAndItsStarsSaved()
	{
		MainMenu((26, "Girl"), (27, "Sprite"), (28, "Cottage"), (35, "Flowers"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 15");

		Assert.IsType<GameController.DebriefState>(GameController.Instance.state);
		// The main camera's flare layer draws the sun glow.
		var sun = Object.FindObjectsOfType<bbFlare>().First(f => f.name == "sunGlow");
		Assert.Contains(sun.blobs[0].materials[0], Camera.main.GetComponent<bbFlareLayer>().materials);
		Profiles.profiles[0] = null;
		Assert.Equal(3, Profiles.LoadProfile(0).stars.MetricGet("00", 0));

		// Ended at the debrief, the next start continues at the next level.
		EngineLoop.Reset();
		MainMenu();
		Run("click buttonStart", "wait 2");
		Assert.Equal(1, Arena.Instance.CurrentLevel);

		// Won at par without its berry: the debrief shows the first and the par star, and saves them.
		EngineLoop.Reset();
		PlayerPrefs.DeleteKey("Profile00");
		MainMenu((26, "Girl"), (27, "Sprite"), (28, "Cottage"), (35, "Flowers"), (0, "BerryBush"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 15");
		Assert.Equal(2, GameController.Instance.stateDebrief.stars.Count(s => s.activeSelf));
		Profiles.profiles[0] = null;
		Assert.Equal(2, Profiles.LoadProfile(0).stars.MetricGet("00", 0));
		Assert.Empty(errors);
	}

	[Fact]
	public void AMoveThatPutsTheGirlNextToAWolfIsRolledBack()
	{
		MainMenu((26, "Girl"), (27, "Sprite"), (36, "Wolf"), (0, "Cottage"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 1");

		Assert.Equal(26, Cell(Tile("Girl")));
		Assert.Equal(0, Arena.Instance.Moves);
		Assert.Contains("Audio: play sfxTileNudge", log);
		// Each refusal, once the last one's sounds have ended, nudges the girl and the wolf with a sound.
		Run("tile 26", "wait 1", "tile 26", "wait 1");
		Assert.Equal(6, log.Count(l => l == "Audio: play sfxTileNudge"));
		Assert.Empty(errors);
	}

	[Fact]
	public void TheTileRules()
	{
		// A rabbit beside the wolf distracts it, so the girl may pass next to it.
		MainMenu((26, "Girl"), (27, "Sprite"), (36, "Wolf"), (37, "Rabbit"), (0, "Cottage"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 1");
		Assert.Equal(27, Cell(Tile("Girl")));
		Assert.Equal(Tile("Girl").transform.position, Tile("Girl").graphic.transform.position);

		// A bear made to stay distracted eats its hive and stays calm after the hive is moved away, and may move on.
		EngineLoop.Reset();
		PlayerPrefs.DeleteKey("Profile00");
		MainMenu((26, "Bear"), (27, "Hive"), (28, "Sprite"), (0, "Girl"), (7, "Cottage"));
		ObjectRegistry.GetPrefab("Bear", 0).GetComponent<HexBeast>().permanentDistract = true;
		Run("click buttonStart", "wait 2", "tile 27", "wait 1", "tile 26", "wait 1");
		Assert.Equal(27, Cell(Tile("Bear")));
		Assert.True(Tile("Bear").disabled);

		// A beast may not move next to a campfire. Each board starts without the last one's saved
		// moves, which would otherwise be offered for resuming.
		EngineLoop.Reset();
		PlayerPrefs.DeleteKey("Profile00");
		MainMenu((26, "Wolf"), (27, "Sprite"), (28, "CampFire"), (0, "Girl"), (7, "Cottage"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 1");
		Assert.Equal(26, Cell(Tile("Wolf")));

		// A woodcutter clears the obstacle beside him, and an uncollected berry bush is lost.
		EngineLoop.Reset();
		PlayerPrefs.DeleteKey("Profile00");
		MainMenu((26, "WoodCutter"), (27, "Sprite"), (28, "BerryBush"), (0, "Girl"), (7, "Cottage"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 1");
		Assert.Equal("removed", Tile("BerryBush").state);
		Assert.True(GameController.Instance.statePlay.buttons.berry.isLost);

		// At the cottage with a flower still uncollected, the level is not won.
		EngineLoop.Reset();
		PlayerPrefs.DeleteKey("Profile00");
		MainMenu((26, "Girl"), (27, "Sprite"), (28, "Cottage"), (0, "Flowers"));
		Run("click buttonStart", "wait 2", "tile 26", "wait 5");
		Assert.Equal(27, Cell(Tile("Girl")));
		Assert.False(Arena.Instance.GameOver);
		Assert.Empty(errors);
	}

	[Fact]
	public void ARightClickRecentresTheCameraOnATileAndResetCameraReturnsIt()
	{
		MainMenu((26, "Girl"), (27, "Sprite"), (0, "Cottage"));
		// The camera turns to the look-at target; the menu's pose looks at it too.
		var camera = Camera.main.transform;
		System.Func<Vector3, float> off = target => Vector3.Angle(camera.forward, target - camera.position);
		Assert.InRange(Quaternion.Angle(GameController.Instance.stateMainMenu.menuTransform.rotation, camera.rotation), 0f, 0.1f);
		Run("click buttonStart", "wait 2");
		var focus = GameController.Instance.lookAtTarget.position;

		Run("tile 0", "wait 1", "key Mouse1", "wait 1");
		Assert.Equal(Tile("Cottage").transform.position, GameController.Instance.lookAtTarget.position);
		Assert.InRange(off(Tile("Cottage").transform.position), 0f, 0.1f);

		Run("key C", "wait 1");
		Assert.Equal(focus, GameController.Instance.lookAtTarget.position);
		Assert.InRange(off(focus), 0f, 0.1f);
	}
}
