/*
 * Keeps a ring of score label objects and reuses them in turn. Awake spawns totalPool labels as
 * named children, using the prefab's own rotation, and caches their scorePointSprite components.
 * ShowScore moves the next label to a position and starts its display coroutine on that label.
 */
using UnityEngine;
 
[System.Serializable]
public class ingameLabelPoolManager : MonoBehaviour
{
	public GameObject[] objectPool;
	public Transform[] transformPool;
	public scorePointSprite[] labelObj;
	/// <summary>
	/// Byte cursor starting at 255, so the first increment overflows to 0 and the first label used
	/// is slot 0.
	/// </summary>
	private byte lastItem = 255;
	
	public int totalPool = 10;
	public GameObject prefabToPool;

 
 	// Call this on startup	
	public void Awake()
	{
		var trans = transform;
		lastItem = 255;
		objectPool = new GameObject[totalPool];
		transformPool = new Transform[totalPool];
		labelObj = new scorePointSprite[totalPool];
	
		for(var i = 0; i < objectPool.Length; i++)
		{
			
			objectPool[i] = Instantiate(prefabToPool, trans.position, prefabToPool.transform.rotation) as GameObject;
			objectPool[i].name = "textLabel" + i;
			transformPool[i] = objectPool[i].transform;
			transformPool[i].parent = trans;
			labelObj[i] = objectPool[i].GetComponent(typeof(scorePointSprite)) as scorePointSprite;
		}
	}
	
	
	//guarantee to destroy any objects in list
	public void OnDestroy () {
		
		for (var i=0; i < objectPool.Length; i++)
		{
			Destroy(objectPool[i]);
			transformPool[i] = null;
		}
		
		
	}
	
	public void ShowScore(Vector3 pos, int score, bool groundBased) { 
		
		lastItem++;
		if (lastItem >= totalPool) lastItem = 0; 

		transformPool[lastItem].position = pos;
		// Ground-based scores appear 10 units above the given position.
		if (groundBased) {
			var tpos = transformPool[lastItem].position;
			tpos.y = transformPool[lastItem].position.y + 10;
			transformPool[lastItem].position = tpos;
		}
		// The coroutine is started on the label's own component, so it runs on that object rather
		// than on the manager.
		labelObj[lastItem].StartCoroutine(labelObj[lastItem].ShowScore(score));
		
		
	}
	

}
