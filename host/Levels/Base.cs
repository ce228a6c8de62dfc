/*
 * Base() lays out, in a fixed order, the objects each mode level starts with, creating them
 * through Obj and Add, whose init callback fills a component's fields right after it is added.
 * Pools and HUD fields take their templates from the builders below, which go through Prefab and
 * so make objects kept out of the scene. Ship() builds the player and its separate tracker roots,
 * and BlipPrefab, ExplosionPool and the other public builders are reused by other levels.
 */
using UnityEngine;

/// <summary>
/// The level base every game mode shares: the GlobalManager with the game state and the pools,
/// the ship with its trackers, the cameras and HUD, the walls, the ground, the input controllers
/// and the blackout mask. A mode builds its level object before or after calling Base(); the
/// project's script execution order wakes the mode (its bounds) before the HUD that sizes the
/// radar from them, and the HUD before the game state that looks the HUD up.
/// </summary>
public static partial class Levels
{
	/// <summary>Layer of the ground: the scripts' ground rays use the mask 512 (bit 9).</summary>
	public const int GroundLayer = 9;

	/// <summary>
	/// Each mode builder (Invasion, Gauntlet, Tutorial and WaveLevel) calls this first and may then
	/// find the ship by the name hoverShip, so that name must stay.
	/// </summary>
	public static void Base()
	{
		// Every level, the menu included, builds its own globalSettings object before anything
		// else.
		Settings();

		// One object carries the target manager and every pool; a pool that takes two quality
		// prefabs gets a single template for both, since the chained assignment calls its builder
		// once.
		GameObject manager = Obj("GlobalManager");
		Add<GlobalTargetManagerScript>(manager);
		Add<bulletPoolManager>(manager, p => { p.bulletCache = 30; p.highQualPrefab = p.lowQualPrefab = BulletPrefab(); });
		Add<missilePoolManager>(manager, p => { p.totalPool = 10; p.highQualPrefab = p.lowQualPrefab = MissilePrefab(); });
		ExplosionPool(manager);
		Add<bonusPoolManager>(manager, p => p.prefabToPool = BonusPrefab());
		Add<damagePoolManager>(manager, p => { p.totalPool = 10; p.prefabToPool = Prefab("damage", g => Add<damageFromPool>(g)).gameObject; });
		Add<smallCubePoolManager>(manager, p => { p.totalPool = 20; p.highQualPrefab = p.lowQualPrefab = BlankArt("smallCube").gameObject; });
		Add<ingameLabelPoolManager>(manager, p => p.prefabToPool = Prefab("scoreLabel", g => { Add<exSpriteFont>(g); Add<Animation>(g); Add<scorePointSprite>(g); }));

		Ship();
		Obj("OnScreenTargets");
		Obj("OffScreenTargets");

		// Placed 170 up and 68 back from the origin; the Camera and AudioListener are added inside
		// myCamera's init, so they join it on the same object.
		Add<myCamera>(Obj("MainCamera", new Vector3(0, 170, -68), null, "MainCamera"), c => { Add<Camera>(c.gameObject); Add<AudioListener>(c.gameObject); });
		// Kept 1000 below the playfield and orthographic; each HUD prefab is placed in screen
		// coordinates by exScreenPosition, for instance the score at (20, 40) and the pause text
		// at (640, 360).
		Add<UICameraSetupScript>(Obj("UICamera", new Vector3(0, -1000, 0), null, "UICamera"), u =>
		{
			Add<Camera>(u.gameObject, c => c.orthographic = true);
			u.scoreTextPrefab = HudText("scoreText", 20, 40);
			u.bonusTextPrefab = HudText("bonusText", 20, 80);
			u.timeSpritePrefab = HudText("clockText", 640, 40);
			u.pauseGameTextPrefab = HudText("pauseText", 640, 360);
			u.damageBarPrefab = HudBar("damageBar", 20, 20);
			u.bonusBarClipPrefab = HudBar("bonusBar", 20, 100);
			u.quitButtonPrefab = Prefab("quitButton", g => { Add<exSprite>(g, s => { s.width = 128; s.height = 64; }); Add<exScreenPosition>(g, p => p.y = 360); });
			u.radarBackgroundPrefab = BlankArt("radarBackground").gameObject;
		});

		Transform walls = Obj("Boundaries").transform;
		// Every wall is a solid 1 x 1 x 1 box at the Boundaries origin, since Obj zeroes the local
		// position and no other placement or scale is set here.
		foreach (string wall in new[] { "leftwall", "rightwall", "topwall", "bottomwall" }) Box(Obj(wall, walls), Vector3.one);
		// Centred at y -5 and 10 thick, so its top face is y 0; 4000 wide spans -2000 to 2000,
		// which holds Gauntlet's start at x -1300 and finish at 1300. Layer 9 is what ground rays
		// with mask 512 hit.
		Box(Obj("Ground", new Vector3(0, -5, 0), null, "Ground", GroundLayer), new Vector3(4000, 10, 4000));

		Add<inputPlatformHandler>(Obj("inputControllers"), h =>
		{
			h.leftstick = Pad("leftStick", h.transform);
			h.rightstick = Pad("rightStick", h.transform);
			Add<inputDesktop>(h.gameObject);
			Add<inputTouchJoypad>(h.gameObject, t => { t.leftPad = Pad("leftPad", h.transform); t.rightPad = Pad("rightPad", h.transform); });
			Add<inputXperia>(h.gameObject);
			Add<inputControllerPad>(h.gameObject);
			Add<inputZeemote>(h.gameObject);
			Add<inputGamestick>(h.gameObject);
		});
		Add<blackoutMask>(Obj("blackoutMask", new Vector3(0, 20, -25)));
	}

