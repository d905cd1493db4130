/*
 * Checks the game's two single-instance base classes and its unscaled clock on the engine host. A
 * Keeper placed in a scene must outlive later scene loads and reject a duplicate. A lazily made
 * singleton must not be made again once destroyed. Real time must keep advancing while the time
 * scale is zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GlobalObjectTests : EngineTest
{
	public class Keeper : GlobalObject<Keeper>
	{
	}

	public class Lazy : Singleton<Lazy>
	{
	}

	[Fact]
	public void SecondInstanceIsDestroyedAndTheFirstSurvivesSceneLoads()
	{
		SceneManager.AddScene("a", () => new GameObject("first").AddComponent<Keeper>());
		SceneManager.AddScene("b", () => new GameObject("second").AddComponent<Keeper>());
		EngineLoop.Boot();
		var first = Keeper.Instance;
		SceneManager.LoadScene("b");
		Wait(0.05f);

		Assert.Same(first, Keeper.Instance);
		Assert.Single(Object.FindObjectsOfType<Keeper>());
		Assert.Contains(errors, e => e.Contains("Multiple instances of class Keeper"));
	}

	[Fact]
	public void SingletonIsCreatedOnFirstUseAndNotAfterAnyDestroy()
	{
		var created = Lazy.Instance;
		Assert.Equal("GlobalObjectTests+Lazy", created.gameObject.name);
		Assert.Same(created, Lazy.Instance);

		Object.DestroyImmediate(created.gameObject);

		Assert.Null(Lazy.Instance);
	}

	[Fact]
	public void RealTimeKeepsCountingWhilePaused()
	{
		ZalmeLio.RealTime.Validate();
		Time.timeScale = 0f;
		Wait(0.5f);

		// With the scale at zero, each frame still advances real time by one FrameTime step, while
		// Time.deltaTime stays 0.
		Assert.Equal(Program.FrameTime, ZalmeLio.RealTime.deltaTime, 4);
		Assert.Equal(Program.FrameTime, ZalmeLio.RealTime.smoothDeltaTime, 4);
		Assert.Equal(0f, Time.deltaTime);
	}
}
