/*
 * Builds totalPool small cubes in Awake from the high- or low-quality prefab, using high if the
 * globalSettings lookup throws. Each cube is parented here and its renderer hidden.
 * GetPooledObjectTransform hands them out round-robin, wrapping to index 0 without checking
 * whether a cube is still in use. With totalPool 2, calls return 0, 1, 0.
 */
using UnityEngine;

[System.Serializable]
public class smallCubePoolManager : MonoBehaviour {
	public GameObject[] objectPool;	// list of pooled objects
	public Transform[] poolTransform;	// the transforms of these objects.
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

		lastItem = -1;

		Transform myTransform = transform;
		objectPool = new GameObject[totalPool];
		poolTransform = new Transform[totalPool];

		for(int i = 0; i < objectPool.Length; i++){
			objectPool[i] = (GameObject)Instantiate(usePrefab, myTransform.position, myTransform.rotation);
			poolTransform[i] = objectPool[i].transform;
			poolTransform[i].parent = myTransform;

			// Each cube starts invisible; the caller must enable its renderer.
			poolTransform[i].renderer.enabled = false;
		}
	}

	public virtual Transform  GetPooledObjectTransform (){
		lastItem++;
		if(lastItem >= totalPool){
			lastItem = 0;
		}
		return poolTransform[lastItem];
	}

	public virtual void  OnDestroy (){
		for(int i = 0; i < objectPool.Length; i++){
			Destroy(objectPool[i]);
			poolTransform[i] = null;
		}
	}
}
