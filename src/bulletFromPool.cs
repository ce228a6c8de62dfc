/*
 * Drives one pooled bullet. FireBulletAtPlayer or FireBulletAtEnemy sets its side, power and
 * material, then FireBullet launches it with an impulse and starts a lifetime timer. BulletExpired
 * hides it, freezes its rigidbody and parks it off screen. Speed, player, damage pool, detail
 * setting and base width are static, and DoStaticInit fills them once when the bullet pool sends
 * it to its first bullet. Start leaves each bullet hidden, disabled and marked expired until it is
 * first fired.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class bulletFromPool : MonoBehaviour
{
	public Transform myTransform;
	private Collider myCollider;
	private Renderer myRenderer;
	private Rigidbody myRigidbody;
	private AudioSource myAudio;
	private Material myMaterial;

	private static Transform m_player;
	private bool targetIsPlayer;
	/// <summary>
	/// True while parked; BulletExpired returns early when it is set, so a bullet expires once per
	/// flight.
	/// </summary>
	private bool bulletHitOrExpired;
	private int shotPower;
	private static float selfLifeTime = 1.5f;
	private static float bulletSpeed = 40;
	private static damagePoolManager damagePool;
	private static bool useDetails;
	public Material[] shotMaterial;
	public Material enemyMaterial;

	private static Vector3 speedVector;
	private static Vector3 offscreenVec;
	private static float normalWidth;
	private static float highPowerWidth;
	private static bool haveDoneInit = false;
	
	public void DoStaticInit()
	{
		damagePool = (damagePoolManager) GameObject.Find("GlobalManager").GetComponent(typeof(damagePoolManager));
		speedVector = Vector3.forward * bulletSpeed;
		m_player = GameObject.Find("hoverShip").transform;
		
		try
		{
			useDetails = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseExtraDetails();
		}
		catch (Exception)
		{
			useDetails = true;
		}
		
		// Read from the bullet that receives DoStaticInit, before any shot rescales it; high power
		// is 1.75 times this, so a width of 0.2 becomes 0.35.
		normalWidth = transform.localScale.x;
		highPowerWidth = normalWidth * 1.75f;
		offscreenVec = new Vector3(-9990, -9990, -9990);
	}
	
	public void Start()
	{
		myTransform = transform;
		myCollider = collider;
		myCollider.enabled = false;
		myRenderer = renderer;
		myRenderer.enabled = false;
		myRigidbody = rigidbody;
		myAudio = audio;
		bulletHitOrExpired = true;
		enabled = false;
	}

	public void BulletExpired()
	{
		if (bulletHitOrExpired) return;
		else
		{			
			bulletHitOrExpired = true;
			myRenderer.enabled = false;
			myCollider.enabled = false;
			myRigidbody.isKinematic = true;
			myTransform.position = offscreenVec;
			enabled = false;
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		// These tags never stop the bullet, while ground always ends it.
		if (other.tag == "Bullet" || other.tag == "playerProximity" || other.tag == "playerTracker") return;
		if (other.tag == "Ground") BulletExpired();
		else // this is a hit on an object
		{
			// Enemy shots are absorbed by a shield without damage, hurt only the player, and pass
			// through anything else; player shots hurt only enemy targets and projectiles.
			if (targetIsPlayer)
			{
				if (other.tag.Equals("Shield"))
				{
					BulletExpired();
					return;
				}
				
				if (other.tag.Equals("Player"))
				{
					other.SendMessage("RegisterHit", shotPower);
					ShowDamage();
				}
				else
					return;
			}
			else
			{
				if (other.tag.Equals("EnemyTarget")
					|| other.tag.Equals("Projectile"))
					other.SendMessage("RegisterHit", shotPower);
				else
					return;
			}
			
			BulletExpired();
		}
	}

	public void ShowDamage()
	{
		// display flying details
		if (useDetails)
		{
			damageFromPool thisDamage = damagePool.GetDamageObject();
			thisDamage.CreateDamage(this.transform.position, this.transform.rotation);
		}
	}
	
	public void FireBullet()
	{
		// Stops the previous flight's timer so it cannot expire this reuse early.
		StopCoroutine("BulletSelfExpire");
		bulletHitOrExpired = false;
		
		myCollider.enabled = true;
		myRigidbody.isKinematic = false;
		// Zeroing the velocity first means each shot leaves with the same impulse along the
		// bullet's local forward, whatever it was moving at before.
		myRigidbody.velocity = new Vector3(0,0,0);
		myRigidbody.AddRelativeForce(speedVector, ForceMode.Impulse);
		if (targetIsPlayer) myAudio.Play();
		
		// Power 1 sets the x and z scale to the base width; every other power uses the wider
		// value.
		if (shotPower == 1)
		{
			var width = normalWidth;
			var myScale = myTransform.localScale;
			myScale.x = width;
			myTransform.localScale = myScale;
			
			var length = normalWidth;
			myScale = myTransform.localScale;
			myScale.z = length;
			myTransform.localScale = myScale;
		}
		else
		{
			var width = highPowerWidth;
			var myScale = myTransform.localScale;
			myScale.x = width;
			myTransform.localScale = myScale;
			
			var length = highPowerWidth;
			myScale = myTransform.localScale;
			myScale.z = length;
			myTransform.localScale = myScale;
		}
		
		StartCoroutine("BulletSelfExpire");
	}
	
	public void FireBulletAtPlayer(int weaponPower, bool aimAtPlayer)
	{
		this.targetIsPlayer = true;
		this.shotPower = weaponPower;
		myRenderer.enabled = true;
		myRenderer.material = enemyMaterial;
		
		if(aimAtPlayer) this.myTransform.LookAt(m_player);
		FireBullet();
	}

	public void FireBulletAtEnemy(int weaponPower)
	{
		this.targetIsPlayer = false;
		this.shotPower = weaponPower;
		myRenderer.enabled = true;
		// Power indexes the material array from one, so weaponPower must be between 1 and
		// shotMaterial.Length.
		myRenderer.material = shotMaterial[shotPower - 1];
		
		FireBullet();
	}
	
	public IEnumerator BulletSelfExpire()
	{
		yield return new WaitForSeconds (selfLifeTime);
		
		if (!bulletHitOrExpired) BulletExpired();
	}
}
