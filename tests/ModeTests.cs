/*
 * Loads each mode's level through EnemyTests.Load and checks how the builders lay it out, how the
 * mode is won or ends, and how the tutorial steps through its stages. Private fields are read by
 * name, and Fields unboxes each named field as a float. Tutorial stages are driven through Jump so
 * that a stage timer already queued cannot move the stage on top of the jump.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Invasion, Gauntlet and Tutorial modes as the host builds them.</summary>
public class ModeTests
{
	static globalSettings Settings() { return Game.Find<globalSettings>("globalSettings"); }
	/// <summary>
	/// Each named field must hold a float, or the unboxing throws.
	/// </summary>
	static float[] Fields(object o, params string[] names) { return names.Select(n => (float)Game.Field(o, n)).ToArray(); }
	static int Stage(tutorial t) { return (int)Game.Field(t, "stage"); }
	static tutorial LoadTutorial() { EnemyTests.Load("Tutorial"); return Game.Find<tutorial>("Tutorial"); }

	/// <summary>Jumps to a stage, dropping the pending stage timer.</summary>
	static void Jump(tutorial t, int stage)
	{
		// Stopping by name affects only a DelayStage that was started with its name string.
		t.StopCoroutine("DelayStage");
		t.UpdateStage(stage);
	}

	[Fact]
	public void InvasionLaysTargetsOutOnTheGroundAndIsWonWhenAllAreDestroyed()
	{
		EnemyTests.Load("Invasion");
		randomTargetCreator creator = Game.Find<randomTargetCreator>("Invasion");
		// The creator's bounds run from -820 to 815 on both axes.
		Assert.Equal(new[] { -820f, 815f, 815f, -820f }, Fields(creator, "leftPos", "rightPos", "topPos", "bottomPos"));
		// Targets with a nonzero score are the ones the manager counts.
		targetManager[] targets = EnemyTests.All<targetManager>().Where(t => t.scorePoints != 0).ToArray();
		Assert.Equal(targets.Length, EnemyTests.Manager().GetNumTargets());
		string[] laidOut = { "Turret", "Tractor", "AirDrop", "Gunship", "MissileShip" };
		targetManager[] ground = targets.Where(t => laidOut.Any(n => t.name.StartsWith(n))).ToArray();
		Assert.InRange(ground.Length, 20, 31);
		foreach (targetManager t in ground)
		{
			Vector3 p = t.transform.position;
			// x may reach -870, 50 units past the creator's left bound. Each target sits outside
			// the central 150-unit square, and its collider bottom is at height 3.
			Assert.InRange(p.x, -870, 815);
			Assert.InRange(p.z, -820, 815);
			Assert.True(Mathf.Abs(p.x) > 150 || Mathf.Abs(p.z) > 150);
			Assert.Equal(3, t.collider.bounds.min.y, 3);
		}
		for (int i = 0; i < 2; i++)
			foreach (string side in new[] { "Left", "Right" })
				Assert.Same(GameObject.Find("Seeder" + i).transform.Find(side.ToLower() + "EscortZone"), GameObject.Find("Escort" + side + i).GetComponent<enemyBehaviorEscort>().escortTarget);

		// Killing all but one target keeps the level loaded. The last kill loads the menu with a
		// win and a positive score.
		foreach (targetManager t in targets.Skip(1)) t.InstantKill();
		Game.Run(0.5f);
		Assert.Equal("Invasion", World.loadedLevel);
		targets[0].InstantKill();
		Game.Run(0.5f);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.True(Settings().previousWin);
		Assert.True(Settings().lastScore > 0);
	}

	/// <summary>
	/// Counts how often the countdown callback is invoked and ignores its arguments.
	/// </summary>
	class Expiry : Boo.Lang.ICallable { public int calls; public object Call(object[] args) { calls++; return null; } }

	[Fact]
	public void GauntletLaysItsCorridorOutDropsGunshipsBehindAndEndsAtTheFinish()
	{
		playerMainScript ship = EnemyTests.Load("Gauntlet");
		ship.DisablePause(false);
		Input.SetKey("w", true);
		GlobalTargetManagerScript game = EnemyTests.Manager();
		Vector3[] beams = EnemyTests.All<enemyBehaviourTractorBeam>().Select(b => b.transform.position).ToArray();
		Vector3[] turrets = EnemyTests.All<enemyTurretController>().Select(t => t.transform.position).ToArray();
		// There are 59 beams and 25 turrets, all at height 8. In the z = -104 row, beams step 241
		// along x (-1005 + 241 = -764), and in the z = -108 row they step 240 (197 + 240 = 437).
		Assert.Equal(59, beams.Length);
		Assert.Equal(25, turrets.Length);
		Assert.All(beams.Concat(turrets), p => Assert.Equal(8, p.y, 3));
		Assert.Equal(new[] { -191f, -108, -104, -40, -4, 28, 96, 185 }, beams.Select(p => p.z).Distinct().OrderBy(z => z));
		Assert.Equal(new[] { -90f, -54, -10, 46, 70 }, turrets.Select(p => p.z).Distinct().OrderBy(z => z));
		Assert.Equal(new[] { -1005f, -764, -523, -282, -41 }, beams.Where(p => p.z == -104).Select(p => p.x));
		Assert.Equal(new[] { 197f, 437, 677, 917, 1157 }, beams.Where(p => p.z == -108).Select(p => p.x));
		Assert.Equal(new[] { 120f, -130, 1600 }, new[] { game.gameBoundsTop, game.gameBoundsBottom, GameObject.Find("rightwall").transform.position.x });
		Assert.Equal("03:00", Game.Find<exSpriteFont>("HUD_ClockText").text);

		// After 5 s the clock reads 02:55, and one gunship has been dropped at x -1200, 300 units
		// behind the ship.
		ship.transform.position = new Vector3(-900, 41, 0);
		Game.Run(5);
		Assert.Equal("02:55", Game.Find<exSpriteFont>("HUD_ClockText").text);
		Transform gunship = EnemyTests.All<enemyBehaviourTrackPlayer>().Single().transform;
		Assert.Equal(-1200, gunship.position.x);
		Assert.InRange(gunship.position.y, 10, 11);
		Assert.InRange(gunship.position.z, -80, 80);
		// With numGunships set to 5, the next five seconds still leave a single gunship.
		game.numGunships = 5;
		Game.Run(5);
		Assert.Single(EnemyTests.All<enemyBehaviourTrackPlayer>());

		// The time runs out before the finish: the clock stands at 0:00 and gives no time bonus.
		game.StopClock();
		// The clock is stopped and restarted as a countdown whose callback counts expiries. After
		// 2 s it shows 00:00 and the callback has run once.
		game.StartClockCountdown(0, 1);
		Expiry expiry = new Expiry();
		game.SetCountdownCallback(expiry);
		Game.Run(2);
		Assert.Equal("00:00", Game.Find<exSpriteFont>("HUD_ClockText").text);
		Assert.Equal(1, expiry.calls);
		// Reaching x 1300 ends the run: input is off within 0.1 s, the level stays loaded for 2 s
		// more, and the menu follows within the next 0.6 s.
		ship.transform.position = new Vector3(1300, 41, 0);
		Game.Run(0.1f);
		Assert.False(Game.Find<inputDesktop>("inputControllers").enabled);
		Game.Run(2);
		Assert.Equal("Gauntlet", World.loadedLevel);
		Game.Run(0.6f);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.True(Settings().previousWin);
		// gameClock is 0, so the result carries no time bonus line.
		Assert.Equal(0, Settings().gameClock);
		Assert.DoesNotContain("Time remaining", Program.Status());
	}

	[Fact]
	public void TutorialStagesItsTextsAndControlsSendsAMissileThenReturnsToTheMenu()
	{
		tutorial tut = LoadTutorial();
		inputDesktop keys = Game.Find<inputDesktop>("inputControllers");
		// The tutorial's bounds lie 50 units inside the manager's game bounds of ±440.
		Assert.Equal(new[] { -390f, 390f, 390f, -390f }, Fields(tut, "leftBound", "rightBound", "topBound", "bottomBound"));
		Assert.Equal(new[] { -440f, 440, 440, -440 }, new[] { EnemyTests.Manager().gameBoundsLeft, EnemyTests.Manager().gameBoundsRight, EnemyTests.Manager().gameBoundsTop, EnemyTests.Manager().gameBoundsBottom });
		// For the first second the keys are off and TUT_00 shows. By 4 s the keys are on and the
		// next text has begun, and by 14 s the stage is 2.
		Game.Run(1);
		Assert.Equal(LanguageManager.GetText("TUT_00"), tut.instructionSprite.text);
		Assert.False(keys.enabled);
		Game.Run(3);
		Assert.StartsWith(LanguageManager.GetText("TUT_02_0") + "\n", tut.instructionSprite.text);
		Assert.True(keys.enabled);
		Game.Run(10);
		Assert.Equal(2, Stage(tut));

		// Jumping to 40 turns the keys off. About 5 s later the stage is 49 and a drop-in enemy is
		// 100 to 175 units up.
		Jump(tut, 40);
		Assert.False(keys.enabled);
		Game.Run(5.1f);
		Assert.Equal(49, Stage(tut));
		Assert.InRange(EnemyTests.All<enemyDropIn>().Single().transform.position.y, 100, 175);
		Game.Run(5);
		Assert.True(keys.enabled);
		Assert.Equal(LanguageManager.GetText("TUT_32_0") + "\n" + LanguageManager.GetText("TUT_32_1"), tut.instructionSprite.text);
		// Twenty more seconds return to the menu with gameplayed false, so the tutorial hands over
		// no result.
		Game.Run(20);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.False(Settings().gameplayed);
	}

	[Fact]
	public void TutorialWaitsForItsSixTargetsAndJumpsPastUnusedStages()
	{
		tutorial tut = LoadTutorial();
		GlobalTargetManagerScript game = EnemyTests.Manager();
		// Stage 8 lays out six targets in two rows: x at -200, 0 and 200, with z at 150 and at
		// -90.
		Jump(tut, 8);
		Game.Run(0.1f);
		targetManager[] targets = EnemyTests.All<targetManager>().Where(t => t.name.StartsWith("TutorialTarget")).ToArray();
		Assert.Equal(new[] { -200f, 0, 200, -200, 0, 200 }, targets.Select(t => t.transform.position.x));
		Assert.Equal(new[] { 150f, 150, 150, -90, -90, -90 }, targets.Select(t => t.transform.position.z));
		Assert.Equal(6, game.GetNumTargets());
		foreach (targetManager t in targets.Skip(1)) t.InstantKill();
		Game.Run(3);
		// With one target left the stage stays at 8. The last kill moves it to 19 within 1.2 s
		// with empty text, and to 20 after 2.5 s more.
		Assert.Equal(8, Stage(tut));
		targets[0].InstantKill();
		Game.Run(1.2f);
		Assert.Equal(19, Stage(tut));
		Assert.Equal("", tut.instructionSprite.text);
		Assert.Equal("Tutorial", World.loadedLevel);
		Game.Run(2.5f);
		Assert.Equal(20, Stage(tut));

		// Jumping to 24 lands on 29 at once and on 30 about 5 s later. Jumping to 33 lands on 39,
		// then 40.
		foreach (int[] jump in new[] { new[] { 24, 29, 30 }, new[] { 33, 39, 40 } })
		{
			Jump(tut, jump[0]);
			Assert.Equal(jump[1], Stage(tut));
			Game.Run(5.05f);
			Assert.Equal(jump[2], Stage(tut));
		}

		// Stage 23 raises the bonus multiplier by exactly one.
		int bonus = game.bonusMultiplier;
		Jump(tut, 23);
		Assert.Equal(bonus + 1, game.bonusMultiplier);
		// UpdateStage is called directly here. Within 0.2 s ten bonuses sit more than 50 units up
		// and within 250 units of the origin on x and z.
		tut.UpdateStage(31);
		Game.Run(0.2f);
		Assert.Equal(10, EnemyTests.All<bonusFromPool>().Count(b => b.transform.position.y > 50 && Mathf.Abs(b.transform.position.x) <= 250 && Mathf.Abs(b.transform.position.z) <= 250));
	}
}
