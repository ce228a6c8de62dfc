/*
 * Places one fixed blip on the HUD radar for a stationary object, computing its position once in
 * Start from x and z. Shared radar settings are read in the first Awake into statics and reused
 * until any instance is destroyed.
 */
using UnityEngine;

[System.Serializable]
public class show_Static_OnRadar : MonoBehaviour {
	
	public GameObject spritePrefab;
	public int blipDepth;
	GameObject radarBlip;
		
	private static int radarAdjustmentX;
	private static int radarAdjustmentY;
	private static float radarScaling;
	
	private static UICameraSetupScript UICameraScript;
	private static Camera hudCamera;
	
	private static Vector2 offsetVec;
	
	private static bool haveDoneInit;
	
	private static int refCount;
	
	public virtual void Awake()
	{
		// Done in Awake so the statics are set before any instance's Start reads them.
		if (!haveDoneInit)
		{
			GlobalTargetManagerScript globalManager = 
				(GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
			
			offsetVec.x = globalManager.gameBoundsRight;
			offsetVec.y = globalManager.gameBoundsTop;
				    
			UICameraScript = (UICameraSetupScript)GameObject.Find("UICamera").GetComponent (typeof(UICameraSetupScript));
		
			
			hudCamera = UICameraScript.hudCamera;
		
			radarAdjustmentX = UICameraScript.radarBaseX;
			radarAdjustmentY = UICameraScript.radarBaseY;
			
			radarScaling = UICameraScript.radarScaling;
			
			haveDoneInit = true;
		}
	}
	
	public virtual void Start()
	{
		// The object we create pertains to the radar

		float xpos = transform.position.x + offsetVec.x;
		
		// Same mapping as the moving blip: (x + right bound) / 20 * radarScaling + base, and
		// likewise for z with the top bound. Example: x 100, bound 400, scaling 2 and base 10 give
		// 60.
		Vector2 baseVec = new Vector2(xpos, transform.position.z + offsetVec.y);
		baseVec.x = (baseVec.x / 20 * radarScaling) + radarAdjustmentX;
		baseVec.y = (baseVec.y / 20 * radarScaling) + radarAdjustmentY;
	
		Vector3 hudCameraStart = hudCamera.ScreenToWorldPoint(new Vector3(baseVec.x, baseVec.y, hudCamera.nearClipPlane +40));
		
		// A depth of near plane + 40 puts static blips behind moving blips (20) and the player
		// (10).
		radarBlip = (GameObject)Instantiate(spritePrefab, hudCameraStart, transform.rotation);
		radarBlip.transform.parent = hudCamera.transform;
		
		exSprite radarSprite = (exSprite)radarBlip.GetComponent(typeof(exSprite));
		radarSprite.scale = new Vector2(radarSprite.scale.x * radarScaling, radarSprite.scale.y);
		radarSprite.scale = new Vector2(radarSprite.scale.x, radarSprite.scale.y * radarScaling);
		
		refCount++;
	}
	
	public virtual void OnDestroy()
	{
		Destroy(radarBlip);
		--refCount;
		// Cleared on every destroy, so the next Awake reads the scene objects again.
		haveDoneInit = false;		
	}
}
