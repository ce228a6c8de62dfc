/*
 * Runs a timed, scripted tutorial as a numbered stage machine. Awake looks up the shared managers
 * and input handler, sets the play area and disables pausing. Start puts the target manager in
 * endless mode, picks the font, scales the text and schedules stage 0. Each UpdateStage case shows
 * localized text and schedules the next stage, usually through DelayStage, which waits, adds one
 * to stage and calls UpdateStage again. Stage 8 instead waits until every target is destroyed, and
 * stage 53 returns to the menu without scheduling anything more.
 */
using System;
using System.Collections;
using UnityEngine;

public class tutorial : MonoBehaviour
{
   //===========================================================================

    Transform player;
    GlobalTargetManagerScript globalTargetManager;
    globalSettings settings;
    inputPlatformHandler inputHandler;
    bonusPoolManager bonusManager;
 
    float leftBound = -440;
    float rightBound = 440;
    float topBound = 440;
    float bottomBound = -440;
	
	/// <summary>
	/// Inset applied to each bound after the target manager has been given the full ±440 area,
	/// which leaves the local bounds at ±390.
	/// </summary>
	float spawnBorder = 50;
	
	public exSpriteFont instructionSprite;
	
	public exBitmapFont latinFont;
	public exBitmapFont chineseFont;
	
	/// <summary>
	/// Starts at -1 so that the first DelayStage increment lands on stage 0.
	/// </summary>
	int stage = -1;
	
	public GameObject targetPrefab;	
	public GameObject missilePrefab;	
		
	float longWait = 10f;
	float shortWait = 5f;

   //===========================================================================
   // The start of execution for the game, find the relevant required components
   //===========================================================================
	public void Awake()
	{		
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));		
		
		inputHandler = (inputPlatformHandler)GameObject.Find("inputControllers").GetComponent(typeof(inputPlatformHandler));
		
		bonusManager = (bonusPoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(bonusPoolManager));
		
		// This first lookup is the fallback. If the named lookup in the try block below fails,
		// this value stays and the radar scaling is left unchanged.
		settings = (globalSettings)((globalSettings)GameObject.FindObjectOfType(typeof(globalSettings))).GetComponent(typeof(globalSettings));
		
		
		// This call must come before the inset below, so the manager gets the unshrunk ±440 bounds
		// with 10 as the extra argument.
		globalTargetManager.SetBoundingArea(leftBound,rightBound, topBound,bottomBound, 10);
		
		leftBound 	+= spawnBorder;
		rightBound 	-= spawnBorder;
		topBound 	-= spawnBorder;
		bottomBound += spawnBorder;
		
		try
		{
			// A missing "globalSettings" object makes GetComponent throw, and the exception is
			// caught and ignored.
			settings = (globalSettings)GameObject.Find("globalSettings").GetComponent(typeof( globalSettings));		
			globalSettings.radarExtraScaling = globalSettings.RadarSize_SMALL;
		}
		catch(Exception e) {}
		
		((playerMainScript)GameObject.Find("hoverShip").GetComponent(typeof( playerMainScript))).DisablePause(true);
	}

   //===========================================================================
   // When starting, set up the game state
   //===========================================================================
	public void Start () {		
		globalTargetManager.SetEndlessMode(true);
		globalTargetManager.SetRegenTime(0);
		
		settings.ResetLevelState();
		
		//load language based text...
		if(settings.useLatinFont) instructionSprite.fontInfo = latinFont;
		else instructionSprite.fontInfo = chineseFont;
		
		// Vector2 is a value type, so the scale is copied, multiplied and assigned back. For
		// example, (1, 1) with a tutorialTextScale of 1.5 becomes (1.5, 1.5).
		Vector2 textScale = instructionSprite.scale;
		textScale.x *= globalSettings.tutorialTextScale;
		textScale.y *= globalSettings.tutorialTextScale;
		instructionSprite.scale = textScale;
		
		stage = -1;
		
		// After about one second, DelayStage raises stage from -1 to 0 and shows the introduction.
		StartCoroutine("DelayStage", 1);
	}


