/*
 * Drops enemies on a timer through airdrop package managers, either around the player or across
 * the level. Callers set counts, timings and the spawn area with the Set methods. StartSpawning
 * then launches a wave loop plus three coroutines that raise the per-wave counts toward their
 * maximums, and StopSpawning halts them all. Each wave tops up ships toward a cap on active
 * gunships, placing heavy missile and burst hunters first while their pools have free objects, and
 * the wait between waves shrinks toward a floor.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class js_timedTargetCreator : MonoBehaviour
{
	private s_AirdropPackageManager gunshipManager;
	private s_AirdropPackageManager missileHunterManager;
	private s_AirdropPackageManager burstGunshipManager;
	private s_EnemyPoolManager gunshipEnemyManager;
	private s_EnemyPoolManager missileHunterEnemyManager;
	private s_EnemyPoolManager burstGunshipEnemyManager;
	private GlobalTargetManagerScript globalTargetManager;

	private globalSettings settings;
	private Transform player;

	private int m_numberToSpawn;
	private int m_maxToSpawn;
	private int m_maxTargetsActive;
	/// <summary>
	/// Pause in seconds between single drops within one wave.
	/// </summary>
	private float m_spawnDropDelay = .2f;

	//----------------

	private int m_heavyMissile_ToSpawn;
	private int m_heavyMissile_Max;
	/// <summary>
	/// Seconds between each increase of missile hunters per wave; SetMissileHunterTimes overrides
	/// it.
	/// </summary>
	private float m_heavyMissile_TimerDelay = 60.0f;

	private int m_heavyBurstGunship_ToSpawn;
	private int m_heavyBurstGunship_Max;
	private float m_heavyBurstGunship_TimerDelay = 60.0f;

	//----------------

	private float m_nextSpawn;		//next spawn delay time
	private float m_minSpawnTime;		//minimum amount of delay between spawns

	private float m_nextSpawnDecrement = 0.4f;
	private float m_increaseTimerDelay = 30;

	private float leftBound;
	private float rightBound;
	private float topBound;
	private float bottomBound;

	/// <summary>
	/// Margin kept inside the global game bounds; Awake shrinks the bounds by it on every side.
	/// </summary>
	private float m_spawnBorder = 80;

	private bool m_spawnNearPlayer = true;
	private float m_spawnLeftRange = -290;
	private float m_spawnRightRange = 290;
	private float m_spawnTopRange = 260;
	private float m_spawnBottomRange = -260;
	private float m_spawnHeight = 200;

	//----------------
	// public functions
	//----------------

	public virtual void SetSpawnNumbers(int startSpawn, int maxSpawn, int maxActive)
	{
		m_numberToSpawn = startSpawn;

		m_maxToSpawn = maxSpawn;

		m_maxTargetsActive = maxActive;
	}

	public virtual void SetSpawnTimes(float startTime, float minTime, float decrementTime, float spawnTimer)
	{
		m_nextSpawn = startTime;

		m_minSpawnTime = minTime;

		m_nextSpawnDecrement = decrementTime;

		m_increaseTimerDelay = spawnTimer;
	}

	public virtual void SetMissileHunterTimes(int startSpawn, int maxSpawn, float spawnTimer)
	{
		m_heavyMissile_ToSpawn = startSpawn;
		m_heavyMissile_Max = maxSpawn;
		m_heavyMissile_TimerDelay = spawnTimer;
	}

	public virtual void SetBurstGunshipHunterTimes(int startSpawn, int maxSpawn, float spawnTimer)
	{
		m_heavyBurstGunship_ToSpawn = startSpawn;
		m_heavyBurstGunship_Max = maxSpawn;
		m_heavyBurstGunship_TimerDelay = spawnTimer;
	}

	public virtual void SetSpawnNearPlayer()
	{
		m_spawnNearPlayer = true;
		m_spawnLeftRange = -290;
		m_spawnRightRange = 290;
		m_spawnTopRange = 260;
		m_spawnBottomRange = -260;
	}

	public virtual void SetSpawnNearPlayer(float left, float right, float top, float bottom)
	{
		m_spawnNearPlayer = true;
		m_spawnLeftRange = left;
		m_spawnRightRange = right;
		m_spawnTopRange = top;
		m_spawnBottomRange = bottom;
	}

	public virtual void SetSpawnAcrossLevel()
	{
		m_spawnNearPlayer = false;
		// Copies the bounds computed in Awake, so calling this before Awake copies zeros.
		m_spawnLeftRange = leftBound;
		m_spawnRightRange = rightBound;
		m_spawnTopRange = topBound;
		m_spawnBottomRange = bottomBound;
	}

	public virtual void SetSpawnHeight(float height)
	{
		m_spawnHeight = height;
	}

	public virtual void Awake()
	{
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
		gunshipManager = (s_AirdropPackageManager)GameObject.Find("GunshipManager").GetComponent(typeof(s_AirdropPackageManager));
		missileHunterManager = (s_AirdropPackageManager)GameObject.Find("Manager_MissileHunter").GetComponent(typeof(s_AirdropPackageManager));
		burstGunshipManager = (s_AirdropPackageManager)GameObject.Find("Manager_LargeBurstGunshipHunter").GetComponent(typeof(s_AirdropPackageManager));

		player = GameObject.Find("hoverShip").transform;

		// Only the heavy hunter pools are kept, and StartSpawning limits them to their maximum
		// counts.
		missileHunterEnemyManager = missileHunterManager.GetEnemyManager();
		burstGunshipEnemyManager = burstGunshipManager.GetEnemyManager();

		leftBound = globalTargetManager.gameBoundsLeft + m_spawnBorder;
		rightBound = globalTargetManager.gameBoundsRight - m_spawnBorder;
		topBound = globalTargetManager.gameBoundsTop - m_spawnBorder;
		bottomBound = globalTargetManager.gameBoundsBottom + m_spawnBorder;
	}

	public virtual void StartSpawning()
	{
		// The hunter pools are limited to the configured maximums before any loop runs.
		missileHunterEnemyManager.LimitPool(m_heavyMissile_Max);
		burstGunshipEnemyManager.LimitPool(m_heavyBurstGunship_Max);

		StartCoroutine("SpawnEnemies");
		StartCoroutine("IncreaseSpawnNumber");
		StartCoroutine("IncreaseMissileSpawnNumber");
		StartCoroutine("IncreaseBurstGunshipSpawnNumber");
	}

	public virtual void StopSpawning()
	{
		StopAllCoroutines();
	}

	public virtual IEnumerator SpawnEnemies()
	{
		while (true)
		{
			int activeShips = globalTargetManager.numGunships;
			// Gunships are topped up toward m_maxTargetsActive, then capped by the current wave
			// size. Example: a cap of 10 with 7 active and a wave size of 2 gives 2.
			int toSpawn = m_maxTargetsActive - activeShips;

			if (toSpawn > 0)
			{
				if (toSpawn > m_numberToSpawn) toSpawn = m_numberToSpawn;

				//spawn missile hunters
				if (m_heavyMissile_ToSpawn != 0)
				{
					// Each hunter placed counts against toSpawn. When the pool has no free object,
					// that slot is skipped without waiting. Hunters are placed even when toSpawn
					// reaches zero, so it can go negative and leave the gunship loop with nothing
					// to spawn.
					for (byte objectSpawnCount = 0; objectSpawnCount < m_heavyMissile_ToSpawn; objectSpawnCount++)
					{
						if (missileHunterEnemyManager.IsObjectAvailable())
						{
							SpawnMissileHunter();
							toSpawn -= 1;
							yield return new WaitForSeconds(m_spawnDropDelay);
						}
					}
				}

				//spawn burst gunships
				if (m_heavyBurstGunship_ToSpawn != 0 && toSpawn > 0)
				{
					for (byte objectSpawnCount = 0; objectSpawnCount < m_heavyBurstGunship_ToSpawn; objectSpawnCount++)
					{
						if (burstGunshipEnemyManager.IsObjectAvailable())
						{
							SpawnBurstGunshipHunter();
							toSpawn -= 1;
							yield return new WaitForSeconds(m_spawnDropDelay);
						}
					}
				}

				//spawn gunship
				for (byte loop = 0; loop < toSpawn; loop++)
				{
					SpawnGunship();

					yield return new WaitForSeconds(m_spawnDropDelay);
				}
			}

			// The wave delay shrinks by the decrement after every wave but not below the minimum.
			// Example: start 10, decrement 0.4 and minimum 3 give 10, 9.6, 9.2 and so on down to
			// 3.
			yield return new WaitForSeconds(m_nextSpawn);
			m_nextSpawn -= m_nextSpawnDecrement;
			if (m_nextSpawn < m_minSpawnTime) m_nextSpawn = m_minSpawnTime;
		}
	}

	public virtual Vector3 GetSpawnPos()
	{
		Vector3 vec = Vector3.zero;

		if (m_spawnNearPlayer == true)
		{
			// Near-player offsets are added to the player position. Both axes are then clamped to
			// the inner level bounds, so a spawn past an edge lands on that edge.
			vec.x = player.position.x + Random.Range(m_spawnLeftRange, m_spawnRightRange);
			vec.z = player.position.z + Random.Range(m_spawnBottomRange, m_spawnTopRange);
		}
		else
		{
			vec.x = Random.Range(m_spawnLeftRange, m_spawnRightRange);
			vec.z = Random.Range(m_spawnBottomRange, m_spawnTopRange);
		}

		vec.y = m_spawnHeight;

		//check bounds
		if (vec.x < leftBound) vec.x = leftBound;
		else if (vec.x > rightBound) vec.x = rightBound;

		// Top is the larger z value, matching Awake, where topBound is gameBoundsTop minus the
		// border.
		if (vec.z > topBound) vec.z = topBound;
		else if (vec.z < bottomBound) vec.z = bottomBound;

		return vec;
	}

	private void SpawnMissileHunter()
	{
		Vector3 pos;
		pos = GetSpawnPos();

		missileHunterManager.DeliverPackage(pos);
	}

	private void SpawnBurstGunshipHunter()
	{
		Vector3 pos;
		pos = GetSpawnPos();

		burstGunshipManager.DeliverPackage(pos);
	}

	public virtual void SpawnGunship()
	{
		Vector3 pos;
		pos = GetSpawnPos();

		gunshipManager.DeliverPackage(pos);
	}

	public virtual IEnumerator IncreaseSpawnNumber()
	{
		// Adds one to the wave size every m_increaseTimerDelay seconds and ends once it reaches
		// m_maxToSpawn. If the starting value already meets the maximum, it ends at once.
		while (m_numberToSpawn < m_maxToSpawn)
		{
			yield return new WaitForSeconds(m_increaseTimerDelay);
			m_numberToSpawn++;
		}
	}

	public virtual IEnumerator IncreaseMissileSpawnNumber()
	{
		// Missile hunters per wave grow the same way, one more every m_heavyMissile_TimerDelay
		// seconds up to m_heavyMissile_Max.
		while (m_heavyMissile_ToSpawn < m_heavyMissile_Max)
		{
			yield return new WaitForSeconds(m_heavyMissile_TimerDelay);
			m_heavyMissile_ToSpawn++;
		}
	}

	public virtual IEnumerator IncreaseBurstGunshipSpawnNumber()
	{
		while (m_heavyBurstGunship_ToSpawn < m_heavyBurstGunship_Max)
		{
			yield return new WaitForSeconds(m_heavyBurstGunship_TimerDelay);
			m_heavyBurstGunship_ToSpawn++;
		}
	}

	public virtual void Main() {}
}
