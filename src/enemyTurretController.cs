/*
 * Aims a turret at the player ship and fires pooled bullets at it while the turret is visible on
 * screen. Values shared by every turret (player, bullet pool, aim refresh interval and difficulty
 * scale) are set by the first instance to Start and then reused. referenceCount tracks live
 * instances, so after the last one is destroyed the next Start runs DoStaticInit again. The
 * visibility callbacks start and stop the aiming and firing coroutines together, guarded by
 * isFiring.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyTurretController : MonoBehaviour {

	public float fireRate = 1.0f;

	[System.NonSerialized]
	static Transform player;
	[System.NonSerialized]
	static bulletPoolManager bulletManager;
	[System.NonSerialized]
	static int referenceCount = 0;
	[System.NonSerialized]
	static bool haveDoneStaticInit = false;

	private bool isFiring = false;
	private Transform myTurret;
	private Vector3 turretPos;
	private Transform mySupport;
	[System.NonSerialized]
	static Vector3 forwardAdjustment;
	[System.NonSerialized]
	static float turretUpdateTime;
	[System.NonSerialized]
	static float fireRateScale;
	
	public virtual void  DoStaticInit (){
	
		player = GameObject.Find("hoverShip").transform;
		bulletManager = GameObject.Find("GlobalManager").GetComponent(typeof(bulletPoolManager)) as bulletPoolManager;

		bool detailEnabled;
		
		try {
			detailEnabled = (GameObject.Find("globalSettings").GetComponent(typeof(globalSettings)) as globalSettings).UseExtraDetails();
		} catch (System.Exception) {
			detailEnabled = true;
		}
		
		// When BUILD_FLAG_GAMESTICK is set, it overrides the detail setting and selects the slower
		// 0.15 s aim refresh.
		if ((GameObject.Find("globalSettings").GetComponent(typeof(globalSettings)) as globalSettings).BUILD_FLAG_GAMESTICK) {
			detailEnabled = false;
		}
 		
		if (detailEnabled) {
			turretUpdateTime = 0.05f;
		} else {
			turretUpdateTime = 0.15f;
		}

		
		int difficulty = (GameObject.Find("globalSettings").GetComponent(typeof(globalSettings)) as globalSettings).difficultySelection;
		
		// fireRate is the delay between shots: difficulty 0 doubles it (1.0 to 2.0 s), and
		// difficulty 2 cuts it to three quarters (1.0 to 0.75 s). Every turret applies this shared
		// scale to its own fireRate in Start.
		switch (difficulty) {
			// A difficulty outside 0..2 leaves fireRateScale at whatever value it already held.
			case 0:
				fireRateScale = 2;
				break;
			case 1:
				fireRateScale = 1;
				break;
			case 2:
				fireRateScale = 0.75f;
				break;
		}
					
		forwardAdjustment = Vector3.forward * 6f;
		
		haveDoneStaticInit = true;
	}

		
	public virtual void  Start (){
		if (!haveDoneStaticInit) {
			DoStaticInit();
		}

		referenceCount ++;
		// Each instance scales its own inspector value once; for example, a fireRate of 1.5 at
		// difficulty 2 becomes 1.125 s between shots.
		fireRate *= fireRateScale;
		myTurret = transform.FindChild("turret").transform;
		turretPos = myTurret.position;
		mySupport = transform.FindChild("support").transform;		
	}
	
	public virtual IEnumerator FireBullets (){
		bulletFromPool poolBullet = null;
		
		while (isFiring) {
			// The wait comes before each shot, so the first bullet leaves fireRate seconds after
			// the turret becomes visible.
			yield return new WaitForSeconds(fireRate);
			
			poolBullet = bulletManager.GetPoolObjectTransform();
			poolBullet.myTransform.position = myTurret.position;
			poolBullet.myTransform.rotation = myTurret.rotation;
			// Moves the bullet a further 6 units along the turret's own forward axis, so it starts
			// ahead of the barrel.
			poolBullet.myTransform.Translate(forwardAdjustment);
			poolBullet.FireBulletAtPlayer(1, true);
		}
	}
	
	public virtual IEnumerator UpdateTurret (){
		while(true) {
			// Restores the pivot position because the previous pass translated the turret forward;
			// without this reset, the turret would drift 6 units on every update.
			myTurret.position = turretPos;
			myTurret.LookAt(player);
			Vector3 turretAngles = myTurret.localRotation.eulerAngles;
			// Dropping the roll keeps the barrel upright, and the support then copies only the
			// yaw, so the base turns with the barrel.
			turretAngles.z = 0;
			myTurret.localRotation = Quaternion.Euler(turretAngles);
			myTurret.Translate(forwardAdjustment);
			
			float lookY = myTurret.localRotation.eulerAngles.y;
			
			Vector3 supportAngles = mySupport.localRotation.eulerAngles;
			supportAngles.y = lookY;
			mySupport.localRotation = Quaternion.Euler(supportAngles);
	 		yield return new WaitForSeconds(turretUpdateTime);
		}
	}
	
	public virtual void  OnBecameVisible (){
		if (!isFiring) {
			isFiring = true;
		 	StartCoroutine("FireBullets");
		 	StartCoroutine("UpdateTurret");
 		}
	}
	
	public virtual void  OnBecameInvisible (){
		if (isFiring) {
			StopCoroutine("FireBullets");
			StopCoroutine("UpdateTurret");
			isFiring = false;
		}
	}
	
	/// <summary>
	/// Both coroutines stop but isFiring stays true, so OnBecameVisible will not restart them until
	/// OnBecameInvisible has cleared it.
	/// </summary>
	public virtual void HaveBeenKilled () {
		StopCoroutine("FireBullets");
		StopCoroutine("UpdateTurret");
	}
	
	public virtual void PlayerIsDead () {
		StopCoroutine("FireBullets");
		StopCoroutine("UpdateTurret");
	}
	
	public virtual void  OnDestroy (){
		if ((--referenceCount) == 0) {
			haveDoneStaticInit = false;
		}
	}
}
