/*
 * Drives the Downpour, Countdown and KingOfTheHill levels through Game.Load and Game.Run and reads
 * private fields by reflection. Fields joins those values with commas in invariant culture, so
 * whole rows can be compared as strings. Wave loads a level with the quality pref set in the load
 * callback and writes the difficulty afterwards. The tests follow a package from a manager's ring
 * of packages to the pool enemy it releases, and a hunter through its states to expiry. They also
 * check the timed creator's wave sizes, the countdown's smart-bomb ending and scoring in the hill
 * zone.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The wave modes (Downpour, Countdown, King of the hill) and their enemies: timed waves,
/// air-drop packages, the enemy pools, hunter ships and the smart bomb.</summary>
public class WaveTests
{
	/// <summary>Loads a wave level with the quality pref and the difficulty the menu would have stored.</summary>
	static GlobalTargetManagerScript Wave(string level, int difficulty = 0, int quality = 2)
	{
		// The quality pref goes in through the load callback, but the difficulty is written only
		// after the load; the spawn test reads the resulting settings after a 0.02 s run.
		Game.Load(level, () => PlayerPrefs.SetInt("prefsQuality", quality));
		Game.Find<globalSettings>("globalSettings").difficultySelection = difficulty;
		return Game.Find<GlobalTargetManagerScript>("GlobalManager");
	}

	static s_AirdropPackageManager Manager(string name) { return Game.Find<s_AirdropPackageManager>(name); }
	static playerMainScript Ship() { return Game.Find<playerMainScript>("hoverShip"); }
	static string Hud(string name) { return Game.Find<exSpriteFont>(name).text; }
	/// <summary>
	/// Each value goes through Convert.ToString with InvariantCulture, so floats print as "0.1"
	/// whatever the machine's locale; Fields(creator, "m_nextSpawn", "m_minSpawnTime") gives "12,5"
	/// on Downpour at difficulty 0.
	/// </summary>
	static string Fields(object o, params string[] names) { return string.Join(",", names.Select(n => Convert.ToString(Game.Field(o, n), CultureInfo.InvariantCulture))); }
	/// <summary>
	/// FieldInfo.SetValue does not convert numeric types, so the value's boxed type must match the
	/// field; this is why byte fields get (byte) casts below.
	/// </summary>
	static void Set(object o, string name, object value) { o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value); }

	/// <summary>Runs until the gunship manager's first package has landed and released its hunter.</summary>
	static js_Enemy_Hunter FirstHunter()
	{
		// The first package is at 197 after 0.02 s and falls 150 a second, so it is down before
		// 1.42 s; 1.6 s leaves it landed and its hunter released.
		Game.Run(1.6f);
		// The released hunter takes slot 0, because the pool hands out the lowest free slot first.
		return Manager("GunshipManager").GetEnemyManager().transformPool[0].GetComponent<js_Enemy_Hunter>();
	}

	[Fact]
	public void DownpourRainsEndlessWavesWhileTheClockCountsUp()
	{
		// Quality 3 turns the cloud object on; the reload below with the default quality 2 leaves
		// it off.
		GlobalTargetManagerScript game = Wave("Downpour", quality: 3);
		Assert.True(GameObject.Find("Downpour").GetComponent<downpour>().m_CloudObject.active);
		Input.SetKey("w", true);
		Game.Run(31);
		Assert.Equal("00:30", Hud("HUD_ClockText"));
		Assert.True((bool)Game.Field(game, "endlessMode"));
		// Waves of one gunship at 0, 12 and 23.9 s; after 30 s the waves grow to two.
		Assert.Equal("2 2", Fields(Manager("GunshipManager"), "lastItem") + " " + Fields(GameObject.Find("Downpour").GetComponent<js_timedTargetCreator>(), "m_numberToSpawn"));

		Wave("Downpour");
		Assert.False(GameObject.Find("Downpour").GetComponent<downpour>().m_CloudObject.active);
	}

	[Fact]
	public void SpawnSettingsFollowTheModeAndDifficulty()
	{
		// Each row is the level, its difficulty, then six groups. The first is number to spawn,
		// max and max active. Then to-spawn, max and delay for heavy missiles, then the same for
		// heavy burst gunships. Then next spawn, minimum spawn time, decrement and increase delay.
		// Then the usable sizes of the missile-hunter and large-burst-gunship pools, and last the
		// near-player flag, right range, top range and height.
		string[] expected =
		{
			"Downpour 0: 1,3,5 0,0,0 0,0,60 12,5,0.1,30 0,0 False,360,360,200",
			"Downpour 1: 2,4,6 0,1,45 0,1,120 8,3.5,0.1,30 1,1 False,360,360,200",
			"Downpour 2: 3,4,8 0,2,30 0,2,90 8,2,0.1,30 2,2 False,360,360,200",
			"Countdown 0: 1,3,4 0,0,0 0,0,60 12,5,0.1,30 0,0 True,290,260,200",
			"Countdown 1: 2,4,6 0,1,30 0,1,60 8,3.5,0.1,25 1,1 True,290,260,200",
			"Countdown 2: 3,4,8 1,2,30 0,2,45 6,2,0.1,20 2,2 True,290,260,200",
			"KingOfTheHill 0: 1,2,5 0,0,0 0,0,60 12,5,0.1,30 0,0 False,360,360,350",
			"KingOfTheHill 1: 2,3,6 0,1,60 0,1,120 8,3.5,0.1,30 1,1 False,360,360,350",
			"KingOfTheHill 2: 3,4,8 0,2,30 0,2,60 8,2,0.1,30 2,2 False,360,360,350",
		};
		foreach (string line in expected)
		{
			string level = line.Split(' ')[0];
			// The difficulty is the single digit after the level name; for "Countdown 2:" this is
			// '2' - '0' = 2, so only difficulties 0 to 9 can be written here.
			Wave(level, line[level.Length + 1] - '0');
			js_timedTargetCreator creator = GameObject.Find(level).GetComponent<js_timedTargetCreator>();
			Game.Run(0.02f);
			// The row is rebuilt in the same format, so a failure shows the whole expected and
			// actual row side by side.
			Assert.Equal(line, level + " " + line[level.Length + 1] + ": " + string.Join(" ",
				Fields(creator, "m_numberToSpawn", "m_maxToSpawn", "m_maxTargetsActive"),
				Fields(creator, "m_heavyMissile_ToSpawn", "m_heavyMissile_Max", "m_heavyMissile_TimerDelay"),
				Fields(creator, "m_heavyBurstGunship_ToSpawn", "m_heavyBurstGunship_Max", "m_heavyBurstGunship_TimerDelay"),
				Fields(creator, "m_nextSpawn", "m_minSpawnTime", "m_nextSpawnDecrement", "m_increaseTimerDelay"),
				Fields(Manager("Manager_MissileHunter").GetEnemyManager(), "usablePoolSize") + "," + Fields(Manager("Manager_LargeBurstGunshipHunter").GetEnemyManager(), "usablePoolSize"),
				Fields(creator, "m_spawnNearPlayer", "m_spawnRightRange", "m_spawnTopRange", "m_spawnHeight")));
		}
	}

	[Fact]
	public void EnemyPoolScansForAFreeSlotUpToItsLimit()
	{
		Wave("Downpour");
		s_EnemyPoolManager pool = Manager("Manager_MissileHunter").GetEnemyManager();
		Assert.Equal(new[] { "MissileHunter0", "MissileHunter4" }, new[] { pool.objectPool[0].name, pool.objectPool[4].name });
		// Asking for 7 gives a usable size of 5, the number of pooled objects.
		pool.LimitPool(7);
		Assert.Equal("5", Fields(pool, "usablePoolSize"));
		// With the limit at 2, slots 0 and 1 are handed out; after that no object is available and
		// the call returns null instead of slot 2.
		pool.LimitPool(2);
		Assert.Same(pool.transformPool[0], pool.GetPoolObjectTransform());
		Assert.Same(pool.transformPool[1], pool.GetPoolObjectTransform());
		Assert.False(pool.IsObjectAvailable());
		Assert.Null(pool.GetPoolObjectTransform());
		// Freeing slot 0 makes the next request return slot 0 again, since the scan starts from
		// the beginning.
		pool.ReturnToPool(0);
		Assert.True(pool.IsObjectAvailable());
		Assert.Equal(1, pool.GetActiveObjectCount());
		Assert.Same(pool.transformPool[0], pool.GetPoolObjectTransform());
	}

	[Fact]
	public void PackagesFallLandAndReleaseAPooledEnemy()
	{
		GlobalTargetManagerScript game = Wave("Downpour");
		Ship().DisablePause(true);
		s_AirdropPackageManager manager = Manager("GunshipManager");
		s_AirdropPackage package = manager.packageObj[0];
		// An idle package is parked at this fixed off-screen position.
		Assert.Equal(new Vector3(-9000, -9050, -9010), package.transform.position);
		Game.Run(0.02f);
		Assert.True(package.enabled);
		Vector3 drop = package.transform.position;
		Assert.Equal(197, drop.y, 3); // delivered at 200, fallen one frame at 150 a second
		Assert.InRange(drop.x, -360, 360);
		Game.Run(1);
		// One more second at 150 a second takes it from 197 to 47.
		Assert.Equal(47, package.transform.position.y, 1);
		// The package reaches the ground within the next 0.4 s, disables itself and goes back to
		// its parked position.
		Game.Run(0.4f);
		Assert.False(package.enabled);
		Assert.Equal(new Vector3(-9000, -9050, -9010), package.transform.position);
		Transform hunter = manager.GetEnemyManager().transformPool[0];
		// Heights are zeroed so only the x and z of the drop point must match the hunter's.
		Assert.Equal(new Vector3(drop.x, 0, drop.z), new Vector3(hunter.position.x, 0, hunter.position.z));
		Assert.True(hunter.GetComponent<js_Enemy_Hunter>().enabled);
		Assert.Equal(1, game.numGunships);
		Assert.Equal(1, manager.GetEnemyManager().GetActiveObjectCount());

		// The ring of five packages wraps; a package landing on a full pool releases nothing.
		manager.GetEnemyManager().LimitPool(1);
		// Five deliveries after the first wave step lastItem 1, 2, 3, 4 and back to 0.
		for (int i = 0; i < 5; i++) manager.DeliverPackage(new Vector3(100, 200, 100));
		Assert.Equal("0", Fields(manager, "lastItem"));
		Game.Run(1.5f);
		Assert.Equal(1, manager.GetEnemyManager().GetActiveObjectCount());
		// Slot 1 stays at the pool's parked position because the limit of 1 is already used up.
		Assert.Equal(new Vector3(-2000, -2000, -2000), manager.GetEnemyManager().transformPool[1].position);
	}

	[Fact]
	public void HunterTakesOffChasesAttacksAndExpiresToItsPool()
	{
		GlobalTargetManagerScript game = Wave("Downpour");
		Ship().DisablePause(true);
		js_Enemy_Hunter hunter = FirstHunter();
		Rigidbody body = hunter.GetComponent<Rigidbody>();
		// Right after landing the hunter is in state 2 with a kinematic body; 0.8 s later physics
		// take over, and 1.2 s after that it chases trackpoint2 without firing.
		Assert.Equal("2,True", Fields(hunter, "m_activeState") + "," + body.isKinematic);
		Game.Run(0.8f);
		Assert.False(body.isKinematic);
		Game.Run(1.2f);
		Assert.Equal("4,False,trackpoint2", Fields(hunter, "m_activeState", "m_firingBullets", "m_chaseDestination"));
		// Steps 0.25 s at a time, at most 80 times (20 s), until the hunter reaches state 6.
		for (int i = 0; i < 80 && Fields(hunter, "m_activeState") != "6"; i++) Game.Run(0.25f);
		Assert.Equal("6,True,trackpoint5", Fields(hunter, "m_activeState", "m_firingBullets", "m_attackDestination"));

		// Within 0.3 s of the kill the hunter is parked at -1000, disabled and marked expired. Its
		// pool slot is freed, the gunship count drops to 0 and the score shows 100.
		hunter.GetComponent<targetManager>().InstantKill();
		Game.Run(0.3f);
		Assert.Equal(new Vector3(-1000, -1000, -1000), hunter.transform.position);
		Assert.Equal("False,True,False", hunter.enabled + "," + Fields(hunter, "m_expired", "m_firingBullets"));
		Assert.Equal(0, game.numGunships);
		Assert.False(Manager("GunshipManager").GetEnemyManager().objectInUse[0]);
		Assert.Equal("100", Hud("HUD_ScoreText"));
	}

	[Fact]
	public void HunterPicksTrackersInTurnAndChangesStateByEvent()
	{
		Wave("Downpour");
		js_Enemy_Hunter hunter = FirstHunter();
		// Calls the pick five times and records the destination ID after each call. Chase IDs
		// cycle 1, 2, 0. PickAttackTracker runs 4 to 7 then wraps to 3, while
		// CycleToNextAttackTracker wraps after 6.
		Func<Action, string, string> picks = (pick, id) => string.Join(",", Enumerable.Range(0, 5).Select(i => { pick(); return Fields(hunter, id); }));
		Assert.Equal("1,2,0,1,2", picks(hunter.PickChaseTracker, "m_chaseDestinationID"));
		Assert.Equal("4,5,6,7,3", picks(hunter.PickAttackTracker, "m_attackDestinationID"));
		Assert.Equal("4,5,6,3,4", picks(hunter.CycleToNextAttackTracker, "m_attackDestinationID"));

		// Events 0 and 10: waiting takes off, takeoff ignores them, else attack; 2 and 12 chase;
		// 14 (takeoff done) attacks when near, else chases; expired ships ignore every change.
		Func<int, int, bool, string> after = (state, e, near) =>
		{
			// The state and the near flag are forced by reflection, so each case starts from a
			// known state before the event.
			Set(hunter, "m_activeState", state);
			Set(hunter, "m_nearPlayer", near);
			hunter.NewEvent(e);
			return Fields(hunter, "m_activeState");
		};
		Assert.Equal("2 2 6 6 4 4 4 6 4", string.Join(" ", after(0, 0, false), after(2, 0, false), after(4, 0, false), after(4, 10, false),
			after(6, 2, false), after(6, 12, false), after(2, 14, false), after(2, 14, true), after(4, 99, false)));
		Set(hunter, "m_expired", true);
		Assert.Equal("2", after(2, 14, false));
	}

	/// <summary>Launches the pool's next enemy beside the ship and orders the attack at once: the
	/// bullets and missiles it fires in the next second.</summary>
	static string Volley(string manager)
	{
		Transform enemy = Manager(manager).GetEnemyManager().GetPoolObjectTransform();
		enemy.position = new Vector3(0, 60, 60);
		enemy.SendMessage("Launch");
		bulletPoolManager bullets = Game.Find<bulletPoolManager>("GlobalManager");
		missilePoolManager missiles = Game.Find<missilePoolManager>("GlobalManager");
		// lastBullet is a byte, so the shot count is taken modulo 256; going from 254 to 3 gives
		// (3 - 254 + 256) % 256 = 5. The missile index is an int and is simply subtracted.
		int shots = (byte)Game.Field(bullets, "lastBullet"), launched = (int)Game.Field(missiles, "lastItem");
		enemy.GetComponent<js_Enemy_Hunter>().ChangeState(6);
		Game.Run(1);
		return ((byte)Game.Field(bullets, "lastBullet") - shots + 256) % 256 + "," + ((int)Game.Field(missiles, "lastItem") - launched);
	}

	[Fact]
	public void HuntersFireSingleShotsOrBursts()
	{
		Wave("Downpour");
		Ship().DisablePause(true);
		Game.Run(0.02f);
		// Spawning is stopped, so only the enemy launched by each volley fires.
		GameObject.Find("Downpour").GetComponent<js_timedTargetCreator>().StopSpawning();
		// A gunship fires one shot and a large burst gunship fires five; the missile hunter fires
		// two missiles and no bullets.
		Assert.Equal("1,0", Volley("GunshipManager"));
		Assert.Equal("5,0", Volley("Manager_LargeBurstGunshipHunter"));
		// Expired while firing, then relaunched from the pool: it fires again.
		Manager("Manager_LargeBurstGunshipHunter").GetEnemyManager().transformPool[0].SendMessage("ObjectExpired");
		Game.Run(3.5f);
		Assert.Equal("5,0", Volley("Manager_LargeBurstGunshipHunter"));
		Assert.Equal("0,2", Volley("Manager_MissileHunter"));
	}

	[Fact]
	public void WavesFillTheGapHuntersFirstWithinTheirLimits()
	{
		GlobalTargetManagerScript game = Wave("Countdown", 2);
		Ship().DisablePause(true);
		js_timedTargetCreator creator = GameObject.Find("Countdown").GetComponent<js_timedTargetCreator>();
		// Joins the missile hunter's ring index, the gunship ring index (-1 before any delivery)
		// and numGunships.
		Func<string> drops = () => Fields(Manager("Manager_MissileHunter"), "lastItem") + "," + Fields(Manager("GunshipManager"), "lastItem") + "," + game.numGunships;
		// Seven ships already up leave room for one: the missile hunter takes it, no gunship follows.
		game.numGunships = 7;
		Game.Run(1);
		Assert.Equal("0,-1,7", drops());
		// A wave later: the second missile hunter and two gunships, the wave delay 0.1 s shorter.
		game.numGunships = 0;
		Game.Run(7);
		// At difficulty 2 the wave delay of 6 drops by the 0.1 decrement to 5.9.
		Assert.Equal("1,1,4 5.9", drops() + " " + Fields(creator, "m_nextSpawn"));
		// Both missile hunters are up, their pool limit reached: three gunships fill the wave.
		Game.Run(7);
		Assert.Equal("1,4,7", drops());
	}

	[Fact]
	public void CountdownEndsWithTheSmartBombThenAWin()
	{
		GlobalTargetManagerScript game = Wave("Countdown");
		Input.SetKey("w", true);
		js_Enemy_Hunter hunter = FirstHunter();
		Assert.Equal("02:59", Hud("HUD_ClockText"));
		// On to the last second of the 3:00; the first gunship sits behind the ship.
		Set(game, "clockMinValue", (byte)0);
		Set(game, "clockSecValue", (byte)1);
		hunter.transform.position = new Vector3(0, 41, -60);
		// The clock reaches 00:00 within 1.3 s, but the bomb only appears in the next 0.2 s.
		Game.Run(1.3f);
		Assert.Equal("00:00", Hud("HUD_ClockText"));
		Assert.Null(GameObject.Find("SmartBomb(Clone)"));
		Game.Run(0.2f);
		GameObject bomb = GameObject.Find("SmartBomb(Clone)");
		Assert.True(bomb.renderer.enabled && bomb.audio.isPlaying);
		playerMainScript ship = Ship();
		// During the bomb the shield is on, pause is disabled and desktop input is switched off.
		Assert.Equal("True,True", Fields(ship, "shieldActive", "disablePause"));
		Assert.False(Game.Find<inputDesktop>("inputControllers").enabled);
		Game.Run(1);
		Assert.InRange(bomb.transform.localScale.x, 150, 170);
		Assert.Equal(new Vector3(-1000, -1000, -1000), hunter.transform.position);
		Assert.False(Manager("GunshipManager").GetEnemyManager().objectInUse[0]);
		// No gunship is delivered after the bomb. The level stays loaded for another 3.8 s and
		// switches to the main menu within 0.2 s more, with previousWin and gameCountdownMode set.
		string deliveries = Fields(Manager("GunshipManager"), "lastItem");
		Game.Run(3.8f);
		Assert.Equal("Countdown", World.loadedLevel);
		Assert.Equal(deliveries, Fields(Manager("GunshipManager"), "lastItem"));
		Game.Run(0.2f);
		globalSettings settings = Game.Find<globalSettings>("globalSettings");
		Assert.Equal("MainMenuScene True True", World.loadedLevel + " " + settings.previousWin + " " + settings.gameCountdownMode);
	}

	[Fact]
	public void KingOfTheHillScoresOnlyInsideTheZone()
	{
		GlobalTargetManagerScript game = Wave("KingOfTheHill", quality: 3);
		Input.SetKey("w", true);
		kingofthehill level = GameObject.Find("KingOfTheHill").GetComponent<kingofthehill>();
		Func<string> lights = () => level.hillBack1.renderer.enabled + "," + level.hillBack2.renderer.enabled;
		// The hill lights are off at 0.1 s and both on by 1.1 s.
		Game.Run(0.1f);
		Assert.Equal("False,False", lights());
		Game.Run(1);
		Assert.Equal("True,True", lights());
		game.UpdateScore(100);
		Assert.Equal("100", Hud("HUD_ScoreText"));

		Transform ship = Ship().transform;
		// At x = 150, outside the zone, hillBack2 goes dark within 0.6 s and the score call adds
		// nothing; 0.5 s later both lights are off.
		ship.position = new Vector3(150, 41, 0);
		Game.Run(0.6f);
		Assert.Equal("True,False", lights());
		game.UpdateScore(100);
		Assert.Equal("100", Hud("HUD_ScoreText"));
		Game.Run(0.5f);
		Assert.Equal("False,False", lights());

		ship.position = new Vector3(0, 41, 0);
		Game.Run(0.1f);
		// Back in the zone the same call raises the score shown from 100 to 300.
		game.UpdateScore(100);
		Assert.Equal("300", Hud("HUD_ScoreText"));
	}

	[Fact]
	public void HillLightsFollowTheQuality()
	{
		foreach (int quality in new[] { 2, 1 })
		{
			Wave("KingOfTheHill", quality: quality);
			Ship().DisablePause(true);
			Game.Run(1.2f);
			kingofthehill level = GameObject.Find("KingOfTheHill").GetComponent<kingofthehill>();
			// After 1.2 s quality 2 lights only hillBack2, and quality 1 lights neither.
			Assert.Equal(quality == 2 ? "False,True" : "False,False", level.hillBack1.renderer.enabled + "," + level.hillBack2.renderer.enabled);
		}
	}
}