	/// <summary>The hover ship (tag Player) with its shield, engines, shadow and radar blip, and the
	/// tracker objects that follow it.</summary>
	static void Ship()
	{
		GameObject ship = Obj("hoverShip", new Vector3(0, 41, 0), null, "Player");
		Add<MeshRenderer>(ship);
		Add<Rigidbody>(ship, r => { r.useGravity = false; r.drag = 2; });
		Box(ship, new Vector3(6, 3, 8));
		Add<AudioSource>(ship);
		Add<playerMainScript>(ship, p =>
		{
			// The shield is a child tagged Shield with its own solid 14 x 14 x 14 box, animation
			// and sound; the grow clip carries the name anim_PlayerShield and the movement clip is
			// left empty.
			p.shieldCube = Obj("shield", ship.transform, "Shield").transform;
			Box(p.shieldCube.gameObject, new Vector3(14, 14, 14));
			Add<MeshRenderer>(p.shieldCube.gameObject);
			Add<Animation>(p.shieldCube.gameObject);
			Add<AudioSource>(p.shieldCube.gameObject);
			p.shieldGrowAnim = new AnimationClip { name = "anim_PlayerShield" };
			p.shieldMovementAnim = new AnimationClip();
			// Obj sets the world position after parenting, so with the ship at (0, 41, 0) each
			// engine sits 3 to the side and 4 behind it.
			p.leftEngine = Add<TrailRenderer>(Obj("leftEngine", new Vector3(-3, 41, -4), ship.transform)).transform;
			p.rightEngine = Add<TrailRenderer>(Obj("rightEngine", new Vector3(3, 41, -4), ship.transform)).transform;
			p.shadowPrefab = BlankArt("shadow");
		});
		Add<show_Moving_OnRadar>(ship, r => r.spritePrefab = BlipPrefab());

		// Both tracker roots are made at the ship's starting position but are not its children, so
		// moving the ship transform does not move them.
		Transform tracker = Obj("Tracker", ship.transform.position).transform;
		Add<SphereCollider>(Obj("playerTrackingSphere", tracker, "playerProximity"), c => { c.radius = 100; c.isTrigger = true; });
		Add<SphereCollider>(Obj("playerTracker", tracker, "playerTracker"), c => { c.radius = 300; c.isTrigger = true; });
		Transform chase = Obj("TrackerForChase", ship.transform.position).transform;
		for (int i = 0; i < 8; i++)
		{
			// Eight points 45 degrees apart on a circle of radius 80: i = 0 gives (0, 0, 80) and i
			// = 2 gives (80, 0, 0); they are named trackpoint1 to trackpoint8.
			float a = i * Mathf.PI / 4;
			GameObject point = Obj("trackpoint" + (i + 1), chase.position + new Vector3(Mathf.Sin(a), 0, Mathf.Cos(a)) * 80, chase);
			Add<trackerController>(point);
			Add<SphereCollider>(point, c => { c.radius = 5; c.isTrigger = true; });
		}
	}

	// ---- prefabs, shared with the levels that use them ----

	/// <summary>A radar blip for show_Moving_OnRadar / show_Static_OnRadar.</summary>
	public static GameObject BlipPrefab() { return Prefab("radarBlip", g => Add<exSprite>(g)).gameObject; }

