/*
 * Makes an enemy lock onto the player ship with a tractor beam when the player enters its trigger,
 * drawing a line from the parent turret to the player while the lock lasts. A lock ends after
 * releaseTime seconds, when the player leaves the trigger, or when this enemy is killed or
 * destroyed. ReleaseLock frees the player and starts a cooldown of the same length before another
 * lock can begin. The cooldown flag is raised by UpdateBeam and cleared only by StartCooldown.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyBehaviourTractorBeam : MonoBehaviour {
	/// <summary>
	/// Shared by every instance and used both as the longest lock and as the cooldown, so with 4 a
	/// player is held for at most 4 s and then left free for at least 4 s.
	/// </summary>
	static float releaseTime = 4;
	
	private GameObject playerObj;
	private playerMainScript playerScript;
	private Transform playerTransform;
	private Transform myTransform;
	private AudioSource myAudio;
	private LineRenderer line;
	private bool haveLock = false;
	private bool cooldown = false;
	private float beamUpdateTime = 0.03f;
	private Vector3 forwardAdjustment;
	private Transform myTurret;
	private bool isDestroyed = false;
	
	public virtual void  Awake (){

		playerObj = GameObject.Find("hoverShip");
		playerScript = playerObj.GetComponent(typeof(playerMainScript)) as playerMainScript;
		playerTransform = playerObj.transform;
		myTransform = transform;
		myAudio = audio;
	
		line = GetComponentInChildren(typeof(LineRenderer)) as LineRenderer;
		line.SetPosition(0, myTransform.position);
		
		forwardAdjustment = Vector3.forward * 5f;
		
		if (line) { line.enabled = false; }
		
		haveLock = false;

		bool detailEnabled;
		
		// If the settings object or its component is absent, the lookup throws and the beam falls
		// back to the detailed refresh interval.
		try {
			detailEnabled = (GameObject.Find("globalSettings").GetComponent(typeof(globalSettings)) as globalSettings).UseExtraDetails();
		} catch (System.Exception) {
			detailEnabled = true;
		}
			
		if (detailEnabled) {
			beamUpdateTime = 0.04f;
		} else {
			beamUpdateTime = 0.06f;
		}
	}
  	
	public virtual void  Start (){
		myTurret = transform.parent.transform;
	}

	public virtual IEnumerator UpdateBeam (){
		// StartCoroutine runs this up to its first yield at once, so the cooldown is already
		// raised before OnTriggerEnter returns and a second trigger cannot relock.
		cooldown = true;
		
		while (true) {
			line.SetPosition(0, myTurret.position);
			line.SetPosition(1, playerTransform.position);

			yield return new WaitForSeconds(beamUpdateTime);
		}
	}

	public virtual IEnumerator TractorBeamTimeout (){
		yield return new WaitForSeconds(releaseTime);
		ReleaseLock();
	}
	
	public virtual void  OnTriggerEnter ( Collider c  ){
		if (c.CompareTag("Player") && !cooldown) {
			playerScript.TractorLock();
			haveLock = true;
			
			// Started by name so that OnTriggerExit and PlayerIsDead can stop it by name.
			StartCoroutine("TractorBeamTimeout");
			line.SetPosition(1, playerObj.transform.position);
			line.enabled = true;
			StartCoroutine("UpdateBeam");
			myAudio.Play();
		}
	}
	
	public virtual void  OnTriggerExit ( Collider c  ){
		if (c.CompareTag("Player")) {
			StopCoroutine("TractorBeamTimeout");
			ReleaseLock();
		}
	}

	public virtual void  HaveBeenKilled (){
		Debug.Log("HaveBeenKilled");
		isDestroyed = true;
		StopAllCoroutines();
		ReleaseLock();
	}
	
	/// <summary>
	/// Hides the beam and clears the lock flag, but does not call TractorRelease or start a
	/// cooldown.
	/// </summary>
	public virtual void PlayerIsDead () {
		StopCoroutine("TractorBeamTimeout");
		StopCoroutine("UpdateBeam");
		line.enabled = false;
		myAudio.Stop();
		haveLock = false;
	}
	
	public virtual void  OnDestroy (){
		isDestroyed = true;
		StopAllCoroutines();
		ReleaseLock();
	}
	
	public virtual void ReleaseLock (){
		StopCoroutine("UpdateBeam");
		
		// haveLock stops a second release, for example a trigger exit after the timeout has
		// already released, from calling TractorRelease twice.
		if (haveLock) {
			playerScript.TractorRelease();
			myAudio.Stop();
			haveLock = false;
			line.enabled = false;
			
			// HaveBeenKilled and OnDestroy set isDestroyed first, so no cooldown coroutine is
			// started on a dying enemy.
			if (!isDestroyed) {
				StartCoroutine("StartCooldown");
			}
		}
	}
	
	public virtual IEnumerator StartCooldown (){
		yield return new WaitForSeconds(releaseTime);
		cooldown = false;

	}
}
