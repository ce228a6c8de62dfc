/*
 * Fires pooled bullets from the enemy's front while it is on screen. The first Start fills shared
 * statics, including a difficulty scale, and each instance scales its fireRate once. The
 * visibility callbacks start and stop a single FireBullets coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class enemyBehaviourShootAtPlayer : MonoBehaviour
{
	public float fireRate;

	[NonSerialized]
	private static Transform player;

	[NonSerialized]
	private static bulletPoolManager bulletManager;

	[NonSerialized]
	private static byte referenceCount;

	[NonSerialized]
	private static bool haveDoneStaticInit;

	[NonSerialized]
	private static float fireRateScale;

	private Transform myTransform;

	private bool isFiring;

	private Vector3 m_bulletFwdAdjustment;

	public enemyBehaviourShootAtPlayer()
	{
		fireRate = 1f;
	}

	static enemyBehaviourShootAtPlayer()
	{
	}

	/// <summary>
	/// This runs on the first instance only and sets the shared difficulty scale that every
	/// instance applies to its fireRate in Start. Difficulty 0 doubles the interval from 1 s to
	/// 2 s, and difficulty 2 shortens it to 0.75 s.
	/// </summary>
	public void DoStaticInit()
	{
		player = GameObject.Find("hoverShip").transform;
		bulletManager = (bulletPoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(bulletPoolManager));
		int difficultySelection = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).difficultySelection;
		// Values other than 0, 1 and 2 leave fireRateScale unchanged.
		if (difficultySelection != 0)
		{
			switch (difficultySelection)
			{
			case 2:
				fireRateScale = 0.75f;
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
		fireRate *= fireRateScale;
		myTransform = transform;
		// Half the enemy's z scale, so bullets start near its front face; a z scale of 4 gives 2
		// units.
		m_bulletFwdAdjustment = Vector3.forward * (myTransform.localScale.z / 2f);
	}

	public IEnumerator FireBullets()
	{
		bulletFromPool poolBullet = null;
		while (isFiring)
		{
			// One interval passes before each shot, including the first.
			yield return new WaitForSeconds(fireRate);
			poolBullet = bulletManager.GetPoolObjectTransform();
			// The bullet takes the enemy's position and rotation, then the offset is applied in
			// the bullet's own space, which now points the same way as the enemy's forward.
			poolBullet.myTransform.position = myTransform.position;
			poolBullet.myTransform.rotation = myTransform.rotation;
			poolBullet.myTransform.Translate(m_bulletFwdAdjustment);
			poolBullet.FireBulletAtPlayer(1, true);
		}
		yield break;
	}

	public void OnBecameVisible()
	{
		if (!isFiring)
		{
			isFiring = true;
			StartCoroutine("FireBullets");
		}
	}

	public void OnBecameInvisible()
	{
		// isFiring guards both callbacks, so repeated visibility events neither start a second
		// loop nor stop a loop that is not running.
		if (isFiring)
		{
			StopCoroutine("FireBullets");
			isFiring = false;
		}
	}

	public virtual void HaveBeenKilled()
	{
		StopCoroutine("FireBullets");
	}

	public void PlayerIsDead()
	{
		StopCoroutine("FireBullets");
	}

	public void OnDestroy()
	{
		referenceCount--;
		// When the last instance is destroyed, the next Start runs the static lookups again.
		if (referenceCount == 0)
		{
			haveDoneStaticInit = false;
		}
	}

	public void Main()
	{
	}
}
