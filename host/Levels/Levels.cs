using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The engine's part of building levels: a builder for every level name the scripts load, and
/// the pieces every level shares. Art is a blank placeholder; only names, tags, layers,
/// components and the field values the scripts need are set.
/// </summary>
public static partial class Levels
{
	/// <summary>The first level: the settings and the orientation check, which loads the menu.</summary>
	public const string First = "Start";
	/// <summary>The settings object's GameStick build flag (the host's --gamestick).</summary>
	public static bool GameStick;

	public static void Register()
	{
		// The project's script execution order: a mode's bounds exist before the HUD sizes the
		// radar from them, and the HUD before the game state looks it up.
		World.executionOrder = new[] { typeof(globalSettings), typeof(invasion), typeof(downpour), typeof(gauntlet),
			typeof(countdown), typeof(kingofthehill), typeof(tutorial), typeof(UICameraSetupScript), typeof(GlobalTargetManagerScript) };
		World.RegisterLevel(First, Start);
		World.RegisterLevel("MainMenuScene", MainMenuScene);
		World.RegisterLevel("Invasion", Invasion);
		World.RegisterLevel("Downpour", Downpour);
		World.RegisterLevel("Gauntlet", Gauntlet);
		World.RegisterLevel("Countdown", Countdown);
		World.RegisterLevel("KingOfTheHill", KingOfTheHill);
		World.RegisterLevel("Tutorial", Tutorial);
	}

	static void Start()
	{
		Settings();
		Add<orientationCheck>(Obj("orientationCheck"));
	}

	/// <summary>The settings object every level holds (the script keeps the first one).</summary>
	public static globalSettings Settings()
	{
		return Add<globalSettings>(Obj("globalSettings"), s =>
		{
			s.refAtlas = Prefab("RefAtlas", g => Add<UIAtlas>(g));
			s.latinAtlas = Prefab("LatinAtlas", g => Add<UIAtlas>(g));
			s.chineseAtlas = Prefab("ChineseAtlas", g => Add<UIAtlas>(g));
			s.refFont = Prefab("RefFont", g => Add<UIFont>(g));
			s.latinFont = Prefab("LatinFont", g => Add<UIFont>(g));
			s.chineseFont = Prefab("ChineseFont", g => Add<UIFont>(g));
			s.BUILD_FLAG_GAMESTICK = GameStick;
		});
	}

	// ---- building blocks ----

	public static GameObject Obj(string name, Transform parent = null, string tag = null, int layer = 0)
	{
		GameObject g = new GameObject(name);
		if (tag != null) g.tag = tag;
		g.layer = layer;
		if (parent != null) { g.transform.parent = parent; g.transform.localPosition = Vector3.zero; }
		return g;
	}

	public static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = null, int layer = 0)
	{
		GameObject g = Obj(name, parent, tag, layer);
		g.transform.position = position;
		return g;
	}

	public static T Add<T>(GameObject g, Action<T> init = null) where T : Component
	{
		T c = g.AddComponent<T>();
		if (init != null) init(c);
		return c;
	}

	/// <summary>Builds a prefab: an object kept out of the scene, to be instantiated.</summary>
	public static T Prefab<T>(string name, Func<GameObject, T> make)
	{
		return World.Prefab(() => make(Obj(name)));
	}

	public static GameObject Prefab(string name, Action<GameObject> make)
	{
		return World.Prefab(() => { GameObject g = Obj(name); make(g); return g; });
	}

	/// <summary>Blank art: a prefab with only a renderer.</summary>
	public static Transform BlankArt(string name) { return Prefab(name, g => { Add<MeshRenderer>(g); return g.transform; }); }

	/// <summary>A ship's two engines, each with its animation and trail.</summary>
	public static Transform[] Engines(GameObject ship)
	{
		return new[] { "leftEngine", "rightEngine" }.Select(name =>
		{
			GameObject e = Obj(name, ship.transform);
			Add<Animation>(e);
			Add<TrailRenderer>(e);
			return e.transform;
		}).ToArray();
	}

	/// <summary>A box collider on the object, solid or a trigger.</summary>
	public static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
	{
		return Add<BoxCollider>(g, c => { c.size = size; c.isTrigger = trigger; });
	}
}
