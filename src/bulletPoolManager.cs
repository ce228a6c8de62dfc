/*
 * Creates bulletCache bullets from the high or low quality prefab under this object and hands out
 * their bulletFromPool scripts in turn. Only the first bullet gets DoStaticInit, because the
 * fields it fills are static, so bulletCache must be at least one.
 */
using System;
using UnityEngine;

[Serializable]
public class bulletPoolManager : MonoBehaviour
{
	public int bulletCache;
	private GameObject[] bullets;
	private Transform[] poolTransform;
	public GameObject highQualPrefab;
	public GameObject lowQualPrefab;
	private bulletFromPool[] bulletObject;
	private byte lastBullet = 255;
	
	public void Awake() {
		GameObject prefabToUse = null;
		bool useHighQual = true;
		// If the settings object is missing, the lookup throws and high quality is used.
		try
		{
			useHighQual = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseHighQualityObjects();
		}
		catch (Exception)
		{
			useHighQual = true;
		}
		
		if (useHighQual) prefabToUse = highQualPrefab; else prefabToUse = lowQualPrefab;
		
		lastBullet = 255;
		
		Transform thisTransform = transform;
		bullets = new GameObject[bulletCache];
		poolTransform = new Transform[bulletCache];
		bulletObject = new bulletFromPool[bulletCache];

		for (byte i=0; i < bullets.Length; i++) {
			bullets[i] = (GameObject)Instantiate(prefabToUse, thisTransform.position, prefabToUse.transform.rotation);
			poolTransform[i] = bullets[i].transform;
			poolTransform[i].parent = thisTransform;
			bullets[i].name = "Bullet" + i;
			bulletObject[i] = (bulletFromPool)bullets[i].GetComponent(typeof(bulletFromPool));
		}
		
		bullets[0].SendMessage("DoStaticInit");
	}

	public bulletFromPool GetPoolObjectTransform() {
		// Starting at 255, the byte wraps to 0, so calls run from 0 to bulletCache-1 and start
		// over, reusing the oldest bullet even mid-flight.
		lastBullet += 1;
		if (lastBullet >= bulletCache) lastBullet = 0;
		return bulletObject[lastBullet];
	}
	
	public void OnDestroy() {
		for (byte i=0; i < bullets.Length; i++) {
			Destroy(bullets[i]);
			poolTransform[i] = null;
		}
	}
}
