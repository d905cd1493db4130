/*
 * Checks that booting starts in scene build index 0 and moves to index 1 within a tenth of a
 * second.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
	[Fact]
	public void BootSceneRunsInitializeAndLoadsBuildIndexOne()
	{
		Boot();
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		var kept = Object.FindObjectOfType<SteamManager>();
		Assert.NotNull(kept);
		Assert.Equal("SteamManager", kept.name);

		Wait(0.1f);

		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Null(Object.FindObjectOfType<Initialize>());
		// The very same SteamManager instance outlives the scene change, while the Initialize
		// object does not.
		Assert.Same(kept, Object.FindObjectOfType<SteamManager>());
		Assert.Empty(errors);
	}
}
