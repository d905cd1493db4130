/*
 * Drives the menus and play controls through Program.Execute text commands (click, key, tile,
 * swipe, type, wait), then checks the GameController's current state, the current profile and the
 * arena. Most tests start from MainMenu, which restores the initial statics and waits on the main
 * level. PastLevelOne and Solve chain commands to reach later screens. Waits are engine seconds
 * stepped at FrameTime, long enough for a transition to finish before the next command. Most tests
 * end by requiring an empty error list.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The menus and the in-play controls, used through the host's commands as a person uses them.</summary>
public class MenuTests : EngineTest
{
	/// <summary>
	/// Both shorthands read the static instance afresh on each use, since MainMenu and
	/// EngineLoop.Reset within one test can replace the controller and profile.
	/// </summary>
	static GameController Controller { get { return GameController.Instance; } }

	static Profile Profile { get { return ProfileController<Profiles, Profile>.CurrentProfile; } }

	/// <summary>Plays a level from its first move: each cell of its solution in turn, then the wait for the debrief.</summary>
	static void Solve(params int[] cells)
	{
		// Each solution cell becomes one "tile N" command with no wait between them; the single
		// 15-second wait afterwards gives the moves and the switch to the debrief time to finish.
		Run(cells.Select(c => "tile " + c).ToArray());
		Run("wait 15");
	}

	/// <summary>From the main menu: level 1 won, then level 2 begun, so the level select is offered.</summary>
	static void PastLevelOne()
	{
		Run("click buttonStart", "wait 3");
		// 27 then 26 solves the first level (index 0); this holds only because MainMenu was called
		// with no board, so the level's own data is kept.
		Solve(27, 26);
		Run("click buttonNext", "wait 3");
	}

	[Fact]
	public void TheLevelSelectPagesByButtonsPipsAndSwipesAndOpensOnlyUnlockedLevels()
	{
		MainMenu();
		PastLevelOne();
		// Escape leaves play for the main menu, and the swipe left turns the level select from
		// page 0 to page 1.
		Run("key Escape", "wait 2", "click buttonLevelSelect", "wait 1", "swipe left", "wait 1");
		var select = Controller.stateLevelSelect;
		Assert.Equal(1, Profile.currentLevelPage);
		// A cancelled touch is over, so the same finger's next quick swipe left turns the page.
		var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		// Each phase is held for one frame. The Ended touch sits at x = centre.x - centre.x = 0,
		// the screen's left edge, half a screen from where it began.
		foreach (var (phase, x) in new[] { (TouchPhase.Began, 0f), (TouchPhase.Canceled, 0f), (TouchPhase.Began, 0f), (TouchPhase.Ended, -centre.x) })
		{
			Input.SetTouches(new Touch { phase = phase, position = centre + new Vector2(x, 0f) });
			Wait(Program.FrameTime);
			// In TouchPhase, Canceled has a higher value than Ended, so this branch also runs
			// after the cancelled touch, clearing touches and waiting a second before the next
			// Began.
			if (phase >= TouchPhase.Ended)
			{
				Input.SetTouches();
				Wait(1f);
			}
		}
		Assert.Equal(2, Profile.currentLevelPage);
		// pips3 jumps to page 3, Previous goes to 2 and swipe right to 1. Page 1 holds twelve
		// levels, 12 to 23.
		Run("click pips3", "wait 1", "click buttonPrevious", "wait 1", "swipe right", "wait 1");
		Assert.Equal(1, select.buttons.pips.selection);
		Assert.Equal(Enumerable.Range(12, 12), select.buttons.buttonLevels.Select(b => b.Level));

		// Back on page 0, level5 is past the two levels opened by PastLevelOne, so it raises the
		// locked notice instead of starting play.
		Run("click buttonPrevious", "wait 1", "click level5", "wait 1");
		Assert.IsType<GameController.NotifyState>(Controller.state);
		Assert.Equal("This level is locked. Finish the earlier levels first.", Controller.stateNotify.buttons.notifyMessage.text);
		// Escape dismisses the notice; level1 then opens arena level index 0, as the CurrentLevel
		// check confirms.
		Run("key Escape", "wait 1", "click level1", "wait 2");
		Assert.IsType<GameController.PlayState>(Controller.state);
		Assert.Equal(0, Arena.Instance.CurrentLevel);
		Assert.Empty(errors);
	}

	[Fact]
	public void TheOptionsTogglesPersistAndClearingProgressAsksFirst()
	{
		// A widescreen toggle changed before any Widescreen camera has woken stores the setting.
		var toggle = new GameObject("toggle").AddComponent<Toggle>();
		toggle.gameObject.AddComponent<WidescreenToggle>();
		toggle.isOn = true;
		Assert.True(Widescreen.Wide);
		// Turning it back off leaves the stored setting false, so Wide being true after the
		// restart can only come from the menu click.
		toggle.isOn = false;
		MainMenu();
		Run("click buttonOptions", "wait 1", "click fullscreenToggle", "click widescreenToggle");
		// Reset followed by MainMenu acts as a restart: statics go back to their initial values,
		// so fullscreen and widescreen must have been stored somewhere that outlives the reset.
		EngineLoop.Reset();
		MainMenu();
		Assert.True(Screen.fullScreen);
		Assert.True(Widescreen.Wide);
		// Three stars on the level keyed "00" give a nonzero total to clear.
		Profile.stars.MetricSet("00", 3);

		// The first clear request is cancelled with Escape, and the total still being 3 shows
		// nothing is cleared without acceptance.
		Run("click buttonOptions", "wait 1", "click buttonClearProgress", "wait 1", "key Escape", "wait 1");
		Assert.Equal(3, Arena.TotalStars);
		Run("click buttonClearProgress", "wait 1", "click acceptButton", "wait 1");
		Assert.Equal("Your progress has been cleared.", Controller.stateNotify.buttons.notifyMessage.text);
		Assert.Equal(0, Arena.TotalStars);
		// After the cleared notice, a tap on cell 27 is expected to leave the game on the main
		// menu, not in play.
		Run("tile 27", "wait 1");
		Assert.IsType<GameController.MainMenuState>(Controller.state);
		Run("click buttonOptions", "wait 1");
		// The fullscreen choice must survive the clear, so it is kept apart from the cleared
		// progress.
		Assert.True(UnityEngine.Object.FindObjectOfType<FullscreenToggle>().toggleButton.isOn);
		Assert.Empty(errors);
	}

	[Fact]
	public void CustomizingChangesTheSeasonAndTheWispsPartsAndColours()
	{
		MainMenu();
		// Three stars on each of the first five levels make 15, a total the rules test shows
		// crosses a Theme threshold.
		for (int i = 0; i < 5; i++)
			Profile.stars.MetricSet(i.ToString("00"), 3);
		// After an earlier visit a tab still acts once: the dock swaps its parts at the low point of its dip.
		Run("click buttonCustomize", "wait 2", "key Escape", "wait 2");
		Run("click buttonCustomize", "wait 2", "click Unlock_Summer", "wait 1");
		Assert.Equal(Arena.Season.Summer, Arena.CurrentSeason);
		Run("click Unlock_Spring", "wait 1");
		Assert.Equal(Arena.Season.Spring, Arena.CurrentSeason);

		// The dock's type is checked right after the tab click, before any wait, so switching to
		// customize1 sets it to Theme at once.
		Run("click customize1");
		Assert.Equal(Unlockable.Theme, Controller.stateCustomize.buttons.unlockableDock.unlockType);
		// Wing part Unlock_WispWing2 gives WingIndex 1, so part names count from one while indexes
		// count from zero. Paint 3 goes to the wing, and after moving to tab customize2, paint 5
		// goes to the flare.
		Run("wait 1", "click Unlock_WispWing2", "click paint3", "click customize2", "wait 1", "click paint5", "wait 1");
		var wisp = Wisp.instance;
		Assert.Equal(1, wisp.WingIndex);
		Assert.Equal(3, wisp.WingColorIndex);
		Assert.Equal(5, wisp.FlareColorIndex);
		// The trim's colour is the controller's palette entry at the wing colour index, here
		// colors[3].
		Assert.Equal(Controller.colors[3], wisp.GetComponentInChildren<WispTrim>().color);

		// A hidden dock button no longer follows the profile's choice.
		Run("key Escape", "wait 2");
		var hidden = Controller.stateCustomize.buttons.unlockableDock.GetComponentsInChildren<UnlockButton>(true).First(b => b.name == "Unlock_WispFlare3");
		// Flare part 2 corresponds to Unlock_WispFlare3 under the same one-based naming; its
		// toggle must stay off while the dock is hidden.
		Profile.SetSpritePart("WispFlare", 2);
		MessageCustomizeSprite.Send();
		Assert.False(hidden.toggle.isOn);
		Assert.Empty(errors);
	}

	[Fact]
	public void QuittingKeepsAPaintForTheNextStart()
	{
		PlayerPrefs.SetString("Language", "en-GB");
		// Program.Main reads this script from standard input and ends on quit, so the chosen paint
		// has to be saved by the quit path itself.
		System.Console.SetIn(new System.IO.StringReader("wait 30\nclick buttonCustomize\nwait 2\nclick customize1\nwait 1\nclick paint2\nquit\n"));
		Program.Main(new string[0]);
		// The later MainMenu restores initial statics, so WingColorIndex 2 can only come from data
		// saved before the quit.
		EngineLoop.Reset();
		MainMenu();
		Assert.Equal(2, Wisp.instance.WingColorIndex);
		Assert.Empty(errors);
	}

	[Fact]
	public void TheMainMenusTwitterAndFacebookOpenTheirLinks()
	{
		MainMenu();
		// Opening a link is observed only through the line the host logs for Application.OpenURL.
		Run("click buttonTwitter", "click buttonFacebook");
		Assert.Contains("Application.OpenURL: https://twitter.com", log);
		Assert.Contains("Application.OpenURL: https://www.facebook.com", log);
		Assert.Empty(errors);
	}

	[Fact]
	public void StarsPastAThresholdShowAnUnlockCardThatOpensCustomize()
	{
		MainMenu();
		PastLevelOne();
		// These five taps solve the second level (index 1). The stars from both levels cross an
		// unlock threshold, so Next shows the unlock card and sprite 1 becomes unlocked.
		Solve(19, 26, 27, 28, 19);
		Run("click buttonNext", "wait 2");
		Assert.IsType<GameController.UnlockState>(Controller.state);
		Assert.Equal("New wisp parts unlocked!", Controller.stateUnlock.buttons.unlock.text);
		Assert.True(UnlockManager.Unlocked(Unlockable.Sprite, 1));

		Run("click buttonCustomize", "wait 2");
		Assert.IsType<GameController.CustomizeState>(Controller.state);
		// Escape from Customize, reached from the unlock card, carries on into play of the next
		// level, index 2.
		Run("key Escape", "wait 1");
		Assert.IsType<GameController.PlayState>(Controller.state);
		Assert.Equal(2, Arena.Instance.CurrentLevel);
		Assert.Empty(errors);
	}

	[Fact]
	public void UndoResetPauseAndTheConfirmationWorkInPlay()
	{
		MainMenu();
		// Each pair makes one move on cell 27, then takes it back another way: the Undo button,
		// the U key, the reset button and the R key. Each one must bring Moves back to 0.
		Run("click buttonStart", "wait 3", "tile 27", "wait 1", "click buttonUndo", "wait 1");
		Assert.Equal(0, Arena.Instance.Moves);
		Run("tile 27", "wait 1", "key U", "wait 1");
		Assert.Equal(0, Arena.Instance.Moves);
		Run("tile 27", "wait 1", "click resetButton", "wait 1");
		Assert.Equal(0, Arena.Instance.Moves);
		Run("tile 27", "wait 1", "key R", "wait 1");
		Assert.Equal(0, Arena.Instance.Moves);

		// Escape from play opens the main menu, and Escape there asks to confirm quitting.
		// Cancelling that prompt by Escape, and by Quit then Cancel, keeps the game running, so
		// Start resumes play with no quit requested.
		Run("key Escape", "wait 2");
		Assert.IsType<GameController.MainMenuState>(Controller.state);
		Run("key Escape", "wait 1");
		Assert.IsType<GameController.ConfirmationState>(Controller.state);
		Run("key Escape", "wait 1", "click buttonQuit", "wait 1", "click cancelButton", "wait 1", "click buttonStart", "wait 2");
		Assert.IsType<GameController.PlayState>(Controller.state);
		Assert.True(GameController.GameInSession);
		Assert.False(EngineLoop.QuitRequested);
		Assert.Empty(errors);
	}

	[Fact]
	public void ALevelLeftPartWayIsOfferedAndReplayedOnReturnAndOnTheNextStart()
	{
		MainMenu();
		PastLevelOne();
		// Two moves on the second level, then a switch to replay the first level. The partial
		// moves of the second level stay saved in the profile.
		Run("tile 19", "wait 1", "tile 26", "wait 1", "key Escape", "wait 2", "click buttonLevelSelect", "wait 1", "click level1", "wait 3");
		Run("key Escape", "wait 2", "click buttonLevelSelect", "wait 1", "click level2", "wait 2");
		Assert.Equal("Carry on from where you left this level?", Controller.stateConfirmation.buttons.confirmationMessage.text);
		Run("click acceptButton", "wait 1.5");
		// 1.5 seconds after accepting, the saved moves are still being played back. Three more
		// seconds finish them, leaving 2 moves and the girl on cell 19.
		Assert.True(Arena.Instance.Replaying);
		Run("wait 3");
		Assert.Equal(2, Arena.Instance.Moves);
		Assert.Equal(19, Cell(Tile("Girl")));
		// Replays are stored by level index, so the second level's moves are under 1.
		Assert.Equal(new[] { 19, 26 }, Profile.GetReplay(1));

		// After the restart, Start opens the last level played and asks the same carry-on
		// question, and accepting it restores the same position.
		EngineLoop.Reset();
		MainMenu();
		Run("click buttonStart", "wait 3", "click acceptButton", "wait 5");
		Assert.Equal(2, Arena.Instance.Moves);
		Assert.Equal(19, Cell(Tile("Girl")));
		Assert.Empty(errors);
	}

	[Fact]
	public void AHelpSignOpensAndClosesAndItsBubbleShowsUntilTheFirstMove()
	{
		MainMenu();
		Run("click buttonStart", "wait 3");
		var bubble = UnityEngine.Object.FindObjectOfType<Bubble>();
		// Before any move, the bubble shows level 0's help text.
		Assert.Equal(Assets.Levels[0].helpString, bubble.GetComponentInChildren<Text>().text);

		// In level 0, cell 25 holds the help sign. Tapping it opens the sign instead of moving,
		// and the bubble goes away.
		Run("tile 25", "wait 1");
		Assert.IsType<GameController.HelpTileState>(Controller.state);
		Assert.Equal(1f, HexTile.helpTile.group.alpha);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Bubble>());
		// The tap on cell 27 only closes the sign. It counts no move, because Moves is 1 only
		// after the later tap on 27.
		Run("tile 27", "wait 1");
		Assert.IsType<GameController.PlayState>(Controller.state);
		Assert.Equal(0f, HexTile.helpTile.group.alpha);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Bubble>());
		// Escape closes it as well, and the next tap is a move again.
		Run("tile 25", "wait 1", "key Escape", "wait 1");
		Assert.False(HexTile.helpTile.Viewing);
		Run("tile 27", "wait 1");
		Assert.IsType<GameController.PlayState>(Controller.state);
		Assert.Equal(1, Arena.Instance.Moves);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Bubble>());
		Assert.Empty(errors);
	}

	[Fact]
	public void TheCreditsReturnToTheMainLevelByBackOrAtTheirEnd()
	{
		MainMenu();
		// buttonVersion opens the credits scene. Coming back must leave exactly one MusicTrack01,
		// not a second copy started by the return.
		Run("click buttonVersion", "wait 4");
		Assert.Equal("credits", SceneManager.GetActiveScene().name);
		Run("click backButton", "wait 4");
		Assert.IsType<GameController.MainMenuState>(Controller.state);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundFactoryInstance>(), s => s.name == "MusicTrack01");
		// A 100-second wait lets the credits run to their end and return on their own.
		Run("click buttonVersion", "wait 100");
		Assert.IsType<GameController.MainMenuState>(Controller.state);

		// The end-game credits lie past the demo gate, which is in force.
		Assert.True(GameController.Demo);
		// Loaded directly, the scene still shows its GameEnd and returns to the main menu after it
		// runs out.
		SceneManager.LoadScene("endGameCredits");
		Wait(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameEnd>());
		Wait(100f);
		Assert.IsType<GameController.MainMenuState>(Controller.state);
		Assert.Empty(errors);
	}

	[Fact]
	public void FinishingTheSixteenthLevelOfTheDemoEndsIt()
	{
		MainMenu();
		// Unlocking index 15 and making it lastLevel makes Start open the sixteenth level straight
		// away.
		Profile.UnlockLevel(15);
		Profile.lastLevel = 15;
		Run("click buttonStart", "wait 3");
		Assert.Equal(15, Arena.Instance.CurrentLevel);
		// Fourteen taps solve the sixteenth level, and in the demo the win leads to the demoEnd
		// scene instead of the debrief.
		Solve(21, 29, 21, 20, 12, 13, 21, 20, 28, 21, 28, 29, 30, 21);
		Assert.Equal("demoEnd", SceneManager.GetActiveScene().name);
		// Space on the demo end screen goes back to the main level.
		Run("wait 3", "key Space", "wait 3");
		Assert.Equal("mainLevel", SceneManager.GetActiveScene().name);
		Assert.Empty(errors);
	}

	[Fact]
	public void TheRulesOfPagesUnlocksUndoAndReplays()
	{
		// Pages: 60 levels at 12 a page make 5; a page out of range is clamped.
		MainMenu();
		// Calling OnLevelSelect directly skips the menu clicks.
		Controller.OnLevelSelect();
		Wait(1f);
		var select = Controller.stateLevelSelect;
		Assert.Equal(5, select.MaxPages);
		Assert.Equal(5, select.buttons.pips.options.Count(o => o.gameObject.activeSelf));
		// Page 9 is clamped to the last page, 4, which shows levels 48 to 59.
		select.GotoPage(9);
		Wait(1f);
		Assert.Equal(Enumerable.Range(48, 12), select.buttons.buttonLevels.Select(b => b.Level));
		select.GotoPage(-1);
		Wait(1f);
		Assert.Equal(0, Profile.currentLevelPage);

		// Unlocks: the thresholds a gain crosses, previous total excluded and new total included.
		Assert.Equal(new[] { 1 }, UnlockManager.NewUnlock(5, 6).Select(u => u.index));
		Assert.Equal(new[] { Unlockable.Theme }, UnlockManager.NewUnlock(6, 15).Select(u => u.unlockable));
		// Going from 0 to 180, three stars on every one of the 60 levels, crosses seven
		// thresholds.
		Assert.Equal(7, UnlockManager.NewUnlock(0, 180).Count);
		// A date unlock is open for a week either side of its day.
		var today = DateTime.Today;
		Func<DateTime, bool> open = d => new UnlockManager.Unlock { day = d.Day, month = d.Month }.DateUnlocked();
		// In January the offset is forward, so the date stays in the same year. Seven days away is
		// inside the window and eight is outside.
		Assert.True(open(today.AddDays(today.Month == 1 ? 7 : -7)));
		Assert.False(open(today.AddDays(today.Month == 1 ? 8 : -8)));

		// Undo puts every tile back and drops the move from the saved replay.
		Run("key Escape", "wait 1", "click buttonStart", "wait 3");
		var start = Arena.Instance.Tiles.Select(t => t.transform.position).ToList();
		Run("tile 27", "wait 1", "tile 19", "wait 1");
		Assert.Equal(2, Arena.Instance.Moves);
		Run("key U", "wait 1", "key U", "wait 1");
		Assert.Equal(start, Arena.Instance.Tiles.Select(t => t.transform.position));
		// Undoing both moves leaves an empty replay for level 0, not a null one.
		Assert.Empty(Profile.GetReplay(0));
		// Saved with every move undone, the replay reads back as none.
		Profiles.SaveProfile(Profile);
		Profiles.profiles[0] = null;
		// Clearing the cached entry makes LoadProfile read the saved data.
		Assert.False(Profiles.LoadProfile(0).HasReplayLevel(0));
		// The cheat P replays the level's moves without recording them again.
		Run("key BackQuote", "type backstage", "key BackQuote", "tile 27", "wait 1", "key P", "wait 3", "tile 19", "wait 1");
		Assert.Equal(new[] { 27, 19 }, Profile.GetReplay(0));

		// Replays and the first-run flag: saved and read back; the next level's moves are a list of their own.
		Profile.SetReplay(3, new System.Collections.Generic.List<int> { 4, 5 });
		Profile.firstTimeRun = false;
		// A move followed by reset is expected to clear level 0's replay. Read back from saved
		// data it is null, unlike the empty list seen in memory earlier.
		Run("tile 27", "wait 1", "click resetButton", "wait 1");
		Profiles.profiles[0] = null;
		var loaded = Profiles.LoadProfile(0);
		Assert.Equal(new[] { 4, 5 }, loaded.GetReplay(3));
		Assert.Null(loaded.GetReplay(0));
		Assert.False(loaded.firstTimeRun);
		// A replay written by ToDataString and parsed back by the string constructor keeps its
		// moves.
		Assert.Equal(new[] { 4, 5 }, new Profile.Replay(new Profile.Replay { level = 3, moves = { 4, 5 } }.ToDataString()).moves);
		Assert.Empty(errors);
	}
}
