/*
 * Runs the game's front-end menu. It restores saved high scores and adds the result of the game
 * just played to them. It also animates a title built from cubes and takes the player through mode
 * and difficulty choice before loading the chosen scene. Start relies on the score tables and the
 * globalSettings reference set up in Awake, and it loads scores before ranking the last game so
 * the new score is compared against the saved tables. The integer gs_activeScreen records which
 * panel is showing, and Update uses it to decide how gamestick input is handled. StartGame stores
 * the chosen mode and difficulty in globalSettings, and Start reads the mode back on the next menu
 * load.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class menuSelector : MonoBehaviour
{
	public GameObject guiPanel_Main;
	public GameObject guiPanel_Scores;
	public GameObject guiPanel_GameMode;
	public GameObject guiPanel_GameModeDesc;
	public GameObject guiPanel_GamePlayed;
	public GameObject guiPanel_ConfirmExit;
	
	private globalSettings globSettings;
	
	/// <summary>
	/// HideAllGUI negates this, so hidden panels sit at z = 1500 while shown panels are placed at z
	/// = 0.
	/// </summary>
	private static float panelOffscreenPos = -1500;
	
	
	
	// Mode selection vars
	private int modeSelected = 1;
	/// <summary>
	/// Set in Start from modeLevelName, so with six entries it is 6 and mode indices run from 0 to
	/// 5.
	/// </summary>
	private int modeMax;
	/// <summary>
	/// A mode index, not a count: demo builds use it in place of a random starting mode.
	/// </summary>
	private static int DEMO_MODE_LEVEL = 3;
	private bool isDemoBuild;
	
	// Diff selection vars
	private int diffSelected = 1;
	private int diffMax = 2;
	
	/// <summary>
	/// modeName, modeDescription and modeLevelName are read with the same mode index. The last
	/// index, the tutorial, skips difficulty choice and is left out of score saving and the score
	/// cycle.
	/// </summary>
	private string[] modeName = {"Invasion", "Downpour", "Gauntlet", "Countdown", "King Of The Hill", "Tutorial"};
	private bool[] modeInDemo = {false, false, true, true, false, true};
	private string[] modeDescription = {"DESC_INVASION", "DESC_DOWNPOUR", "DESC_GAUNTLET", "DESC_COUNTDOWN", "DESC_KOTH", "DESC_TUTORIAL"};
	
	/// <summary>
	/// The committed difficulty read by StartGame. diffSelected is only the cursor shown while
	/// browsing; GameDiffSelected copies it here, or StartEasy, StartNormal or StartHard replace
	/// it.
	/// </summary>
	private int difficultySelected = 1;
	private string[] difficultyMode = {"- Easy -", "- Normal -", "- Hard -"};
	private string[] difficultyDesc = {"Face less enemies", "A good challenge", "Constant waves of enemies!"};
	/// <summary>
	/// Each entry serves both as a scene name for Application.LoadLevel and as a LanguageManager
	/// key in GetLevelName.
	/// </summary>
	private string[] modeLevelName = {"Invasion", "Downpour", "Gauntlet", "Countdown", "KingOfTheHill", "Tutorial"};
	private bool[] modeClockReamingBonus = {false, false, true, false, false};
	private string[] gameCenterTable = { "grp.LIVE_INVASION", "grp.LIVE_DOWNPOUR", "grp.LIVE_GAUNTLET", "grp.LIVE_COUNTDOWN", "grp.LIVE_KOTH", string.Empty};
	
	/// <summary>
	/// Screen ids stored in gs_activeScreen. Update's switch repeats these values as literals
	/// because case labels need constants, and these are static fields rather than const.
	/// </summary>
	private static int SCREEN_START = 1;
	private static int SCREEN_SELECT_LEVEL = 2;
	private static int SCREEN_SELECT_DIFF = 3;
	private static int SCREEN_GAMEOVER = 4;
	private static int SCREEN_EXITCONF = 5;
	private int numHighScores = 5;
	
	
	private string gameOverString1;
	private string gameOverString2;
		
	/// <summary>
	/// Indexed [mode, rank] with rank 0 the highest. Each table is six modes by five ranks, but
	/// only the first five modes are saved and loaded.
	/// </summary>
	private int[,] scoreTable;
	private int[,] bonusTable;
	private int[,] destroyedTable;
	private string[,] nameTable;
	
	/// <summary>
	/// The mode whose table the main screen shows; CycleScorePanel advances it every five seconds.
	/// </summary>
	private int scoreModeDisplayed;
	
	/// <summary>
	/// Keys combine prefix, rank and mode, so rank 2 of mode 1 is stored under "prefsScore2-1".
	/// </summary>
	private string prefKeyScore = "prefsScore";
	private string prefKeyBonus = "prefsBonus";
	private string prefKeyDestroyed = "prefsDestroyed";
	private bool gameplayed;
	private bool previousWin;
	/// <summary>
	/// 99 means the last game did not reach the table; otherwise it holds the rank, 0 to 4, that it
	/// reached.
	/// </summary>
	private int playerScoreInTable;
	
	private int qualitySetting;
	private string[] qualityNames;
	/// <summary>
	/// -1 means no change is pending; ChangeQuality applies any other value and then resets it.
	/// </summary>
	private int newQualitySetting = -1;
	private int currentQualitySetting;
	
	private int musicSetting;
	private string[] musicSelectionNames = {"On", "Off"};
	
	
	private int cameraSetting;
	private string[] cameraSelectionNames = {"Off", "Low", "High"};
	
	public UILabel gLabel_modeTitle;
	public UILabel gLabel_modeDescription;
	public UILabel gLabel_Title1;
	public UILabel gLabel_Title2;
	public UILabel gLabel_TitleGameMode;
	public UILabel[] gLabel_Scores;
	public UILabel[] gLabel_Kills;
	public UILabel[] gLabel_Bonus;
	public UILabel gLabel_MainStart;
	public UILabel gLabel_ScorePanScore;
	public UILabel gLabel_ScorePanKills;
	public UILabel gLabel_ScorePanBonus;
	public UILabel gLabel_PlayedDone;
	
	
	public GameObject gButton_ScoreDone;
	public GameObject gButton_MainStart;
	public GameObject gButton_GameStart;
	
	private int gs_activeScreen = SCREEN_START;
	/// <summary>
	/// Cleared while the title is being built and for a quarter second after each handled input;
	/// GameStickInputFilter sets it back.
	/// </summary>
	private bool gsInputAllowed = true;
	/// <summary>
	/// Remembers which of select, back or cancel is held, so holding one fires it only once.
	/// Directions are not latched and repeat at the input filter's rate.
	/// </summary>
	private e_gamestickInput buttonLatched = e_gamestickInput.GS_NONE;
	
	// Title animation components
	private int[] cube1 = {1,1,1,0,1,0,1,0,1,1,0,0,1,1,1,0,0,0,1,1,0,0,1,1,1,0,1,1,1,0,1,1,1,0,1,1,1,0,1,1,0,0,1,1,1,0,1,1,1};
	private int[] cube2 = {1,0,0,0,1,0,1,0,1,0,1,0,1,0,0,0,0,0,1,0,1,0,1,0,0,0,1,0,0,0,1,0,0,0,1,0,1,0,1,0,1,0,1,0,0,0,1,0,1};
	private int[] cube3 = {1,0,0,0,1,0,1,0,1,1,0,0,1,1,1,0,0,0,1,0,1,0,1,1,1,0,1,1,1,0,1,1,1,0,1,0,1,0,1,0,1,0,1,1,1,0,1,1,0};
	private int[] cube4 = {1,0,0,0,1,0,1,0,1,0,1,0,1,0,0,0,0,0,1,0,1,0,1,0,0,0,1,0,0,0,1,0,0,0,1,0,1,0,1,0,1,0,1,0,0,0,1,0,1};
	private int[] cube5 = {1,1,1,0,1,1,1,0,1,1,0,0,1,1,1,0,0,0,1,1,0,0,1,1,1,0,1,0,0,0,1,1,1,0,1,0,1,0,1,1,0,0,1,1,1,0,1,0,1};
	/// <summary>
	/// The number of columns, matching the length of each row array.
	/// </summary>
	private int titleLineLength = 49; 
	/// <summary>
	/// Packed with one entry per placed cube, in column order, so indices below totalCubes line up
	/// with cubeObjects.
	/// </summary>
	private Vector3[] cubeFinalPos;
	private Transform[] cubeObjects;
	public Transform titleCubePrefab;
	private Vector3 cubeMovementSpeed;
	private float titleLeftPos = 220;
	private int totalCubes;
	private bool titleAnimFinished = false;
	private float cubeSpacing = 4;
	private int maxToMove;
	/// <summary>
	/// Counts frames between cube releases; maxToMove is the number of cubes, from the front of the
	/// arrays, that Update may move.
	/// </summary>
	private int frameCount;
	
	public virtual void Awake()
	{
		// The tables must exist before Start, which loads saved scores into them.
		scoreTable = new int[modeName.Length,5];
		bonusTable = new int[modeName.Length,5];
		destroyedTable = new int[modeName.Length,5];
		nameTable = new string[modeName.Length,5];
		
		// Store static reference to globalSettings
		globSettings = ((globalSettings)FindObjectOfType(typeof(globalSettings))).GetComponent(typeof(globalSettings)) as globalSettings;
	}

	public virtual void Start()
	{
		// Input stays off until InitTitleObjects finishes building the title.
		gsInputAllowed = false;
		buttonLatched = e_gamestickInput.GS_NONE;
		
		Screen.orientation = ScreenOrientation.AutoRotation;
		
		AudioListener.volume = globSettings.GetVolumeLevel();
		
		// Check which build we are deploying
		isDemoBuild = globSettings.BUILD_FLAG_GAME_DEMO;
		
		// musicSetting follows the order of musicSelectionNames: 0 is on, 1 is off.
		if(globSettings.GetMusicEnabled())
		{
			musicSetting = 0;
			PlayMusic();
		}
		else
		{
			musicSetting = 1;
		}
		
		// Must run before GetLastPlayedStats, which ranks the last score against these tables and
		// then saves them.
		LoadScores();
		
		// Reset level back down as its used post game as level select
		modeSelected = globSettings.modeSelection;
		// -1 means no mode was stored. Random.Range with int arguments excludes its upper bound,
		// so with six modes this picks 0 to 3.
		if(modeSelected == -1)
		{
			if(isDemoBuild)
			{
				modeSelected = DEMO_MODE_LEVEL;
			}
			else
			{
				modeSelected = UnityEngine.Random.Range(0, modeName.Length - 2);
			}
		}
		
		qualitySetting = globSettings.GetQualityLevel();
		if(qualitySetting < 0)
			qualitySetting = 0;
		qualityNames = QualitySettings.names;
		
		modeMax = modeLevelName.Length;
		SetLocalisedLabels();
		
		// Runs while modeSelected still holds the mode just played, so the score lands in that
		// mode's table before the first-run and tutorial checks below change the selection.
		GetLastPlayedStats();
		InitTitleObjects();

		// See if game has ever been played
		if(globSettings.IsFirstRun())
		{
			// A first run starts on the last mode, the tutorial.
			modeSelected = modeName.Length - 1;
			globSettings.prefFirstRun = false;
		}
		else
		{
			// After the tutorial, the cursor moves off it to a random mode, or to DEMO_MODE_LEVEL
			// on demo builds.
			if(modeSelected == modeName.Length - 1)
			{
				modeSelected = UnityEngine.Random.Range(0, modeName.Length - 2);
				
				if(isDemoBuild)
				{
					modeSelected = DEMO_MODE_LEVEL;
				}
			}
		}

	}
	
	/// <summary>
	/// Reads the finished game's results from globalSettings, adds any mode bonus to the score, and
	/// builds the two game-over lines. It then inserts the score into that mode's table, saves, and
	/// shows the result panel. When no game was played, it shows the main menu and the cycling
	/// score table instead.
	/// </summary>
	public virtual void GetLastPlayedStats()
	{
		int loop;
			
		previousWin = globSettings.previousWin;
		gameplayed = globSettings.gameplayed;
		
		if(gameplayed == true)
		{
			int score = globSettings.lastScore;				
			int time = globSettings.gameClock;
			int bonus = globSettings.gameHighestBonus;
			int targets = globSettings.gameTargetsDestroyed;
			bool timeMode = globSettings.gameCountdownMode;
			
			int pushedScore;
			int pushedBonus;
			int pushedTargets;
				

			int levelAdjust;

			playerScoreInTable = 99;
			// First figure out stats and build a windowString
			int currentMode = modeSelected;
			if(currentMode == 2)
			{
				// On a win with time left, mode 2 adds 1000 × (difficulty + 1) × seconds
				// remaining; at Normal (1) with 12 s left that is 1000 × 2 × 12 = 24000.
				if(previousWin == true && time != 0)
				{
					levelAdjust = 1000 * (globSettings.difficultySelection + 1) * time;
					gameOverString2 = LanguageManager.GetText("GAME_timeremain") + ": " + time + "s = " + levelAdjust;
					score += levelAdjust;
				}
				else
				{
					gameOverString2 = LanguageManager.GetText("GAME_maxbonus") + ": " + bonus + " " + LanguageManager.GetText("GAME_kills") + ": " + targets;
				}
			}
			else if(currentMode == 3)
			{
				if(previousWin == true)
				{
					// On a win, mode 3 adds bonus × targets; for example, 4 × 30 = 120.
					levelAdjust = bonus * targets;
					gameOverString2 = LanguageManager.GetText("GAME_survival") + " = " + levelAdjust;
					score += levelAdjust;
				}
				else
				{
					gameOverString2 = LanguageManager.GetText("GAME_maxbonus") + ": " + bonus + " " + LanguageManager.GetText("GAME_kills") + ": " + targets;
				}
			}
			else
			{
				gameOverString2 = LanguageManager.GetText("GAME_maxbonus") + ": " + bonus + " " + LanguageManager.GetText("GAME_kills") + ": " + targets;
			}
			
			gameOverString1 = LanguageManager.GetText("GAME_finalscore") + ": " + score;
			
			// See if we have a valid score
			if(score > 0)
			{
				// The loop walks from the bottom rank up, so the last match is the highest rank
				// the score reaches. With the table 900,700,500,300,100 and a score of 600, it
				// ends at rank 2. A score equal to an entry ranks below it, where the sort inserts it.
				for(loop = numHighScores - 1; loop >= 0; loop--)
				{
					if(score > scoreTable[modeSelected, loop])
					{
						playerScoreInTable = loop;
					}
				}
			}
			
			bool playerWonGame = false;
			// The three positive outcomes are checked in this order, so a winning high score gets
			// the cleared-high text rather than the plain high-score text.
			if(playerScoreInTable < 99 && previousWin == true)
			{
				gameOverString1 = LanguageManager.GetText("GAME_clearedhigh") + " " + score;
				menuRollingEnemies.StartExplosions();
				playerWonGame = true;
			}
			else if(playerScoreInTable < 99)
			{
				gameOverString1 = LanguageManager.GetText("GAME_highscore") + " " + score;
				menuRollingEnemies.StartExplosions();
				playerWonGame = true;
			}
			else if(previousWin == true)
			{
				gameOverString1 = LanguageManager.GetText("GAME_levelclear") + " " + score;
				menuRollingEnemies.StartExplosions();
				playerWonGame = true;
			}
			else
			{
				menuRollingEnemies.StartShips();
			}
			
			// Sort scores
			for(loop = 0; loop < numHighScores; loop++)
			{
				// Inserts by carrying: at each rank a larger carried score swaps in, and the
				// displaced entry is carried down with its bonus and kills. Table
				// 900,700,500,300,100 with 600 becomes 900,700,600,500,300, and the old 100 falls
				// off.
				if(score > scoreTable[modeSelected, loop])
				{
					// Push down stack
					pushedScore = scoreTable[modeSelected, loop];
					scoreTable[modeSelected, loop] = score;
					score = pushedScore;
					
					pushedBonus = bonusTable[modeSelected, loop];
					bonusTable[modeSelected, loop] = bonus;
					bonus = pushedBonus;
					
					pushedTargets = destroyedTable[modeSelected, loop];
					destroyedTable[modeSelected, loop] = targets;
					targets = pushedTargets;
				}
			}
			
			// Save new High Scores
			SaveScores();
			// Show New High Score GUI
			ShowHighScoreAfterGame(playerWonGame);
		}
		else
		{
			gameOverString2 = GetLevelName(modeSelected);
			menuRollingEnemies.StartShips();
			ResetGUI();
			ShowLoopingScores();
		}
	}

	/// <summary>
	/// Writes ranks 0 to 4 for every mode except the last, so the tutorial's row lives only in
	/// memory and is lost when the menu reloads.
	/// </summary>
	void SaveScores()
	{
		int loop;
		int tableLoop;
		
		for(tableLoop = 0; tableLoop < modeName.Length - 1; tableLoop++)
		{
			for(loop = 0; loop < numHighScores; loop++)
			{
				PlayerPrefs.SetInt(prefKeyScore + loop + "-" + tableLoop, scoreTable[tableLoop, loop]);
				PlayerPrefs.SetInt(prefKeyBonus + loop + "-" + tableLoop, bonusTable[tableLoop, loop]);
				PlayerPrefs.SetInt(prefKeyDestroyed + loop + "-" + tableLoop, destroyedTable[tableLoop, loop]);
			}
		}
	}
	
	/// <summary>
	/// Missing keys read as 0, so a fresh install shows a table of zeros and any positive score
	/// ranks.
	/// </summary>
	void LoadScores()
	{
		int loop;
		int tableLoop;
		 
		for(tableLoop = 0; tableLoop < modeName.Length - 1; tableLoop++)
		{
			for(loop = 0; loop < numHighScores; loop++)
			{
				scoreTable[tableLoop, loop] = PlayerPrefs.GetInt(prefKeyScore + loop + "-" + tableLoop, 0);
				bonusTable[tableLoop, loop] = PlayerPrefs.GetInt(prefKeyBonus + loop + "-" + tableLoop, 0);
				destroyedTable[tableLoop, loop] = PlayerPrefs.GetInt(prefKeyDestroyed + loop + "-" + tableLoop, 0);
			}
		}
	}
	
	public virtual void PlayMusic()
	{
		// Checking isPlaying keeps a call made during playback from restarting the clip.
		if(audio.isPlaying == false)
		{
			audio.Play();
		}
	}
	
	public virtual void StopMusic()
	{
		if(audio.isPlaying == true)
		{
			audio.Stop();
		}
	}
	
	/// <summary>
	/// Spawns one cube per set flag, 400 units to the right of its final spot. The final x is 220 +
	/// column × 4 (column 10 gives 260), y is 20, and z runs from -600 to -620 in steps of 5 by
	/// row.
	/// </summary>
	public virtual void InitTitleObjects()
	{
		int totalCube = 0;
		cubeMovementSpeed = Vector3.left * 225;
		cubeObjects = new Transform[titleLineLength * 5];
		cubeFinalPos = new Vector3[titleLineLength * 5];
		
		for (int lineLoopCounter = 0; lineLoopCounter < titleLineLength; lineLoopCounter++)
		{
		    // A position is written for every row, but totalCube only advances when a cube is
		    // placed, so the next write overwrites an empty slot's position and the arrays stay
		    // packed.
		    cubeFinalPos[totalCube] = new Vector3( (titleLeftPos + lineLoopCounter * cubeSpacing), 20, - 600);
		    if (cube1[lineLoopCounter] == 1)
		    {
		        // C# evaluates the left-hand index before the right-hand totalCube++, so the cube
		        // and its final position share one index.
		        cubeObjects[totalCube] = UnityEngine.Object.Instantiate(titleCubePrefab, cubeFinalPos[totalCube++] + new Vector3(400, 0, 0), transform.rotation) as Transform;
		    }
		    
		    cubeFinalPos[totalCube] = new Vector3( (titleLeftPos + lineLoopCounter * cubeSpacing), 20, - 605);
		    if (cube2[lineLoopCounter] == 1)
		    {
		        cubeObjects[totalCube] = UnityEngine.Object.Instantiate(titleCubePrefab, cubeFinalPos[totalCube++] + new Vector3(400,0,0), transform.rotation) as Transform;
		    }
		    
		    cubeFinalPos[totalCube] = new Vector3( (titleLeftPos + lineLoopCounter * cubeSpacing), 20, - 610);
		    if (cube3[lineLoopCounter] == 1)
		    {
		        cubeObjects[totalCube] = UnityEngine.Object.Instantiate(titleCubePrefab, cubeFinalPos[totalCube++] + new Vector3(400,0,0), transform.rotation) as Transform;
		    }
		    
		    cubeFinalPos[totalCube] = new Vector3( (titleLeftPos + lineLoopCounter * cubeSpacing), 20, - 615);
		    if (cube4[lineLoopCounter] == 1)
		    {
		        cubeObjects[totalCube] = UnityEngine.Object.Instantiate(titleCubePrefab, cubeFinalPos[totalCube++] + new Vector3(400,0,0), transform.rotation) as Transform;	    
		    }
		    
		    cubeFinalPos[totalCube] = new Vector3( (titleLeftPos + lineLoopCounter * cubeSpacing), 20, - 620);
		    if (cube5[lineLoopCounter] == 1)
		    {
		        cubeObjects[totalCube] = UnityEngine.Object.Instantiate(titleCubePrefab, cubeFinalPos[totalCube++] + new Vector3(400,0,0), transform.rotation) as Transform;
		    }
		}

		totalCubes = totalCube;
		titleAnimFinished = false;
		// Re-enables the input that Start turned off.
		gsInputAllowed = true;
	}
	
	public virtual void Update()
	{
		
		if(!titleAnimFinished)
		{				
			// Each released cube slides left until it passes its target, is snapped onto it on the
			// next frame, and counts as arrived once x matches exactly. Only the last cube's
			// arrival ends the animation.
			for (int i = 0; i < maxToMove; i++)
			{					
				if (cubeObjects[i].transform.position.x > cubeFinalPos[i].x)
				{
					// Translate works in the cube's local space, moving it 225 units per second
					// along its left axis.
					cubeObjects[i].Translate(cubeMovementSpeed * Time.deltaTime);
				}
				else if (cubeObjects[i].transform.position.x < cubeFinalPos[i].x)
				{
					cubeObjects[i].transform.position = new Vector3(cubeFinalPos[i].x, cubeObjects[i].transform.position.y, cubeObjects[i].transform.position.z);
				}
				else
				{
					if (i == totalCubes - 1)
					{
						titleAnimFinished = true;
					}
				}
			} // end for loop
			
			// One more cube is released every third frame, and cubes were created column by
			// column, so the title fills in from the leftmost column.
			if (maxToMove != totalCubes)
			{
				frameCount ++;
				if (frameCount == 3)
				{
					maxToMove ++;
					frameCount = 0;
				}
			}
		} // end title animation if
		
		// Quit if we are not gamestick and request quit
		if(!globSettings.BUILD_FLAG_GAMESTICK)
		{
			// GetKey is true while the key is held, and on these builds quitting happens at once
			// with no confirmation screen.
			if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
			{	
				Application.Quit();
			}
		}
		
		// Check GS inputs
		if(globSettings.BUILD_FLAG_GAMESTICK)
		{			
			if(gsInputAllowed == true)
			{
				e_gamestickInput input = e_gamestickInput.GS_NONE;
				
				// Select takes priority over back, back over cancel, and all three over
				// directions.
				if(Input.GetButton("Start") || Input.GetButton("GameStickA") || Input.GetButton("GameStickX") || Input.GetKey(KeyCode.A))
				{
					if(buttonLatched != e_gamestickInput.GS_SELECT)
					{
						buttonLatched = e_gamestickInput.GS_SELECT;
						input = e_gamestickInput.GS_SELECT;
					}
				}
				else if(Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Q))
				{
					if(buttonLatched != e_gamestickInput.GS_BACK_BUTTON)
					{
						buttonLatched = e_gamestickInput.GS_BACK_BUTTON;
						input = e_gamestickInput.GS_BACK_BUTTON;
					}
				}
				else if(Input.GetButton("GameStickB") || Input.GetButton("GameStickY") || Input.GetKey(KeyCode.B))
				{
					if(buttonLatched != e_gamestickInput.GS_CANCEL)
					{
						buttonLatched = e_gamestickInput.GS_CANCEL;
						input = e_gamestickInput.GS_CANCEL;
					}
				}
				else
				{
					// The latch clears only when none of the three buttons is held, which lets the
					// same button fire again.
					buttonLatched = e_gamestickInput.GS_NONE;
					if(Input.GetAxis("DPad Left/Right") < 0 || Input.GetAxis("Left Analog X") < 0 || Input.GetAxis("Right Analog X") < 0 || Input.GetButton("Left Shoulder") || Input.GetKey(KeyCode.LeftArrow))
					{
						input = e_gamestickInput.GS_LEFT;
					}
					else if(Input.GetAxis("DPad Left/Right") > 0 || Input.GetAxis("Left Analog X") > 0 || Input.GetAxis("Right Analog X") > 0 || Input.GetButton("Right Shoulder") || Input.GetKey(KeyCode.RightArrow))
					{
						input = e_gamestickInput.GS_RIGHT;
					}
				}
				
				if(input != e_gamestickInput.GS_NONE)
				{
					// Input is closed before acting, so the filter coroutine decides when the next
					// input is accepted.
					gsInputAllowed = false;
					StartCoroutine("GameStickInputFilter");
						switch(gs_activeScreen)
						{
						case 5:
							if(input == e_gamestickInput.GS_SELECT)
							{
								Application.Quit();
							}
							if(input == e_gamestickInput.GS_BACK_BUTTON || input == e_gamestickInput.GS_CANCEL)
							{
								DoResetMainMenu();
							}						
							break;
						
						case 1:
							if(input == e_gamestickInput.GS_SELECT)
							{
								DoSelectGameMode();
							}
							if(input == e_gamestickInput.GS_BACK_BUTTON)
							{
								DoConfirmExit();
							}
							break;
						
						case 2:
							if(input == e_gamestickInput.GS_LEFT)
							{
								GameModePrev();
							}
							if(input == e_gamestickInput.GS_RIGHT)
							{
								GameModeNext();
							}
							if(input == e_gamestickInput.GS_SELECT)
							{
								GameModeSelected();
							}
							if(input == e_gamestickInput.GS_CANCEL)
							{
								DoResetMainMenu();
							}
							if(input == e_gamestickInput.GS_BACK_BUTTON)
							{
								DoConfirmExit();
							}
							break;
						
						case 3:
							if(input == e_gamestickInput.GS_LEFT)
							{
								GameDiffPrev();
							}
							if(input == e_gamestickInput.GS_RIGHT)
							{
								GameDiffNext();
							}
							if(input == e_gamestickInput.GS_SELECT)
							{
								GameDiffSelected();
							}
							if(input == e_gamestickInput.GS_CANCEL)
							{
								GoBackSelectMode();
							}
							if(input == e_gamestickInput.GS_BACK_BUTTON)
							{
								DoConfirmExit();
							}
							break;
						
						case 4:							
							if(input == e_gamestickInput.GS_SELECT || input == e_gamestickInput.GS_CANCEL)
							{
								DismissGameOverScreen();
							}
							if(input == e_gamestickInput.GS_BACK_BUTTON)
							{
								DoConfirmExit();
							}
							break;
							
						// Screen -1, set once a game is starting, lands here, so gamestick input
						// is ignored from then on.
						default:
							break;
						}
				}
			}
		}
	}
	
	// No input within 1/4 sec of last input
	private IEnumerator GameStickInputFilter()
	{
		yield return new WaitForSeconds(0.25f);
		gsInputAllowed = true;
		
		yield break;
	}

	/// <summary>
	/// Panels are hidden first because HideAllGUI moves every panel away; the two mode panels are
	/// then placed at the origin.
	/// </summary>
	private void DoSelectGameMode()
	{
		gs_activeScreen = SCREEN_SELECT_LEVEL;
		
		HideAllGUI();
		UpdateModeText();
		
		Vector3 descPos = guiPanel_GameModeDesc.transform.position;
		descPos.x = 0;
		descPos.y = 0;
		descPos.z = 0;
		guiPanel_GameModeDesc.transform.position = descPos;
		
		guiPanel_GameModeDesc.active = true;
		
		Vector3 modePos = guiPanel_GameMode.transform.position;
		modePos.x = 0;
		modePos.y = 0;
		modePos.z = 0;
		guiPanel_GameMode.transform.position = modePos;
		
		guiPanel_GameMode.active = true;
	}

	private void GameModeSelected()
	{
		// The last mode, the tutorial, skips difficulty choice and starts with the current
		// diffSelected.
		if(modeSelected == modeMax - 1)
		{
			GameDiffSelected();
			return;
		}
		
		gs_activeScreen = SCREEN_SELECT_DIFF;
		// The difficulty screen reuses the mode title and description labels.
		UpdateDiffText();
	}
	
	private void GameDiffSelected()
	{
		difficultySelected = diffSelected;
		gs_activeScreen = -1;
		
		HideAllGUI();
		// SendMessage calls OnClick on the start button's components, the same path a click takes.
		gButton_GameStart.SendMessage("OnClick");
	}
	
	private void GoBackSelectMode()
	{
		gs_activeScreen = SCREEN_SELECT_LEVEL;
		UpdateModeText();
	}

	private void DismissGameOverScreen()
	{
		gs_activeScreen = SCREEN_START;
		
		// Runs the done button's OnClick handlers, then restarts the score cycle and rebuilds the
		// main menu.
		gButton_ScoreDone.SendMessage("OnClick");
		ShowLoopingScores();
		DoResetMainMenu();
	}
		
	
	private void DoConfirmExit()
	{
		
		gs_activeScreen = SCREEN_EXITCONF;
		HideAllGUI();
		
		Vector3 exitPos = guiPanel_ConfirmExit.transform.position;
		exitPos.x = 0;
		exitPos.y = 0;
		exitPos.z = 0;
		guiPanel_ConfirmExit.transform.position = exitPos;
		
		guiPanel_ConfirmExit.active = true;
	}

	private void DoResetMainMenu()
	{
		gs_activeScreen = SCREEN_START;
		guiPanel_ConfirmExit.active = false;
				
		HideAllGUI();
		
		Vector3 mainPos = guiPanel_Main.transform.position;
		mainPos.x = 0;
		mainPos.z = 0;
		mainPos.y = 0;
		guiPanel_Main.transform.position = mainPos;
		
		guiPanel_Main.active = true;
		
		Vector3 scoresPos = guiPanel_Scores.transform.position;
		scoresPos.x = 0;
		scoresPos.z = 0;
		scoresPos.y = 0;
		guiPanel_Scores.transform.position = scoresPos;
		
		guiPanel_Scores.active = true;
		
		
		UpdateScorePanel();
	}

	
	/// <summary>
	/// Snaps every cube to its final spot at once, and does nothing if the animation has already
	/// ended.
	/// </summary>
	public virtual void CompleteCubeTitles()
	{
		if(titleAnimFinished == false)
		{
			titleAnimFinished = true;
			for (int loop = 0; loop < totalCubes; loop++)
			{
				cubeObjects[loop].position = cubeFinalPos[loop];
			}
		}
	}
	
	/// <summary>
	/// Returns the cubes to their spawn offset and marks the animation finished, so Update leaves
	/// them there.
	/// </summary>
	public virtual void RemoveCubeTitles()
	{
		titleAnimFinished = true;
		
		for (int loop = 0; loop < totalCubes; loop++)
		{
			cubeObjects[loop].position = cubeFinalPos[loop] + new Vector3(400,0,0);
		}
	}
	
	public virtual void StartCubeTitles()
	{
		// Releases all cubes at once, so a replay after RemoveCubeTitles has no left-to-right
		// stagger.
		maxToMove = totalCubes;
		titleAnimFinished = false;
	}
	
	/// <summary>
	/// Works like DoResetMainMenu, but leaves the scores panel where it is and does not refresh it;
	/// GetLastPlayedStats calls ShowLoopingScores next to do that.
	/// </summary>
	private void ResetGUI()
	{
		gs_activeScreen = SCREEN_START;
		
		HideAllGUI();
		
		Vector3 mainPos = guiPanel_Main.transform.position;
		mainPos.x = 0;
		mainPos.z = 0;
		mainPos.y = 0;
		guiPanel_Main.transform.position = mainPos;
		
		guiPanel_Main.active = true;
		
		guiPanel_Scores.active = true;
	}

	/// <summary>
	/// Deactivates all six panels and moves five of them to z = 1500; the scores panel is only
	/// deactivated and keeps its position.
	/// </summary>
	private void HideAllGUI()
	{
		guiPanel_Main.active = false;
		
		Vector3 mainPos = guiPanel_Main.transform.position;
		mainPos.z = -panelOffscreenPos;
		guiPanel_Main.transform.position = mainPos;
		
		guiPanel_Scores.active = false;
		
		guiPanel_GameMode.active = false;
		
		Vector3 modePos = guiPanel_GameMode.transform.position;
		modePos.z = -panelOffscreenPos;
		guiPanel_GameMode.transform.position = modePos;
		
		guiPanel_GameModeDesc.active = false;
		
		Vector3 descPos = guiPanel_GameModeDesc.transform.position;
		descPos.z = -panelOffscreenPos;
		guiPanel_GameModeDesc.transform.position = descPos;
		
		guiPanel_GamePlayed.active = false;
		
		Vector3 playedPos = guiPanel_GamePlayed.transform.position;
		playedPos.z = -panelOffscreenPos;
		guiPanel_GamePlayed.transform.position = playedPos;
		
		guiPanel_ConfirmExit.active = false;
		
		Vector3 exitPos = guiPanel_ConfirmExit.transform.position;
		exitPos.z = -panelOffscreenPos;
		guiPanel_ConfirmExit.transform.position = exitPos;
	}
	
	/// <summary>
	/// Waits a second, completes the title, and stores the choices in globalSettings. It then fades
	/// the listener volume and loads the scene named in modeLevelName.
	/// </summary>
	public virtual IEnumerator StartGame()
	{
		yield return new WaitForSeconds(1);
		
		CompleteCubeTitles();
		menuRollingEnemies.StopShips();
		
		globSettings.modeSelection = modeSelected;
		globSettings.difficultySelection = difficultySelected;
		
		// Ramp audio volume here
		float vol = globSettings.GetVolumeLevel();
		float volRamp = vol / 10;
		
		int loop = 0;
		while(loop < 10)
		{
			yield return new WaitForSeconds(0.1f);
			// The volume is set before it drops, so at a level of 1.0 the steps are 1.0, 0.9 … 0.1
			// over one second. Start sets the volume from globalSettings again on the next menu
			// load.
			AudioListener.volume = vol;
			vol -= volRamp;
			loop++;
		}
		
		Application.LoadLevel(modeLevelName[modeSelected]);
	}
	
	void SetLocalisedLabels()
	{
		gLabel_ScorePanScore.text = LanguageManager.GetText("GUI_score");
		gLabel_ScorePanKills.text = LanguageManager.GetText("GUI_kills");
		gLabel_ScorePanBonus.text = LanguageManager.GetText("GUI_bonus");
		gLabel_PlayedDone.text = LanguageManager.GetText("GUI_done");
	}
	
	public virtual IEnumerator ChangeQuality()
	{
		if(newQualitySetting != -1)
		{
			// Pauses 0.2 s on each side of the change.
			yield return new WaitForSeconds(0.2f);
			
			globSettings.SetQualityLevel(newQualitySetting);
			newQualitySetting = -1;
			
			yield return new WaitForSeconds(0.2f);
		}
	}
		
	public virtual void GameModeNext()
	{
		modeSelected++;
		// Mode browsing wraps over all modeMax modes, tutorial included.
		if(modeSelected == modeMax)
		{
			modeSelected = 0;
		}
		
		UpdateModeText();
	}
	
	public virtual void GameModePrev()
	{
		if(modeSelected == 0)
		{
			modeSelected = modeMax - 1;
		}
		else
		{
			modeSelected--;
		}
		
		UpdateModeText();
	}
	
	public virtual void UpdateModeText()
	{
		gLabel_modeTitle.text = GetLevelName(modeSelected);
		gLabel_modeDescription.text = LanguageManager.GetText(modeDescription[modeSelected]);
		
		if(globSettings.BUILD_FLAG_GAMESTICK)
		{
			gs_activeScreen = SCREEN_SELECT_LEVEL;
		}
	}
	
	public virtual void GameDiffNext()
	{
		diffSelected++;
		// Wraps at 3, the number of entries in difficultyMode and difficultyDesc.
		if(diffSelected == 3)
		{
			diffSelected = 0;
		}
		
		UpdateDiffText();
	}
	
	public virtual void GameDiffPrev()
	{
		if(diffSelected == 0)
		{
			diffSelected = 2;
		}
		else
		{
			diffSelected--;
		}
		
		UpdateDiffText();
	}
	
	public virtual void UpdateDiffText()
	{
		gLabel_modeTitle.text = difficultyMode[diffSelected];
		gLabel_modeDescription.text = difficultyDesc[diffSelected];
		
		if(globSettings.BUILD_FLAG_GAMESTICK)
		{
			gs_activeScreen = SCREEN_SELECT_DIFF;
		}
	}
	
	public virtual void StartEasy()
	{
		// Sets the committed difficulty directly, bypassing diffSelected, then runs StartGame as a
		// coroutine.
		difficultySelected = 0;
		StartCoroutine(StartGame());
	}
	
	public virtual void StartNormal()
	{
		difficultySelected = 1;
		StartCoroutine(StartGame());
	}
	
	public virtual void StartHard()
	{
		difficultySelected = 2;
		StartCoroutine(StartGame());
	}

	private void UpdateScorePanel()
	{
		
		SetMainButtons();
		// Shows the saved table for scoreModeDisplayed and clears the game-over title lines.
		gLabel_TitleGameMode.text = GetLevelName(scoreModeDisplayed);
		gLabel_Title1.text = string.Empty;
		gLabel_Title2.text = string.Empty;
		
		for(int loop = 0; loop < numHighScores; loop++)
		{
			gLabel_Scores[loop].text = scoreTable[scoreModeDisplayed, loop].ToString();
			gLabel_Kills[loop].text = destroyedTable[scoreModeDisplayed, loop].ToString();
			gLabel_Bonus[loop].text = bonusTable[scoreModeDisplayed, loop].ToString();
		}
	}
	
	private void SetMainButtons()
	{

	}
	
	private void PlayedGameScorePanel()
	{
		// Shows the finished mode's table under the game-over lines. Only z is reset, so the panel
		// keeps its x and y, and UICamera focus goes to the done button.
		gs_activeScreen = SCREEN_GAMEOVER;
		
		gLabel_Title1.text = gameOverString1;
		gLabel_Title2.text = gameOverString2;
		gLabel_TitleGameMode.text = string.Empty;
		
		guiPanel_GamePlayed.active = true;
		
		Vector3 playedPos = guiPanel_GamePlayed.transform.position;
		playedPos.z = 0;
		guiPanel_GamePlayed.transform.position = playedPos;
		
		UICamera.selectedObject = gButton_ScoreDone;
		
		guiPanel_Scores.active = true;
		
		for(int loop = 0; loop < numHighScores; loop++)
		{
			gLabel_Scores[loop].text = scoreTable[modeSelected, loop].ToString();
			gLabel_Kills[loop].text = destroyedTable[modeSelected, loop].ToString();
			gLabel_Bonus[loop].text = bonusTable[modeSelected, loop].ToString();
		}
	}
	
	private void ShowLoopingScores()
	{
		
		// Stops the explosions, restarts the ships, shows the current table and starts the
		// five-second cycle.
		menuRollingEnemies.StopExplosions();
		menuRollingEnemies.StartShips();
		UpdateScorePanel();
		StartCoroutine("CycleScorePanel");
	}
	
	private IEnumerator CycleScorePanel()
	{
		for(;;)
		{
			yield return new WaitForSeconds(5);
			scoreModeDisplayed++;
			
			// Wraps when the index reaches modeMax - 1, so the cycle shows modes 0 to 4 and never
			// the tutorial's table.
			if(scoreModeDisplayed == modeMax - 1)
			{
				scoreModeDisplayed = 0;
			}
			
			UpdateScorePanel();
		}
	}
	
	private void ShowHighScoreAfterGame(bool positiveGame)
	{
		
		HideAllGUI();
		PlayedGameScorePanel();
	}
	
	private string GetLevelName(int levelNum)
	{
		// With useLatinFont, the English name from modeName is used; otherwise the modeLevelName
		// entry is looked up through LanguageManager.
		if(globSettings.useLatinFont)
		{
			return modeName[levelNum];
		}
		else
		{
			return LanguageManager.GetText(modeLevelName[levelNum]);
		}
	}
}
