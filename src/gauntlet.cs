/*
 * Builds and runs a long, narrow level. Awake collects the manager, camera and input references,
 * sets the bounds and sets the ship's proximity size to 1200. Start narrows the bounds, moves the
 * right wall out to x 1600, lays out fixed rows of tractor beams and turrets, starts the clock
 * countdown and launches the endless DropGunship loop. When the player touches this object's
 * trigger, the ship freezes, the clock stops and the game ends 2.5 seconds later.
 */
using UnityEngine;
using System.Collections;

public class gauntlet : MonoBehaviour {
	
	GlobalTargetManagerScript globalTargetManager;
	myCamera cameraScript;
	inputPlatformHandler inputHandler;
	
	
	Transform player;
	public Transform airdrop;
	public Transform turret;
	public Transform tractorbeam;
	
	RaycastHit hit;
	
	int maxGunships;
	float gunshipSpawnTime;
	
	
	public virtual void Awake () {
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find ("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
		cameraScript = (myCamera)GameObject.Find("MainCamera").GetComponent(typeof(myCamera));
		inputHandler = (inputPlatformHandler)GameObject.Find ("inputControllers").GetComponent (typeof(inputPlatformHandler));
		
		//bounding area for ai and death zone for player
		globalTargetManager.SetBoundingArea(-1400, 1400, 150, -150, 50);
		//get player reference
		player = GameObject.Find("hoverShip").transform; 
			
		player.SendMessage("SetProximitySize", 1200);
		
		maxGunships = 5;
		gunshipSpawnTime = 5.0f;
		
		try {
			globalSettings settings = null;
			settings = (globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings));
			globalSettings.radarExtraScaling = globalSettings.RadarSize_SMALL;
		}catch (System.Exception){}
	}
	
	public virtual void Start () {				
		//make boundaries exit
		globalTargetManager.SetBoundingArea(-1400, 1400, 120, -130, 50);
		GameObject boundaries = GameObject.Find("Boundaries");
		GameObject rightwall = GameObject.Find("rightwall");
		rightwall.transform.position = new Vector3(1600,0,0);
		
		
		//set the level up
		CreateEnemies();
				
		//set global manager
		globalTargetManager.SetRegenTime(0);
		globalTargetManager.SetCountdownCallbackComp(this);
		globalTargetManager.StartClockCountdown(3, 0);
		
		//start spawning
		StartCoroutine("DropGunship");
		
		//temp shield
		player.SendMessage("ActivateShield");
	}
	
	public virtual IEnumerator DropGunship () {
		Vector3 pos = new Vector3();
		
		while (true) {
			yield return new WaitForSeconds(gunshipSpawnTime);
			
			// The check runs every gunshipSpawnTime seconds and drops an airdrop only when the
			// player is past x -1000 and the manager's numGunships is below maxGunships (5). Each
			// drop lands 300 units behind the player on x, at a random z from -80 to 79, because
			// the integer Random.Range excludes its maximum.
			if (player.position.x > -1000 && globalTargetManager.numGunships<maxGunships) {
				pos = new Vector3(player.position.x-300, 10, Random.Range(-80, 80));
				Instantiate(airdrop, pos, Quaternion.identity);
			}
		}
	}
	
	
	public virtual IEnumerator OnTriggerEnter (Collider other) {
		
		if(other.tag.Equals("Player")) {	
			cameraScript.LockCamera();
			inputHandler.DisableControls();
			playerMainScript playerScript = (playerMainScript)player.GetComponent(typeof(playerMainScript));
			playerScript.MoveLeftRight(0);
			playerScript.MoveForwardBack(0);
			playerScript.MoveAngle(90, 50);
			playerScript.DisablePause(true);
			globalTargetManager.StopClock();
				
			yield return new WaitForSeconds(2.5f);
		
			globalTargetManager.EndGameInstantly();
		}
	}
	
	public virtual void CreateEnemies() {
		float cb_pos = 197.5f;
		
		int r;
		int c;
		Vector3 pos;
		Transform enemy = null;
			
		// The int cast after each step truncates toward zero, so negative columns advance by 241:
		// -1005, -764, -523, -282 and -41. Rows run 96, -4 and -104; the turret offset would put
		// the last row's turret at z -154, which the check below drops.
		for(c=-1005; c<0; c=(int)(c+240.5f)) {
			for(r=96; r > -110; r-=100) {
				pos = new Vector3(c, 200, r);
				enemy = (Transform) Instantiate(tractorbeam, pos, Quaternion.identity);
				MoveToGround(enemy);
				
				pos = new Vector3(c+55, 200, r-50);
				if (pos.z>-150) {
					enemy = (Transform) Instantiate(turret, pos, Quaternion.identity);
					MoveToGround(enemy);
				}
			}
		}
		
		// With positive values, truncation gives steps of 240: columns 197, 437, 677, 917 and
		// 1157. Tractor beams sit at z 96, 28, -40 and -108, and turrets at 70, -10 and -90.
		for(c=(int)cb_pos; c<1200; c=(int)(c+240.5f)) {
			for(r=96; r > -130; r-=68) {
				pos = new Vector3(c, 200, r);
				enemy = (Transform) Instantiate(tractorbeam, pos, Quaternion.identity);
				MoveToGround(enemy);
			}
			
			for(r=70; r > -130; r-=80) {
				pos = new Vector3(c+55, 200, r);
				enemy = (Transform) Instantiate(turret, pos, Quaternion.identity);
				MoveToGround(enemy);
			}
		}
		
		//ends
		for(c=-1128; c<-200; c+=241) {
			pos = new Vector3(c, 200, 185);
			enemy = (Transform) Instantiate(tractorbeam, pos, Quaternion.identity);
			MoveToGround(enemy);
			
			pos = new Vector3(c, 200, -191);
			enemy = (Transform) Instantiate(tractorbeam, pos, Quaternion.identity);
			MoveToGround(enemy);
		}
		
		for(c=-226; c<1200; c+=180) {
			pos = new Vector3(c, 200, 185);
			enemy = (Transform) Instantiate(tractorbeam, pos, Quaternion.identity);
			MoveToGround(enemy);
			
			pos = new Vector3(c, 200, -191);
			enemy = (Transform) Instantiate(tractorbeam, pos, Quaternion.identity);
			MoveToGround(enemy);
		}
	}
	
	public virtual void MoveToGround (Transform obj) {
		// Needs a rigidbody on obj. When a downward sweep of up to 500 units meets a Ground-tagged
		// surface, the object is lowered to 4 units above it; a hit at distance 190 moves it down
		// 186.
		if (obj.rigidbody.SweepTest(-Vector3.up, out hit, 500)) {
			if (hit.transform.tag == "Ground")
				obj.Translate(-Vector3.up*(hit.distance-4));
		}
	}
	
	public virtual void CountdownExpired() {}
}
