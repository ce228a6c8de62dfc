/*
 * While its renderer is visible, repeatedly spawns an air-drop object high above a random nearby
 * point and marks the matching ground spot with a separate marker object and a line from this
 * enemy. The marker is created once in Start. It moves between the target spot and this enemy's
 * position, and it is destroyed along with this component.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyCallAirDrop : MonoBehaviour {
	public GameObject airDrop;
	public GameObject targetPrefab;

	private Vector3 dropPosition;
	private Transform myTransform;
	private GameObject targetObj;
	private LineRenderer line;
	private bool isActive = false;
	
	public virtual void  Start (){
		myTransform = transform;
		targetObj = Instantiate(targetPrefab, myTransform.position, myTransform.rotation) as GameObject;
		line = GetComponentInChildren(typeof(LineRenderer)) as LineRenderer;
		line.SetPosition(0, myTransform.position);
		if (line) { line.enabled = false; }
	}
	
	public virtual IEnumerator DoBehaviour (){
		while (true) {
			// Integer Random.Range excludes its maximum, so the x offset is -100..99 and the z
			// offset -80..79, 200 units up; the marker keeps the same x and z but is set to y = 2.
			dropPosition = myTransform.position + new Vector3(
					Random.Range(-100, 100), 200, Random.Range(-80, 80)
				);
				
			targetObj.transform.position = dropPosition;
			Vector3 targetPos = targetObj.transform.position;
			targetPos.y = 2;
			targetObj.transform.position = targetPos;
			line.SetPosition(1, targetObj.transform.position);
			Instantiate(airDrop, dropPosition, myTransform.rotation);
			
			// The marker shows for 2 s and then a 3.5 s pause follows, so one drop comes every 5.5
			// s.
			yield return new WaitForSeconds(2);
			targetObj.transform.position = myTransform.position;
			line.SetPosition(1, myTransform.position);
			
			yield return new WaitForSeconds(3.5f);
			
			if (!isActive) {
				break;
			}
		}
	}
	
	public virtual void  OnBecameVisible (){
		enabled = true;
		
		// isActive keeps a second DoBehaviour from starting if visibility is reported again while
		// one is already running.
		if (!isActive) {
			isActive = true;
			line.enabled = true;
			StartCoroutine("DoBehaviour");
		}
	}
	
	public virtual void  OnBecameInvisible (){
		StopAllCoroutines();
		isActive = false;
		line.enabled = false;
		
		if (null != targetObj) {
			targetObj.transform.position = myTransform.position;
		}
		
		line.SetPosition(1, myTransform.position);
		
	}

	public virtual void  HaveBeenKilled (){
		StopCoroutine("DoBehaviour");
	}
	
	public virtual void PlayerIsDead () {
		StopCoroutine("DoBehaviour");
	}
	
	public virtual void  OnDestroy (){
		if (targetObj) { Destroy(targetObj); }
	}
}
