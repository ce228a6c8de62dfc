/*
 * Shows a short burst of two drifting, shrinking cubes at a hit point. Start borrows two cubes
 * from the small cube pool and keeps them, and it picks their drift directions. CreateDamage
 * places and shows the cubes and enables Update, and SelfExpire hides and parks them after one
 * second.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class damageFromPool : MonoBehaviour
{
	private smallCubePoolManager cubeManager;

	private static Vector3 offscreenVec = new Vector3(-9980,-9980,-9980);
	private static Vector3 startScale = new Vector3(10,10,10);
	private Transform p1;
	private Transform p2;
	private Transform p3;
	private Renderer p1rend;
	private Renderer p2rend;
	private Renderer p3rend;
	private Vector3 vec1;
	private Vector3 vec2;
	private Vector3 vec3;

	public void Start()
	{
		cubeManager = (smallCubePoolManager) GameObject.Find("GlobalManager").GetComponent(typeof(smallCubePoolManager));
		
		// get random directions
		vec1 = new Vector3(UnityEngine.Random.Range(-7, -4), -25, UnityEngine.Random.Range(-30, -25));
		vec3 = new Vector3(UnityEngine.Random.Range(3, 6), -25, UnityEngine.Random.Range(-30, -25));
		vec1 *= 1.5f;
		vec3 *= 1.5f;
		
		p1 = cubeManager.GetPooledObjectTransform();
		p3 = cubeManager.GetPooledObjectTransform();
		p1rend = p1.renderer;
		p3rend = p3.renderer;
		// Update stays off until CreateDamage.
		this.enabled = false;
	}

	public void CreateDamage(Vector3 pos, Quaternion rot)
	{
		p1.position = pos;
		p3.position = pos;
		
		// With identity rotation, Update's local Translate moves along world axes.
		p1.rotation = Quaternion.identity;
		p3.rotation = Quaternion.identity;
		
		p1.localScale = startScale;
		p3.localScale = startScale;
		
		p1rend.enabled = true;
		p3rend.enabled = true;
		
		// A repeat hit inside the second restarts the timer, so an earlier one cannot hide the cubes
		// early.
		StopCoroutine("SelfExpire");
		StartCoroutine("SelfExpire");
		this.enabled = true;
	}

	public IEnumerator SelfExpire()
	{
		yield return new WaitForSeconds(1);
		
		this.enabled = false;
		p1rend.enabled = false;
		p3rend.enabled = false;
		p1.position = offscreenVec;
		p3.position = offscreenVec;
	}

	public void Update()
	{
		// shrink around center by direction vectors
		var v = 3 * Time.deltaTime;
		var reduceScale = new Vector3(v, v, v);

		p1.Translate(vec1 * Time.deltaTime);
		p3.Translate(vec3 * Time.deltaTime);
		p1.localScale = p1.localScale - reduceScale;
		p3.localScale = p3.localScale - reduceScale;
	}
}
