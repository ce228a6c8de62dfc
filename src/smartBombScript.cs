/*
 * Expanding blast that stays hidden until ExplodeBomb, then grows each frame, calls InstantKill on
 * enemy targets and projectiles it touches, and destroys itself after the given time.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class smartBombScript : MonoBehaviour {
	
	public virtual void Awake()
	{
		// Disabled so that Update does not grow it before ExplodeBomb.
		enabled = false;
		renderer.enabled = false;
		transform.localScale = new Vector3(0.1f,0.1f,0.1f);
		
	}
	
	public virtual void ExplodeBomb(float endSize)
	{
		enabled = true;
		renderer.enabled = true;
		audio.Play();
		// endSize is used as the seconds before cleanup. Growth is 150, 120, 150 per second, so 2
		// gives a scale of about 300 by 240 by 300.
		StartCoroutine(CleanExplosion(endSize));
	}
	
	public virtual void Update () {
		Vector3 scaleup = new Vector3(150,120,150) * Time.deltaTime;
		
		transform.localScale = transform.localScale + scaleup;
	}
	
	public virtual IEnumerator CleanExplosion(float delay)
	{
		yield return new WaitForSeconds(delay);		
			
		enabled = false;
		transform.localScale = new Vector3(0.1f,0.1f,0.1f);
		transform.position = new Vector3(-999,-999,-999);
		renderer.enabled = false;
		Destroy(gameObject);		
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag.Equals("EnemyTarget") || other.tag.Equals("Projectile"))
		{
			targetManager target = (targetManager)other.GetComponentInChildren(typeof(targetManager));

			// Only objects with a targetManager on them or their children are affected.
			if (target)   target.InstantKill();
			
		}
	}
}