//============================================================================================	

	public void UpdateStage(int newStage)
	{
		// Stored before the switch because every follow-up coroutine adds one to this field, not
		// to the argument.
		stage = newStage;
		
		// Stage numbers not listed here do nothing. The jump cases below set stage to one below
		// the next block (19, 29, 39, 49) so the next increment reaches 20, 30, 40 or 50.
		switch(newStage)
		{
			case 0: //introduction
				instructionSprite.text = LanguageManager.GetText("TUT_00");
				inputHandler.DisableControls();
				StartCoroutine("DelayStage", 3f);				
				break;
			
			case 1: //how to move
				string instruction1 = LanguageManager.GetText("TUT_02_0")+"\n"+LanguageManager.GetText("TUT_02_1")+"\n"+LanguageManager.GetText("TUT_02_2");
				
				instructionSprite.text = instruction1;
				
				inputHandler.EnableControls();
				StartCoroutine("DelayStage", longWait);				
				break;
				
			case 2: //radar, directional help
				string instruction2 = LanguageManager.GetText("TUT_04_0")+"\n"+LanguageManager.GetText("TUT_04_1");
				instructionSprite.text = instruction2;
				StartCoroutine("DelayStage", longWait);				
				break;
				
			case 3: //destroying fixed A.I.
				string instruction3 = LanguageManager.GetText("TUT_06_0")+"\n"+LanguageManager.GetText("TUT_06_1");
				instructionSprite.text = instruction3;
				StartCoroutine("DelayStage", longWait);				
				break;	
				
			case 4: //pause
				instructionSprite.text = string.Empty;
				StartCoroutine("DelayStage", shortWait);				
				break;
				
			case 5: //difficult targets
				string instruction4 = LanguageManager.GetText("TUT_08_0")+"\n"+LanguageManager.GetText("TUT_08_1")+"\n"+LanguageManager.GetText("TUT_08_2");
				instructionSprite.text = instruction4;
				StartCoroutine("DelayStage", longWait);				
				break;		
				
			case 6: //small A.I. pause explanation replay
				string instruction5 = LanguageManager.GetText("TUT_10_0")+"\n"+LanguageManager.GetText("TUT_10_1");
				instructionSprite.text = instruction5;
				StartCoroutine("DelayStage", shortWait);				
				break;
				
			case 7: //big A.I. pause explanation combo bonus!
				string instruction6 = LanguageManager.GetText("TUT_12_0")+"\n"+LanguageManager.GetText("TUT_12_1");
				instructionSprite.text = instruction6;
				StartCoroutine("DelayStage", shortWait);				
				break;
				
			case 8://spawn enemies
				instructionSprite.text = LanguageManager.GetText("TUT_14");
				Instantiate(targetPrefab, new Vector3(-200, 10, 150), Quaternion.identity);
				Instantiate(targetPrefab, new Vector3(0, 10, 150), Quaternion.identity);
				Instantiate(targetPrefab, new Vector3(200, 10, 150), Quaternion.identity);
				Instantiate(targetPrefab, new Vector3(-200, 10, -90), Quaternion.identity);
				Instantiate(targetPrefab, new Vector3(0, 10, -90), Quaternion.identity);
				Instantiate(targetPrefab, new Vector3(200, 10, -90), Quaternion.identity);
				// Instead of a timer, moving past this stage waits on the target count after the
				// six targets above.
				StartCoroutine("WaitTillDestroyed");				
				break;			
				
			case 9:
				instructionSprite.text = string.Empty;				
				// After 2.5 seconds DelayStage turns 19 into 20, the first bonus-count stage.
				stage=19;
				StartCoroutine("DelayStage",2.5f);				
				break;
			
			case 20:
				string instruction21 = LanguageManager.GetText("TUT_16_0")+"\n"+LanguageManager.GetText("TUT_16_1");
				instructionSprite.text = instruction21;
				// Stages 20 to 23 each add one here, three seconds apart for the first three, so
				// the bonus count rises by four in all.
				globalTargetManager.BonusAddAmount(1);
				StartCoroutine("DelayStage", 3);				
				break;		
				
			case 21:
				string instruction22 = LanguageManager.GetText("TUT_16_0")+"\n"+LanguageManager.GetText("TUT_16_1");
				instructionSprite.text = instruction22;
				globalTargetManager.BonusAddAmount(1);
				StartCoroutine("DelayStage", 3);				
				break;	
				
			case 22:
				string instruction23 = LanguageManager.GetText("TUT_16_0")+"\n"+LanguageManager.GetText("TUT_16_1");
				instructionSprite.text = instruction23;
				globalTargetManager.BonusAddAmount(1);
				StartCoroutine("DelayStage", 3);				
				break;	
				
			case 23:
				string instruction24 = LanguageManager.GetText("TUT_22_0")+"\n"+LanguageManager.GetText("TUT_22_1")+"\n"+LanguageManager.GetText("TUT_22_2");
				instructionSprite.text = instruction24;
				globalTargetManager.BonusAddAmount(1);
				StartCoroutine("DelayStage", longWait);				
				break;	
			
			case 24:
				instructionSprite.text = string.Empty;
				// After shortWait, stage 29 becomes 30.
				stage=29;
				StartCoroutine("DelayStage",shortWait);				
				break;	
				
			case 30:
				string instruction31 = LanguageManager.GetText("TUT_24_0")+"\n"+LanguageManager.GetText("TUT_24_1");
				instructionSprite.text = instruction31;
				StartCoroutine("DelayStage", shortWait);				
				break;			
			
			case 31:
				string instruction32 = LanguageManager.GetText("TUT_26_0")+"\n"+LanguageManager.GetText("TUT_26_1")+"\n"+LanguageManager.GetText("TUT_26_2");
				instructionSprite.text = instruction32;
				StartCoroutine("DelayStage", longWait);						
				// Runs at the same time as the stage timer, so the bonuses fall while this text is
				// showing.
				StartCoroutine("DropBonus");
				break;		
				
			case 32:
				string instruction33 = LanguageManager.GetText("TUT_28_0")+"\n"+LanguageManager.GetText("TUT_28_1");
				instructionSprite.text = instruction33;
				StartCoroutine("DelayStage", shortWait);				
				break;
				
			case 33:
				instructionSprite.text = string.Empty;
				// After shortWait, stage 39 becomes 40.
				stage=39;
				StartCoroutine("DelayStage",shortWait);				
				break;	
				
			case 40:
				string instruction41 = LanguageManager.GetText("TUT_30_0")+"\n"+LanguageManager.GetText("TUT_30_1");
				instructionSprite.text = instruction41;											
				
				playerMainScript playerScript = (playerMainScript)GameObject.Find("hoverShip").GetComponent(typeof(playerMainScript));
				
				// Movement input is zeroed before the controls are disabled, so the ship stops
				// instead of keeping its last input. Controls come back at stage 50.
				playerScript.MoveLeftRight(0);
				playerScript.MoveForwardBack(0);
				playerScript.MoveAngle(-999,0);
				inputHandler.DisableControls();
				
				StartCoroutine("DelayStage", shortWait);	
			break;
			
			case 41:
				string instruction42 = LanguageManager.GetText("TUT_30_0")+"\n"+LanguageManager.GetText("TUT_30_1");
				instructionSprite.text = instruction42;	
				// Set before DelayStage runs, so after shortWait the increment gives 50. The
				// missile dropped below appears at height 175, at a random x and z between -100
				// and 99.
				stage = 49;
				StartCoroutine("DelayStage", shortWait);				
				GameObject missile = (GameObject)Instantiate(missilePrefab, new Vector3(UnityEngine.Random.Range(-100,100), 175, UnityEngine.Random.Range(-100,100)), Quaternion.identity);
				break;
				
				
			case 50:
				string instruction43 = LanguageManager.GetText("TUT_32_0")+"\n"+LanguageManager.GetText("TUT_32_1");
				instructionSprite.text = instruction43;	
				inputHandler.EnableControls();
				StartCoroutine("DelayStage", shortWait);				
				break;
			
			case 51:
				string instruction44 = LanguageManager.GetText("TUT_34_0")+"\n"+LanguageManager.GetText("TUT_34_1");
				instructionSprite.text = instruction44;	
				StartCoroutine("DelayStage", longWait);				
				break;
				
			case 52:
				string instruction45 = LanguageManager.GetText("TUT_36");
				instructionSprite.text = instruction45;	
				StartCoroutine("DelayStage", shortWait);				
				break;
				
			case 53:
				// No further coroutine is started here, so the tutorial ends at this stage.
				settings.ReturnToMenu();
				break;				
			
		}
	}
	
