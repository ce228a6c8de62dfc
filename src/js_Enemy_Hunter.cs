using UnityEngine;
using System.Collections;

[System.Serializable]
public class js_Enemy_Hunter : MonoBehaviour
{
	Transform myTransform;						//our transform
	Rigidbody myRigidbody;						//our rigidbody
	int myID;											//what object ID are we?
	
	//target manager stuff
	[System.NonSerialized]
	static Transform m_player;					//pointer to hoverShip
	[System.NonSerialized]
	static playerMainScript m_playerScript;	//pointer to playerMainScript.cs
	[System.NonSerialized]
	static bulletPoolManager m_bulletManager;
	[System.NonSerialized]
	static missilePoolManager m_missileManager;
	[System.NonSerialized]
	static GlobalTargetManagerScript m_targetManager;	//pointer to script controller
	
	//our trackers that we can follow
	[System.NonSerialized]
	static Transform[] trackerObject;		//transform pointer for all our trackers
	[System.NonSerialized]
	static trackerController[] trackerCnt;	//script pointer for all our trackers
	[System.NonSerialized]
	static int trackerTotal = 8;				//how many trackers are there
	[System.NonSerialized]
	static int m_nextChaseTracker;			//incremental index for chase trackers (we're sharing the same 3 trackers as thrusters and we're numbers 0-3)
	[System.NonSerialized]
	static int m_nextAttackTracker;			//incremental index for ground attack trackers (we're using trackers 4-8 and we're start at index 3)
	int m_useTracker;								//which tracker we're using now
	
	public float m_chaseTurnAmount;						//acceleration turn speed in air
	public float m_attackTurnAmount;						//acceleration turn speed in air
	Vector3 m_chaseMoveSpeed;							//defined speeds based on transform.forward, when multiplied will move us forward
	Vector3 m_attackMoveSpeed;							//defined speeds based on transform.forward, when multiplied will move us forward
	Vector3 m_reverseSpeed;								//defined speeds based on transform.forward, when multiplied will move us forward

	float m_sweepDistance;								//distance for when we do a sweep test
	
	//inspector values
	public Transform[] p_engineToAnimate;			//ship engines that we need to rotate
	public float p_bulletFireRate = 2;				//a value of 0 means don't fire
	public float p_missileFireRate = 2;				//a value of 0 means don't fire
	public float p_speed;								//how fast should we get moving towards objective
	public float p_distance;							//min distance to our objective
	//burst mode for bullets
	public bool p_burstMode;
	public int p_burstAmount;
	public float p_burstRange;
	public float p_burstDelay;
	//burst mode for missiles
	public bool p_burstMissileMode;
	public int p_burstMissileAmount;
	public float p_burstMissileRange;
	public float p_burstMissileDelay;
	
	public bool p_keepSwitchingTarget;
	
	Transform m_chaseDestination;						//our target location to fly towards before going into attack mode
	int m_chaseDestinationID;							//the ID of our target
	Transform m_attackDestination;						//our target location to fly towards before going into attack mode
	int m_attackDestinationID;							//the ID of our target
	float m_sqrDistance;									//used to calculate distance between our position and objective
	RaycastHit m_hit;										//used to check distance to objects from a raycast
	
	int m_activeState;									//store current state - ex: initial launch, planning mode, chase mode, attack mode
	int m_currentEvent;									//store current event - ex: new waypoint, turned towards waypoint, arrived at waypoint, etc
	bool m_expired;										//is this slot in use? this gets set low when we 'launch' and is set to high when we 'expire'
	bool m_trigger_PlayerTracker;						//are we in range?
	bool m_triggerForExclusion;						//do we need to be turned on when in exclusion zone?
	Vector3 m_bulletFwdAdjustment;					//bullets need to spawn in front of ship
	bool m_firingBullets;								//are we firing bullets?
	bool m_firingMissiles;								//are we firing missiles?
	float m_fireBulletTime;								//when can we fire next?
	float m_fireMissileTime;							//when can we fire next?
	
	bool m_nearPlayer;									//for the On-BecameVisible callback to track around player
	float m_prevRotate;									//keep track of last frame rotation to gather the rate of it
	byte m_poolID;											//what pool is this from - used when murdering object
	GameObject m_poolManager;							//our manager
	[System.NonSerialized]
	static bool m_useTrails;							//use trails at all?
	
