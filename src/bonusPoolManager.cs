/*
 * Creates totalPool pickup copies under this object and hands out their transforms in turn; only
 * the first copy gets DoStaticInit, because the fields it fills are static.
 */
using System;
using UnityEngine;

[Serializable]
public class bonusPoolManager : MonoBehaviour
{
	public int totalPool = 10;
	private GameObject[] objectPool;
	private Transform[] transformPool;
	public GameObject prefabToPool;
	private byte lastItem = 255;
	
	public void Awake() {
		Transform thisTransform = transform;
		lastItem = 255;
	
		objectPool = new GameObject[totalPool];
		transformPool = new Transform[totalPool];
	
		for (byte i=0; i < objectPool.Length; i++) {
			objectPool[i] = (GameObject)Instantiate(prefabToPool, thisTransform.position, thisTransform.rotation);
			objectPool[i].name = "bonusPickup" + i;
			transformPool[i] = objectPool[i].transform;
			transformPool[i].parent = thisTransform;
		}
		
		objectPool[0].SendMessage("DoStaticInit");
	}

	public Transform GetPoolObjectTransform() {
		// Starting at 255, the byte wraps to 0, so with totalPool 10 calls return 0 to 9 and then
		// 0 again, reusing the oldest pickup even if it is still active.
		lastItem += 1;
		if (lastItem >= totalPool) lastItem = 0;
		return transformPool[lastItem];
	}
	
	public void OnDestroy() {
		for (byte i=0; i < objectPool.Length; i++) {
			Destroy(objectPool[i]);
			transformPool[i] = null;
		}
	}
}
