using System.Linq;
using UnityEngine;
using static Levels;

/// <summary>
/// The enemies' prefabs the modes lay out: turrets, tractor beams, air-drop callers and the
/// drop-ins they call, gunships, missile ships, seed ships with their escort zones, escorts and
/// the tutorial's target. Blank art: a renderer for visibility, colliders, the scripts' fields.
/// Children keep their world scale when parented under a scaled target (as the engine does), so
/// their collider sizes are in world units.
/// </summary>
public static class Enemies
{
	/// <summary>A turret on a support, firing bullets at the ship while seen.</summary>
	public static GameObject Turret()
	{
		return Prefab("Turret", g =>
		{
			Target(g, 8, 2, 100, true);
			Add<enemyTurretController>(g);
			Obj("support", g.transform);
			Obj("turret", g.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
		});
	}

	/// <summary>A ground target whose beam child locks the ship that enters its trigger.</summary>
	public static GameObject TractorBeam()
	{
		return Prefab("TractorBeam", g =>
		{
			Target(g, 8, 2, 150, false);
			GameObject beam = Obj("beam", g.transform);
			Add<SphereCollider>(beam, c => { c.radius = 48; c.isTrigger = true; });
			Add<AudioSource>(beam);
			Add<LineRenderer>(beam);
			Add<enemyBehaviourTractorBeam>(beam);
		});
	}

	/// <summary>A ground target that marks a spot and calls drop-ins onto it while seen.</summary>
	public static GameObject AirDropCaller()
	{
		return Prefab("AirDropCaller", g =>
		{
			Target(g, 8, 3, 150, true);
			Add<LineRenderer>(Obj("line", g.transform));
			Add<enemyCallAirDrop>(g, c => { c.airDrop = DropIn(); c.targetPrefab = BlankArt("dropMarker").gameObject; });
		});
	}

	/// <summary>Falls onto the ground and fires a volley of pooled missiles at the ship.</summary>
	public static GameObject DropIn()
	{
		return Prefab("DropIn", g =>
		{
			g.tag = "EnemyTarget";
			g.transform.localScale = new Vector3(5, 5, 5);
			Box(g, Vector3.one, true);
			Add<MeshRenderer>(g);
			Add<enemyDropIn>(g);
		});
	}

	/// <summary>A gunship parked until the ship's tracker reaches it; then it hovers, chases and shoots.</summary>
	public static GameObject Gunship()
	{
		return Prefab("Gunship", g =>
		{
			Transform[] engines = Flyer(g, 2, 200);
			Add<enemyBehaviourTrackPlayer>(g, t => { t.speed = 30; t.leftEngine = engines[0]; t.rightEngine = engines[1]; });
		});
	}

	/// <summary>A grounded launcher firing missiles at the ship while seen.</summary>
	public static GameObject MissileShip()
	{
		return Prefab("MissileShip", g =>
		{
			Target(g, 8, 3, 250, true);
			Add<enemyBehaviourFireMisslesAtPlayer>(g);
		});
	}

	/// <summary>Cruises, lands, seeds a turret and climbs again; escorts keep to its two zones.</summary>
	public static GameObject SeedShip()
	{
		return Prefab("SeedShip", g =>
		{
			Target(g, 12, 5, 300, true, true);
			foreach (int side in new[] { -1, 1 })
			{
				GameObject zone = Obj(side < 0 ? "leftEscortZone" : "rightEscortZone", g.transform);
				zone.transform.localPosition = new Vector3(side * 3, 0, 0);
				Add<SphereCollider>(zone, c => { c.radius = 60; c.isTrigger = true; });
			}
			Add<enemyBehaviourSeedShip>(g, s =>
			{
				s.locationPrefab = BlankArt("seedLocation").gameObject;
				s.seedPrefab = Turret();
				s.shadowPrefab = Shadow();
				s.seedTime = 3;
				s.speed = 20;
				s.turningCircle = 1;
				s.distance = 10;
			});
		});
	}

	/// <summary>Follows a seed ship's escort zone and turns on the ship inside it.</summary>
	public static GameObject Escort()
	{
		return Prefab("Escort", g =>
		{
			Transform[] engines = Flyer(g, 2, 150);
			Add<enemyBehaviorEscort>(g, e => { e.speed = 30; e.leftEngine = engines[0]; e.rightEngine = engines[1]; });
		});
	}

	/// <summary>The tutorial's still target, counted for the win.</summary>
	public static GameObject TutorialTarget()
	{
		return Prefab("TutorialTarget", g => Target(g, 8, 2, 100, false));
	}

	// ---- shared parts ----

	/// <summary>Tag, solid box, renderer, kinematic body (the ground sweeps need one), targetManager
	/// and the radar blip: static for a ground target, moving for a flyer.</summary>
	static void Target(GameObject g, float size, int hitPoints, int score, bool behaviour, bool flying = false)
	{
		g.tag = "EnemyTarget";
		g.transform.localScale = new Vector3(size, size, size);
		Box(g, Vector3.one);
		Add<MeshRenderer>(g);
		Add<Rigidbody>(g, r => { r.useGravity = false; r.isKinematic = true; r.drag = 1; });
		Add<targetManager>(g, t =>
		{
			t.hitPoints = hitPoints;
			t.scorePoints = score;
			t.canDropBonus = true;
			t.showScorePoints = true;
			t.isGroundBased = true;
			t.hasBehaviourToStop = behaviour;
		});
		if (flying) Add<show_Moving_OnRadar>(g, r => r.spritePrefab = BlipPrefab());
		else Add<show_Static_OnRadar>(g, r => r.spritePrefab = BlipPrefab());
	}

	/// <summary>A flying target shooting at the ship, hovering over the terrain once the ship is near,
	/// with its two engines (animation and trail).</summary>
	static Transform[] Flyer(GameObject g, int hitPoints, int score)
	{
		Target(g, 6, hitPoints, score, true, true);
		g.GetComponent<targetManager>().isGroundBased = false;
		Add<hoverOverTerrain>(g, h => h.shadowPrefab = Shadow());
		Add<enemyBehaviourShootAtPlayer>(g);
		return Engines(g);
	}

	static Transform Shadow() { return BlankArt("shadow"); }
}
