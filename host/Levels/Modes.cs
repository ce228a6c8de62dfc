using UnityEngine;

/// <summary>The Invasion, Gauntlet and Tutorial levels: the level base plus each mode's object.</summary>
public static partial class Levels
{
	/// <summary>The level object lays targets out at random, away from the base around the origin.</summary>
	static void Invasion()
	{
		Base();
		GameObject level = Obj("Invasion");
		Add<invasion>(level);
		Add<randomTargetCreator>(level, c =>
		{
			c.turretPrefab = Enemies.Turret();
			c.tractorPrefab = Enemies.TractorBeam();
			c.airDrop = Enemies.AirDropCaller();
			c.gunship = Enemies.Gunship();
			c.missileShip = Enemies.MissileShip();
			c.seedShip = Enemies.SeedShip();
			c.escortShip = Enemies.Escort();
			c.turretNum = 12;
			c.tractorNum = 6;
			c.airDropNum = 4;
			c.gunshipNum = 6;
			c.missileNum = 3;
			c.seedshipNum = 2;
			c.leftExclusion = c.bottomExclusion = -150;
			c.rightExclusion = c.topExclusion = 150;
			c.pushRight = true;
		});
	}

	/// <summary>The ship starts at the west end of the corridor; the level object is the finish trigger at the east end.</summary>
	static void Gauntlet()
	{
		Base();
		Transform ship = GameObject.Find("hoverShip").transform;
		ship.position = new Vector3(-1300, ship.position.y, 0);
		GameObject finish = Obj("Gauntlet", new Vector3(1300, 0, 0));
		Box(finish, new Vector3(20, 400, 300), true);
		Add<gauntlet>(finish, g =>
		{
			g.airdrop = Enemies.Gunship().transform;
			g.turret = Enemies.Turret().transform;
			g.tractorbeam = Enemies.TractorBeam().transform;
		});
	}

	static void Tutorial()
	{
		Base();
		Add<tutorial>(Obj("Tutorial"), t =>
		{
			t.instructionSprite = Add<exSpriteFont>(Obj("TutorialText"));
			t.latinFont = Prefab("TutorialLatinFont", g => Add<exBitmapFont>(g));
			t.chineseFont = Prefab("TutorialChineseFont", g => Add<exBitmapFont>(g));
			t.targetPrefab = Enemies.TutorialTarget();
			t.missilePrefab = Enemies.DropIn();
		});
	}
}
