/*
 * Sets up an endless arena level. Awake gives the global target manager the arena bounds, keeps
 * its own copy shrunk by 50 on each side and shows the cloud object only above quality 2. Start
 * resets the level state, applies difficulty-based spawn settings to the sibling target creator,
 * spreads spawns across the level, and then starts the manager's clock and the spawning.
 */
using UnityEngine;

public class downpour : MonoBehaviour {
	
	Transform player;
	GlobalTargetManagerScript globalTargetManager;
	globalSettings settings;
	
	public GameObject m_CloudObject;
	
	float leftBound = -440;
	float rightBound = 440;
	float topBound = 440;
	float bottomBound= -440;
	float spawnBorder = 50; 
	
	js_timedTargetCreator targetCreator;
	
	public virtual void Awake () {
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find ("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
		globalTargetManager.SetBoundingArea(leftBound, rightBound, topBound, bottomBound, 10);
		
		leftBound = leftBound+spawnBorder;
		rightBound = rightBound-spawnBorder;
		topBound = topBound-spawnBorder;
		bottomBound = bottomBound+spawnBorder;
		
		// Any exception in this block is swallowed, such as the one a missing settings object
		// causes; the cloud object then keeps whatever active state the scene gave it.
		try {
			settings = (globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings));
			globalSettings.radarExtraScaling = globalSettings.RadarSize_SMALL;
			int qual = settings.GetQualityLevel();
			
			if (qual > 2)
				m_CloudObject.active = true;
			else
				m_CloudObject.active = false;
		}catch (System.Exception){}
		
		targetCreator = (js_timedTargetCreator)transform.GetComponent(typeof(js_timedTargetCreator));
	}
	
	public virtual void Start () {		
		//get player reference
		player = GameObject.Find("hoverShip").transform; 
			
		globalTargetManager.SetEndlessMode(true);
		
		
		globalTargetManager.SetRegenTime(0);
		
		//reset score
		settings.ResetLevelState();
		
		
		//set spawning variables
		try {	
			// The difficulty table sits in its own try, so a failing setter skips the remaining
			// calls for that difficulty but spawning still starts below; values outside 0 to 2
			// change nothing.
			int diff = settings.difficultySelection;
			
			if (diff == 0) {
				targetCreator.SetSpawnNumbers(1, 3, 5);
				targetCreator.SetMissileHunterTimes(0, 0, 0);
				targetCreator.SetSpawnTimes(12, 5, 0.1f, 30);
			} else if (diff == 1) {
				targetCreator.SetSpawnNumbers(2, 4, 6);
				targetCreator.SetMissileHunterTimes(0, 1, 45);
				targetCreator.SetBurstGunshipHunterTimes(0, 1, 120);
				targetCreator.SetSpawnTimes(8, 3.5f, 0.1f, 30);
			} else if (diff == 2) {
				targetCreator.SetSpawnNumbers(3, 4, 8);
				targetCreator.SetMissileHunterTimes(0,2,30);
				targetCreator.SetBurstGunshipHunterTimes(0,2,90);
				targetCreator.SetSpawnTimes(8,2,0.1f,30);	
			}
			
		} catch (System.Exception) {}
		
		targetCreator.SetSpawnAcrossLevel();		
		
		globalTargetManager.StartClockCount();		
		
		//start spawning
		targetCreator.StartSpawning();
		
		//temporary shield
		player.SendMessage("ActivateShield");
	}
}
