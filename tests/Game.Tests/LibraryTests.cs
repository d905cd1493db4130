/*
 * Exercises the game's support libraries directly, outside any menu flow: message dispatch with
 * priorities and consumption, profile saving and loading with a check against edits, the object
 * registry lookup, and the wisp's hierarchical state machine and its broadcast. Only the wisp test
 * boots to the main level; the others build just the objects they need.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's own libraries as the game calls them: messages and profiles.</summary>
public class LibraryTests : EngineTest
{
	[Fact]
	public void AGameMessageReachesItsListenersUntilOneUsesIt()
	{
		var heard = new System.Collections.Generic.List<string>();
		System.Action<MessageGameState> first = m => { heard.Add("first " + m.state); m.Use(); };
		System.Action<MessageGameState> second = m => heard.Add("second " + m.state);
		Messenger.AddListener(second);
		// The first listener is added later but with priority 1. The expected "first Play" alone
		// shows it runs before second, and that Use keeps the Play message from reaching second.
		Messenger.AddListener(first, 1);

		MessageGameState.Send(GameStateName.Play);
		Messenger.RemoveListener(first);
		MessageGameState.Send(GameStateName.Debrief);
		Messenger.RemoveListener(second);

		Assert.Equal(new[] { "first Play", "second Debrief" }, heard);
	}

	[Fact]
	public void AProfileIsSavedAndLoadedBackAndATamperedOneIsRefused()
	{
		Assets.Load();
		new GameObject("Profiles").AddComponent<Profiles>();
		var profile = Profiles.CreateProfile(0);
		profile.lastLevel = 7;
		profile.UnlockLevel(3);
		Profiles.SaveProfile(profile);

		var loaded = Profiles.LoadProfile(0);
		Assert.Equal(7, loaded.lastLevel);
		Assert.True(loaded.IsLevelUnlocked(3));

		var saved = PlayerPrefs.GetString(Profiles.ProfileName(0));
		// Swapping 7 for 9 edits the stored lastLevel in place, and LoadProfile is expected to
		// return null for the altered string rather than a profile at level 9.
		PlayerPrefs.SetString(Profiles.ProfileName(0), saved.Replace("7", "9"));
		Assert.Null(Profiles.LoadProfile(0));
	}

	[Fact]
	public void TheObjectRegistryFindsRegistersAddedAfterItIsEnabled()
	{
		var registry = ScriptableObject.CreateInstance<ObjectRegistry>();
		registry.registers = new[] { new ObjectRegistry.ObjectRegister("Queue") { variants = new[] { new ObjectRegistry.ObjectVariant(new GameObject("queue")) } } };
		Assert.Equal(1, ObjectRegistry.GetVariantCount("Queue"));
	}

	[Fact]
	public void TheWispStateMachineChangesStateOnItsSignals()
	{
		MainMenu();
		var wisp = Wisp.instance;
		Assert.Equal(8f, wisp.xDivergance);

		// Sending gameSignal again after xDivergance was changed to 3 shows that entering the
		// state sets 0.5 each time.
		wisp.SetState(WispSignals.gameSignal);
		Assert.Equal(0.5f, wisp.xDivergance);
		wisp.xDivergance = 3f;
		wisp.SetState(WispSignals.gameSignal);
		Assert.Equal(0.5f, wisp.xDivergance);

		wisp.SetState(WispSignals.menuSignal);
		Assert.Equal(8f, wisp.xDivergance);

		// A broadcast reaches every started machine, also when a handler stops one on the way.
		var first = new ZalmeLio.Hsm("first");
		var second = new ZalmeLio.Hsm("second");
		int heard = 0;
		first.Root.CreateState("idle").CreateTransition(WispSignals.menuSignal, () => first.Stop());
		second.Root.CreateState("idle").CreateTransition(WispSignals.menuSignal, () => heard++);
		first.Start();
		second.Start();
		ZalmeLio.Hsm.Broadcast(WispSignals.menuSignal);
		Assert.False(first.Active);
		Assert.Equal(1, heard);
	}
}
