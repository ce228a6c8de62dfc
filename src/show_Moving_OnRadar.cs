/*
 * Gives each moving object a sprite blip on the HUD radar, parented to the HUD camera and moved
 * every 0.15 seconds to match the object's x and z. Radar settings from the scene's GlobalManager
 * and UICamera are read once into statics that all blips share. refCount tracks live blips, so the
 * statics are read again after the last blip is destroyed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class show_Moving_OnRadar : MonoBehaviour {
	
	public GameObject spritePrefab;
	private float cameraZDepth;
	private GameObject radarBlip;
	private exSprite blipSprite;
	
	private static int radarAdjustmentX;
	private static int radarAdjustmentY;
	private static float radarScaling;
	
	private static Camera hudCamera;
	
	private Transform blipPosition;
	
	private static Vector2 offsetVec;
	
	private static bool haveDoneInit;
	
	private Transform myTransform;
	
	private float x;
	private float y;
	
	private static int refCount;
		
	public virtual void Awake()
	{
		// The blip is created in Awake so that DisableBlip and EnableBlip work before Start runs.
		radarBlip = (GameObject)Instantiate(spritePrefab, transform.position, transform.rotation);
		blipSprite = (exSprite)radarBlip.GetComponent(typeof(exSprite));		
	}
	
	public virtual void Start()
	{

		if (!haveDoneInit)
		{
			GlobalTargetManagerScript globalManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
			
			offsetVec.x = globalManager.gameBoundsRight;
			offsetVec.y = globalManager.gameBoundsTop;
		    
			UICameraSetupScript UICameraScript = (UICameraSetupScript)GameObject.Find("UICamera").GetComponent (typeof(UICameraSetupScript));
		
			
			hudCamera = UICameraScript.hudCamera;
		
			radarAdjustmentX = UICameraScript.radarBaseX;
			radarAdjustmentY = UICameraScript.radarBaseY;
			
			radarScaling = UICameraScript.radarScaling;
			
			haveDoneInit = true;
		}		
		
		// The player's blip sits 10 units past the near plane and the others 20, so the player is
		// drawn nearer the HUD camera.
		cameraZDepth = hudCamera.nearClipPlane + 20;
		
		if (tag=="Player")
			cameraZDepth = hudCamera.nearClipPlane + 10;
		
		exSprite radarSprite = (exSprite)radarBlip.GetComponent(typeof(exSprite));
		// Both axes are multiplied by radarScaling.
		radarSprite.scale = new Vector2(radarSprite.scale.x * radarScaling, radarSprite.scale.y);
		radarSprite.scale = new Vector2(radarSprite.scale.x, radarSprite.scale.y * radarScaling);

		radarBlip.transform.parent = hudCamera.transform;
		
		blipPosition = radarBlip.transform;
		myTransform = transform;
		
		refCount++;
		StartCoroutine("UpdateRadar");
	}
	
	public virtual void OnDestroy()
	{
		StopCoroutine("UpdateRadar");
		Destroy(radarBlip);
		--refCount;
		// With the last blip gone, the next Start reads the settings again, as in a new scene.
		if (refCount == 0) haveDoneInit = false;
	}
	
	public virtual IEnumerator UpdateRadar()
	{	
		
		Vector2 baseVec = new Vector2();
		
		Vector3 pos = new Vector3();
		while (true)
		{	
		
			// World x and z map to radar pixels: shifted by the game bounds, divided by 20, scaled
			// and added to the base. Example: right bound 400, x -100, scaling 1 and base 15 give
			// 15 + 300 / 20 = 30.
			baseVec.x = (radarAdjustmentX+ (offsetVec.x+myTransform.position.x) / 20 * radarScaling);
			baseVec.y = (radarAdjustmentY + (offsetVec.y+myTransform.position.z) / 20 * radarScaling);
			
			pos = hudCamera.ScreenToWorldPoint(new Vector3(baseVec.x, baseVec.y, cameraZDepth));
			blipPosition.position = pos;

			yield return new WaitForSeconds(0.15f);
		}
	}
	
	public virtual void DisableBlip()
	{
		blipSprite.enabled = false;
		// Stops the UpdateRadar coroutine; EnableBlip restarts it.
		StopAllCoroutines();
	}
	
	public virtual void EnableBlip()
	{
		StartCoroutine("UpdateRadar");
		blipSprite.enabled = true;		
	}
}
