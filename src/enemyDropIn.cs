/*
 * Drops an enemy straight down at a fixed speed until it touches an object tagged Ground. It then
 * fires four pooled missiles at the player from random spots around the landing point and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyDropIn : MonoBehaviour {
	
	private bool falling = true;
	private float fallSpeed=150;
	private missilePoolManager missileManager;
	private explosionPoolManager explosionManager;
	private Transform myTransform;
	
	public virtual void  Start (){
		missileManager = GameObject.Find("GlobalManager").GetComponent(typeof(missilePoolManager)) as missilePoolManager;
		explosionManager = GameObject.Find("GlobalManager").GetComponent(typeof(explosionPoolManager)) as explosionPoolManager;
		myTransform = transform;
	}
	
	public virtual void  Update (){
		float delta = Time.deltaTime;
	
		// A frame longer than 0.04 s moves as if 0.016 s had passed: a 0.1 s hitch moves 150 *
		// 0.016 = 2.4 units, not 15.
		if (delta > 0.04f) { delta = 0.016f; }
	
		if (falling) {
			myTransform.Translate(-Vector3.up * fallSpeed * delta);
		}
	}
	
	public virtual IEnumerator OnTriggerEnter ( Collider other  ){
		if (other.tag == "Ground") {

			falling = false;
			enabled = false;

			for (int i = 0; i < 4; i++){
				Transform poolMissile = missileManager.GetPoolObjectTransform();
				if (null != poolMissile) {
					poolMissile.position = myTransform.position + 
						new Vector3(Random.Range(-5, 5), 0, Random.Range(-5, 5));
					poolMissile.SendMessage("FireAtPlayer");
					poolMissile = null;
				}
				// The wait runs even when the pool returns null, so the four shots are spread over
				// about 0.2 s before Destroy.
				yield return new WaitForSeconds(0.05f);
			}
			Destroy(gameObject);
		}
	}

	public virtual void  RegisterHit ( int ignore  ){
	}
}
