/*
 * Checks the pooled objects kept on GlobalManager by firing or placing them and asserting on hits,
 * timers and where each object is parked once it expires. Parking spots differ per pool, for
 * example -9990 for bullets, -9960 for missiles and -9980 for debris. SeedFor fixes
 * UnityEngine.Random before a roll, so the bonus kind or a drop is known in advance. Tagged
 * supplies far-off colliders that tests feed straight into OnTriggerEnter. Levels load through the
 * Playing helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Playing;

/// <summary>The pools and effects: bullets, missiles, explosions, bonus pickups, score labels,
/// damage debris and small cubes.</summary>
public class PoolTests
{
	static T Pool<T>() where T : Component { return Game.Find<T>("GlobalManager"); }
	static object F(object o, string field) { return Game.Field(o, field); }
	static bool Live(bulletFromPool b) { return !(bool)F(b, "bulletHitOrExpired"); }

	/// <summary>An object with a collider and the tag, out of everyone's way.</summary>
	static Collider Tagged(string tag)
	{
		Collider c = null;
		// Placed at (3000, 500, 3000), far from the play area; the object's name and tag are both
		// the given tag.
		World.Build(() => c = Levels.Box(Levels.Obj(tag, new Vector3(3000, 500, 3000), null, tag), Vector3.one));
		return c;
	}

	/// <summary>Seeds Random so that its next Range(min, max) gives the value.</summary>
	static void SeedFor(int min, int max, Func<int, bool> wanted)
	{
		// Tries seeds 0, 1, 2 and so on until the predicate holds, then re-seeds with that seed,
		// so the game's next draws repeat the same values. The predicate may draw more values
		// itself, which fixes later rolls too.
		for (int s = 0; ; s++)
		{
			UnityEngine.Random.seed = s;
			if (!wanted(UnityEngine.Random.Range(min, max))) continue;
			UnityEngine.Random.seed = s;
			return;
		}
	}

	[Fact]
	public void EnemyBulletHitsTheUnshieldedShipWithDebris()
	{
		playerMainScript ship = Bare();
		Frames(1);
		bulletFromPool b = Pool<bulletPoolManager>().GetPoolObjectTransform();
		b.myTransform.position = ship.transform.position + new Vector3(40, 0, 60);
		// The shot comes from 40 to the side and 60 ahead of the ship. Its 2-point hit brings the
		// bar from 150 to 130, and the true flag goes with debris showing.
		b.FireBulletAtPlayer(2, true);
		Game.Run(0.5f);
		Assert.False(Live(b) || b.renderer.enabled);
		Assert.Equal(130, HealthBar());
		// The first damage object's p1 cube should now be shown within 10 units of the ship.
		Transform cube = (Transform)F(((damageFromPool[])F(Pool<damagePoolManager>(), "damageScript"))[0], "p1");
		Assert.True(cube.renderer.enabled);
		Assert.InRange(Vector3.Distance(cube.position, ship.transform.position), 0, 10);
	}

	[Fact]
	public void BulletHitRulesByTagAndExpiry()
	{
		playerMainScript ship = Bare();
		// Endless mode, so destroying the target below cannot end the level.
		Manager().SetEndlessMode(true);
		Frames(1);
		bulletFromPool b = Pool<bulletPoolManager>().GetPoolObjectTransform();
		b.myTransform.position = new Vector3(2000, 41, 2000);
		b.FireBulletAtPlayer(2, false);
		Assert.Equal("enemyShot", b.renderer.material.name);
		// Of the tags tried, an enemy shot passes through these and stays live; only Shield and
		// Ground end it.
		foreach (string tag in new[] { "Bullet", "playerProximity", "playerTracker", "EnemyTarget", "Projectile" })
		{
			b.OnTriggerEnter(Tagged(tag));
			Assert.True(Live(b), tag);
		}
		b.OnTriggerEnter(Tagged("Shield"));
		Assert.False(Live(b));
		b.FireBulletAtPlayer(2, false);
		b.OnTriggerEnter(Tagged("Ground"));
		Assert.False(Live(b));

		// Reused as a power-2 player shot, it gets material shot2 and 1.75 times the scale of an
		// unused bullet. The ship's collider does not stop it, but the Projectile-tagged target
		// does, and with 2 hit points that target is destroyed within 0.3 s.
		b.FireBulletAtEnemy(2);
		Assert.Equal("shot2", b.renderer.material.name);
		Assert.Equal(1.75f, b.transform.localScale.x / GameObject.Find("Bullet1").transform.localScale.x, 3);
		b.OnTriggerEnter(ship.collider);
		Assert.True(Live(b));
		targetManager target = Target(new Vector3(3000, 0, 0), 2, t => t.gameObject.tag = "Projectile");
		Frames(1);
		b.OnTriggerEnter(target.collider);
		Assert.False(Live(b));
		Game.Run(0.3f);
		Assert.True(target == null);

		// Each shot lives 1.5 s; firing again restarts the timer.
		b.FireBulletAtEnemy(1);
		// Refiring at 1 s restarts the 1.5 s life, so at 2 s the shot is still live. By 2.6 s it
		// is parked with its renderer and collider off.
		Game.Run(1);
		b.FireBulletAtEnemy(1);
		Game.Run(1);
		Assert.True(Live(b) && b.renderer.enabled);
		Game.Run(0.6f);
		Assert.False(Live(b) || b.renderer.enabled || b.collider.enabled);
		Assert.Equal(new Vector3(-9990, -9990, -9990), b.transform.position);
	}

	[Fact]
	public void MissileClimbsHomesAndHitsTheShip()
	{
		Bare();
		Frames(1);
		Transform m = Pool<missilePoolManager>().GetPoolObjectTransform();
		// Launched from the ground 150 ahead, the missile climbs straight up to 45 within 0.3 s.
		// It then homes on the ship, and the hit costs 2 points before it is parked.
		m.position = new Vector3(0, 0, 150);
		m.SendMessage("FireAtPlayer");
		Game.Run(0.3f);
		Assert.Equal(new Vector3(0, 45, 150).ToString(), m.position.ToString());
		Game.Run(3);
		Assert.Equal(130, HealthBar());
		Assert.False(m.renderer.enabled || m.collider.enabled);
		Assert.Equal(new Vector3(-9960, -9960, -9960), m.position);
		Assert.Equal(0, (int)F(Pool<explosionPoolManager>(), "lastItem"));
	}

	[Fact]
	public void MissilePassesThroughWhileClimbingAndExpiresOnce()
	{
		Bare();
		Frames(1);
		Transform m = Pool<missilePoolManager>().GetPoolObjectTransform();
		missileFromPool missile = m.GetComponent<missileFromPool>();
		m.position = new Vector3(0, 0, 1500);
		m.SendMessage("FireAtPlayer");
		// While climbing, with launchMode true, targets, bullets and the ground do not stop it.
		// Once launchMode is off, the ground does.
		foreach (string tag in new[] { "EnemyTarget", "Bullet", "Ground" }) missile.OnTriggerEnter(Tagged(tag));
		Assert.True(m.renderer.enabled);
		Game.Run(0.6f);
		Assert.False((bool)F(missile, "launchMode"));
		missile.OnTriggerEnter(Tagged("Ground"));
		Assert.False(m.renderer.enabled);

		// A reused missile is not expired by its earlier life's timer; it expires 4 s after firing,
		// with an explosion.
		m.position = new Vector3(0, 0, 1500);
		// Re-fired 3 s after an earlier launch, it is still flying at 5 s and has exploded by 7.1
		// s, 4.1 s after the re-fire. At 1500 ahead it never reached the ship, so health stays
		// 150. Three launches give three sounds.
		m.SendMessage("FireAtPlayer");
		Game.Run(3);
		m.position = new Vector3(0, 0, 1500);
		m.SendMessage("FireAtPlayer");
		Game.Run(2);
		Assert.True(m.renderer.enabled);
		Game.Run(2.1f);
		Assert.False(m.renderer.enabled);
		Assert.Equal(new Vector3(-9960, -9960, -9960), m.position);
		Assert.Equal(150, HealthBar());
		Assert.Equal(0, (int)F(Pool<explosionPoolManager>(), "lastItem"));
		Assert.Equal(3, m.audio.timesPlayed);
	}

	static explosionFromPool[] Explosions() { return (explosionFromPool[])F(Pool<explosionPoolManager>(), "explosionObj"); }
	/// <summary>
	/// Counts the child flares whose renderers are on.
	/// </summary>
	static int Shown(explosionFromPool e) { return e.transform.Cast<Transform>().Count(c => c.renderer.enabled); }

	[Fact]
	public void ExplosionFlaresShrinkAndExpire()
	{
		Bare();
		Frames(1);
		explosionFromPool e = Explosions()[0];
		// Size 1 gives volume 0.6. The first flare shrinks within 0.3 s, and by 3.1 s the
		// explosion is disabled and parked.
		Pool<explosionPoolManager>().CreateExplosion(1, new Vector3(0, 0, 100), Quaternion.identity, true);
		Assert.Equal(0.6f, e.audio.volume, 3);
		float size = e.transform.GetChild(0).localScale.x;
		Game.Run(0.3f);
		Assert.True(e.transform.GetChild(0).localScale.x < size && e.enabled);
		Game.Run(2.8f);
		Assert.False(e.enabled);
		Assert.Equal(new Vector3(-9970, -9970, -9970), e.transform.position);
	}

	[Fact]
	public void ExplosionElementsByQualitySizeAndSound()
	{
		// Quality 4 builds 17 flares per explosion and the other settings 8. Full size shows them
		// all, size 0.4 shows 4 and a frag shows 8; the last argument decides whether a sound
		// plays.
		foreach (int quality in new[] { 0, 1, 4 })
		{
			Bare(() => PlayerPrefs.SetInt("prefsQuality", quality));
			Frames(1);
			explosionPoolManager pool = Pool<explosionPoolManager>();
			explosionFromPool[] e = Explosions();
			Assert.Equal(quality == 4 ? 17 : 8, e[0].transform.childCount);
			pool.CreateExplosion(1, Vector3.zero, Quaternion.identity, true);
			pool.CreateExplosion(0.4f, Vector3.zero, Quaternion.identity, true);
			pool.CreateFragExplosion(1, Vector3.zero, Quaternion.identity, false);
			Assert.Equal(quality == 4 ? 17 : 8, Shown(e[0]));
			Assert.Equal(4, Shown(e[1]));
			Assert.Equal(8, Shown(e[2]));
			Assert.Equal(new[] { 1, 1, 0 }, e.Take(3).Select(x => x.audio.timesPlayed));
		}
	}

	[Fact]
	public void DroppedBonusFallsAndIsCollected()
	{
		playerMainScript ship = Play();
		targetManager target = Target(new Vector3(0, 41, 60), 1, t => { t.canDropBonus = true; t.delayExplosion = false; });
		Game.Run(0.1f);
		// Seeds so the drop roll Range(0, 10) is at most 2 and the kind roll Range(1, 100) is at
		// most 60, the multiplier bonus.
		SeedFor(0, 10, n => n <= 2 && UnityEngine.Random.Range(1, 100) <= 60);
		target.InstantKill();
		Transform bonus = GameObject.Find("bonusPickup0").transform;
		Assert.True(bonus.collider.enabled);
		Game.Run(0.7f);
		// After 0.7 s the pickup has settled at y 10 over the kill point.
		Assert.Equal(new Vector3(0, 10, 60).ToString(), bonus.position.ToString());
		Input.SetKey("up", true);
		// Flying up for 1.8 s collects it: the kill left x2 and the pickup adds ten, giving x12.
		// Its label shows the bonus text for 1.5 s before the pickup is parked at -9999.
		Game.Run(1.8f);
		Input.SetKey("up", false);
		Assert.Equal("x12", Hud("HUD_BonusText"));
		exSpriteFont label = bonus.GetComponentInChildren(typeof(exSpriteFont)) as exSpriteFont;
		Assert.Equal(LanguageManager.GetText("HUD_bonus"), label.text);
		Game.Run(1.5f);
		Assert.Equal(new Vector3(-9999, -9999, -9999), bonus.position);
		Assert.False(label.enabled || bonus.collider.enabled);
	}

	[Fact]
	public void BonusKindsByRollAndExpiry()
	{
		playerMainScript ship = Bare();
		Frames(1);
		GlobalTargetManagerScript gm = Manager();
		// A hit of 8 first, so the repairs have something to restore.
		gm.StartCoroutine(gm.PlayerHit(8));
		string[] texts = { "HUD_bonus", "HUD_repair", "HUD_repair", "HUD_weapon", "HUD_weapon", "HUD_shield" };
		// Rolls on each boundary: up to 60 gives the multiplier, 61 to 80 repair, 81 to 90 weapon,
		// and 91 the shield.
		int[] rolls = { 60, 61, 80, 81, 90, 91 };
		for (int i = 0; i < rolls.Length; i++)
		{
			bonusFromPool b = Pool<bonusPoolManager>().GetPoolObjectTransform().GetComponent<bonusFromPool>();
			SeedFor(1, 100, n => n == rolls[i]);
			b.transform.position = new Vector3(3000, 0, 3000);
			b.SendMessage("ResetBonus");
			Assert.True(b.collider.enabled);
			b.SendMessage("OnTriggerEnter", ship.collider);
			Assert.Equal(LanguageManager.GetText(texts[i]), ((exSpriteFont)b.GetComponentInChildren(typeof(exSpriteFont))).text);
		}
		// One multiplier gives x11, two repairs refill from 70 to 150, two weapon pickups raise
		// strength from 1 to 3, and the shield is up.
		Frames(1);
		Assert.Equal("x11", Hud("HUD_BonusText"));
		Assert.Equal(150, HealthBar());
		Assert.Equal(3, (int)F(ship, "weaponStrength"));
		Assert.True(ship.shieldCube.gameObject.active);

		// Not collected, a pickup expires after 10 s.
		bonusFromPool last = Pool<bonusPoolManager>().GetPoolObjectTransform().GetComponent<bonusFromPool>();
		last.transform.position = new Vector3(3000, 0, 3000);
		last.SendMessage("ResetBonus");
		Game.Run(9.9f);
		Assert.True(last.collider.enabled);
		Game.Run(0.2f);
		Assert.False(last.collider.enabled);
	}

	[Fact]
	public void KillShowsItsScoreLabel()
	{
		Play();
		// A ground-based kill puts its label at y 10. The label is hidden at 1.1 s, shown with the
		// score at 1.3 s, then hidden again and parked at (-1000, -1200, -1400).
		targetManager target = Target(new Vector3(50, 0, 300), 1, t => { t.showScorePoints = true; t.isGroundBased = true; });
		Game.Run(0.1f);
		target.InstantKill();
		Transform label = GameObject.Find("textLabel0").transform;
		exSpriteFont text = label.GetComponent<exSpriteFont>();
		Assert.Equal(new Vector3(50, 10, 300), label.position);
		Game.Run(1.1f);
		Assert.False(text.enabled);
		Game.Run(0.2f);
		Assert.True(text.enabled);
		Assert.Equal("20", text.text); // the points times the multiplier as raised by this kill
		Game.Run(1);
		Assert.False(text.enabled);
		Assert.Equal(new Vector3(-1000, -1200, -1400), label.position);
	}

	static void RoundRobin<T>(int size, Func<T> next)
	{
		// Draws size + 1 objects: the first size must all differ and the last must equal the
		// first, so the pool cycles in order.
		List<T> got = Enumerable.Range(0, size + 1).Select(i => next()).ToList();
		Assert.Equal(size, got.Take(size).Distinct().Count());
		Assert.Equal(got[0], got[size]);
	}

	[Fact]
	public void PoolsHandOutRoundRobinAndDebrisUsesTwoCubesEach()
	{
		Bare();
		Frames(1);
		RoundRobin(30, Pool<bulletPoolManager>().GetPoolObjectTransform);
		RoundRobin(10, Pool<missilePoolManager>().GetPoolObjectTransform);
		RoundRobin(10, Pool<bonusPoolManager>().GetPoolObjectTransform);
		RoundRobin(10, Pool<explosionPoolManager>().GetPoolObject);
		RoundRobin(20, Pool<smallCubePoolManager>().GetPooledObjectTransform);
		// Ten debris objects make one full cycle. Each uses two cubes, p1 and p3, and all 20 must
		// be different.
		damageFromPool[] debris = Enumerable.Range(0, 10).Select(i => Pool<damagePoolManager>().GetDamageObject()).ToArray();
		RoundRobin(10, Pool<damagePoolManager>().GetDamageObject);
		Assert.Equal(20, debris.SelectMany(d => new[] { F(d, "p1"), F(d, "p3") }).Distinct().Count());

		ingameLabelPoolManager labels = Pool<ingameLabelPoolManager>();
		// Eleven labels go into ten slots. The eleventh, the only call passing true, reuses slot 0
		// and lands 10 above its point, while slot 1 keeps its own place.
		for (int i = 0; i <= 10; i++) labels.ShowScore(new Vector3(i, 0, 0), i, i == 10);
		Assert.Equal(new Vector3(10, 10, 0), labels.transformPool[0].position);
		Assert.Equal(new Vector3(1, 0, 0), labels.transformPool[1].position);

		damageFromPool d0 = debris[0];
		Transform cube = (Transform)F(d0, "p1");
		// The debris cube grows to between 8 and 9 by 0.5 s and is hidden and parked by 1.1 s.
		d0.CreateDamage(new Vector3(5, 5, 5), Quaternion.identity);
		Assert.True(cube.renderer.enabled);
		Game.Run(0.5f);
		Assert.InRange(cube.localScale.x, 8, 9);
		Game.Run(0.6f);
		Assert.False(cube.renderer.enabled);
		Assert.Equal(new Vector3(-9980, -9980, -9980), cube.position);
	}
}
