/*
 * Creates totalPool damage effects under this object and hands out their scripts in turn.
 */
using System;
using UnityEngine;

[Serializable]
public class damagePoolManager : MonoBehaviour
{
	public int totalPool;
	private GameObject[] objectPool;
	private damageFromPool[] damageScript;
	public GameObject prefabToPool;
	private int lastItem;
	
	public void Awake() {
		lastItem = -1;

		objectPool = new GameObject[totalPool];
		damageScript = new damageFromPool[totalPool];

		for (byte i=0; i < objectPool.Length; i++) {
			objectPool[i] = (GameObject)Instantiate(prefabToPool, transform.position, transform.rotation);
			objectPool[i].transform.parent = transform;
			damageScript[i] = (damageFromPool)objectPool[i].GetComponent(typeof(damageFromPool));
		}
	}
	
	public damageFromPool GetDamageObject() {
		// lastItem starts at -1, so the first call returns 0; after the last slot it wraps to 0,
		// reusing the oldest effect even while it is still showing.
		lastItem += 1;
		if (lastItem >= totalPool) lastItem = 0;
		return damageScript[lastItem];
	}
	
	public void OnDestroy() {
		for (int i=0; i < objectPool.Length; i++) Destroy(objectPool[i]);
	}
}