	TrailRenderer[] m_engineTrail;					//trails for the engines
	float[] m_trailTime;									//original trail times - pausing during initial start up
	Vector3[] m_enginePos;								//engine positions after the launcher offset fix - restored on expiry
	
	show_Moving_OnRadar m_radarScript;				//to update blip when we become enabled
	
	/// <summary>
	/// All the fields set here are static and shared by every hunter, so this must run once before
	/// any ship launches.
	/// </summary>
	public virtual void DoStaticInit (){
		//target manager stuff
		m_player			= GameObject.Find("hoverShip").transform;
		m_playerScript	= (playerMainScript) m_player.GetComponent(typeof(playerMainScript));
		m_bulletManager = (bulletPoolManager) GameObject.Find("GlobalManager").GetComponent(typeof(bulletPoolManager));
		m_missileManager = (missilePoolManager) GameObject.Find("GlobalManager").GetComponent(typeof(missilePoolManager));
		m_targetManager 	= (GlobalTargetManagerScript) GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
		
		//get our global settings script
		globalSettings globSettings = (globalSettings) GameObject.Find("globalSettings").GetComponent(typeof(globalSettings));
		//find out what our quality settings are set to
		int qualityLevel = globSettings.GetQualityLevel();
		//0=Fastest, 1=Fast, 2=Simple, 3=Good, 4=Beautiful, 5=Fantastic
		if( qualityLevel >= 2) m_useTrails = true;
		else m_useTrails = false;
		
		int i;		//loop
		
		trackerObject = new Transform[trackerTotal];
		trackerCnt		= new trackerController[trackerTotal];
		
		for( i = 0; i < trackerTotal; i++){
			// Trackers are looked up by name, trackpoint1 to trackpoint8, and stored at index 0 to
			// 7.
			trackerObject[i]	= GameObject.Find("trackpoint" + (i+1).ToString()).transform;
			trackerCnt[i]		= (trackerController) trackerObject[i].GetComponent(typeof(trackerController));
		}
		m_nextChaseTracker 	= 0;
		// Attack trackers start at index 3 so the first pick advances to 4; chase trackers use 0
		// to 2.
		m_nextAttackTracker 	= 3;
	}
	
	public virtual void Start()
	{
		//me
		myTransform 	= transform;						//assign transform pointer
		myRigidbody 	= rigidbody;						//assign rigidbody pointer
		
		//calculate speeds
		m_chaseMoveSpeed		= Vector3.forward * (p_speed * 1.5f) * 50;
		m_attackMoveSpeed		= Vector3.forward * p_speed * 50;
		m_reverseSpeed			= -Vector3.forward * (p_speed / 2) * 50;
		
		m_sweepDistance		= myTransform.localScale.z / 2;		//divide by 2 because its an average between the x,z

		// Bullets start 0.6 of the ship's z scale ahead of its centre so they spawn outside its
		// own hull.
		m_bulletFwdAdjustment = Vector3.forward * (myTransform.localScale.z * 0.6f);

		//engine trails
		m_trailTime 		= new float[p_engineToAnimate.Length];
		m_engineTrail 		= new TrailRenderer[p_engineToAnimate.Length];
		m_enginePos 		= new Vector3[p_engineToAnimate.Length];
		for(int loop = 0; loop < p_engineToAnimate.Length; loop++){
			m_engineTrail[loop] 		= (TrailRenderer) p_engineToAnimate[loop].GetComponentInChildren(typeof(TrailRenderer));
			m_trailTime[loop] 		= m_engineTrail[loop].time;	//save original value
			// Trail time is held at zero until takeoff finishes so the trails don't streak across
			// the spawn point; event 14 restores the saved value.
			m_engineTrail[loop].time= (0);         			//pause the effect for now
			m_engineTrail[loop].enabled = false;			//turn off
			
			// The one-unit local shift is applied once here; every expiry puts the engine back at
			// the position saved below, so reuse of the pooled ship does not move it further.
			p_engineToAnimate[loop].transform.Translate(new Vector3(1, 0, 0), Space.Self);	//Fix the rocket launcher offset
			m_enginePos[loop] = p_engineToAnimate[loop].localPosition;
		}
		
		// The squared radius is stored once so each frame can compare against sqrMagnitude without
		// a square root; a p_distance of 10 gives 100.
		m_sqrDistance			= p_distance * p_distance;					//can't do a Vector3.Distance or Vector3.SqrDistance unless we know both points
		
		m_radarScript				= (show_Moving_OnRadar) gameObject.GetComponent(typeof(show_Moving_OnRadar));
		m_radarScript.SendMessage("DisableBlip");
		
		((hoverOverTerrain) gameObject.GetComponent(typeof(hoverOverTerrain))).SendMessage("SetShadowParent", gameObject);
		
		// Start runs once per pooled object; the ship stays idle until Launch switches it on.
		enabled 						= false;						//when we are 'spawned' this will be enabled, until then disable us
	}
	