	public static GameObject BulletPrefab()
	{
		return Prefab("bullet", g =>
		{
			g.tag = "Bullet";
			Add<MeshRenderer>(g);
			Box(g, new Vector3(2, 2, 4), true);
			Add<Rigidbody>(g, r => { r.useGravity = false; r.mass = 0.25f; });
			Add<AudioSource>(g);
			Add<bulletFromPool>(g, b => { b.shotMaterial = new[] { new Material("shot1"), new Material("shot2"), new Material("shot3") }; b.enemyMaterial = new Material("enemyShot"); });
		});
	}

	/// <summary>
	/// A pooled targetManager with 1 hit point and explosion size 0.4; the trail renderer sits on a
	/// child object.
	/// </summary>
	public static GameObject MissilePrefab()
	{
		return Prefab("missile", g =>
		{
			g.tag = "Projectile";
			Add<MeshRenderer>(g);
			Box(g, new Vector3(2, 2, 6), true);
			Add<AudioSource>(g);
			Add<missileFromPool>(g);
			Add<targetManager>(g, t => { t.hitPoints = 1; t.isPooledObject = true; t.delayExplosion = false; t.explodeSize = 0.4f; });
			Add<TrailRenderer>(Obj("trail", g.transform));
		});
	}

	/// <summary>An explosion pool on the object, with its flare, fragment and shockwave prefabs.</summary>
	public static explosionPoolManager ExplosionPool(GameObject g)
	{
		return Add<explosionPoolManager>(g, p => p.prefabToPool = Prefab("explosion", e =>
		{
			Add<Light>(e);
			Add<AudioSource>(e);
			Add<explosionFromPool>(e, x =>
			{
				x.flarePrefab = Prefab("flare", f => { f.transform.localScale = new Vector3(8, 8, 8); Add<MeshRenderer>(f); }).transform;
				x.fragmentPrefab = BlankArt("fragment");
				x.shockwavePrefab = BlankArt("shockwave");
			});
		}));
	}

	public static GameObject BonusPrefab()
	{
		return Prefab("bonus", g =>
		{
			Box(g, new Vector3(10, 80, 10), true).enabled = false; // tall: the ship hovers 30 above a landed pickup
			Add<AudioSource>(g);
			Add<Light>(g);
			Add<bonusFromPool>(g, b =>
			{
				b.scoreMaterial = new Material("score");
				b.healthMaterial = new Material("health");
				b.weaponPowerMaterial = new Material("weapon");
				b.shieldMaterial = new Material("shield");
				b.fontLatin = Prefab("fontLatin", f => Add<exBitmapFont>(f));
				b.fontChinese = Prefab("fontChinese", f => Add<exBitmapFont>(f));
				b.myCubeTrans = Obj("cube", g.transform).transform;
				Add<MeshRenderer>(b.myCubeTrans.gameObject, r => r.enabled = false);
				Add<Animation>(b.myCubeTrans.gameObject);
				GameObject label = Obj("label", g.transform);
				Add<exSpriteFont>(label, l => l.enabled = false);
				Add<Animation>(label);
			});
		});
	}

	/// <summary>
	/// Builds a HUD text prefab that exScreenPosition places at screen point (x, y).
	/// </summary>
	static GameObject HudText(string name, float x, float y)
	{
		return Prefab(name, g =>
		{
			Add<exSpriteFont>(g);
			Add<exScreenPosition>(g, p => { p.x = x; p.y = y; });
			Add<MeshRenderer>(g);
			Add<Animation>(g);
		});
	}

	/// <summary>
	/// The sprite sits on a child named bar while the 150 x 12 clipping rectangle is on the root,
	/// and the clipping is what the prefab returns.
	/// </summary>
	static exClipping HudBar(string name, float x, float y)
	{
		return Prefab(name, g =>
		{
			Add<exSprite>(Obj("bar", g.transform));
			Add<exScreenPosition>(g, p => { p.x = x; p.y = y; });
			return Add<exClipping>(g, c => { c.width = 150; c.height = 12; });
		});
	}

	/// <summary>
	/// Unlike the builders above, this makes a scene object, not a prefab.
	/// </summary>
	static GameObject Pad(string name, Transform parent)
	{
		GameObject g = Obj(name, parent);
		Add<exSprite>(g);
		Add<exScreenPosition>(g);
		return g;
	}
}
