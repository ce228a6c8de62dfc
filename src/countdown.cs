/*
 * Sets up a timed arena level. Awake gives the global target manager the arena bounds, keeps its
 * own copy shrunk by the spawn border, sets the radar size and, below quality 3, hides the grid
 * effects and gives the arena flatMaterial. Start tunes the sibling target creator by difficulty
 * and registers this component with the manager before starting its clock countdown and the
 * spawning. CountdownExpired halts spawning, freezes the ship, detonates a smart bomb on it and
 * ends the game five seconds later through EndGame.
 */
using UnityEngine;
using System.Collections;

public class countdown : MonoBehaviour {
	
	public Transform smartBomb;
	private inputPlatformHandler inputHandler;
	
	
	Transform player;
	GlobalTargetManagerScript globalTargetManager;
	globalSettings settings;
	
	float leftBound = -430;
	float rightBound = 425;
	float topBound = 430;
	float bottomBound = -425;
	float spawnBorder = 80;
	
	js_timedTargetCreator targetCreator;
	
	public GameObject[] gridEffects;
	public GameObject arenaModel;
	
	public Material flatMaterial;
	
	
	public virtual void Awake () {
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find ("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
		globalTargetManager.SetBoundingArea(leftBound, rightBound, topBound, bottomBound, 10);
		
		// Worked numbers: -430+80 gives -350, 425-80 gives 345, 430-80 gives 350 and -425+80 gives
		// -345; the manager already received the unshrunk values above, so these two steps must
		// stay in this order.
		leftBound = leftBound+spawnBorder;
		rightBound = rightBound-spawnBorder;
		topBound = topBound-spawnBorder;
		bottomBound = bottomBound+spawnBorder;
		
		// GameObject.Find returns null when nothing matches, so a missing settings object throws
		// here, and the catch leaves settings null and the radar scale unchanged.
		try {
			settings = (globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings));
			globalSettings.radarExtraScaling = globalSettings.RadarSize_SMALL;					
		}catch (System.Exception){}
		
		targetCreator = (js_timedTargetCreator)transform.GetComponent(typeof(js_timedTargetCreator));
		
		int qual = settings.GetQualityLevel();
		if (qual < 3) {
			for (var x = 0; x < gridEffects.Length; x++) {
				gridEffects[x].renderer.enabled = false;
				gridEffects[x].active = false;
			}
			arenaModel.renderer.material = flatMaterial;
		}
	}
		
	public virtual void Start () {		
		//get control reference
		inputHandler = (inputPlatformHandler)GameObject.Find ("inputControllers").GetComponent (typeof(inputPlatformHandler));

		//get player reference
		player = GameObject.Find("hoverShip").transform; 
		
		
		//reset score
		settings.ResetLevelState();
		//set spawning variables
		int diff =  settings.difficultySelection;
		// Only difficulties 0, 1 and 2 are handled; any other value leaves the creator's own spawn
		// settings in place, and difficulty 0 sets no burst gunship times.
		if (diff == 0) {
			//set spawn parameters
			targetCreator.SetSpawnNumbers(1, 3, 4);
			targetCreator.SetMissileHunterTimes(0, 0, 0);
			targetCreator.SetSpawnTimes(12, 5, 0.1f, 30);
		} else if (diff == 1) {
			targetCreator.SetSpawnNumbers(2, 4, 6);
			targetCreator.SetMissileHunterTimes(0, 1, 30);
			targetCreator.SetBurstGunshipHunterTimes(0, 1, 60);
			targetCreator.SetSpawnTimes(8, 3.5f, 0.1f, 25);
		} else if (diff == 2) {
			targetCreator.SetSpawnNumbers(3, 4, 8);
			targetCreator.SetMissileHunterTimes(1, 2, 30);
			targetCreator.SetBurstGunshipHunterTimes(0, 2, 45);
			targetCreator.SetSpawnTimes(6,2,0.1f,20);	
		}
		
		
		//setup global manager
		if (globalTargetManager) {
			globalTargetManager.SetEndlessMode(true);
			globalTargetManager.SetRegenTime(0);
			globalTargetManager.SetCountdownCallbackComp(this);
			globalTargetManager.StartClockCountdown(3, 0);
		}
		
		//start spawning
		targetCreator.StartSpawning();
		
		
		//temp shield
		player.SendMessage("ActivateShield");
	}
	

	public virtual void CountdownExpired () { //called after the required time limit has passed.
		targetCreator.StopSpawning();
		
		playerMainScript script = (playerMainScript)player.GetComponent(typeof(playerMainScript));
		script.ActivateShield();
		script.DisablePause(true);
		
		script.MoveAngle(0);	
		inputHandler.DisableControls();

		script.MoveAngle(0, 0);
		script.MoveLeftRight(0);
		script.MoveForwardBack(0);
		
		Transform bomb = (Transform)Instantiate(smartBomb, player.position, player.rotation);
		bomb.SendMessage("ExplodeBomb", 5);
		
		// EndGame is started by its name as a string, so renaming that method stops the game from
		// ending.
		StartCoroutine("EndGame");
	}
	
	public virtual IEnumerator EndGame () {	
		yield return new WaitForSeconds(5.0f);
		
		//turn off the targets
		globalTargetManager.EndGameInstantly();
	}
}
