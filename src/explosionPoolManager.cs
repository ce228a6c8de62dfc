/*
 * Keeps a fixed ring of explosion objects and hands them out in turn. Awake spawns totalPool
 * copies of the prefab as children and caches their explosionFromPool components. It then sends
 * DoStaticInit to the first copy so that the shared static settings are in place before the pooled
 * objects run Start. Each request advances lastItem and wraps it to 0, reusing the oldest slot
 * even if its blast is still playing.
 */
using UnityEngine;
 
[System.Serializable]
public class explosionPoolManager : MonoBehaviour
{

	private GameObject[] objectPool;
	private Transform[] transformPool;
	private explosionFromPool[] explosionObj;
	/// <summary>
	/// Starts at -1 so the first request lands on slot 0; with totalPool 10, the eleventh request
	/// wraps back to slot 0.
	/// </summary>
	private int lastItem = -1;
	
	public int totalPool = 10;
	public GameObject prefabToPool;
	
	// Should we make the pool?
	private bool poolEnabled = false;
 
 	// Call this on startup	
	public void Awake()
	{
		var trans = transform;
		lastItem = -1;
		objectPool = new GameObject[totalPool];
		transformPool = new Transform[totalPool];
		explosionObj = new explosionFromPool[totalPool];
		for(var i = 0; i < objectPool.Length; i++)
		{
			
			objectPool[i] = Instantiate(prefabToPool, trans.position, trans.rotation) as GameObject;
			transformPool[i] = objectPool[i].transform;
			transformPool[i].parent = trans;
			explosionObj[i] = transformPool[i].GetComponent(typeof(explosionFromPool)) as explosionFromPool;
		}
		// The settings are static, so one call covers every pooled object; totalPool must be at
		// least 1 for slot 0 to exist.
		objectPool[0].SendMessage("DoStaticInit");
		poolEnabled = true;
	}
	
	public explosionFromPool GetPoolObject()
	{
		// Returns null before Awake finishes or after OnDestroy.
		if (!poolEnabled ) return null;

		lastItem++;
		if (lastItem >= totalPool) lastItem = 0; 

		return explosionObj[lastItem];		
	}
	
	//guarantee to destroy any objects in list
	public void OnDestroy () {
		// Cleared first so that later requests return null instead of touching destroyed objects.
		poolEnabled = false;
		for (var i=0; i < objectPool.Length; i++)
		{
			Destroy(objectPool[i]);
			transformPool[i] = null;
		}
		
		
	}
	
	public object CreateExplosion(float size, Vector3 pos, Quaternion rot, bool playSound) {
		if (!poolEnabled) return null;
		 
		lastItem++;
		if (lastItem >= totalPool) lastItem = 0; 	
		explosionObj[lastItem].myTransform.position = pos;
		explosionObj[lastItem].myTransform.rotation = rot;
		
		// With sound, the pooled object can also add fragments and a shockwave; the silent path
		// shows only flares. The method always returns null.
		if (playSound) explosionObj[lastItem].CreateExplosion(size, false);
		else {
			try {
			explosionObj[lastItem].CreateSilentExplosion(size);
		}
		catch ( System.Exception )
		{
			
		}
		}
		return null;
	}
	
	public object CreateFragExplosion(float size, Vector3 pos, Quaternion rot, bool playSound) {
		if (!poolEnabled) return null;
		 
		lastItem++;
		if (lastItem >= totalPool) lastItem = 0; 	
		explosionObj[lastItem].myTransform.position = pos;
		explosionObj[lastItem].myTransform.rotation = rot;
		
		// Same as CreateExplosion apart from the flag passed to the pooled object.
		if (playSound) explosionObj[lastItem].CreateExplosion(size, true);
		else {
			try {
			explosionObj[lastItem].CreateSilentExplosion(size);
		}
		catch ( System.Exception )
		{
			
		}
		}
		return null;
	}
	

}
