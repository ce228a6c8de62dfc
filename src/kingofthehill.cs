/*
 * Sets up an endless level around a hill. Awake gives the global target manager the arena bounds,
 * keeps its own copy shrunk by 50, and finds the settings and the sibling target creator. Start
 * hides both hillBack renderers, applies difficulty-based spawn settings, starts the clock and
 * spawns from height 350 across the level. InScoreZone and OutScoreZone each cancel the other's
 * coroutine, so the hillBack renderers light up or switch off in half-second steps.
 */
using UnityEngine;
using System.Collections;

public class kingofthehill : MonoBehaviour {
	
	Transform player;
	GlobalTargetManagerScript globalTargetManager;
	globalSettings settings;
	js_timedTargetCreator targetCreator;
	
	float leftBound = -440;
	float rightBound = 440;
	float topBound = 440;
	float bottomBound= -440;
	float spawnBorder = 50;
	
	public Transform hillBack1;
	public Transform hillBack2;
	
	bool hillBack1On;
	bool hillBack2On;
	bool useHillEffects = true;
	
	int qual;
	
	public virtual void Awake () {
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find ("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
		globalTargetManager.SetBoundingArea(leftBound, rightBound, topBound, bottomBound, 10);
		
		leftBound = leftBound+spawnBorder;
		rightBound = rightBound-spawnBorder;
		topBound = topBound-spawnBorder;
		bottomBound = bottomBound+spawnBorder;
		
		try {
			settings = (globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings));
			globalSettings.radarExtraScaling = globalSettings.RadarSize_SMALL;
		}catch (System.Exception){}
		
		targetCreator = (js_timedTargetCreator)transform.GetComponent(typeof(js_timedTargetCreator));
	}
	
	public virtual void Start () {
		//get player reference
		player = GameObject.Find("hoverShip").transform; 
		
		qual = settings.GetQualityLevel();
		
		hillBack1.renderer.enabled = false;
		hillBack1On = false;
		hillBack2.renderer.enabled = false;
		hillBack2On = false;
		// Quality 0 or 1 turns the hill effects off entirely, so the score-zone calls then do
		// nothing.
		if (qual <= 1)
			useHillEffects = false;
		else
			useHillEffects = true;
		
		globalTargetManager.SetEndlessMode(true);
		
		
		
		globalTargetManager.SetRegenTime(0);
		
		//reset score
		settings.ResetLevelState();
		
		//set spawning variables
		int diff =  settings.difficultySelection;
		if (diff == 0) {
			//set spawn parameters
			targetCreator.SetSpawnNumbers(1, 2, 5);
			targetCreator.SetMissileHunterTimes(0, 0, 0);
			targetCreator.SetSpawnTimes(12, 5, 0.1f, 30);
		} else if (diff == 1) {
			targetCreator.SetSpawnNumbers(2, 3, 6);
			targetCreator.SetMissileHunterTimes(0, 1, 60);
			targetCreator.SetBurstGunshipHunterTimes(0, 1, 120);
			targetCreator.SetSpawnTimes(8, 3.5f, 0.1f, 30);
		} else if (diff == 2) {
			targetCreator.SetSpawnNumbers(3, 4, 8);
			targetCreator.SetMissileHunterTimes(0, 2, 30);
			targetCreator.SetBurstGunshipHunterTimes(0, 2, 60);
			targetCreator.SetSpawnTimes(8,2,0.1f,30);	
		}
			
		globalTargetManager.StartClockCount();
		
		targetCreator.SetSpawnHeight(350);
		targetCreator.SetSpawnAcrossLevel();
		
		//start spawning
		targetCreator.StartSpawning();
		
		
		//temporary shield
		player.SendMessage("ActivateShield");
	}
	
	public virtual void InScoreZone () {
		if (useHillEffects) {
			// StopCoroutine by name stops only coroutines that were started by name, as both are
			// here. Entering the zone partway through switching off cancels SwitchOff at the point
			// it has reached.
			StopCoroutine("SwitchOff");
			StartCoroutine("LightUp");
		}
	}
	
	public virtual void OutScoreZone () {
		if (useHillEffects) {
			StopCoroutine("LightUp");
			StartCoroutine("SwitchOff");
		}
	}
	
	public virtual IEnumerator LightUp () {
		// hillBack1 lights only above quality 2, so at quality 2 only hillBack2 comes on. The
		// flags record what is actually lit, so after an interrupted LightUp, SwitchOff turns off
		// just those renderers.
		if (!hillBack1On && qual > 2) {
			yield return new WaitForSeconds(0.5f);
			hillBack1.renderer.enabled = true;
			hillBack1On = true;
		}
		if (!hillBack2On) {
			yield return new WaitForSeconds(0.5f);
			hillBack2.renderer.enabled = true;
			hillBack2On = true;
		}
	}
		
	public virtual IEnumerator SwitchOff () {
		// Switches off in reverse order, hillBack2 first, each after a 0.5 second wait.
		if (hillBack2On) {
			yield return new WaitForSeconds(0.5f);
			hillBack2.renderer.enabled = false;
			hillBack2On = false;
		}	
		if (hillBack1On) {
			yield return new WaitForSeconds(0.5f);
			hillBack1.renderer.enabled = false;
			hillBack1On = false;
		}
	}
}