	/// <summary>
	/// Pooled ships are reused, so everything Start set up must be reset here rather than there.
	/// </summary>
	public virtual void Launch()
	{
		//script only start() once, so reenable any components that were disabled
		myRigidbody.isKinematic = true;
		
		m_activeState		= 0;
		for(int loop = 0; loop < p_engineToAnimate.Length; loop++) m_engineTrail[loop].enabled = true;
		
		m_radarScript.SendMessage("EnableBlip");
		
		m_targetManager.numGunships +=1;			//debug track what's still active
		
		// The expired flag must be cleared before ChangeState, which ignores every request while
		// it is set.
		m_expired = false;
		enabled = true;
		ChangeState(2);
		
	}
	
	public virtual void Update()
	{
		float dif;			//temporary held until we need real rotation to be applied
		float frameTime = Time.deltaTime;
		// Clamping would let a long hitch apply several times its normal force and turn at once,
		// so any frame over 40 ms is treated as one 16 ms step instead of its real length.
		if( frameTime > 0.04f ) frameTime = 0.016f;		//long frames use a fixed step
		//handle in air movement based on cur state
		if( m_activeState == 4){	//== IN_AIR_CHASE_A
			Vector3 targetDir	= m_chaseDestination.position - myTransform.position;
			
			targetDir.y = 0;
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetDir), m_chaseTurnAmount * frameTime);
			
			//roll tilt
			//tilt left/right, -20 to 20 degrees
			dif				= m_prevRotate - myTransform.eulerAngles.y;		//rate of rotate
			// The yaw change since last frame is scaled by 4 into a bank angle, so a 3 degree turn
			// this frame gives a 12 degree roll, capped at 20 either way.
			float z		= Mathf.Clamp(dif * 4, -20, 20);
			myTransform.eulerAngles	= new Vector3(myTransform.eulerAngles.x, myTransform.eulerAngles.y, z);
			m_prevRotate 	= myTransform.eulerAngles.y;
			
