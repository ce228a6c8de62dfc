/*
 * Runs one pooled pickup. ResetBonus rolls a random kind, shows it, and starts a ten-second expiry
 * timer and a drop toward the ground. When the player touches it, it applies that kind's effect
 * and shows a floating label, and ObjectExpired parks it far off screen until it is reset.
 * Settings, label texts and the player and manager references are static, so DoStaticInit, which
 * the pool manager sends once to its first pickup during Awake, fills them for every pickup before
 * any Start reads them.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class bonusFromPool : MonoBehaviour
{
	private Transform myTransform;
	private Renderer myRenderer;
	private Collider myCollider;
	private AudioSource myAudio;
	private Animation myAnimation;

	private static Vector3 offscreenVec = new Vector3(-9999, -9999, -9999);
	private int bonusType;
	/// <summary>
	/// Guards ObjectExpired so it runs once per life; ResetBonus clears it for the next one.
	/// </summary>
	private bool objectHitOrExpired;
	private const int bonusExpireTime = 10;
	private static playerMainScript player;
	private static GlobalTargetManagerScript globalManager;

	public Material scoreMaterial;
	public Material healthMaterial;
	public Material shieldMaterial;
	public Material weaponPowerMaterial;
	public exBitmapFont fontLatin;
	public exBitmapFont fontChinese;
	private exSpriteFont myLabel;
	public Transform myCubeTrans;
	private static string textRepair;
	private static string textWeapon;
	private static string textShield;
	private static string textBonus;

	private static Vector3 vectorDown = -Vector3.up;
	private static Vector3 vectorUp = Vector3.up;
	private static int groundLayerMask = 512; // ground layer only
	public static bool useHighQual = true;
	private static bool useLatin;

	public void DoStaticInit()
	{
		player = (playerMainScript)GameObject.Find("hoverShip").GetComponent(typeof(playerMainScript)); 
		globalManager = (GlobalTargetManagerScript) GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
		// If the settings object is absent, Find returns null and the call throws, so both flags
		// fall back to true.
		try
		{
			useHighQual = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseHighQualityObjects();
			useLatin = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).useLatinFont;
		}
		catch (Exception)
		{
			useHighQual = true;
			useLatin = true;	
		}
		textRepair = LanguageManager.GetText("HUD_repair");
		textWeapon = LanguageManager.GetText("HUD_weapon");
		textShield = LanguageManager.GetText("HUD_shield");
		textBonus = LanguageManager.GetText("HUD_bonus");
	}
	
	public void Start()
	{
		// Reads the useLatin value that DoStaticInit set during the pool manager's Awake, which
		// runs before any pickup's Start.
		myLabel = (exSpriteFont)gameObject.GetComponentInChildren(typeof(exSpriteFont));
		if (useLatin) myLabel.fontInfo = fontLatin; else myLabel.fontInfo = fontChinese;
		myTransform = transform;
		myRenderer = myCubeTrans.renderer;
		myCollider = collider;
		myAudio = audio;
		myAnimation = myCubeTrans.animation;
		
		if (!useHighQual) light.enabled = false;
	}
	
	public void ResetBonus()
	{
		// The int overload excludes the upper bound, so the roll is 1 to 99; for example, 85 falls
		// in 81-90 and picks bonusType 3 with the weapon power material.
		int randomNumber = UnityEngine.Random.Range(1,100);
		// 1-60 = score
		// 61-80 = health
		// 81-90 = weapon strength
		// 91-99 = shield
		if (randomNumber > 0 && randomNumber < 61) bonusType = 1;
		if (randomNumber > 60 && randomNumber < 81) bonusType = 2;
		if (randomNumber > 80 && randomNumber < 91) bonusType = 3;
		if (randomNumber > 90 && randomNumber < 101) bonusType = 4;
		
		switch (bonusType)
		{
			case 1:
				myRenderer.material = scoreMaterial;
				break;
			case 2:
				myRenderer.material = healthMaterial;
				break;	
			case 3:
				myRenderer.material = weaponPowerMaterial;
				break;
			case 4:
				myRenderer.material = shieldMaterial;
				break;
		}
		
		// Stops an earlier life's timers, so they cannot park or move this reuse.
		StopAllCoroutines();
		objectHitOrExpired = false;
		myRenderer.enabled = true;
		if (useHighQual) light.enabled = true;
		myCollider.enabled = true;
		myLabel.enabled = false;
		
		// Both timers start fresh: SelfExpire parks the pickup after ten seconds unless a touch
		// parks it first.
		myAnimation.Play();
		StartCoroutine("SelfExpire");
		StartCoroutine("DropToGround");
	}
	
	public void ObjectExpired()
	{
		if(objectHitOrExpired) return;
		
		// Stops SelfExpire, DropToGround and any pending touch coroutine, so none of them can act
		// on the parked object.
		StopAllCoroutines();
		objectHitOrExpired = true;
		myRenderer.enabled = false;
		myCollider.enabled = false;
		myLabel.enabled = false;
		myAnimation.Stop();
		myTransform.position = offscreenVec;
	}
	
	public IEnumerator SelfExpire()
	{
		yield return new WaitForSeconds(bonusExpireTime);
		ObjectExpired();
	}
	
	public IEnumerator OnTriggerEnter(Collider other)
	{
		// Only the player's tag counts; the switch applies the effect chosen by the last
		// ResetBonus and picks the matching label text.
		if (other.tag.Equals("Player"))
		{
            myAudio.Play();
			
			switch (bonusType)
			{
				case 1:
					globalManager.BonusAddTen();
					myLabel.text = textBonus;
					break;
				case 2:
					globalManager.BonusAddHealth();
					myLabel.text = textRepair;
					break;
				case 3:
					player.IncreaseWeaponPower();
					myLabel.text = textWeapon;
					break;
				case 4:
					player.ActivateShield();
					myLabel.text = textShield;
					break;
			}
			
			myLabel.enabled = true;
			myLabel.animation.Play();
			// The collider goes off at once, so touching it again in the delay applies nothing.
			myRenderer.enabled = false;
			myCollider.enabled = false;
			if (useHighQual) light.enabled = false;
			// The label stays visible and animates for 1.5 seconds before the pickup is parked.
			yield return new WaitForSeconds(1.5f);
			ObjectExpired();
		}
	}
	
	public IEnumerator DropToGround()
	{
		float dropDistance;
		RaycastHit rayHit;

		// The ray tests only layers in groundLayerMask, and its hit distance is the pickup's
		// height above ground.
		Physics.Raycast(myTransform.position, vectorDown, out rayHit, Mathf.Infinity, groundLayerMask);
		dropDistance = rayHit.distance;

		// Aims for 10 units above ground: from 13.5 it steps down one unit every 0.01 s four times
		// and ends at 9.5, from 7 it moves up 3 at once, and at exactly 10 it stays. Translate
		// uses the object's local axes.
		if (dropDistance > 10)
		{
			while (dropDistance > 10)
			{
				myTransform.Translate(vectorDown);
				yield return new WaitForSeconds(0.01f);
				dropDistance--;
			}
		}
		else if (dropDistance < 10)
			myTransform.Translate(vectorUp * (10 - dropDistance));
	}
}
