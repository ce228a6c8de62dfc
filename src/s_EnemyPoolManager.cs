/*
 * Keeps a fixed pool of enemies, created far offscreen as children in Awake. Each enemy is sent
 * its index and this manager so it can later call ReturnToPool with that id.
 * GetPoolObjectTransform hands out free slots round-robin within usablePoolSize and marks them in
 * use, and ReturnToPool frees them. LimitPool can lower the usable range below the created count.
 */
using UnityEngine;

[System.Serializable]
public class s_EnemyPoolManager : MonoBehaviour
{
	public GameObject[] objectPool;
	public Transform[] transformPool;
	public bool[] objectInUse;
	private int activeObjects;
	private int lastItem = -1;
	public int totalPool = 10;
	private int usablePoolSize;

	public GameObject prefabToPool;
	public string objectBaseName;
	private bool poolEnabled;

	public virtual void Awake()
	{
		var thisTransform = transform;

		usablePoolSize = totalPool;
		lastItem = -1;
		objectPool = new GameObject[totalPool];
		transformPool = new Transform[totalPool];
		objectInUse = new bool[totalPool];

		for (int i = 0; i < objectPool.Length; i++)
		{
			objectPool[i] = (GameObject)Instantiate(prefabToPool, new Vector3(-2000f,-2000f,-2000f), Quaternion.identity);
			transformPool[i] = objectPool[i].transform;
			transformPool[i].parent = thisTransform;
			objectInUse[i] = false;
			objectPool[i].name = objectBaseName + i;
			objectPool[i].SendMessage("AssignPoolId", i);
			objectPool[i].SendMessage("AssignPoolManager", gameObject);
		}
		objectPool[0].SendMessage("DoStaticInit");
		activeObjects = 0;
		poolEnabled = true;
	}

	/// <summary>
	/// Returns null if the pool is disabled, for example after OnDestroy. The scan starts at the
	/// slot after the last one handed out and wraps at usablePoolSize. limiter remembers the first
	/// slot checked, and coming back to it means every usable slot is taken, so null is returned.
	/// </summary>
	public virtual Transform GetPoolObjectTransform()
	{
		Transform pooledTransform;

		byte limiter;
		if (!poolEnabled)
		{
			pooledTransform = null;
		}
		else
		{
			lastItem++;
			if (lastItem >= usablePoolSize)
			{
				lastItem = 0;
			}
			limiter = (byte)lastItem;

			while (objectInUse[lastItem])
			{
				lastItem++;
				if (lastItem >= usablePoolSize)
				{
					lastItem = 0;
				}
				if (lastItem == limiter)
				{
					return null;
				}
			}
			objectInUse[lastItem] = true;
			activeObjects++;
			pooledTransform = transformPool[lastItem];
		}
		return pooledTransform;
	}
	
	public virtual void OnDestroy()
	{
		poolEnabled = false;
		for (int i = 0; i < objectPool.Length; i++)
		{
			Destroy(objectPool[i]);
			transformPool[i] = null;
		}
	}

	public virtual void ReturnToPool(int id)
	{
		objectInUse[id] = false;
		activeObjects--;
	}

	/// <summary>
	/// Only limits below totalPool take effect; larger values leave the current size unchanged.
	/// </summary>
	public virtual void LimitPool(int limit)
	{
		if (limit < totalPool)
		{
			usablePoolSize = limit;
		}
	}

	public virtual int GetActiveObjectCount()
	{
		return activeObjects;
	}

	/// <summary>
	/// Compares the in-use count against the usable size, so after LimitPool the count may include
	/// objects in slots beyond the limit.
	/// </summary>
	public virtual bool IsObjectAvailable()
	{
		return activeObjects < usablePoolSize;
	}

	public virtual void Main()
	{
	}
}