			//move fwd only if still far away
			if(targetDir.sqrMagnitude > m_sqrDistance) myRigidbody.AddRelativeForce(m_chaseMoveSpeed * frameTime);
			else{
				ChangeState(6);		//at destination - move on
				return;					//will do next shot if we finish - otherwise just rotate towards destination for now
			}
		}
		else if( m_activeState == 6){	//== IN_AIR_ATTACK_A	
			Vector3 targetDir	= m_attackDestination.position - myTransform.position;
			targetDir.y = 0;
			//rotate towards new direction, and if there is still more rotation to do keep going
			if(targetDir.sqrMagnitude > m_sqrDistance){				//keep tryign to turn towards tracker and stop when close enough
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetDir), m_attackTurnAmount * frameTime);
				//tilt left/right, -20 to 20 degrees
				dif			= m_prevRotate - myTransform.eulerAngles.y;		//rate of rotate
				float z	= Mathf.Clamp(dif * 4, -20, 20);
				myTransform.eulerAngles	= new Vector3(myTransform.eulerAngles.x, myTransform.eulerAngles.y, z);
				m_prevRotate 	= myTransform.eulerAngles.y;

				bool doFront = true;
				
				// The sweep reach is half the z scale, so a ship scaled 8 deep checks 4 units
				// ahead along its facing.
				if( myRigidbody.SweepTest( myTransform.forward, out m_hit, m_sweepDistance ) )
				{
					// Only another enemy ahead makes the ship back off with reverse thrust instead
					// of pushing forward; any other hit still lets it move ahead.
					if(m_hit.transform.CompareTag("EnemyTarget"))		//then don't act like there is an obstacle
					{
							doFront = false;
							myRigidbody.AddRelativeForce(m_reverseSpeed * frameTime);
					}
				}

				if( doFront ) myRigidbody.AddRelativeForce(m_attackMoveSpeed * frameTime);		//keep moving, we are near tracker, but not 'within' it yet
			}
			else{			//we are close, the attack can be based on a quick look at the player to do actual shooting
				if( !p_keepSwitchingTarget ){
					//in attack mode, rotate towards player in range
					targetDir	= m_player.position - myTransform.position;
					targetDir.y = 0;
					myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetDir), m_attackTurnAmount * frameTime);
					
					//roll tilt
					//tilt left/right, -20 to 20 degrees
					dif			= m_prevRotate - myTransform.eulerAngles.y;		//rate of rotate
					float z		= Mathf.Clamp(dif * 4, -20, 20);
					myTransform.eulerAngles	= new Vector3(myTransform.eulerAngles.x, myTransform.eulerAngles.y, z);
					m_prevRotate 	= myTransform.eulerAngles.y;
				}
				else{							//we need to keep switching the target so player harassed on all sides, not a good solution for a fixed shooting position, but an actual enemy that can move around
					//move to next tracker and do the same check
					CycleToNextAttackTracker();
				}
			}
		}
		else{	//taking off or any other state - slowly turn towards the player
			Vector3 targetDir	= m_player.position - myTransform.position;
			targetDir.y = 0;
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(targetDir), (m_chaseTurnAmount / 10) * frameTime);
		}
		// Pitch is forced to zero after every state branch so the slerps toward targets never tilt
		// the nose, and roll is kept from the tilt step.
		myTransform.eulerAngles	= new Vector3(0, myTransform.eulerAngles.y, myTransform.eulerAngles.z);
	}
	
	public virtual void ChangeState(int newState)
	{
		// Once expired, no state change, including the restart of firing, can happen until Launch
		// clears the flag.
		if( m_expired ) return;					//when murdered do nothing
		
		switch( newState ){
			case 2:					//	STATE_INAIR_TAKEOFF	= 2
				m_activeState	= newState;
				StartCoroutine(DoTakeOff());
				break;
			
			case 4:					//	STATE_INAIR_CHASE		= 4
				// Missiles are started before bullets are stopped; both calls return at once if
				// nothing needs changing, so repeated entries are harmless.
				StartFireMissiles();
				StopFireBullets();
				PickChaseTracker();
				m_activeState = newState;
				break;
			
			case 6:					//	STATE_INAIR_ATTACK	= 6
				StartFireMissiles();
				StartFireBullets();
				PickAttackTracker();
				m_activeState=newState;
				break;
			
			// Expiry stops the weapons but leaves m_activeState as it was, so Update keeps
			// steering with the last state.
			case 8:					//	STATE_EXPIRED			= 8;
				StopFireBullets();
				StopFireMissiles();
				m_expired = true;
				break;
		}
	}
	
	/// <summary>
	/// Events 0 and 10 share the same rule: a waiting ship takes off, a ship in takeoff ignores it,
	/// any other state goes to attack.
	/// </summary>
	public virtual void NewEvent(int newEvent){
		switch(newEvent){
			//	Entered Player Zone
			case 0:		//EVENT_ENTER_PLAYER_RANGE = 0;
				switch( m_activeState ){
					case 0:	//STATE_WAITING_FOR_DROPZONE = 0;
						ChangeState(2);		//STATE_INAIR_TAKEOFF			
						break;
					case 2:
						break;
					default:
						ChangeState(6);	//STATE_INAIR_ATTACK
						break;
				}
				break;
			// Losing range stops missiles first, but entering the chase state restarts them at
			// once through StartFireMissiles.
			case 2:		//case EVENT_LOST_PLAYER_RANGE = 2;
				StopFireMissiles();
				ChangeState(4);			//STATE_INAIR_CHASE
				break;
		
			//	Checking Idling
			case 10:
				switch( m_activeState ){
					case 0:	//STATE_WAITING_FOR_DROPZONE = 0;
						ChangeState(2);		//STATE_INAIR_TAKEOFF			
						break;
					case 2:
						break;
					default:
						ChangeState(6);	//STATE_INAIR_ATTACK
						break;
				}
				break;
			
			
			//	we are readyto take off, sat in one position for a few seconds
			case 14:
				//reenable trail
				if(m_useTrails){
					for(int loop = 0; loop < p_engineToAnimate.Length; loop++) m_engineTrail[loop].time = m_trailTime[loop];
				}
				
				if(m_nearPlayer)
					ChangeState(6);	//player is near, go straight to attack
				else
					ChangeState(4);	//player isn't near, goto him
				break;
				
			case 12:	//case EVENT_OUT_OF_RADAR_RANGE = 12;
				ChangeState(4);
				break;
		}
	}
	
	public virtual void ObjectExpired()
	{
		m_expired = true;
		StopFireBullets();			//clear the firing flags too, or the relaunched ship never fires again
		StopFireMissiles();
		// Stopping coroutines first keeps a pending takeoff or firing loop from running on the
		// ship after it has gone back to the pool.
		StopAllCoroutines();		//so we don't murder ourselves twice, and also we don't want to get stuck in any coroutines
		enabled = false;			//turn ourselvers off so we don't do anything more
		myRigidbody.isKinematic = true;	//when we plop back down waiting state, we don't want to fly away because of a deactivated ControlCenter(script)
		
		m_targetManager.numGunships -=1;		//debug track what's still active
		
		//disable trail particles, to avoid streaking to our new position
		for(int loop = 0; loop < p_engineToAnimate.Length; loop++){
			m_engineTrail[loop].enabled = false;			//turn off
			p_engineToAnimate[loop].localPosition = m_enginePos[loop];	//restore the fixed rocket launcher offset
		}
		
		m_radarScript.SendMessage("DisableBlip");
		
		// The ship is parked far off the map before the pool is told it is free.
		myTransform.position = new Vector3(-1000, -1000, -1000);
		
		m_poolManager.SendMessage( "ReturnToPool", m_poolID );
	}
	
	public virtual void HaveBeenKilled()
	{
		m_expired = true;
		StopFireBullets();
		StopFireMissiles();
	}
	
	public virtual void PlayerIsDead()	//usually the player dies, so just go off and get lost
	{
		ChangeState(8);
	}
	
	/// <summary>
	/// Takeoff waits 0.8 seconds for the props, drops kinematic mode, then climbs for one more
	/// second before event 14 starts the chase or attack.
	/// </summary>
	public virtual IEnumerator DoTakeOff()
	{
		//zero out rotation
		myTransform.eulerAngles = new Vector3(0, myTransform.eulerAngles.y, 0);	
		
		//spin props up
		for( int loop = 0; loop < p_engineToAnimate.Length; loop++ ) p_engineToAnimate[loop].animation.Play();
		
		//wait for props to spin up to normal speed
		yield return new WaitForSeconds(0.8f);
		myRigidbody.isKinematic = false;
		
		//wait another couple seconds just to get height before we start chasing
		yield return new WaitForSeconds(1);
		
		//notify our distance script that we can start rotating and firing
		NewEvent(14);			//EVENT_PAST_GROUND_DISTANCE = 14;
	}
	
	public virtual void DoTracking()	//this object has a defensive/offensive role, this enemy is the offensive tracker mode
	{
		PickChaseTracker();		//go to a tracker inbetween the protectees
	}
	
	public virtual void DoSurround()	//this method is for offensive/defensive attack behavior
	{
	}
	
	public virtual void PickChaseTracker()
	{
		// The shared index is advanced before use, so the first ship after DoStaticInit takes
		// tracker 1, not 0; it wraps within 0 to 2, shared by every hunter.
		m_nextChaseTracker++;
		if( m_nextChaseTracker >= 3 ) m_nextChaseTracker = 0;
		
		//assign the closest tracker to go to as our destination to start heading towards
		m_chaseDestination 			= trackerObject[m_nextChaseTracker];
		m_chaseDestinationID			= m_nextChaseTracker;
	}
	
	public virtual void PickAttackTracker()
	{
		// The shared index starts at 3 and is advanced first, so attack picks run 4, 5, 6, 7, then
		// wrap back to 3; every hunter takes the next one in turn.
		m_nextAttackTracker++;
		if( m_nextAttackTracker >= trackerTotal ) m_nextAttackTracker = 3;
		m_useTracker 		= m_nextAttackTracker;
		
		//assign the closest tracker to go to as our destination to start heading towards
		m_attackDestination 		= trackerObject[m_useTracker];
		m_attackDestinationID	= m_useTracker;
	}
	
	public virtual void CycleToNextAttackTracker()
	{	
		// Cycling moves only this ship's own index, not the shared counter, and keeps it in the
		// range 3 to 6.
		m_useTracker++;	
		
		if( m_useTracker >= 7 ) m_useTracker = 3;
		
		m_attackDestination 		= trackerObject[m_useTracker];
		m_attackDestinationID	= m_useTracker;
	}
	
	//sent by enter tracker
	public virtual void OnTriggerEnter(Collider c)
	{
		//if collided with the player and we are not in state STATE_DEPLOYED already
		if(c.CompareTag("playerTracker") && !m_trigger_PlayerTracker){		//for triggers the string is CompareTag
			// Entering range turns the script back on even if it was disabled, so steering
			// resumes.
			enabled = true;
			m_trigger_PlayerTracker = true;
			NewEvent(0);		//EVENT_ENTER_PLAYER_RANGE = 0;
		}
	}
	
	//sent by enter tracker
	public virtual void OnTriggerExit(Collider c)
	{
		//if collided with the player and we are not in state STATE_RETRIEVED already
		if(c.CompareTag("playerTracker") && m_trigger_PlayerTracker){		//for triggers the string is CompareTag
			m_trigger_PlayerTracker = false;
			NewEvent(2);		//EVENT_LOST_PLAYER_RANGE = 2;
		}
	}
	
	public virtual void OnBecameInvisible()
	{
		m_nearPlayer = false;
		NewEvent(12);		//out of view - go back to chasing
	}
	
	public virtual void OnDestroy(){		//only when scene is changed
		m_expired = true;
		StopFireBullets();
		StopFireMissiles();
	}
	
	
	//enemy firing rules
	public virtual void StartFireBullets(){	//shoot!
		// A fire rate of zero disables bullets; the flag check keeps a second coroutine from
		// starting while one already runs.
		if( m_firingBullets || m_expired || !enabled || p_bulletFireRate == 0 ) return;
		
		m_firingBullets = true;
		try{
			// Coroutines are started by name so StopFireBullets can stop them by the same name
			// string.
			if(!p_burstMode) StartCoroutine("FireBullets");
			else				  StartCoroutine("FireBurstBullets");
		}
		catch (System.Exception){
		}		
	}
	
	public virtual void StopFireBullets(){	//don't shoot!
		if(m_firingBullets){
			m_firingBullets = false;
			// The mode flag must not change while firing, or the stop call names the other
			// coroutine and the running one keeps going.
			if(!p_burstMode) StopCoroutine("FireBullets");
			else				  StopCoroutine("FireBurstBullets");
			// Stopping sets the earliest next shot one full interval later, so stopping and
			// restarting quickly cannot fire faster than the rate.
			m_fireBulletTime = Time.time + p_bulletFireRate;		//set pointer - this is removed from all delays
		}
	}
	
	public virtual IEnumerator FireBullets()
	{
		bulletFromPool poolBullet = null;
			
		// The first shot waits out any remaining cooldown from the last stop before the loop
		// begins.
		if( Time.time < m_fireBulletTime) yield return new WaitForSeconds(m_fireBulletTime - Time.time);	//as a precaution for exceptions that cancel our desired delay time
		
		while(m_firingBullets){
			poolBullet = m_bulletManager.GetPoolObjectTransform();
			poolBullet.myTransform.position = myTransform.position;
			poolBullet.myTransform.rotation = myTransform.rotation;
			poolBullet.myTransform.Translate(m_bulletFwdAdjustment);
			poolBullet.FireBulletAtPlayer(1, true);
			
			yield return new WaitForSeconds(p_bulletFireRate);
		}
	}
	
	public virtual IEnumerator FireBurstBullets()
	{
		bulletFromPool poolBullet = null;
			
		if( Time.time < m_fireBulletTime) yield return new WaitForSeconds(m_fireBulletTime - Time.time);	//as a precaution for exceptions that cancel our desired delay time
		
		while(m_firingBullets){
			for( byte loop = 0; loop < p_burstAmount; loop++){
				poolBullet = m_bulletManager.GetPoolObjectTransform();
				poolBullet.myTransform.position = myTransform.position;
				poolBullet.myTransform.rotation = myTransform.rotation;
				poolBullet.myTransform.Translate(m_bulletFwdAdjustment);	//spawn in front of our ship
				// Burst bullets aim straight at the player and then get up to p_burstRange degrees
				// of random spread on y and z.
				poolBullet.myTransform.LookAt(m_player);						//rotate on the y axis towards player
				poolBullet.myTransform.Rotate(0, Random.Range(-p_burstRange, p_burstRange), Random.Range(-p_burstRange, p_burstRange));	//introduce rotational variation on the x,z axis
				poolBullet.FireBulletAtPlayer(1, false);
				
				// Each shot in a burst waits p_burstDelay, and the whole burst then waits the full
				// fire rate before the next.
				yield return new WaitForSeconds(p_burstDelay);
			}
			
			yield return new WaitForSeconds(p_bulletFireRate);		//wait for next burst of shots
		}
	}
	
	public virtual void StartFireMissiles(){	//shoot!
		// A fire rate of zero disables missiles; the flag check keeps a second missile loop from
		// starting.
		if( m_firingMissiles || m_expired || !enabled || p_missileFireRate == 0 ) return;
		
		m_firingMissiles = true;
		try{
			if(!p_burstMissileMode) StartCoroutine("FireMissiles");
			else				  StartCoroutine("FireBurstMissiles");
		}
		catch (System.Exception){
		}		
	}
	
	public virtual void StopFireMissiles(){	//don't shoot!
		if(m_firingMissiles){
			m_firingMissiles = false;
			if(!p_burstMissileMode) StopCoroutine("FireMissiles");
			else				  StopCoroutine("FireBurstMissiles");
			// Stopping sets the earliest next missile one full interval later, so a quick restart
			// cannot beat the rate.
			m_fireMissileTime = Time.time + p_missileFireRate;		//set pointer - this is removed from all delays
		}
	}
	
	public virtual IEnumerator FireMissiles()
	{
		Transform poolMissile = null;
		if(Time.time < m_fireMissileTime) yield return new WaitForSeconds(m_fireMissileTime - Time.time);	//as a precaution for exceptions that cancel our desired delay time
			
		while(m_firingMissiles){			
			poolMissile = m_missileManager.GetPoolObjectTransform();
			// An empty missile pool skips the shot but keeps the loop timing.
			if( poolMissile != null )
			{
				poolMissile.position = myTransform.position;
				// Missiles start 15 units above the ship along their own up axis.
				poolMissile.Translate(Vector3.up * 15);			//so missile isn't buried next to launcher
				poolMissile.SendMessage("FireAtPlayer");
			}
			yield return new WaitForSeconds(p_missileFireRate);
		}
	}
	
	public virtual IEnumerator FireBurstMissiles()
	{
		Transform poolMissile = null;
		if(Time.time < m_fireMissileTime) yield return new WaitForSeconds(m_fireMissileTime - Time.time);	//as a precaution for exceptions that cancel our desired delay time
			
		while(m_firingMissiles){			
			for( byte loop = 0; loop < p_burstMissileAmount; loop++){
				poolMissile = m_missileManager.GetPoolObjectTransform();
				if( poolMissile != null ){
					poolMissile.position = myTransform.position;
					poolMissile.Translate(Vector3.up * 15);			//so missile isn't buried next to launcher
					poolMissile.SendMessage("FireAtPlayer");
					poolMissile.Rotate(Random.Range(-p_burstMissileRange, p_burstMissileRange), 0, Random.Range(-p_burstMissileRange, p_burstMissileRange));	//introduce rotational variation on the x,z axis
				
					yield return new WaitForSeconds(p_burstMissileDelay);
				}
			}
			yield return new WaitForSeconds(p_missileFireRate);
		}
	}
	
	public virtual void AssignPoolId( int id ){
		// The pool id is cut to a byte, so only ids 0 to 255 come back to the pool intact.
		m_poolID	= (byte) id;
	}
	public virtual void AssignPoolManager( GameObject manager ){
		m_poolManager = manager;
	}
	
	public virtual void SetBurstShotMode( bool burst ){
		p_burstMode = burst;
	}
	
}
