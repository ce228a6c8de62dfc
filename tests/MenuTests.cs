/*
 * Boots the first level into the main menu and drives globalSettings and the menu through their
 * public methods, simulated button clicks and pad input. Results are checked through
 * Program.Status, PlayerPrefs keys and private menu fields. Each launch goes through Game.Load,
 * whose optional setup delegate runs after the reset and before the levels register, so a test can
 * set the platform, display metrics, sign-in, game stick or a planted score table there. Played
 * imitates a level handing over its result by filling the result fields and calling EndGameWin or
 * EndGameDead. The persistence tests point PlayerPrefs at a temporary file and delete it before
 * and after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The first level, the settings object and the main menu.</summary>
public class MenuTests
{
	/// <summary>
	/// The GUID keeps this file apart from other runs. The path is fixed for the class's lifetime,
	/// so relaunches within one test read back what earlier launches wrote.
	/// </summary>
	static readonly string prefs = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid() + ".prefs");

	/// <summary>Boots as the host does and runs until the menu has started.</summary>
	static menuSelector ToMenu(Action setup = null)
	{
		Game.Load(Levels.First, setup);
		Game.Run(0.04f);
		return Game.Find<menuSelector>("Menu");
	}

	static globalSettings Settings() { return Game.Find<globalSettings>("globalSettings"); }
	/// <summary>Taps a button, then lets a frame pass.</summary>
	static void Click(string button) { GameObject.Find(button).SendMessage("OnClick"); Game.Run(0.02f); }
	/// <summary>
	/// The Menu object is looked up afresh on each call, because a reload replaces it.
	/// </summary>
	static object Menu(string field) { return Game.Field(Game.Find<menuSelector>("Menu"), field); }

	/// <summary>Sets a mode's stored score table (ranks 0-4; kills and bonus 1 each).</summary>
	static void Table(int mode, params int[] scores)
	{
		// Keys take the form prefsScore<rank>-<mode>; for example, rank 2 of mode 0 is
		// prefsScore2-0. Only as many ranks as scores given are written.
		for (int i = 0; i < scores.Length; i++)
		{
			PlayerPrefs.SetInt("prefsScore" + i + "-" + mode, scores[i]);
			PlayerPrefs.SetInt("prefsDestroyed" + i + "-" + mode, 1);
			PlayerPrefs.SetInt("prefsBonus" + i + "-" + mode, 1);
		}
	}

	/// <summary>Plays a game of the mode (as a level hands its result over) and returns the menu's labels.</summary>
	static string Played(int mode, bool win, int score, int bonus = 0, int kills = 0, int clock = 0, Action setup = null)
	{
		// The setup runs after the reset inside the load, so a planted table is not wiped before
		// the menu reads it.
		ToMenu(setup);
		globalSettings s = Settings();
		s.modeSelection = mode;
		s.difficultySelection = 1;
		s.gameHighestBonus = bonus;
		s.gameTargetsDestroyed = kills;
		s.gameClock = clock;
		// The difficulty is fixed at 1, and the result fields are filled before the game ends so
		// the reloaded menu can read them.
		if (win) s.EndGameWin(score); else s.EndGameDead(score);
		Game.Run(0.04f);
		return Program.Status();
	}

	static void Near(float[] expected, params float[] actual)
	{
		Assert.Equal(expected.Length, actual.Length);
		// The comparison is to 4 decimal places, so a product such as 1.125 need not be exact.
		for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], actual[i], 4);
	}

	/// <summary>Runs a second of frames; whether any explosion flare showed meanwhile.</summary>
	static bool Exploding()
	{
		bool seen = false;
		// Fifty runs of 0.02 s each. seen stays true once any child renderer of an explosion
		// object has been enabled in any frame.
		for (int frame = 0; frame < 50; frame++)
		{
			Game.Run(0.02f);
			seen |= World.Scene().Where(g => g.GetComponent<explosionFromPool>() != null).SelectMany(g => g.transform.Cast<Transform>()).Any(t => t.renderer != null && t.renderer.enabled);
		}
		return seen;
	}

	static IEnumerable<GameObject> Named(string name) { return World.Scene().Where(g => g.name == name); }

	[Fact]
	public void BootLocksLandscapeAndOpensTheMenu()
	{
		// The setup turns portrait on and landscape-left off; booting must undo both.
		ToMenu(() => { Screen.autorotateToPortrait = true; Screen.autorotateToLandscapeLeft = false; });
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.True(Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight);
		Assert.False(Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown);
		// An empty table shows the header followed by five rows of zeros.
		Assert.Equal("MainMenuScene: Invasion | Score  Kills  Bonus" + string.Concat(Enumerable.Repeat(" | 0  0  0", 5)), Program.Status());
	}

	/// <summary>A new launch with the same prefs file.</summary>
	static globalSettings Relaunch()
	{
		// The path is set in setup, before the first level loads, so the settings object starts
		// from this file.
		Game.Load(Levels.First, () => PlayerPrefs.path = prefs);
		return Settings();
	}

	[Fact]
	public void OneSettingsObjectWithDefaultsAndAFirstRunOnlyOnce()
	{
		// With no prefs file, this launch counts as a first run.
		File.Delete(prefs);
		globalSettings first = Relaunch();
		Game.Run(0.04f);
		// After frames run, Find still returns the same settings object, and only one exists.
		Assert.Same(first, Settings());
		Assert.Single(Named("globalSettings"));
		// The defaults are volume 1, quality 2, music on, camera shake 2 and a rate threshold of
		// 40.
		Assert.Equal(new object[] { 1f, 2, true, 2, 40 }, new object[] { first.GetVolumeLevel(), first.GetQualityLevel(), first.GetMusicEnabled(), first.GetCameraShake(), first.prefRateThreshold });
		// A first run opens on mode 5. A later launch, checked below, opens on a mode from 0 to 3.
		Assert.Equal(5, Menu("modeSelected"));
		Assert.True(Game.Find<AudioSource>("Menu").isPlaying);

		Assert.False(Relaunch().IsFirstRun());
		Game.Run(0.04f);
		Assert.InRange((int)Menu("modeSelected"), 0, 3);
		File.Delete(prefs);
	}

	[Fact]
	public void SettingsPersistAcrossRuns()
	{
		File.Delete(prefs);
		// Camera shake and the rate-app counters are written only by SavePrefs.
		Action<globalSettings> unsaved = g => { g.SetCameraShake(1); g.prefRateApp = (int)e_rateapp.ASKLATER; g.prefPositiveGamesPlayed = 3; };
		globalSettings s = Relaunch();
		s.SetVolumeLevel(0.5f);
		s.SetMusicEnabled(false);
		s.SetQualityLevel(4);
		unsaved(s);

		s = Relaunch();
		// Volume, music and quality carried over through their setters alone, while shake returned
		// to 2 and the rate counters to 0.
		Assert.Equal(new object[] { 0.5f, false, 4, 2, 0, 0 }, new object[] { s.GetVolumeLevel(), s.GetMusicEnabled(), s.GetQualityLevel(), s.GetCameraShake(), s.prefRateApp, s.prefPositiveGamesPlayed });
		unsaved(s);
		s.SavePrefs();

		s = Relaunch();
		Game.Run(0.04f);
		Assert.Equal(new object[] { 1, (int)e_rateapp.ASKLATER, 3 }, new object[] { s.GetCameraShake(), s.prefRateApp, s.prefPositiveGamesPlayed });
		// Once the menu runs, the saved volume of 0.5 reaches AudioListener and the music stays
		// off.
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.False(Game.Find<AudioSource>("Menu").isPlaying);
		File.Delete(prefs);
	}

	[Fact]
	public void MusicIsReportedOffWhileTheIOSPlayerPlays()
	{
		ToMenu(() => { Application.platform = RuntimePlatform.IPhonePlayer; iOSMusicPlayer.isPlaying = true; });
		Assert.False(Settings().GetMusicEnabled());
		Assert.False(Game.Find<AudioSource>("Menu").isPlaying);
		// Flipping the player flag without a reload changes GetMusicEnabled at once, so the flag
		// is read on every call.
		iOSMusicPlayer.isPlaying = false;
		Assert.True(Settings().GetMusicEnabled());
	}

	[Fact]
	public void QualityIsClampedAndSwitchesFeaturesByLevel()
	{
		Game.Load(Levels.First);
		globalSettings s = Settings();
		// Each level turns on one more feature. For example, q = 2 gives extra details and
		// high-quality objects but neither dynamic lights nor ultra mode.
		for (int q = 0; q < QualitySettings.names.Length; q++)
		{
			s.SetQualityLevel(q);
			Assert.Equal(q, QualitySettings.GetQualityLevel());
			Assert.Equal(new[] { q >= 1, q >= 2, q >= 3, q >= 4 }, new[] { s.UseExtraDetails(), s.UseHighQualityObjects(), s.UseDynamicLights(), s.UseUltraMode() });
		}
		// The test expects 9 and -1 to leave level 5, the last value the loop set, both in the
		// settings and in prefsQuality.
		s.SetQualityLevel(9);
		Assert.Equal(5, s.GetQualityLevel());
		s.SetQualityLevel(-1);
		Assert.Equal(5, s.GetQualityLevel());
		Assert.Equal(5, PlayerPrefs.GetInt("prefsQuality"));

		// With the game stick and a 32-bit buffer, a request for quality 4 is forced to 0 and
		// never stored. Extra details, high-quality objects and ultra mode stay on, and the 32-bit
		// buffer is turned off.
		Game.Load(Levels.First, () => { Levels.GameStick = true; Handheld.use32BitDisplayBuffer = true; });
		s = Settings();
		s.SetQualityLevel(4);
		Assert.Equal(0, s.GetQualityLevel());
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.False(PlayerPrefs.HasKey("prefsQuality"));
		Assert.Equal(new[] { true, true, false, true }, new[] { s.UseExtraDetails(), s.UseHighQualityObjects(), s.UseDynamicLights(), s.UseUltraMode() });
		Assert.False(Handheld.use32BitDisplayBuffer);
	}

	[Fact]
	public void AndroidDisplayMetricsScaleTheInterface()
	{
		Dictionary<string, object> metrics = AndroidDisplay.metrics;
		try
		{
			// A scaledDensity of 1.5 gives a screen scale of 1.5, a pad scale of 1.125 (0.75 ×
			// 1.5) and a tutorial text scale of 1.2.
			AndroidDisplay.metrics = new Dictionary<string, object>(metrics) { ["scaledDensity"] = 1.5f };
			Game.Load(Levels.First, () => Application.platform = RuntimePlatform.Android);
			Near(new[] { 1.5f, 1.125f, 1.2f }, globalSettings.screenDensityScaling, globalSettings.touchPadScale, globalSettings.tutorialTextScale);
			Assert.True(Settings().BUILD_FLAG_BLUETOOTH);
			Assert.False(Settings().IsXperiaDevice());

			// A large screen that claims density 1 is bumped to 1.5; the pad keeps the unbumped scale.
			AndroidDisplay.metrics = metrics;
			// Secondary touch makes the device report as an Xperia and turns the bluetooth flag
			// off.
			Game.Load(Levels.First, () => { Application.platform = RuntimePlatform.Android; AndroidInput.secondaryTouchEnabled = true; });
			Near(new[] { 1.5f, 0.75f, 1.2f }, globalSettings.screenDensityScaling, globalSettings.touchPadScale, globalSettings.tutorialTextScale);
			Assert.True(Settings().IsXperiaDevice());
			Assert.False(Settings().BUILD_FLAG_BLUETOOTH);

			// With the game stick there is no bump: the screen scale stays 1.
			Game.Load(Levels.First, () => { Application.platform = RuntimePlatform.Android; Levels.GameStick = true; });
			Near(new[] { 1f, 0.75f }, globalSettings.screenDensityScaling, globalSettings.touchPadScale);
		}
		finally { AndroidDisplay.metrics = metrics; }
	}

	[Fact]
	public void ResultsAreHandedToTheMenu()
	{
		menuSelector menu = ToMenu();
		globalSettings s = Settings();
		// ResetLevelState must zero all three counters and clear countdown mode.
		s.gameClock = s.gameHighestBonus = s.gameTargetsDestroyed = 9;
		s.gameCountdownMode = true;
		s.ResetLevelState();
		Assert.Equal(new object[] { 0, 0, 0, false }, new object[] { s.gameClock, s.gameHighestBonus, s.gameTargetsDestroyed, s.gameCountdownMode });

		s.modeSelection = 0;
		// EndGameWin reloads the menu, so a new menuSelector replaces the one ToMenu returned.
		s.EndGameWin(700);
		Game.Run(0.04f);
		Assert.NotSame(menu, Game.Find<menuSelector>("Menu"));
		Assert.True(s.gameplayed && s.previousWin);
		Assert.Equal(700, s.lastScore);
		// Both results go into mode 0's table, but the status shows only the latest one.
		s.EndGameDead(300);
		Game.Run(0.04f);
		Assert.True(s.gameplayed && !s.previousWin);
		Assert.StartsWith("MainMenuScene: New high score: 300", Program.Status());
		// ReturnToMenu clears the result flags and the last score, and the table view then shows
		// 700 at the top.
		s.ReturnToMenu();
		Game.Run(0.04f);
		Assert.False(s.gameplayed || s.previousWin);
		Assert.Equal(0, s.lastScore);
		Assert.StartsWith("MainMenuScene: Invasion | Score  Kills  Bonus | 700", Program.Status());
	}

	[Fact]
	public void TitleCubesSlideInOneAfterAnotherAndStop()
	{
		menuSelector menu = ToMenu();
		Transform[] cubes = (Transform[])Game.Field(menu, "cubeObjects");
		Vector3[] final = (Vector3[])Game.Field(menu, "cubeFinalPos");
		int total = (int)Game.Field(menu, "totalCubes");
		// With 125 cubes, after 0.5 s the first is within 400 units of its final x while the last
		// still sits exactly 400 units to the right, so the cubes start 400 off and move in order.
		Assert.Equal(125, total);
		Assert.Equal(total, Named("TitleCube(Clone)").Count());
		Game.Run(0.5f);
		Assert.True(cubes[0].position.x < final[0].x + 400);
		Assert.Equal(final[total - 1] + new Vector3(400, 0, 0), cubes[total - 1].position);
		// By ten seconds in total every cube rests on its final position.
		Game.Run(9.5f);
		Assert.True((bool)Game.Field(menu, "titleAnimFinished"));
		for (int i = 0; i < total; i++) Assert.Equal(final[i], cubes[i].position);
	}

	[Fact]
	public void ButtonsStepModesAndDifficultiesThenStartTheGame()
	{
		ToMenu();
		// Downpour is registered as a level built only by Levels.Settings, so the test can check
		// that it loads.
		World.RegisterLevel("Downpour", () => Levels.Settings());
		Click("Button_MainStart");
		// Start shows Tutorial, Next goes to Invasion, and two Prev steps wrap round to King Of
		// The Hill. The three Next steps after that pass Tutorial and Invasion and stop on mode 1,
		// Downpour.
		Assert.Equal("MainMenuScene: Tutorial  " + LanguageManager.GetText("DESC_TUTORIAL"), Program.Status());
		Click("Button_GameModeNext");
		Assert.Equal("MainMenuScene: Invasion  " + LanguageManager.GetText("DESC_INVASION"), Program.Status());
		Click("Button_GameModePrev");
		Click("Button_GameModePrev");
		Assert.StartsWith("MainMenuScene: King Of The Hill  ", Program.Status());
		Click("Button_GameModeNext");
		Click("Button_GameModeNext");
		Click("Button_GameModeNext");
		Click("Button_GameModeSelected");
		// Next goes from Normal to Hard to Easy, wrapping round. Prev from Easy gives Hard, which
		// is stored as difficulty 2.
		Assert.Equal("MainMenuScene: - Normal -  A good challenge", Program.Status());
		Click("Button_GameDiffNext");
		Click("Button_GameDiffNext");
		Assert.StartsWith("MainMenuScene: - Easy -", Program.Status());
		Click("Button_GameDiffPrev");
		Assert.StartsWith("MainMenuScene: - Hard -", Program.Status());
		Click("Button_GameDiffSelected");
		Assert.Equal("MainMenuScene: ", Program.Status());

		// Selecting fades out: after 1.5 s the menu is still loaded with the volume between 0.55
		// and 0.75, and by 2.1 s Downpour is loaded with the volume at 0.1.
		Game.Run(1.5f);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.InRange(AudioListener.volume, 0.55f, 0.75f);
		Game.Run(0.6f);
		Assert.Equal("Downpour", World.loadedLevel);
		Assert.Equal(0.1f, AudioListener.volume, 3);
		Assert.Equal(new[] { 1, 2 }, new[] { Settings().modeSelection, Settings().difficultySelection });

		// Tutorial skips the difficulty.
		ToMenu();
		World.RegisterLevel("Tutorial", () => Levels.Settings());
		Click("Button_MainStart");
		Click("Button_GameModeSelected");
		Game.Run(2.1f);
		Assert.Equal("Tutorial", World.loadedLevel);
	}

	[Fact]
	public void ScoresAreRankedInsertedAndSaved()
	{
		// The table for mode 0 reads 900 to 100. A score of 600 ranks third and pushes 100 out of
		// the table.
		string status = Played(0, false, 600, 3, 12, setup: () => Table(0, 900, 700, 500, 300, 100));
		Assert.Equal("MainMenuScene: New high score: 600  Max bonus: 3 Kills: 12 | Score  Kills  Bonus | 900  1  1 | 700  1  1 | 600  12  3 | 500  1  1 | 300  1  1 | Done", status);
		Assert.Equal(new[] { 600, 500, 300 }, new[] { 2, 3, 4 }.Select(i => PlayerPrefs.GetInt("prefsScore" + i + "-0")));
		Click("Button_ScoreDone");
		Assert.StartsWith("MainMenuScene: Invasion | Score  Kills  Bonus | 900  1  1 | 700  1  1 | 600  12  3", Program.Status());

		// An equal score goes in below the entry it equals.
		Assert.Contains("New high score: 500 ", Played(0, false, 500, setup: () => Table(0, 900, 700, 500, 300, 100)));
		// The old 500 keeps rank 2, the new one takes rank 3, 300 moves to rank 4 and 100 drops
		// out.
		Assert.Equal(new[] { 500, 500, 300 }, new[] { 2, 3, 4 }.Select(i => PlayerPrefs.GetInt("prefsScore" + i + "-0")));
		// 100 is below the lowest entry, 200, so it is not a high score.
		Assert.Contains("Level clear! Score: 100 ", Played(0, true, 100, setup: () => Table(0, 900, 700, 500, 300, 200)));
		Assert.Contains("Final score: 0  Max bonus", Played(1, false, 0));
		Assert.Contains("Level clear! New high score: 1000 ", Played(4, true, 1000));
	}

	[Fact]
	public void GauntletAndCountdownAddTheirBonuses()
	{
		// A mode 2 win with 30 s left adds 60000, giving 1000 + 60000 = 61000. A loss in the same
		// mode adds no time bonus.
		Assert.Contains("Level clear! New high score: 61000  Time remaining: 30s = 60000 |", Played(2, true, 1000, clock: 30));
		Assert.Contains("New high score: 1000  Max bonus: 2 Kills: 5 |", Played(2, false, 1000, 2, 5, 30));
		// A mode 3 win with bonus 4 and 25 kills adds a survival bonus of 100; a loss adds
		// nothing.
		Assert.Contains("Level clear! New high score: 1100  Survival bonus = 100 |", Played(3, true, 1000, 4, 25));
		Assert.Contains("New high score: 1000  Max bonus: 4 Kills: 25 |", Played(3, false, 1000, 4, 25));
	}

	[Fact]
	public void GameStickNavigatesLatchedAndFiltered()
	{
		ToMenu(() => Levels.GameStick = true);
		Input.SetButton("GameStickA", true);
		Game.Run(0.6f);
		// Held A selected once: the mode screen, not the game start.
		Assert.StartsWith("MainMenuScene: Tutorial  ", Program.Status());
		Input.SetButton("GameStickA", false);
		// Holding right on the left stick for 0.9 s steps the mode list to Countdown.
		Input.SetAxis("Left Analog X", 1);
		Game.Run(0.9f);
		Assert.StartsWith("MainMenuScene: Countdown  ", Program.Status());
		Input.SetAxis("Left Analog X", 0);
		// B goes back from the mode list to the score tables.
		Input.SetKey("B", true);
		Game.Run(0.3f);
		Assert.StartsWith("MainMenuScene: Invasion | Score", Program.Status());
		Input.SetKey("B", false);
		// Escape on the tables sets gs_activeScreen to 5 without quitting; Start then quits.
		Input.SetKey("Escape", true);
		Game.Run(0.3f);
		Assert.Equal(5, Menu("gs_activeScreen"));
		Assert.False(Application.quitRequested);
		Input.SetKey("Escape", false);
		Input.SetButton("Start", true);
		Game.Run(0.3f);
		Assert.True(Application.quitRequested);

		// The game-over panel: A dismisses it back to the cycling tables.
		Played(1, false, 10, setup: () => Levels.GameStick = true);
		// A dismisses the panel and the Invasion table shows. Five seconds later the cycle reaches
		// Downpour's table with the 10 just scored.
		Input.SetButton("GameStickA", true);
		Game.Run(0.1f);
		Assert.StartsWith("MainMenuScene: Invasion | Score  Kills  Bonus | 0", Program.Status());
		Game.Run(5f);
		Assert.StartsWith("MainMenuScene: Downpour | Score  Kills  Bonus | 10", Program.Status());

		// A on Tutorial starts it at once; the pad is ignored while it loads.
		ToMenu(() => Levels.GameStick = true);
		foreach (bool down in new[] { true, false, true }) { Input.SetButton("GameStickA", down); Game.Run(0.3f); }
		// Down, up, down makes two separate presses. gs_activeScreen reads -1 while Tutorial
		// loads.
		Assert.Equal(-1, Menu("gs_activeScreen"));

		// Without the game stick, Escape quits within a single 0.02 s run.
		ToMenu();
		Input.SetKey("Escape", true);
		Game.Run(0.02f);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ShipsRollOnAVisitOrLossAndExplosionsFollowAWin()
	{
		ToMenu();
		Transform ship = Named("MenuShip1(Clone)").First().transform;
		// The menu holds five ships. On a plain visit the first one moves 60 units along x in a
		// second, with no explosions.
		Assert.Equal(5, Named("MenuShip1(Clone)").Count());
		float x = ship.position.x;
		Assert.False(Exploding());
		Assert.Equal(x + 60, ship.position.x, 1);

		// After a win, explosions show and the ship stays where it was.
		Played(0, true, 100);
		ship = Named("MenuShip1(Clone)").First().transform;
		x = ship.position.x;
		Assert.True(Exploding());
		Assert.Equal(x, ship.position.x);
	}

	[Fact]
	public void SignInStateIsKept()
	{
		// Sign-in state set before the load reaches GameCenterSupport. A plain relaunch resets it
		// to logged out with an empty name.
		ToMenu(() => { Social.localUser.signedIn = true; Social.localUser.userName = "Pilot"; });
		GameCenterSupport gc = Game.Find<GameCenterSupport>("GameCenter");
		Assert.True(gc.mLoggedIn);
		Assert.Equal("Pilot", gc.GetUsername());
		ToMenu();
		gc = Game.Find<GameCenterSupport>("GameCenter");
		Assert.False(gc.mLoggedIn);
		Assert.Equal("", gc.GetUsername());
	}
}
