/*
 * Builds a fixed pool of missiles in Awake and hands them out in turn. It picks the high- or
 * low-quality prefab from globalSettings, using high if the lookup throws. Each clone is parented
 * here and named Missile0, Missile1 and so on. The first clone gets DoStaticInit, which sets the
 * fields all missiles share. totalPool must be at least 1.
 */
using UnityEngine;

[System.Serializable]
public class missilePoolManager : MonoBehaviour {
	private GameObject[] objectPool;	// list of pooled objects
	private Transform[] poolTransform;	// the transforms of these objects.
	/// <summary>
	/// Starts at -1 so the first request returns index 0.
	/// </summary>
	private int lastItem = -1;

	public int totalPool;
	public GameObject highQualPrefab, lowQualPrefab;

	public virtual void  Awake (){
		GameObject usePrefab = null;
		bool useHighQual;
		try{
			useHighQual = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseHighQualityObjects();
		}catch(System.Exception){
			useHighQual = true;
		}

		if(useHighQual){
			usePrefab = highQualPrefab;
		}else{
			usePrefab = lowQualPrefab;
		}


		Transform myTransform = transform;
		objectPool = new GameObject[totalPool];
		poolTransform = new Transform[totalPool];

		for(int i = 0; i < objectPool.Length; i++){
			objectPool[i] = (GameObject)Instantiate(usePrefab, myTransform.position, myTransform.rotation);
			poolTransform[i] = objectPool[i].transform;
			poolTransform[i].parent = myTransform;

			objectPool[i].name = "Missile" + i;
		}

		objectPool[0].SendMessage("DoStaticInit");
	}

	/// <summary>
	/// Round-robin with no check of whether a missile is still flying. With totalPool 3, calls
	/// return 0, 1, 2, 0.
	/// </summary>
	public virtual Transform  GetPoolObjectTransform (){
		lastItem++;
		if(lastItem >= totalPool){
			lastItem = 0;
		}
		return poolTransform[lastItem];
	}

	/// <summary>
	/// Destroys every pooled missile when the manager goes.
	/// </summary>
	public virtual void  OnDestroy (){
		for(int i = 0; i < objectPool.Length; i++){
			Destroy(objectPool[i]);
			poolTransform[i] = null;
		}
	}
}
