/*
 * Runs a pooled homing missile: a parked state, a straight climb, then steering toward the player.
 * Start parks it disabled at offscreenVec. Fire points it straight up, enables it and starts a
 * timed self-expiry. Update climbs launchHeightAmount units, then steers toward the player. A hit,
 * a timeout or PlayerIsDead calls ObjectExpired, which parks it again. The static fields are
 * shared by all missiles and are set by DoStaticInit, which missilePoolManager sends to its first
 * missile in Awake, before any missile's Start reads offscreenVec.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class missileFromPool : MonoBehaviour {
	private Transform myTransform;
	private Collider myCollider;
	private Renderer myRenderer;
	private AudioSource myAudio;

	[System.NonSerialized]
	private static damagePoolManager damagePool;
	[System.NonSerialized]
	private static explosionPoolManager explosionPool;

	[System.NonSerialized]
	private static Transform player;

	[System.NonSerialized]
	private static Vector3 speedVector;
	[System.NonSerialized]
	private static float objectSpeed = 150;

	[System.NonSerialized]
	private static int turningCircle = 7;
	[System.NonSerialized]
	private static float selfLifeTime = 4;

	[System.NonSerialized]
	private static Vector3 offscreenVec;

	private float launchHeight;
	[System.NonSerialized]
	private static float launchHeightAmount = 70;
	
	[System.NonSerialized]
	private static bool haveDoneInit = false;

	private bool launchMode = true;

	/// <summary>
	/// Guard so each flight ends only once; Fire clears it.
	/// </summary>
	private bool objectHitOrExpired = false;

	private TrailRenderer myTrail;
	/// <summary>
	/// The trail's original length, saved so Fire can restore it after parking has zeroed it.
	/// </summary>
	private float trailTime;

	public virtual void  DoStaticInit (){
		damagePool = (damagePoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(damagePoolManager));
		explosionPool = (explosionPoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(explosionPoolManager));

		player = GameObject.Find("hoverShip").transform;

		speedVector = Vector3.forward * objectSpeed;

		offscreenVec = new Vector3(-9960,-9960,-9960);

		haveDoneInit = true;
	}

	public virtual void  Start (){
		myTransform = transform;
		myCollider = collider;
		myCollider.enabled = false;
		myRenderer = renderer;
		myRenderer.enabled = false;
		myAudio = audio;

		bool useExtraDetails;
		try{
			useExtraDetails = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseExtraDetails();
		}catch(System.Exception){
			useExtraDetails = true;
		}

		try	{
			// If no child has a TrailRenderer, the access throws and myTrail is set to null.
			myTrail = ((TrailRenderer)((TrailRenderer)gameObject.GetComponentInChildren(typeof(TrailRenderer))).renderer);
			trailTime = myTrail.time;
		}catch(System.Exception){
			myTrail = null;
		}

		if(myTrail){
			myTrail.enabled = false;
			// A zero trail time keeps no trail history while the missile is parked.
			myTrail.time = 0;
		}

		myTransform.position = offscreenVec;
		objectHitOrExpired = false;
		// Update does not run until Fire enables the script.
		enabled = false;
	}

	public virtual void  Update (){
		float deltaTime = Time.deltaTime;
		// A frame longer than 0.25 s, or a NaN frame time, moves nothing. For example, 0.3 s
		// becomes 0.
		if(!(deltaTime <= 0.25f)){
			deltaTime = 0;
		}

		if(launchMode){
			// During the climb the missile flies along the upward heading Fire gave it, with no
			// steering.
			if(myTransform.position.y >= launchHeight){
				launchMode = false;
			}
		}else{
			Vector3 targetVec = player.position - myTransform.position;
			// Each frame turns a share of the way toward the player: 7 × 0.016 ≈ 0.11 at 60 fps.
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetVec), turningCircle * deltaTime);
		}

		// Translate uses local space, so the missile moves along its own forward at objectSpeed,
		// 150 units per second.
		myTransform.Translate(speedVector * deltaTime);
	}

	public virtual IEnumerator  SelfExpire (){
		yield return new WaitForSeconds(selfLifeTime);
		explosionPool.CreateExplosion(0.4f, myTransform.position, myTransform.rotation, true);
		ObjectExpired();
	}

	public virtual void  ObjectExpired (){
		if(objectHitOrExpired){
			return;
		}
		objectHitOrExpired = true;
		StopCoroutine("SelfExpire");

		if(myTrail){
			myTrail.enabled = false;
			myTrail.time = 0;
		}
		myRenderer.enabled = false;
		myCollider.enabled = false;

		Quaternion	localRot = myTransform.localRotation;
		// Resets the pitch to 0 before parking. Fire sets it to -90 on the next launch.
		Vector3 eulerA = localRot.eulerAngles;eulerA.x = 0;localRot.eulerAngles = eulerA;
		myTransform.localRotation = localRot;

		myTransform.position = offscreenVec;
		enabled = false;
	}

	public virtual void  Fire (){
		Quaternion	localRot = myTransform.localRotation;
		Vector3 eulerA = localRot.eulerAngles;eulerA.x = -90;localRot.eulerAngles = eulerA;
		myTransform.localRotation = localRot;

		StopCoroutine("SelfExpire");
		objectHitOrExpired = false;
		launchMode = true;
		// The climb ends 70 units above the height at firing.
		launchHeight = myTransform.position.y + launchHeightAmount;
		SendMessage("ResetTargetManager");
		myCollider.enabled = true;
		myRenderer.enabled = true;
		if(myTrail){
			myTrail.enabled = true;
			myTrail.time = trailTime;
		}
		enabled = true;
		// The earlier StopCoroutine means a re-fired missile gets a fresh 4-second lifetime.
		StartCoroutine("SelfExpire");

		myAudio.Play();
	}

	public virtual void  FireAtPlayer (){
		Fire();
	}

	public virtual void  FireAtEnemy (){
		Fire();
	}

	public virtual void  OnTriggerEnter ( Collider other  ){
		// Player or shield contact always counts, even during the climb. Enemy targets, bullets
		// and ground are ignored until the climb ends.
		if(other.tag.Equals("Player")||other.tag.Equals("Shield")){
			player.SendMessage("RegisterHit", 2);
			explosionPool.CreateExplosion(0.5f, myTransform.position, myTransform.rotation, true);
			ObjectExpired();
		}else if(!launchMode){
			if(other.tag.Equals("EnemyTarget")||other.tag.Equals("Bullet")||other.tag.Equals("Ground")){
				ObjectExpired();
			}
		}
	}

	public virtual void  PlayerIsDead (){
		ObjectExpired();
	}
}
