/*
 * Creates totalPool airdrop packages as children in Awake and hands them out round-robin. The
 * sibling s_EnemyPoolManager, which the packages find through their parent, supplies the enemies
 * they deploy, and pool limits are passed on to it.
 */
using UnityEngine;

[System.Serializable]
public class s_AirdropPackageManager : MonoBehaviour
{
	public GameObject[] objectPool;
	public Transform[] transformPool;
	public s_AirdropPackage[] packageObj;

	private int lastItem = -1;
	public int totalPool = 5;

	public GameObject prefabToPool;
	private bool poolEnabled;

	private s_EnemyPoolManager enemyManager;

	public virtual void Awake()
	{
		var thisTransform = transform;
		enemyManager = (s_EnemyPoolManager)thisTransform.gameObject.GetComponent(typeof(s_EnemyPoolManager));

		lastItem = -1;
		objectPool = new GameObject[totalPool];
		transformPool = new Transform[totalPool];
		packageObj = new s_AirdropPackage[totalPool];

		for (int i = 0; i < objectPool.Length; i++)
		{
			objectPool[i] = (GameObject)Instantiate(prefabToPool, thisTransform.position, thisTransform.rotation);
			objectPool[i].name = "airDrop" + i;
			transformPool[i] = objectPool[i].transform;
			transformPool[i].parent = thisTransform;
			packageObj[i] = (s_AirdropPackage)objectPool[i].GetComponent(typeof(s_AirdropPackage));
		}
		// One call is enough because it sets the static explosion manager shared by all packages.
		objectPool[0].SendMessage("DoStaticInit");
		poolEnabled = true;
	}
	
	public virtual void OnDestroy()
	{
		for (int i = 0; i < objectPool.Length; i++)
		{
			Destroy(objectPool[i]);
			transformPool[i] = null;
		}
	}

	public virtual void LimitPool(int limit)
	{
		if (enemyManager)
		{
			enemyManager.LimitPool(limit);
		}
	}

	public virtual s_EnemyPoolManager GetEnemyManager()
	{
		return enemyManager;
	}

	/// <summary>
	/// No in-use check: with 5 packages, the sixth call wraps to index 0 and reuses the first
	/// package even if it is still falling.
	/// </summary>
	public virtual void DeliverPackage(Vector3 pos)
	{
		lastItem++;
		if (lastItem >= totalPool)
		{
			lastItem = 0;
		}

		packageObj[lastItem].myTransform.position = pos;
		packageObj[lastItem].DeliverPackage();
	}

	public virtual void Main()
	{
	}
}
