/*
 * Drives enemy scripts through real level loads and timed runs of frames, then checks what they
 * did through positions, public fields and private fields read by reflection. Each test starts
 * with Load, which rebuilds the world through Game.Load, writes the difficulty onto the new
 * globalSettings object and unpauses the ship, so no state carries from one test to the next
 * beyond what Game.Reset restores. All finds components across the whole scene, and the small
 * helpers read the manager's player health and the ship's tractor lock by field name. Every timing
 * assertion rests on Game.Run turning seconds into a rounded frame count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The enemies the modes lay out in the host's levels.</summary>
public class EnemyTests
{
	/// <summary>
	/// Objects without a T are dropped by the null filter, so the result can be empty. It keeps
	/// scene order, and tests that pick an enemy by exact position rely on the builders placing it
	/// at those coordinates.
	/// </summary>
	internal static T[] All<T>() where T : Component { return World.Scene().Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray(); }

	/// <summary>Loads a level at a difficulty, with the ship's idle pause off so the clock runs.</summary>
	internal static playerMainScript Load(string level, int difficulty = 1)
	{
		// The difficulty is written after the load but before any frame runs, so anything that
		// reads it during the first frames sees the chosen value.
		Game.Load(level);
		Game.Find<globalSettings>("globalSettings").difficultySelection = difficulty;
		playerMainScript ship = Game.Find<playerMainScript>("hoverShip");
		ship.DisablePause(true);
		// One short run gives the freshly loaded objects their first frames before a test reads or
		// moves them.
		Game.Run(0.1f);
		return ship;
	}

	internal static GlobalTargetManagerScript Manager() { return Game.Find<GlobalTargetManagerScript>("GlobalManager"); }
	/// <summary>
	/// The unboxing cast throws unless playerHealth is stored as an int.
	/// </summary>
	static int Health() { return (int)Game.Field(Manager(), "playerHealth"); }
	static GameObject Spawn(GameObject prefab, Vector3 at) { return (GameObject)Object.Instantiate(prefab, at, Quaternion.identity); }
	static bool Field(object o, string name) { return (bool)Game.Field(o, name); }
	/// <summary>
	/// tractorLock is unboxed as a byte and widened to int so it compares with the integer literals
	/// in Assert.Equal. A field of any other type throws here.
	/// </summary>
	static int Lock(playerMainScript ship) { return (byte)Game.Field(ship, "tractorLock"); }

	[Fact]
	public void TurretsAimAndFireAtTheShipWhileSeen()
	{
		playerMainScript ship = Load("Gauntlet");
		// First throws if the Gauntlet layout has no turret at this exact point.
		enemyTurretController turret = All<enemyTurretController>().First(t => t.transform.position == new Vector3(-950, 8, 46));
		// The ship sits 33 units above the turret and 66 units back along z.
		ship.transform.position = new Vector3(-950, 41, -20);
		Game.Run(11);
		Assert.True(Field(turret, "isFiring"));
		// After 11 seconds of being seen, the shots must have taken player health below 15.
		Assert.True(Health() < 15);
		Transform barrel = turret.transform.Find("turret");
		// A positive dot product only shows that the barrel points within 90 degrees of the ship,
		// not that it aims exactly at it.
		Assert.True(Vector3.Dot(barrel.forward, ship.transform.position - barrel.position) > 0);

		// Moving the ship 350 units away along x must stop the firing within half a second.
		ship.transform.position = new Vector3(-1300, 41, 0);
		Game.Run(0.5f);
		Assert.False(Field(turret, "isFiring"));
	}

	[Fact]
	public void FireRatesFollowTheDifficultyAndMissileShipsFireMissiles()
	{
		// Hard fires faster; a second set (off screen) is scaled as the first.
		float[][] rates = { new[] { 2f, 2f, 4f }, new[] { 1f, 1f, 2f }, new[] { 0.75f, 0.75f, 1f } };
		// The row index is the difficulty. For example, d = 2 expects 0.75 for the turret, 0.75
		// for the gunship and 1 for the missile ship.
		foreach (int d in new[] { 0, 2, 1 })
		{
			Load("Tutorial", d);
			// The point at z = 900 checks that enemies spawned far from the ship get the same
			// rates.
			foreach (Vector3 at in new[] { new Vector3(0, 8, 60), new Vector3(0, 8, 900) })
			{
				enemyTurretController turret = Spawn(Enemies.Turret(), at).GetComponent<enemyTurretController>();
				// The gunship goes 40 units left and the missile ship 40 right, both 2 lower and
				// 20 further along z than the turret.
				GameObject gunship = Spawn(Enemies.Gunship(), at + new Vector3(-40, -2, 20)), missileShip = Spawn(Enemies.MissileShip(), at + new Vector3(40, -2, 20));
				Game.Run(0.1f);
				Assert.Equal(rates[d], new[] { turret.fireRate, gunship.GetComponent<enemyBehaviourShootAtPlayer>().fireRate, missileShip.GetComponent<enemyBehaviourFireMisslesAtPlayer>().fireRate });
			}
		}
		// This runs on the last load, difficulty 1. No pooled missile may be active yet, and after
		// two seconds exactly one is active, although two missile ships were spawned.
		Assert.DoesNotContain(All<missileFromPool>(), m => m.enabled);
		Game.Run(2);
		Assert.Single(All<missileFromPool>(), m => m.enabled);
		Game.Run(2);
		// Two more seconds must bring health to 11 or lower.
		Assert.True(Health() <= 11);
	}

	[Fact]
	public void TractorBeamsLockTheShipUntilTimeoutOrExitThenCoolDown()
	{
		playerMainScript ship = Load("Gauntlet");
		enemyBehaviourTractorBeam beam = All<enemyBehaviourTractorBeam>().First(b => b.transform.position == new Vector3(-1005, 8, -4));
		Vector3 inside = new Vector3(-1005, 41, 20), outside = new Vector3(-1005, 41, 200);
		ship.transform.position = inside;
		Game.Run(0.1f);
		// The test reads a lock value of 1 as locked and 0 as free.
		Assert.Equal(1, Lock(ship));
		Assert.True(beam.GetComponent<LineRenderer>().enabled);
		Assert.True(beam.audio.isPlaying);
		// After four seconds inside the beam the lock times out on its own, and the line renderer
		// is hidden.
		Game.Run(4);
		Assert.Equal(0, Lock(ship));
		Assert.False(beam.GetComponent<LineRenderer>().enabled);

		// Leaving and coming back straight after the timeout must not lock again, because the beam
		// is cooling down.
		ship.transform.position = outside;
		Game.Run(0.1f);
		ship.transform.position = inside;
		Game.Run(0.1f);
		Assert.Equal(0, Lock(ship));
		// Four seconds outside lets the cool-down pass, so entering again locks once more.
		ship.transform.position = outside;
		Game.Run(4);
		ship.transform.position = inside;
		Game.Run(0.1f);
		Assert.Equal(1, Lock(ship));
		// Leaving the beam's range frees the ship within 0.1 s, well before the timeout.
		ship.transform.position = outside;
		Game.Run(0.1f);
		Assert.Equal(0, Lock(ship));
	}

	[Fact]
	public void GunshipsTakeOffAtTheTrackerHoverAndChaseWhileEscortsKeepToTheirZones()
	{
		playerMainScript ship = Load("Invasion");
		ship.ActivateShield();
		enemyBehaviorEscort escort = GameObject.Find("EscortLeft0").GetComponent<enemyBehaviorEscort>();
		Transform zone = GameObject.Find("Seeder0").transform.Find("leftEscortZone");
		Assert.Same(zone, escort.escortTarget);
		// At first the escort tracks the ship, not its zone.
		Assert.Same(ship.transform, Game.Field(escort, "trackingTarget"));
		// This picks the gunship farthest from the world origin.
		enemyBehaviourTrackPlayer gunship = All<enemyBehaviourTrackPlayer>().OrderBy(g => g.transform.position.magnitude).Last();
		Assert.Equal(6, Manager().numGunships);
		// While nothing is near, the gunship's tracking script is off and its rigidbody is
		// kinematic.
		Assert.False(gunship.enabled);
		Assert.True(gunship.rigidbody.isKinematic);
		// Putting the ship 150 units along x and 35 up from the gunship wakes it within 0.1 s.
		ship.transform.position = gunship.transform.position + new Vector3(150, 35, 0);
		float far = Vector3.Distance(ship.transform.position, gunship.transform.position);
		Game.Run(0.1f);
		Assert.True(gunship.enabled);
		Assert.False(gunship.rigidbody.isKinematic);
		Game.Run(2);
		Assert.True(Field(gunship, "isFlying"));
		Assert.True(gunship.leftEngine.animation.isPlaying);
		Assert.True(gunship.GetComponent<hoverOverTerrain>().enabled);
		Game.Run(6);
		// After eight more seconds it hovers between 55 and 70 high and has closed at least 50
		// units of the starting distance.
		Assert.InRange(gunship.transform.position.y, 55, 70);
		Assert.True(Vector3.Distance(ship.transform.position, gunship.transform.position) < far - 50);


		// Moving the seeder 400 units along z carries the child zone with it, and the escort
		// switches its tracking target from the ship to the zone.
		zone.parent.position += new Vector3(0, 0, 400);
		Game.Run(0.1f);
		Assert.Same(zone, Game.Field(escort, "trackingTarget"));
		float away = Vector3.Distance(escort.transform.position, zone.position);
		Game.Run(2);
		Assert.True(Vector3.Distance(escort.transform.position, zone.position) < away - 20);
	}

	[Fact]
	public void SeedShipsPickTargetsInBoundsLandSeedAndClimb()
	{
		Load("Invasion").ActivateShield();
		enemyBehaviourSeedShip seeder = GameObject.Find("Seeder0").GetComponent<enemyBehaviourSeedShip>();
		Transform location = ((GameObject)Game.Field(seeder, "targetLocation")).transform;
		// Fifty draws check that each new target lies in [-770, 765] on x and z and differs from
		// the last one by more than 50 on both axes.
		for (int i = 0; i < 50; i++)
		{
			Vector3 last = location.position;
			seeder.SetNewTargetLocation();
			Assert.InRange(location.position.x, -770, 765);
			Assert.InRange(location.position.z, -770, 765);
			Assert.True(Mathf.Abs(location.position.x - last.x) > 50 && Mathf.Abs(location.position.z - last.z) > 50);
		}
		// -771 is one step past the lower bound used above.
		Assert.False(seeder.CheckInBounds(new Vector2(-771, 0)));

		// The chained assignment sets the target 5 units beside the seeder and keeps that spot for
		// the search below.
		Vector3 spot = location.position = seeder.transform.position + new Vector3(5, 0, 0);
		Game.Run(14);
		// Single requires exactly one turret within 10 horizontal units of the spot after 14
		// seconds, which shows the seed landed and became a turret.
		Transform seed = All<enemyTurretController>().Single(t => (new Vector2(t.transform.position.x, t.transform.position.z) - new Vector2(spot.x, spot.z)).magnitude <= 10).transform;
		Assert.InRange(seed.position.y, 5, 7);
		Assert.True(seeder.transform.position.y > 30);
	}

	[Fact]
	public void AirDropCallersMarkAndDropInEnemiesThatFireAVolley()
	{
		Load("Tutorial").ActivateShield();
		enemyCallAirDrop caller = Spawn(Enemies.AirDropCaller(), new Vector3(0, 7, 80)).GetComponent<enemyCallAirDrop>();
		Game.Run(0.1f);
		// Within 0.1 s of spawning, the caller has produced exactly one drop-in enemy, more than
		// 150 units up.
		enemyDropIn drop = All<enemyDropIn>().Single();
		Assert.True(drop.transform.position.y > 150);
		Transform marker = ((GameObject)Game.Field(caller, "targetObj")).transform;
		// The marker sits under the drop-in at height 2.
		Assert.Equal(new Vector3(drop.transform.position.x, 2, drop.transform.position.z), marker.position);
		Game.Run(1.8f);
		// A destroyed Unity object compares equal to null, so this shows the drop-in was removed
		// after landing.
		Assert.True(drop == null);
		Assert.Equal(4, All<missileFromPool>().Count(m => m.enabled));
		Game.Run(0.3f);
		// The marker then returns to the caller's position.
		Assert.Equal(caller.transform.position, marker.position);
	}

	[Fact]
	public void TrackerPointsAreUnavailableInsideAnExcludeZone()
	{
		Load("Tutorial");
		trackerController point = Game.Find<trackerController>("trackpoint1");
		// This builds a trigger box tagged ExcludeTracker, scaled to 40 units on each axis, over
		// the tracker point.
		GameObject zone = new GameObject("exclude") { tag = "ExcludeTracker" };
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.transform.position = point.transform.position;
		zone.transform.localScale = new Vector3(40, 40, 40);
		Game.Run(0.1f);
		Assert.False(point.TrackerAvailable);
		zone.transform.position = new Vector3(0, 0, 900);
		Game.Run(0.1f);
		Assert.True(point.TrackerAvailable);
	}

	[Fact]
	public void TargetsTakeHitPointsTimesDifficultyAndDieOnce()
	{
		Load("Invasion", 2);
		GlobalTargetManagerScript game = Manager();
		targetManager turret = Spawn(Enemies.Turret(), new Vector3(0, 8, 900)).GetComponent<targetManager>();
		// The count is taken before any frame runs. The new turret joins the manager's count only
		// after its first frame, which the +1 check below confirms.
		int targets = game.GetNumTargets();
		Game.Run(0.1f);
		Assert.Equal(targets + 1, game.GetNumTargets());
		// The turret is worth 200 points at difficulty 2 and 100 at difficulty 1 further down.
		Assert.Equal(200, turret.scorePoints);
		// A hit of 3 leaves the turret counted. Hits of 1 and 5 then remove it at once, before any
		// frame runs.
		turret.SendMessage("RegisterHit", 3);
		Assert.Equal(targets + 1, game.GetNumTargets());
		turret.SendMessage("RegisterHit", 1);
		turret.SendMessage("RegisterHit", 5);
		Assert.Equal(targets, game.GetNumTargets());
		Assert.Equal("200", Game.Find<exSpriteFont>("HUD_ScoreText").text);
		Assert.Contains(All<explosionFromPool>(), e => e.transform.position == turret.transform.position);
		// Later frames must not count the kill again: the target count and the score stay as they
		// were.
		Game.Run(0.3f);
		Assert.True(turret == null);
		Assert.Equal(targets, game.GetNumTargets());
		Assert.Equal("200", Game.Find<exSpriteFont>("HUD_ScoreText").text);

		Load("Invasion", 1);
		turret = GameObject.Find("Turret0").GetComponent<targetManager>();
		Assert.Equal(100, turret.scorePoints);
		// At difficulty 1 a single hit of 1 leaves the turret alive. InstantKill then removes it
		// whatever hits remain.
		turret.SendMessage("RegisterHit", 1);
		Game.Run(0.3f);
		Assert.False(turret == null);
		turret.InstantKill();
		Game.Run(0.3f);
		Assert.True(turret == null);
	}

	[Fact]
	public void TargetsDropABonusThreeTimesInTenAndSwapScreenParents()
	{
		Load("Tutorial");
		GameObject prefab = Game.Find<tutorial>("Tutorial").targetPrefab;
		bonusPoolManager bonuses = Game.Find<bonusPoolManager>("GlobalManager");
		int drops = 0;
		// A drop is counted when the pool's lastItem byte changes across a kill, so a drop that
		// repeats the previous item goes uncounted. The range 20 to 40 leaves room for that and
		// for chance, and Game.Reset seeds Random with 1.
		for (int i = 0; i < 100; i++)
		{
			targetManager killed = Spawn(prefab, new Vector3(0, 10, 900)).GetComponent<targetManager>();
			Game.Run(0.02f);
			byte before = (byte)Game.Field(bonuses, "lastItem");
			killed.InstantKill();
			Game.Run(0.22f);
			if ((byte)Game.Field(bonuses, "lastItem") != before) drops++;
		}
		Assert.InRange(drops, 20, 40);

		Transform target = Spawn(prefab, new Vector3(0, 10, 900)).transform;
		// Positions at z 900 and -300 must put the target under OffScreenTargets; z 60 and -90 put
		// it under OnScreenTargets.
		foreach (Vector3 at in new[] { new Vector3(0, 10, 900), new Vector3(0, 10, 60), new Vector3(300, 10, -300), new Vector3(0, 10, -90) })
		{
			target.position = at;
			Game.Run(0.1f);
			Assert.Equal(at.z == 900 || at.z == -300 ? "OffScreenTargets" : "OnScreenTargets", target.parent.name);
		}
		Assert.False(target.renderer.isVisible);
	}
}
