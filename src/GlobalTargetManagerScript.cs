/*
 * Tracks score, a bonus multiplier, player health and an optional game clock, and mirrors them on
 * HUD sprites and clipping bars. Awake caches the HUD parts and derives per-unit sizes. Start
 * looks up globalSettings, tolerating its absence, picks a difficulty modifier and starts health
 * regeneration. Each scoring or bonus call restarts BonusCountdown, which drains the bonus bar and
 * resets the multiplier through BonusLost when the bar empties. The win check in UpdateScore and
 * the loss path in PlayerHit only go on when globalSettings was found, and both game-over paths
 * save run stats into it before calling its end-game methods.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
public class GlobalTargetManagerScript : MonoBehaviour
{
	private exSpriteFont scoreSprite;
	private exSpriteFont bonusSprite;
	private exClipping shipDamageClip;
	private exClipping bonusClip;
	private exSpriteFont timeSprite;
	private Transform player;
	private globalSettings globSettings;
	/// <summary>
	/// Width of the bonus bar at start, which is also the number of ticks BonusCountdown takes to
	/// empty it.
	/// </summary>
	private int bonusClipMaxSize;
	/// <summary>
	/// Starts at 1, rises by one per scored target or by bonus amounts, and goes back to 1 in
	/// BonusLost.
	/// </summary>
	public int bonusMultiplier = 1;
	private float bonusTime = 3F;
	private int bonusHigh;
	private float bonusYieldAmount;
	private float healthRegenTime = 10f;
	private float healthRegenAmount = 1f;
	private int healthClipMaxSize;
	/// <summary>
	/// Bar width per health point, set by integer division in Awake; a 100-wide bar with 15 points
	/// gives 6 per point.
	/// </summary>
	private int healthBarPointSize;
	private int healthMaxAmount = 15;
	private float weaponTimeoutValue = 30f;
	private int score;
	private int playerHealth;
	private int numTargets;
	public int numGunships;
	private int totalTargetsDestroyed;
	private bool endlessMode;
	private bool countdownMode;
	private bool clockActive;
	private string clockMinString;
	private string clockSecString;
	/// <summary>
	/// Bytes on purpose: ClockCountDown treats a wrap from 0 to 255 as a borrow or as expiry.
	/// </summary>
	private byte clockMinValue;
	private byte clockSecValue;
	/// <summary>
	/// Both callback forms, if set, are invoked when the countdown expires.
	/// </summary>
	private ICallable countdownCallback;
	private Component callbackScript;
	private float playingTime;
	private float playingTimeStart;
	private bool scoreEnabled = true;
	private float difficultyModifier;

	// Level bounds
	public float gameBoundsLeft;
	public float gameBoundsRight;
	public float gameBoundsTop;
	public float gameBoundsBottom;
	public float gameBoundsBorder;
	
	/// <summary>
	/// Stores the play-area bounds and moves the four wall objects, found by name, onto them. Each
	/// wall is 500 tall and 2.1 times the top or right extent long. With bounds centred on the
	/// origin, a top of 100 gives 210, which reaches past both ends so the corners overlap.
	/// </summary>
	public virtual void SetBoundingArea(float left, float right, float top, float bottom, float border)
	{
		gameBoundsLeft = left;
		gameBoundsRight = right;
		gameBoundsTop = top;
		gameBoundsBottom = bottom;
		gameBoundsBorder = border;

		var boundaries = GameObject.Find("Boundaries");
		var leftwall = GameObject.Find("leftwall");
		var rightwall = GameObject.Find("rightwall");
		var topwall = GameObject.Find("topwall");
		var bottomwall = GameObject.Find("bottomwall");

		var limits = 500f;
		leftwall.transform.position = new Vector3(left, 0, 0);
		leftwall.transform.localScale = new Vector3 (1f, limits, top * 2.1f);

		rightwall.transform.position = new Vector3(right, 0, 0);
		rightwall.transform.localScale = new Vector3 (1f, limits, top * 2.1f);

		topwall.transform.position = new Vector3(0, 0, top);
		topwall.transform.localScale = new Vector3 (right * 2.1f, limits, 1f);

		bottomwall.transform.position = new Vector3(0, 0, bottom);
		bottomwall.transform.localScale = new Vector3 (right * 2.1f, limits, 1f);
	}

	public virtual void Awake()
	{
		player = GameObject.Find("hoverShip").transform;
		scoreSprite = (exSpriteFont)GameObject.Find("HUD_ScoreText").GetComponent(typeof(exSpriteFont));
		bonusSprite = (exSpriteFont)GameObject.Find("HUD_BonusText").GetComponent(typeof(exSpriteFont));
		shipDamageClip = (exClipping)GameObject.Find("HUD_DamageBar").GetComponent(typeof(exClipping));
		healthClipMaxSize = (int)shipDamageClip.width;
		bonusClip = (exClipping)GameObject.Find("HUD_BonusBar").GetComponent(typeof(exClipping));
		bonusClipMaxSize = (int)((exClipping)bonusClip.GetComponent(typeof(exClipping))).width;
		timeSprite = (exSpriteFont)GameObject.Find("HUD_ClockText").GetComponent(typeof(exSpriteFont));
		bonusSprite.text = string.Empty;
		scoreSprite.text = score.ToString();
		shipDamageClip.width = healthClipMaxSize;
		bonusClip.width = 0;
		// Seconds per one-unit shrink, so a full bar drains in bonusTime; a 150-wide bar gives 3 /
		// 150 = 0.02 s per tick.
		bonusYieldAmount = bonusTime / bonusClipMaxSize;
		playerHealth = healthMaxAmount;
		healthBarPointSize = healthClipMaxSize / healthMaxAmount;
	}

	public virtual void Start()
	{
		// If no globalSettings exists, the cast chain throws and the catch leaves globSettings
		// null. That null later turns off the win and loss handling.
		globSettings = null;
		try
		{
			globSettings = (globalSettings)((globalSettings)Object.FindObjectOfType(typeof(globalSettings))).GetComponent(typeof(globalSettings));
			globSettings.ResetLevelState();
		}
		catch(Exception)
		{
			globSettings = null;
		}
		int difficulty;
		difficulty = 0;
		// A null globSettings throws here as well, so the difficulty falls back to 0.
		try
		{
			difficulty = globSettings.difficultySelection;
		}
		catch(Exception)
		{
			difficulty = 0;
		}
		// Any other selection leaves difficultyModifier at its default of 0.
		switch(difficulty)
		{
			case 0:
				difficultyModifier = 0.25f;
				break;
			case 1:
				difficultyModifier = 0.75F;
				break;
			case 2:
				difficultyModifier = 1.25F;
				break;
		}
		// Started by name so that StopCoroutine("HealthRegen") can stop it.
		StartCoroutine("HealthRegen");
		scoreEnabled = true;
		playingTimeStart = Time.time;
	}

	public virtual void StartGame()
	{
	}

	/// <summary>
	/// Records the best multiplier reached before resetting it, then stops and empties the bonus
	/// bar.
	/// </summary>
	public virtual void BonusLost()
	{
		if (bonusMultiplier > bonusHigh)
		{
			bonusHigh = bonusMultiplier;
		}
		bonusMultiplier = 1;
		bonusSprite.text = string.Empty;
		StopCoroutine("BonusCountdown");
		bonusClip.width = 0;
	}

	/// <summary>
	/// Shrinks the bar by one unit every bonusYieldAmount seconds, starting from full width.
	/// Callers stop and restart it, so each restart refills the bar.
	/// </summary>
	public virtual IEnumerator BonusCountdown()
	{
		int clipSize = bonusClipMaxSize;
		for(;;)
		{
			yield return new WaitForSeconds(bonusYieldAmount);
			clipSize--;
			bonusClip.width = clipSize;
			if (clipSize == 0)
			{
				break;
			}
		}
		BonusLost();
	}

	/// <summary>
	/// Heals every healthRegenTime seconds; setting the time to 0 via SetRegenTime ends the loop
	/// after the current wait.
	/// </summary>
	public virtual IEnumerator HealthRegen()
	{
		while (healthRegenTime != 0)
		{
			yield return new WaitForSeconds(healthRegenTime);
			StartCoroutine(IncreaseHealth((int)healthRegenAmount));
		}
	}

	/// <summary>
	/// Clamps health at healthMaxAmount, then resizes the bar at the end of the frame.
	/// </summary>
	public virtual IEnumerator IncreaseHealth(int amount)
	{
		playerHealth += amount;
		if (playerHealth > healthMaxAmount)
		{
			playerHealth = healthMaxAmount;
		}
		yield return new WaitForEndOfFrame();
		shipDamageClip.width = healthBarPointSize * playerHealth;
	}

	public virtual void AddTarget()
	{
		numTargets++;
	}

	public virtual void TargetDestroyed(int targetPoints)
	{
		numTargets--;
		UpdateScore(targetPoints);
	}

	/// <summary>
	/// Points are scaled by the multiplier before it rises; at x3, 100 points add 300 and the HUD
	/// then shows x4. totalTargetsDestroyed counts every scoring call, not only those from
	/// TargetDestroyed.
	/// </summary>
	public virtual void UpdateScore(int points)
	{
		if (!scoreEnabled)
		{
			return;
		}
		StopCoroutine("BonusCountdown");
		score += points * bonusMultiplier;
		bonusMultiplier++;
		totalTargetsDestroyed++;
		// A win needs every target registered through AddTarget to be gone, endless mode off and
		// globalSettings present.
		if ((numTargets <= 0) && (endlessMode == false) && (globSettings!=null))
		{
			GameWon();
		}
		scoreSprite.text = score.ToString();
		bonusSprite.text = "x" + bonusMultiplier;
		bonusSprite.animation.Play();
		StartCoroutine("BonusCountdown");
	}

	/// <summary>
	/// On death it clears the bonus and stops regeneration and the clock. With globalSettings
	/// present it blows up the player and records the playing time, then waits 2 seconds before
	/// calling GameLost.
	/// </summary>
	public virtual IEnumerator PlayerHit(int damagePoints)
	{
		playerHealth -= damagePoints;
		if (playerHealth <= 0)
		{
			BonusLost();
			shipDamageClip.width = healthBarPointSize * playerHealth;
			StopCoroutine("HealthRegen");
			StopClock();
			if (globSettings != null) //Do not execute if no global settings require a game over
			{
				player.SendMessage("BlowUp");
				playingTime = Time.time - playingTimeStart;
				yield return new WaitForSeconds(2f);
				GameLost();
			}
		}
		shipDamageClip.width = healthBarPointSize * playerHealth;
	}

	public virtual void GameWon()
	{
		GameOverSaveState();
		globSettings.EndGameWin(score);
	}

	public virtual void GameLost()
	{
		GameOverSaveState();
		globSettings.EndGameDead(score);
	}

	/// <summary>
	/// BonusLost runs first so the live multiplier counts toward bonusHigh. The clock is stored in
	/// seconds, so 2:15 becomes 135.
	/// </summary>
	private void GameOverSaveState()
	{
		BonusLost();
		globSettings.gameHighestBonus = bonusHigh;
		globSettings.gameTargetsDestroyed = totalTargetsDestroyed;
		int tmpSeconds;
		tmpSeconds = 0;
		tmpSeconds = (clockMinValue * 60) + clockSecValue;
		globSettings.gameClock = tmpSeconds;
		if (countdownMode)
		{
			globSettings.gameCountdownMode = true;
		}
		else
		{
			globSettings.gameCountdownMode = false;
		}
	}

	/// <summary>
	/// Restarting the countdown refills the bonus bar along with the larger multiplier.
	/// </summary>
	public virtual void BonusAddTen()
	{
		StopCoroutine("BonusCountdown");
		bonusMultiplier += 10;
		bonusSprite.text = "x" + bonusMultiplier;
		bonusSprite.animation.Play();
		StartCoroutine("BonusCountdown");
	}

	public virtual void BonusAddAmount(int amount)
	{
		StopCoroutine("BonusCountdown");
		bonusMultiplier += amount;
		bonusSprite.text = "x" + bonusMultiplier;
		bonusSprite.animation.Play();
		StartCoroutine("BonusCountdown");
	}

	/// <summary>
	/// Heals four times the regen amount, which is 4 points by default.
	/// </summary>
	public virtual void BonusAddHealth()
	{
		StartCoroutine(IncreaseHealth((int)healthRegenAmount * 4));
	}

	public virtual void SetEndlessMode(bool endless)
	{
		endlessMode = endless;
	}

	public virtual void SetRegenTime(float regenTime)
	{
		healthRegenTime = regenTime;
	}

	/// <summary>
	/// Resets the clock to 00:00 and counts up by name, which lets StopClock find it.
	/// </summary>
	public virtual void StartClockCount()
	{
		countdownMode = false;
		clockActive = true;
		playingTimeStart = Time.time;
		playingTime = 0;
		timeSprite.renderer.enabled = true;
		clockMinValue = 0;
		clockSecValue = 0;
		clockMinString = "00";
		clockSecString = "00";
		StartCoroutine("ClockCountUp");
	}

	/// <summary>
	/// Arguments are cast to byte, so values above 255 wrap; a minute value of 255 would read as
	/// already expired.
	/// </summary>
	public virtual void StartClockCountdown(int min, int sec)
	{
		clockActive = true;
		countdownMode = true;
		playingTimeStart = Time.time;
		clockMinValue = (byte)min;
		clockSecValue = (byte)sec;
		timeSprite.renderer.enabled = true;
		StartCoroutine("ClockCountDown");
	}

	public virtual void SetCountdownCallback(ICallable callback)
	{
		countdownCallback = callback;
	}

	public virtual void SetCountdownCallbackComp(Component callback)
	{
		callbackScript = callback;
	}

	/// <summary>
	/// Shows the current time and then waits, so the display runs one tick behind the stored value.
	/// Fields under 10 are zero-padded.
	/// </summary>
	public virtual IEnumerator ClockCountUp()
	{
		for(;;)
		{
			timeSprite.text = clockMinString + ":" + clockSecString;
			yield return new WaitForSeconds(1f);
			clockSecValue++;
			if (clockSecValue == 60)
			{
				clockSecValue = 0;
				clockMinValue++;
			}
			if (clockSecValue < 10)
			{
				clockSecString = "0" + clockSecValue;
			}
			else
			{
				clockSecString = clockSecValue.ToString();
			}
			if (clockMinValue < 10)
			{
				clockMinString = "0" + clockMinValue;
			}
			else
			{
				clockMinString = clockMinValue.ToString();
			}
		}
	}

	/// <summary>
	/// Shows the time before each decrement. From 0:01, the clock shows 0:00 after one second. A
	/// second later the seconds wrap to 59 and the minutes wrap to 255, so the time resets to 0:00,
	/// the callbacks fire and the loop ends.
	/// </summary>
	public virtual IEnumerator ClockCountDown()
	{
		bool countdownActive = true;
		for(;;)
		{
			if (clockSecValue < 10)
			{
				clockSecString = "0" + clockSecValue;
			}
			else
			{
				clockSecString = clockSecValue.ToString();
			}
			if (clockMinValue < 10)
			{
				clockMinString = "0" + clockMinValue;
			}
			else
			{
				clockMinString = clockMinValue.ToString();
			}
			timeSprite.text = clockMinString + ":" + clockSecString;
			yield return new WaitForSeconds(1f);
			clockSecValue--;
			// The byte wraps from 0 to 255 on decrement, which marks a minute borrow; a minute
			// wrap to 255 means time ran out, and the clock stands at 0:00.
			if (clockSecValue == 255)
			{
				clockSecValue = 59;
				clockMinValue--;
			}
			if (clockMinValue == 255)
			{
				clockMinValue = 0;
				clockSecValue = 0;
				Debug.Log("Countdown expired...");
				if (callbackScript != null)
				{
					callbackScript.SendMessage("CountdownExpired");
				}
				if (countdownCallback != null)
				{
					countdownCallback.Call(new object[0]);
				}
				countdownActive = false;
			}
			if (!countdownActive)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Stops whichever clock coroutine matches the current mode.
	/// </summary>
	public virtual void StopClock()
	{
		if (clockActive)
		{
			if (countdownMode)
			{
				StopCoroutine("ClockCountDown");
			}
			else
			{
				StopCoroutine("ClockCountUp");
			}
		}
	}

	public virtual byte GetClockSeconds()
	{
	   return clockSecValue;
	}

	public virtual byte GetClockMinutes()
	{
	   return clockMinValue;
	}

	/// <summary>
	/// Forces health to 0, then runs PlayerHit with no damage to go through the death path.
	/// </summary>
	public virtual void KillPlayerAndEndGame()
	{
		StopCoroutine("HealthRegen");
		playerHealth = 0;
		StartCoroutine(PlayerHit(0));
	}

	/// <summary>
	/// Goes straight to the win path, skipping the remaining-target check.
	/// </summary>
	public virtual void EndGameInstantly()
	{
		GameWon();
	}

	public virtual void SetScoreEnabled(bool flag)
	{
		scoreEnabled = flag;
	}

	public virtual float GetDifficultyModifier()
	{
		return difficultyModifier;
	}

	public virtual int GetNumTargets()
	{
		return numTargets;
	}

	public virtual void Main()
	{
	}
}
