/*
 * Fires pooled missiles at a fixed interval while the enemy is on screen. The first instance's
 * Start runs DoStaticInit, which caches the player, the missile pool and a difficulty scale in
 * statics; each instance then scales its own fireRate once. The visibility callbacks start and
 * stop the FireMissiles coroutine, and isFiring keeps it to one running loop.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class enemyBehaviourFireMisslesAtPlayer : MonoBehaviour
{
	public float fireRate;

	[NonSerialized]
	private static Transform player;

	[NonSerialized]
	private static missilePoolManager missileManager;

	[NonSerialized]
	private static bool haveDoneStaticInit;

	[NonSerialized]
	private static byte referenceCount;

	[NonSerialized]
	private static float fireRateScale;

	private Transform myTransform;

	private bool isFiring;

	public enemyBehaviourFireMisslesAtPlayer()
	{
		fireRate = 2f;
	}

	static enemyBehaviourFireMisslesAtPlayer()
	{
	}

	/// <summary>
	/// This runs on the first instance only and sets the shared difficulty scale that every
	/// instance applies to its fireRate in Start. Difficulty 0 doubles the interval, for example
	/// 2 s to 4 s. Difficulty 2 halves it, 2 s to 1 s.
	/// </summary>
	public void DoStaticInit()
	{
		player = GameObject.Find("hoverShip").transform;
		missileManager = (missilePoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(missilePoolManager));
		int difficultySelection = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).difficultySelection;
		// Values other than 0, 1 and 2 leave fireRateScale as it was.
		if (difficultySelection != 0)
		{
			switch (difficultySelection)
			{
			case 2:
				fireRateScale = 0.5f;
				break;
			case 1:
				fireRateScale = 1f;
				break;
			}
		}
		else
		{
			fireRateScale = 2f;
		}
		haveDoneStaticInit = true;
	}

	public void Start()
	{
		if (!haveDoneStaticInit)
		{
			DoStaticInit();
		}
		referenceCount++;
		// This runs once per instance; fireRate 2 at difficulty 2 becomes 1.
		fireRate *= fireRateScale;
		myTransform = transform;
	}

	public IEnumerator FireMissiles()
	{
		Transform poolMissile = null;
		while (isFiring)
		{
			// The wait comes before each shot, so the first missile leaves one full interval after
			// the enemy becomes visible.
			yield return new WaitForSeconds(fireRate);
			poolMissile = missileManager.GetPoolObjectTransform();
			// An empty pool skips this shot, and the loop waits again.
			if (poolMissile != null)
			{
				poolMissile.position = myTransform.position;
				// The missile is moved 15 units along its own forward axis before SendMessage
				// tells it to fire.
				poolMissile.Translate(Vector3.forward * 15f);
				poolMissile.SendMessage("FireAtPlayer");
			}
		}
		yield break;
	}

	public void OnBecameVisible()
	{
		if (!isFiring)
		{
			isFiring = true;
			StartCoroutine("FireMissiles");
		}
	}

	public void OnBecameInvisible()
	{
		if (isFiring)
		{
			StopCoroutine("FireMissiles");
			isFiring = false;
		}
	}

	public virtual void HaveBeenKilled()
	{
		StopCoroutine("FireMissiles");
	}

	public void PlayerIsDead()
	{
		StopCoroutine("FireMissiles");
	}

	public void OnDestroy()
	{
		referenceCount--;
		// Resetting the flag when the last instance is destroyed makes the next Start redo the
		// lookups.
		if (referenceCount == 0)
		{
			haveDoneStaticInit = false;
		}
	}

	public void Main()
	{
	}
}
