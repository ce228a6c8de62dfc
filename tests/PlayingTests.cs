/*
 * Loads whole levels through the test harness and asserts on what the ship, HUD, camera and input
 * scripts produce. Each test starts from Play or Bare, whose setup callback runs during loading,
 * so platform flags and PlayerPrefs set there are in place before the level's scripts start.
 * Game.Run then advances time in seconds, and Frames advances single frames. The Playing helpers
 * build targets and read HUD text, bar widths and the pool's last bullet, and PoolTests imports
 * them too. Private fields are looked up by string through Game.Field, so renaming one in the game
 * scripts fails these tests at run time, not at compile time.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Playing;

/// <summary>Opening levels and reading what the player sees, shared with PoolTests.</summary>
public static class Playing
{
	/// <summary>Opens a level; the idle pause is off unless asked for.</summary>
	public static playerMainScript Play(string level = "Downpour", Action setup = null, bool idlePause = false)
	{
		// The setup action runs inside the load callback after Base is registered, so it can
		// change the platform, flags or preferences before the loaded scripts read them.
		Game.Load(level, () =>
		{
			World.RegisterLevel("Base", Levels.Base);
			if (setup != null) setup();
		});
		playerMainScript ship = Game.Find<playerMainScript>("hoverShip");
		// Disabling the pause keeps long Game.Run calls from being halted by the idle pause that
		// IdleSecondPausesInputResumesAndPauseKeyToggles checks.
		if (!idlePause) ship.DisablePause(true);
		return ship;
	}

	/// <summary>The level base alone: no mode, no enemies, no clock.</summary>
	public static playerMainScript Bare(Action setup = null) { return Play("Base", setup); }

	/// <summary>Runs frames whatever fixedDeltaTime the scripts set.</summary>
	public static void Frames(int n)
	{
		// Counts frames rather than seconds, so it still advances while the game is paused with
		// timeScale or fixedDeltaTime at 0. Ending the input frame after each world frame
		// separates one frame's input from the next.
		for (int i = 0; i < n; i++) { World.RunFrame(); Input.EndFrame(); }
	}

	/// <summary>A target as the levels make them: tag EnemyTarget, a collider, targetManager.</summary>
	public static targetManager Target(Vector3 position, int hitPoints = 1, Action<targetManager> init = null)
	{
		targetManager t = null;
		// The new target is listed as on screen only after time passes, so callers run
		// Game.Run(0.1f) before firing at it.
		World.Build(() => t = Levels.Add<targetManager>(Levels.Obj("target", position, null, "EnemyTarget"), m =>
		{
			Levels.Box(m.gameObject, new Vector3(10, 10, 10));
			Levels.Add<MeshRenderer>(m.gameObject);
			m.hitPoints = hitPoints;
			// With scorePoints 10, one kill scores 10. Two quick kills score 10 at x1 plus 20 at
			// x2, which is 30, as ScoreMultiplierHealthClockAndWalls expects.
			m.scorePoints = 10;
			// init runs last, so it can override any default above, such as the tag or hitPoints.
			if (init != null) init(m);
		}));
		return t;
	}

	public static GlobalTargetManagerScript Manager() { return Game.Find<GlobalTargetManagerScript>("GlobalManager"); }
	public static string Hud(string name) { return Game.Find<exSpriteFont>(name).text; }
	public static float HealthBar() { return Game.Find<exClipping>("HUD_DamageBar").width; }

	/// <summary>The bullet the pool handed out last.</summary>
	public static bulletFromPool LastBullet()
	{
		bulletPoolManager pool = Game.Find<bulletPoolManager>("GlobalManager");
		// lastBullet is stored as a byte, so the unboxing cast must be byte; casting the boxed
		// value to int would throw.
		return ((bulletFromPool[])Game.Field(pool, "bulletObject"))[(byte)Game.Field(pool, "lastBullet")];
	}
}

/// <summary>The level base and playing: ship, firing, shield and death, pause, input schemes,
/// game state, HUD and radar, camera, in the endless Downpour and, for the rules,
/// in the bare level base.</summary>
public class PlayingTests
{
	/// <summary>
	/// Callers must cast the boxed result to the field's exact stored type.
	/// </summary>
	static object F(object o, string field) { return Game.Field(o, field); }

	[Fact]
	public void ShipSteersByKeysAndAngleAndHovers()
	{
		playerMainScript ship = Play();
		Transform t = ship.transform;
		// One second of up should carry the ship more than 20 units along +z with no drift in x.
		// Hover should hold it between 39 and 43 units high.
		Input.SetKey("up", true);
		Game.Run(1);
		Assert.True(t.position.z > 20 && Math.Abs(t.position.x) < 0.1f);
		Assert.InRange(t.position.y, 39, 43);
		Transform shadow = (Transform)F(ship, "shadowTransform");
		// The shadow sits on the ground at y 2 under the ship and shrinks with height: at y 41 its
		// expected x scale is 10 - 4.1 = 5.9.
		Assert.Equal(new Vector3(t.position.x, 2, t.position.z).ToString(), shadow.position.ToString());
		Assert.Equal(10 - t.position.y / 10, shadow.localScale.x, 1);
		Input.SetKey("up", false);
		Input.SetKey("left", true);
		Game.Run(1);
		// With up released and left held, the ship should move toward -x and face 270 degrees.
		Assert.True(t.position.x < -10 && Math.Abs(t.eulerAngles.y - 270) < 5);

		// Tractor locks count: thrust stays off until every lock is released.
		Rigidbody body = ship.rigidbody;
		ship.TractorLock();
		ship.TractorLock();
		ship.TractorRelease();
		// Speed is sampled after the release, so the comparison covers only the following half
		// second, with one lock still held.
		float speed = body.velocity.magnitude;
		Game.Run(0.5f);
		Assert.True(body.velocity.magnitude < speed);
		ship.TractorRelease();
		speed = body.velocity.magnitude;
		Game.Run(0.5f);
		Assert.True(body.velocity.magnitude > speed);

		// Steering by angle and force (touch, pad, stick), and back into the height band.
		Input.SetKey("left", false);
		// MoveAngle(90, 50) steers toward +x at full force. The ship is lifted to y 80 to check
		// that hovering brings it back into 38 to 44 within six seconds.
		ship.MoveAngle(90, 50);
		t.position = new Vector3(t.position.x, 80, t.position.z);
		float x = t.position.x;
		Game.Run(6);
		Assert.True(t.position.x > x + 100 && Math.Abs(t.eulerAngles.y - 90) < 1);
		Assert.InRange(t.position.y, 38, 44);
	}

	[Fact]
	public void FiringQueuesShotsAtTheRateAndLocksOn()
	{
		playerMainScript ship = Play();
		// near lies ahead and to the right at atan2(15, 60), about 14 degrees from +z; far is
		// further out, and the lock should pick near.
		targetManager near = Target(new Vector3(15, 41, 60)), far = Target(new Vector3(-5, 41, 100));
		Game.Run(0.1f);
		Assert.Equal("OnScreenTargets", near.transform.parent.name);
		Input.SetKey("w", true);
		Game.Run(0.5f);
		Input.SetKey("w", false);
		bulletPoolManager pool = Game.Find<bulletPoolManager>("GlobalManager");
		// Half a second of holding w should advance the pool's lastBullet index to 4, which pins
		// the fire rate.
		Assert.Equal(4, (byte)F(pool, "lastBullet"));
		Vector3 aim = GameObject.Find("Bullet0").transform.forward;
		// The first shot should head at near: atan2(15, 60) is about 0.245 radians.
		Assert.Equal(Math.Atan2(15, 60), Math.Atan2(aim.x, aim.z), 1);
		Game.Run(1);
		// A destroyed Unity object compares equal to null, so this checks that near was killed and
		// far survived.
		Assert.True(near == null && far != null);
		Assert.Equal("10", Hud("HUD_ScoreText"));
	}

	/// <summary>Fires ahead (angle 0) at plain on-screen objects; the angle the bullet left at.</summary>
	static float LockedAngle(playerMainScript ship, params Vector3[] targets)
	{
		Transform list = GameObject.Find("OnScreenTargets").transform;
		// Detaching the existing children leaves only the given offsets to compete for the lock.
		// The new objects are bare GameObjects, so the bullet's heading is the only result read.
		foreach (Transform old in list) old.parent = null;
		foreach (Vector3 p in targets)
		{
			Transform c = new GameObject("t").transform;
			c.position = ship.transform.position + p;
			c.parent = list;
		}
		// A tenth of a second lets the ship see the new children before FireProjectile(0f) looks
		// for a lock.
		Game.Run(0.1f);
		ship.FireProjectile(0f);
		Vector3 f = LastBullet().transform.forward;
		// Heading in degrees measured from +z toward +x, the same convention as At, so 0 means no
		// lock was taken.
		return (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
	}

	/// <summary>
	/// Builds a flat offset at a heading clockwise from +z toward +x. At(30, 100), for example, is
	/// about (50, 0, 86.6).
	/// </summary>
	static Vector3 At(float degrees, float distance)
	{
		double a = degrees * Math.PI / 180;
		return new Vector3((float)Math.Sin(a) * distance, 0, (float)Math.Cos(a) * distance);
	}

	[Fact]
	public void AutoLockConeNarrowsWithDistanceWithinRangeAndWeaponPowerDecays()
	{
		playerMainScript ship = Bare();
		Assert.Equal(30, LockedAngle(ship, At(30, 100)), 1);     // cone at 100 is 35 degrees
		Assert.Equal(0, LockedAngle(ship, At(40, 100)), 1);
		Assert.Equal(40, LockedAngle(ship, At(40, 20)), 1);      // 43 degrees near the ship
		Assert.Equal(0, LockedAngle(ship, At(10, 151)), 1);      // out of range
		Assert.Equal(-20, LockedAngle(ship, At(10, 120), At(-20, 90)), 1); // the nearest wins

		for (int i = 0; i < 3; i++) ship.IncreaseWeaponPower();
		Assert.Equal(3, (int)F(ship, "weaponStrength"));
		LockedAngle(ship);
		Assert.Equal("shot3", LastBullet().renderer.material.name);
		Game.Run(15);
		// With strength already 3, this power-up keeps it at 3 and restarts the decay. Strength is
		// still 3 after 19 s and 2 after 21 s, so a step comes about 20 s after the last change.
		// Another 20 s gives 1, and 21 more show that 1 is the floor.
		ship.IncreaseWeaponPower();
		Game.Run(19);
		Assert.Equal(3, (int)F(ship, "weaponStrength"));
		Game.Run(2);
		Assert.Equal(2, (int)F(ship, "weaponStrength"));
		Game.Run(20);
		Assert.Equal(1, (int)F(ship, "weaponStrength"));
		Game.Run(21);
		Assert.Equal(1, (int)F(ship, "weaponStrength"));
	}

	[Fact]
	public void ShieldOnStartHitsShakeAndDeathLosesTheGame()
	{
		playerMainScript ship = Play();
		Game.Run(0.1f);
		GameObject shield = ship.shieldCube.gameObject;
		Assert.True(shield.active);
		Assert.Equal("anim_PlayerShield", shield.GetComponent<Animation>().lastPlayed);
		// The shield is up, so this hit of 5 leaves the bar at 150, that is 15 points at 10 px
		// each.
		ship.RegisterHit(5);
		Game.Run(0.1f);
		Assert.Equal(150, HealthBar());
		// After ten seconds the shield has timed out, so later hits count.
		Game.Run(10);
		Assert.False(shield.active);

		// A hit of 3 takes the bar from 150 to 120 and plays the hit sound once.
		ship.RegisterHit(3);
		Game.Run(0.02f);
		Assert.Equal(120, HealthBar());
		Assert.Equal(1, ship.audio.timesPlayed);

		// 12 more points take the remaining 12 to zero, so the ship dies. It is hidden, has its
		// collider off and turns kinematic, and two seconds later the menu loads with a loss
		// recorded.
		ship.RegisterHit(12);
		Game.Run(0.3f);
		Assert.False(ship.renderer.enabled || ship.collider.enabled);
		Assert.True(ship.rigidbody.isKinematic);
		Game.Run(2);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		globalSettings settings = Game.Find<globalSettings>("globalSettings");
		Assert.True(settings.gameplayed && !settings.previousWin);
	}

	[Fact]
	public void ShieldPickupRestartsItsTimeout()
	{
		playerMainScript ship = Bare();
		ship.ActivateShield();
		Game.Run(6);
		// The second pickup at 6 s restarts the timeout. At 12 s the shield is still up, and it is
		// gone at 16.1 s, just over 10 s after the second pickup.
		ship.ActivateShield();
		Game.Run(6);
		Assert.True(ship.shieldCube.gameObject.active);
		Game.Run(4.1f);
		Assert.False(ship.shieldCube.gameObject.active);
	}

	[Fact]
	public void IdleSecondPausesInputResumesAndPauseKeyToggles()
	{
		// idlePause keeps the pause that comes after about a second without input.
		Play(idlePause: true);
		Game.Run(1.1f);
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(GameObject.Find("HUD_QuitButton"));
		string clock = Hud("HUD_ClockText");
		// Frames run while paused, and unchanged clock text shows the clock stops while timeScale
		// is 0.
		Frames(100);
		Assert.Equal(clock, Hud("HUD_ClockText"));
		// Movement input resumes play and removes the quit button. Two more seconds show that no
		// new pause starts while the key is held.
		Input.SetKey("up", true);
		Frames(1);
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find("HUD_QuitButton"));
		Game.Run(2);
		Assert.Equal(1, Time.timeScale);

		Input.SetKey("up", false);
		Frames(1);
		// p toggles on a press. Held for three frames it pauses once, zeroing timeScale and
		// fixedDeltaTime. It must be released for a frame before the next press resumes with the
		// 0.02 s step.
		Input.SetKey("p", true);
		Frames(3);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, Time.fixedDeltaTime);
		Input.SetKey("p", false);
		Frames(1);
		Input.SetKey("p", true);
		Frames(1);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0.02f, Time.fixedDeltaTime);
	}

	[Fact]
	public void QuittingWhilePausedLosesTheGame()
	{
		// Paused by the GameStick's Start button: quitting restores the fixed step too.
		Play(setup: () => { Application.platform = RuntimePlatform.Android; Levels.GameStick = true; });
		// Start pauses on GameStick, and escape while paused goes to the menu; the 0.02 s fixed
		// step zeroed by the pause must come back.
		Input.SetButton("Start", true);
		Frames(1);
		Input.SetKey("escape", true);
		Frames(1);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.Equal(0.02f, Time.fixedDeltaTime);

		// This time the pause comes from idling on Android. Escape still records a loss and also
		// returns timeScale to 1.
		Play(setup: () => Application.platform = RuntimePlatform.Android, idlePause: true);
		Game.Run(1.1f);
		Assert.Equal(0, Time.timeScale);
		Input.SetKey("escape", true);
		Frames(1);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		Assert.False(Game.Find<globalSettings>("globalSettings").previousWin);
		Assert.Equal(1, Time.timeScale);
	}

	/// <summary>
	/// movementAngle is in degrees, with -999 meaning no direction. movementForce is a fraction, 1
	/// at full deflection, so Force scales it by 50.
	/// </summary>
	static float Angle(playerMainScript ship) { return (float)F(ship, "movementAngle"); }
	static float Force(playerMainScript ship) { return (float)F(ship, "movementForce") * 50; }

	[Fact]
	public void TouchSticksSteerAndFire()
	{
		playerMainScript ship = Play(setup: () => Application.platform = RuntimePlatform.Android);
		// The touch at x 300 creates the left pad, and the touch at x 1000 works the fire stick.
		Input.SetTouch(0, new Vector2(300, 300), TouchPhase.Began);
		Frames(1);
		Assert.True(GameObject.Find("leftPad") != null);
		// Moving the left touch 40 px right steers toward +x. Dragging the right touch 100 px down
		// fires toward -z, so the shot's forward z falls below -0.99.
		Input.SetTouch(0, new Vector2(340, 300), TouchPhase.Moved);
		Input.SetTouch(1, new Vector2(1000, 300), TouchPhase.Began);
		Frames(1);
		Input.SetTouch(1, new Vector2(1000, 200), TouchPhase.Moved);
		Game.Run(1);
		Assert.True(ship.transform.position.x > 20 && Math.Abs(ship.transform.position.z) < 10);
		Vector3 shot = LastBullet().transform.forward;
		Assert.True(shot.z < -0.99f);
		// Ending the left touch resets the angle to -999 and removes the pad.
		Input.SetTouch(0, new Vector2(340, 300), TouchPhase.Ended);
		Frames(1);
		Assert.Equal(-999, Angle(ship));
		Assert.Null(GameObject.Find("leftPad"));
	}

	[Fact]
	public void InputSchemesDeadZonesAndAngles()
	{
		// Touch: 5 px dead zone per axis, force the distance capped at 50, centre kept 80 px in.
		playerMainScript ship = Play("Base", () => Application.platform = RuntimePlatform.Android);
		Input.SetTouch(0, new Vector2(300, 300), TouchPhase.Began);
		Frames(1);
		// At (304, 330) the x offset of 4 is inside the dead zone, so the angle is 0. The force
		// still uses the full offset length, sqrt(16 + 900), about 30.27.
		Input.SetTouch(0, new Vector2(304, 330), TouchPhase.Moved);
		Frames(1);
		Assert.Equal(0, Angle(ship), 3);
		Assert.Equal(new Vector2(4, 30).magnitude, Force(ship), 3);
		// (200, 200) is 100 px down and left, so the angle is -135. Its length of about 141 is
		// capped to 50.
		Input.SetTouch(0, new Vector2(200, 200), TouchPhase.Moved);
		Frames(1);
		Assert.Equal(-135, Angle(ship), 3);
		Assert.Equal(50, Force(ship), 3);
		Input.SetTouch(0, new Vector2(200, 200), TouchPhase.Ended);
		Frames(1);
		// A touch near the corner at (10, 10) puts the pad centre at (80, 80).
		Input.SetTouch(0, new Vector2(10, 10), TouchPhase.Began);
		Frames(1);
		Assert.Equal(new Vector2(80, 80).ToString(), new Vector2(Game.Find<exScreenPosition>("leftPad").x, Game.Find<exScreenPosition>("leftPad").y).ToString());

		// Xperia pads: fixed centres (220, 165), angle from the pad's downward direction.
		ship = Play("Base", () => { Application.platform = RuntimePlatform.Android; AndroidInput.secondaryTouchEnabled = true; });
		// (270, 165) is 50 px right of the centre, giving angle 90 and force 50. (220, 185) is 20
		// px off along y and reads as angle 180 with force 20.
		AndroidInput.SetSecondaryTouch(0, new Vector2(270, 165), TouchPhase.Began);
		Frames(1);
		Assert.Equal(90, Angle(ship), 3);
		Assert.Equal(50, Force(ship), 3);
		AndroidInput.SetSecondaryTouch(0, new Vector2(220, 185), TouchPhase.Moved);
		Frames(1);
		Assert.Equal(180, Angle(ship), 3);
		Assert.Equal(20, Force(ship), 3);

		// GameStick: 0.2 dead zone per axis, up is 0 degrees, force 50 at full tilt.
		ship = Play("Base", () => { Application.platform = RuntimePlatform.Android; Levels.GameStick = true; });
		// X 0.2 falls in the dead zone, so only Y counts: -0.5 is up at half tilt, giving angle 0
		// and force 25. (1, -1) gives 45 with the force capped at 50, although its length is about
		// 1.41. (0.1, 0.2) is inside the dead zone on both axes, so there is no direction.
		Input.SetAxis("Left Analog X", 0.2f);
		Input.SetAxis("Left Analog Y", -0.5f);
		Frames(1);
		Assert.Equal(0, Angle(ship), 3);
		Assert.Equal(25, Force(ship), 3);
		Input.SetAxis("Left Analog X", 1);
		Input.SetAxis("Left Analog Y", -1);
		Frames(1);
		Assert.Equal(45, Angle(ship), 3);
		Assert.Equal(50, Force(ship), 3);
		Input.SetAxis("Left Analog X", 0.1f);
		Input.SetAxis("Left Analog Y", 0.2f);
		Frames(1);
		Assert.Equal(-999, Angle(ship));

		// Desktop keys: up / left set the move forces.
		ship = Bare();
		// One frame with i and j held should set both move forces to 1.
		Input.SetKey("i", true);
		Input.SetKey("j", true);
		Frames(1);
		Assert.Equal(1, (float)F(ship, "moveForceX"));
		Assert.Equal(1, (float)F(ship, "moveForceZ"));
	}

	static string Enabled()
	{
		GameObject g = GameObject.Find("inputControllers");
		// Lists enabled input scripts in component order, leaving out the handler itself, and
		// appends sticks when a leftStick object exists. Callers compare the whole string, so
		// order matters.
		return string.Join(" ", g.GetComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.enabled && !(b is inputPlatformHandler)).Select(b => b.GetType().Name))
			+ (GameObject.Find("leftStick") != null ? " sticks" : "");
	}

	[Fact]
	public void PlatformPicksAndSwitchesInputSchemes()
	{
		Bare();
		Frames(1);
		// On desktop four schemes start enabled. DisableControls leaves only inputGamestick, and
		// EnableControls brings back desktop and pad but not inputZeemote.
		Assert.Equal("inputDesktop inputControllerPad inputZeemote inputGamestick", Enabled());
		inputPlatformHandler handler = Game.Find<inputPlatformHandler>("inputControllers");
		handler.DisableControls();
		Assert.Equal("inputGamestick", Enabled());
		handler.EnableControls();
		Assert.Equal("inputDesktop inputControllerPad inputGamestick", Enabled());

		Play("Base", () => Application.platform = RuntimePlatform.Android);
		Frames(1);
		Assert.Equal("inputTouchJoypad inputZeemote", Enabled());
		// Without a settings object the Android choice still completes.
		handler = Game.Find<inputPlatformHandler>("inputControllers");
		handler.DisableControls();
		GameObject.Find("globalSettings").active = false;
		handler.EnableControls();
		Assert.Equal("inputTouchJoypad inputZeemote", Enabled());
		// Secondary touch adds inputXperia, and GameStick alone leaves only inputGamestick. iPhone
		// gets touch, Zeemote, GameStick and the on-screen sticks.
		Play("Base", () => { Application.platform = RuntimePlatform.Android; AndroidInput.secondaryTouchEnabled = true; });
		Frames(1);
		Assert.Equal("inputTouchJoypad inputXperia inputZeemote", Enabled());
		Play("Base", () => { Application.platform = RuntimePlatform.Android; Levels.GameStick = true; });
		Frames(1);
		Assert.Equal("inputGamestick", Enabled());
		Play("Base", () => Application.platform = RuntimePlatform.IPhonePlayer);
		Frames(1);
		Assert.Equal("inputTouchJoypad inputZeemote inputGamestick sticks", Enabled());
	}

	[Fact]
	public void ScoreMultiplierHealthClockAndWalls()
	{
		Play();
		Game.Run(2.1f);
		// The clock shows whole seconds, so 2.1 s reads 00:02.
		Assert.Equal("00:02", Hud("HUD_ClockText"));
		Transform left = GameObject.Find("leftwall").transform, top = GameObject.Find("topwall").transform;
		// The walls sit 440 units from the centre and are 924 long. Vector3's ToString prints one
		// decimal, as the expected strings follow.
		Assert.Equal("(-440.0, 0.0, 0.0) (1.0, 500.0, 924.0)", left.position + " " + left.localScale);
		Assert.Equal("(0.0, 0.0, 440.0) (924.0, 500.0, 1.0)", top.position + " " + top.localScale);
		targetManager a = Target(new Vector3(300, 0, 300)), b = Target(new Vector3(-300, 0, 300));
		Game.Run(0.1f);
		a.InstantKill();
		b.InstantKill();
		Game.Run(0.5f);
		// Two kills close together score 10 at x1 plus 20 at x2, and leave x3 with its bar partly
		// drained after half a second. Endless Downpour keeps running afterwards.
		Assert.Equal("30", Hud("HUD_ScoreText"));
		Assert.Equal("x3", Hud("HUD_BonusText"));
		Assert.InRange(Game.Find<exClipping>("HUD_BonusBar").width, 120, 130);
		Assert.Equal("Downpour", World.loadedLevel);
	}

	[Fact]
	public void MultiplierDrainsAndTheGameIsWonOnlyWhenNotEndless()
	{
		Bare();
		GlobalTargetManagerScript gm = Manager();
		Frames(1);
		// Two targets are registered and one destroyed, giving x2. After 1.5 s the bar is about 75
		// px, and after 3.1 s in all the bonus has drained away.
		gm.AddTarget();
		gm.AddTarget();
		gm.TargetDestroyed(10);
		Assert.Equal("x2", Hud("HUD_BonusText"));
		Game.Run(1.5f);
		Assert.InRange(Game.Find<exClipping>("HUD_BonusBar").width, 74, 76);
		Game.Run(1.6f);
		Assert.Equal("", Hud("HUD_BonusText"));
		Assert.Equal(0, Game.Find<exClipping>("HUD_BonusBar").width);
		// BonusAddTen goes from no multiplier straight to x11.
		gm.BonusAddTen();
		Assert.Equal("x11", Hud("HUD_BonusText"));
		Frames(1);
		Assert.Equal("Base", World.loadedLevel);
		// The last registered target falls in the non-endless base, so the game is won. 10 x 11 =
		// 110 plus the first 10 gives lastScore 120, and the recorded highest bonus is 12, the
		// multiplier after this kill.
		gm.TargetDestroyed(10);
		Frames(1);
		Assert.Equal("MainMenuScene", World.loadedLevel);
		globalSettings s = Game.Find<globalSettings>("globalSettings");
		Assert.True(s.previousWin);
		Assert.Equal(120, s.lastScore);
		Assert.Equal(12, s.gameHighestBonus);
		Assert.Equal(2, s.gameTargetsDestroyed);

		Bare();
		// In endless mode, destroying a target with none registered leaves the level running.
		Manager().SetEndlessMode(true);
		Manager().TargetDestroyed(10);
		Frames(1);
		Assert.Equal("Base", World.loadedLevel);
	}

	[Fact]
	public void HealthRegenAndRepairAreCappedAndTheBarIsTenPixelsAPoint()
	{
		Bare();
		GlobalTargetManagerScript gm = Manager();
		// A hit of 3 leaves 12 points, which is 120 px. Ten seconds of regeneration restore one
		// point, giving 130. A repair fills to the 15-point cap of 150, and regeneration stays
		// there.
		gm.StartCoroutine(gm.PlayerHit(3));
		Game.Run(10.1f);
		Assert.Equal(130, HealthBar());
		gm.BonusAddHealth();
		Frames(1);
		Assert.Equal(150, HealthBar());
		Game.Run(10);
		Assert.Equal(150, HealthBar());
	}

	[Fact]
	public void HudScaledByDensityAndRadarPlacesBlips()
	{
		playerMainScript ship = Play(setup: () => globalSettings.screenDensityScaling = 2);
		Frames(1);
		exClipping bar = Game.Find<exClipping>("HUD_DamageBar");
		// Density scaling 2 doubles the HUD: the bar is 300 by 24, fonts scale by 2, and offsets
		// double.
		Assert.Equal(new Vector2(300, 24), new Vector2(bar.width, bar.height));
		Assert.Equal(new Vector2(2, 2), Game.Find<exSpriteFont>("HUD_ScoreText").scale);
		Assert.Equal(60, Game.Find<exScreenPosition>("HUD_ScoreText").y);
		Assert.Equal(new Vector2(40, 140), new Vector2(Game.Find<exScreenPosition>("HUD_BonusText").x, Game.Find<exScreenPosition>("HUD_BonusText").y));
		Assert.Equal(new Vector3(140, 140, 1), GameObject.Find("radarBackground(Clone)").transform.localScale);

		// Radar 132 px (880 units / 20 x 3) in the top-right corner; blips by world x and z.
		Camera hud = Game.Find<Camera>("UICamera");
		ship.transform.position = new Vector3(100, 41, -200);
		Game.Run(0.2f);
		GameObject blip = (GameObject)Game.Field(ship.GetComponent<show_Moving_OnRadar>(), "radarBlip");
		// The expected blip is the radar corner (1128, 568) plus (x + 440, z + 440) / 20 x 3. At
		// (100, -200) that adds (81, 36), giving (1209, 604), at depth nearClipPlane + 10.
		Assert.Equal(hud.ScreenToWorldPoint(new Vector3(1128 + 540 / 20f * 3, 568 + 240 / 20f * 3, hud.nearClipPlane + 10)), blip.transform.position);
		Assert.Equal(new Vector2(3, 3), blip.GetComponent<exSprite>().scale);
		// Invasion's radar: 194 px (1730 units / 20 x 2.25) at 1066, 506; a turret's static blip by its x and z.
		Play("Invasion", () => globalSettings.screenDensityScaling = 2);
		Frames(1);
		Transform turret = GameObject.Find("Turret0").transform;
		blip = (GameObject)Game.Field(turret.GetComponent<show_Static_OnRadar>(), "radarBlip");
		hud = Game.Find<Camera>("UICamera");
		// Invasion offsets by 865, half of 1730, before scaling.
		Assert.Equal(hud.ScreenToWorldPoint(new Vector3(1066 + (865 + turret.position.x) / 20 * 2.25f, 506 + (865 + turret.position.z) / 20 * 2.25f, hud.nearClipPlane + 40)), blip.transform.position);
	}

	[Fact]
	public void CameraFollowsWithHeightDampingAndMaskFollows()
	{
		playerMainScript ship = Play();
		Transform cam = Camera.main.transform, t = ship.transform;
		Game.Run(1);
		// The camera rises from 41 toward 171, closing 2% of the gap on each of 50 fixed steps:
		// 130 x (1 - 0.98^50) is about 82.7, so y is about 123.7.
		Assert.Equal(41 + 130 * (1 - Math.Pow(0.98, 50)), cam.position.y, 0.1);
		Input.SetKey("up", true);
		Game.Run(2);
		// While moving, the camera keeps the ship's x, stays 68 units behind on z and looks at the
		// ship. The blackout mask follows 25 units behind.
		Assert.Equal(new Vector3(t.position.x, cam.position.y, t.position.z - 68), cam.position);
		Assert.True(Vector3.Angle(cam.forward, t.position - cam.position) < 0.1f);
		Transform mask = GameObject.Find("blackoutMask").transform;
		Assert.Equal(new Vector2(t.position.x, t.position.z - 25), new Vector2(mask.position.x, mask.position.z));
	}

	[Fact]
	public void CameraShakeBySetting()
	{
		foreach (int setting in new[] { 0, 1, 2 })
		{
			// Setting 0 gives no shake, 1 gives offsets 2, -2, 1, -1, 0, and 2 starts at 4 and
			// works down to 0.
			playerMainScript ship = Bare(() => PlayerPrefs.SetInt("prefCameraShake", setting));
			Frames(1);
			ship.RegisterHit(1);
			string offsets = "";
			for (int i = 0; i < 20; i++)
			{
				Frames(1);
				offsets += (Camera.main.transform.position.x - ship.transform.position.x) + " ";
			}
			// Distinct keeps first appearances in order, so 20 frames of offsets collapse to the
			// shake pattern.
			Assert.Equal(new[] { "0", "2 -2 1 -1 0", "4 -4 3 -3 2 -2 1 -1 0" }[setting], string.Join(" ", offsets.Trim().Split(' ').Distinct()));
		}
	}
}