//============================================================================================	

	public IEnumerator DelayStage(float delay)
	{
		yield return new WaitForSeconds(delay);		
		// The increment is written back to the field before UpdateStage reads it, so a jump case
		// that sets stage inside UpdateStage decides what the next increment gives.
		UpdateStage(stage += 1);
	}
	
//============================================================================================	

	public IEnumerator WaitTillDestroyed()
	{
		// This first count is overwritten before it is ever checked. The loop always waits at
		// least one second, then polls once per second.
		int targets = globalTargetManager.GetNumTargets();
		while(true)
		{
			yield return new WaitForSeconds(1);		
			
			targets = globalTargetManager.GetNumTargets();
			
			// Zero or fewer remaining targets ends the wait, and stage then moves from 8 to 9.
			if(targets <= 0)
			{
				break;
			}
		}
		
		//sleep or wait or move on
		UpdateStage(stage += 1);
	}	
	
//============================================================================================	

	public IEnumerator DropBonus()
	{
		// Takes ten objects from the bonus pool about 0.01 seconds apart, and runs alongside stage
		// 31's timer.
		int loop = 0;
		
		while(loop <10)
		{
			//spawn a special bonus
			Transform newBonus = bonusManager.GetPoolObjectTransform();
			// The integer Range excludes its upper value, so each bonus lands at x and z from -250
			// to 249 at height 100 before ResetBonus is sent to it.
			newBonus.position = new Vector3(UnityEngine.Random.Range(-250,250), 100, UnityEngine.Random.Range(-250,250));
			newBonus.SendMessage("ResetBonus");
			yield return new WaitForSeconds(0.01f);
			
			loop++;
		}
	}
	
//============================================================================================	
	
	public void Main () {}
}
