using UnityEngine;

/// <summary>
/// The wave levels (Downpour, Countdown, King of the hill): the level base, the three air-drop
/// managers whose packages fall and release pooled hunter ships, and each mode's level object
/// with js_timedTargetCreator. Blank art: renderers for visibility, colliders, the scripts' fields.
/// </summary>
public static partial class Levels
{
	/// <summary>Endless waves; the clouds show above quality 2.</summary>
	static void Downpour()
	{
		WaveLevel<downpour>("Downpour").m_CloudObject = Art("Clouds", null);
	}

	/// <summary>Waves under a 3:00 countdown, then the smart bomb; grid and arena art by quality.</summary>
	static void Countdown()
	{
		countdown level = WaveLevel<countdown>("Countdown");
		level.smartBomb = SmartBomb();
		level.gridEffects = new[] { Art("GridEffect1", level.transform), Art("GridEffect2", level.transform) };
		level.arenaModel = Art("Arena", level.transform);
		level.flatMaterial = new Material("Flat");
	}

	/// <summary>Score counts inside the zone on the hill, where the ship starts; its lights by quality.</summary>
	static void KingOfTheHill()
	{
		kingofthehill level = WaveLevel<kingofthehill>("KingOfTheHill");
		level.hillBack1 = Art("HillLight1", level.transform).transform;
		level.hillBack2 = Art("HillLight2", level.transform).transform;
		Box(Obj("ScoreZone", Vector3.zero, null, "ScoreZone"), new Vector3(120, 200, 120), true);
		GameObject.Find("hoverShip").GetComponent<playerMainScript>().levelManager = level;
	}

	/// <summary>The base, the air-drop managers (awake before the level object, which asks them for
	/// their enemy pools), then the level object with its script and the wave creator.</summary>
	static T WaveLevel<T>(string name) where T : MonoBehaviour
	{
		Base();
		AirdropManagers();
		GameObject level = Obj(name);
		T script = Add<T>(level);
		Add<js_timedTargetCreator>(level);
		return script;
	}

	/// <summary>The three managers js_timedTargetCreator looks up: plain gunships, missile hunters
	/// and burst-firing gunships, each with its package ring and enemy pool.</summary>
	public static void AirdropManagers()
	{
		AirdropManager("GunshipManager", Hunter("GunshipHunter", 2, 100, h => { h.p_bulletFireRate = 6; h.p_missileFireRate = 0; }), 10);
		AirdropManager("Manager_MissileHunter", Hunter("MissileHunter", 5, 250, h =>
		{
			h.p_bulletFireRate = 0;
			h.p_missileFireRate = 6;
			h.p_burstMissileMode = true;
			h.p_burstMissileAmount = 2;
			h.p_burstMissileRange = 20;
			h.p_burstMissileDelay = 0.3f;
		}), 5);
		AirdropManager("Manager_LargeBurstGunshipHunter", Hunter("BurstGunshipHunter", 8, 400, h =>
		{
			h.p_bulletFireRate = 4;
			h.p_missileFireRate = 0;
			h.p_burstMode = true;
			h.p_burstAmount = 5;
			h.p_burstRange = 5;
			h.p_burstDelay = 0.1f;
			h.p_keepSwitchingTarget = true;
		}), 5);
	}

	/// <summary>A manager far below the level: packages are made and parked by its
	/// s_AirdropPackageManager, enemies by the s_EnemyPoolManager beside it.</summary>
	public static s_AirdropPackageManager AirdropManager(string name, GameObject enemy, int pool)
	{
		GameObject g = Obj(name, new Vector3(0, -3000, 0));
		Add<s_EnemyPoolManager>(g, p => { p.prefabToPool = enemy; p.objectBaseName = enemy.name; p.totalPool = pool; });
		return Add<s_AirdropPackageManager>(g, m => m.prefabToPool = AirdropPackage());
	}

	/// <summary>The package: falls as a trigger until it meets the ground, then releases an enemy.</summary>
	public static GameObject AirdropPackage()
	{
		return Prefab("airDrop", g =>
		{
			g.transform.localScale = new Vector3(6, 6, 6);
			Add<MeshRenderer>(g);
			Box(g, Vector3.one, true);
			Add<s_AirdropPackage>(g);
		});
	}

	/// <summary>A pooled hunter ship: takes off, chases the ship's trackers and fires; when killed
	/// its targetManager hands it back to the pool (not counted for a win).</summary>
	public static GameObject Hunter(string name, int hitPoints, int score, System.Action<js_Enemy_Hunter> weapons)
	{
		return Prefab(name, g =>
		{
			g.tag = "EnemyTarget";
			g.transform.localScale = new Vector3(8, 4, 8);
			Add<MeshRenderer>(g);
			Box(g, Vector3.one);
			Add<Rigidbody>(g, r => { r.useGravity = false; r.drag = 0.5f; });
			Add<targetManager>(g, t =>
			{
				t.hitPoints = hitPoints;
				t.scorePoints = score;
				t.isPooledObject = t.hasBehaviourToStop = t.canDropBonus = t.showScorePoints = true;
				t.winTarget = false;
			});
			Add<hoverOverTerrain>(g, h => h.shadowPrefab = BlankArt("shadow"));
			Add<show_Moving_OnRadar>(g, r => r.spritePrefab = BlipPrefab());
			Add<js_Enemy_Hunter>(g, h =>
			{
				h.p_engineToAnimate = Engines(g);
				h.m_chaseTurnAmount = 2;
				h.m_attackTurnAmount = 3;
				h.p_speed = 20;
				h.p_distance = 25;
				weapons(h);
			});
		});
	}

	/// <summary>The smart bomb: a growing trigger sphere that kills the targets it touches.</summary>
	public static Transform SmartBomb()
	{
		return Prefab("SmartBomb", g =>
		{
			Add<MeshRenderer>(g);
			Add<AudioSource>(g);
			Add<SphereCollider>(g, c => c.isTrigger = true);
			Add<smartBombScript>(g);
			return g.transform;
		});
	}

	/// <summary>Blank art in the scene: an object with a renderer.</summary>
	static GameObject Art(string name, Transform parent)
	{
		GameObject o = Obj(name, parent);
		Add<MeshRenderer>(o);
		return o;
	}
}
