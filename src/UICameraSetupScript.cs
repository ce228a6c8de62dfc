/*
 * Sets up the HUD: it sizes and places the radar, creates each HUD element from its prefab on the
 * camera tagged "UICamera", and scales it for the screen density. Awake works out the radar size
 * and its top-right corner in pixels from the game bounds and scaling settings. It then finds the
 * HUD camera, clones each prefab, sets each clone's render camera to it, and multiplies positions,
 * font and sprite scales and clip sizes by screenScaling. Start runs after Awake and places the
 * radar background at the world point radarBase that Awake computed.
 */
using UnityEngine;

[System.Serializable]
public class UICameraSetupScript : MonoBehaviour {
	public Camera hudCamera;
	public Vector2 baseVec = new Vector2(0,0);
	/// <summary>
	/// World-space point under the radar's lower-left pixel, computed in Awake and used only by
	/// Start to place the radar background.
	/// </summary>
	private Vector3 radarBase;

	public GameObject radarBackgroundPrefab;
	public GameObject scoreTextPrefab;
	public GameObject bonusTextPrefab;
	public exClipping damageBarPrefab;
	public exClipping bonusBarClipPrefab;
	public GameObject timeSpritePrefab;
	public GameObject quitButtonPrefab;
	public GameObject pauseGameTextPrefab;

	private GameObject scoreSprite;
	private GameObject bonusSprite;
	private exClipping damageBarClip;
	private exClipping bonusClip;
	private GameObject timeSprite;
	private GameObject radarBackground;
	private GameObject quitButtonSprite;
	private GameObject pauseSprite;

	public int radarBaseX;
	public int radarBaseY;
	public int radarSizeX;
	public int radarSizeY;
	/// <summary>
	/// Sum of the density scaling and the radar's extra scaling, used as the factor for both radar
	/// dimensions.
	/// </summary>
	public float radarScaling;

	public virtual void  Awake (){
		GlobalTargetManagerScript targetsManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
		float screenScaling = globalSettings.screenDensityScaling;
		float extraScale = globalSettings.radarExtraScaling;
		radarScaling = screenScaling + extraScale;

		// A fiftieth of the full bounds width, cast to int, which drops any fraction. For example,
		// with gameBoundsRight 1000 and radarScaling 1.5, 2000 / 20 = 100, and 100 × 1.5 = 150 px.
		radarSizeX = (int)(((targetsManager.gameBoundsRight * 2) / 20) * radarScaling);
		radarSizeY = (int)(((targetsManager.gameBoundsTop * 2) / 20) * radarScaling);

		// Keeps a 20 px margin from the right and top edges of the screen the HUD camera renders.
		radarBaseX = Screen.width - radarSizeX - 20;
		radarBaseY = Screen.height - radarSizeY - 20;

		// Moves 4 px down and left of the radar corner, which pairs with the +8 added to the
		// background size in Start.
		baseVec = new Vector2(radarBaseX - 4, radarBaseY - 4);

		// The last camera tagged "UICamera" wins. If no camera has the tag, the value assigned in
		// the inspector is kept.
		foreach(Camera cam in Camera.allCameras){
			if(cam.tag == "UICamera"){
				hudCamera = cam;
			}
		}
		// The orthographic size is half the screen height in world units, so one world unit equals
		// one pixel, as 1080 / 2 = 540. This keeps the pixel-based radar numbers valid in world
		// space. The division is integer division.
		hudCamera.orthographicSize = Screen.height / 2;

		// Converts the radar's pixel corner into a world point 50 units beyond the near clip
		// plane.
		radarBase = hudCamera.ScreenToWorldPoint(new Vector3(baseVec.x + 1, baseVec.y + 1, (hudCamera.nearClipPlane + 50)));

		// Every clone starts at this object's position and rotation. Each clone is renamed so it
		// can be told apart in the scene.
		scoreSprite = (GameObject)Instantiate(scoreTextPrefab, transform.position, transform.rotation);
		scoreSprite.name = "HUD_ScoreText";
		((exSpriteFont)scoreSprite.GetComponent(typeof(exSpriteFont))).renderCamera = hudCamera;
		
		bonusSprite = (GameObject)Instantiate(bonusTextPrefab, transform.position, transform.rotation);
		bonusSprite.name = "HUD_BonusText";
		((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).renderCamera = hudCamera;
		
		damageBarClip = (exClipping)Instantiate(damageBarPrefab, transform.position, transform.rotation);
		damageBarClip.name = "HUD_DamageBar";
		((exClipping)damageBarClip.GetComponent(typeof(exClipping))).renderCamera = hudCamera;
		((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).renderCamera = hudCamera;

		bonusClip = (exClipping)Instantiate(bonusBarClipPrefab, transform.position, transform.rotation);
		bonusClip.name = "HUD_BonusBar";
		((exClipping)bonusClip.GetComponent(typeof(exClipping))).renderCamera = hudCamera;
		((exSprite)bonusClip.GetComponentInChildren(typeof(exSprite))).renderCamera = hudCamera;

		timeSprite = (GameObject)Instantiate(timeSpritePrefab, transform.position, transform.rotation);
		timeSprite.name = "HUD_ClockText";
		((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).renderCamera = hudCamera;
		// The clock text starts hidden.
		timeSprite.renderer.enabled = false;

		quitButtonSprite = (GameObject)Instantiate(quitButtonPrefab, transform.position, transform.rotation);
		quitButtonSprite.name = "HUD_QuitButton";
		((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).renderCamera = hudCamera;


		pauseSprite = (GameObject)Instantiate(pauseGameTextPrefab, transform.position, transform.rotation);
		pauseSprite.name = "HUD_PauseText";
		((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).renderCamera = hudCamera;
		// The pause text starts hidden.
		pauseSprite.renderer.enabled = false;


		// The offset stays 0 unless screenScaling is above 1. It is read from the damage bar,
		// whose screen position is never scaled here, and it is subtracted from the y of the score
		// text, bonus text and bonus bar, but not from the quit button.
		float offset = 0;
		if(screenScaling > 1){
			// all exScreenPosition points are with reference1080 ratio setting, so we need to take off the 720p bar height 
			offset = ((exScreenPosition)damageBarClip.GetComponent(typeof(exScreenPosition))).y;
		}
		((exScreenPosition)scoreSprite.GetComponent(typeof(exScreenPosition))).y = (((exScreenPosition)scoreTextPrefab.GetComponent(typeof(exScreenPosition))).y * screenScaling) - offset;

		// The score text is scaled from the prefab's values rather than from the clone's. For
		// example, a prefab scale of 0.5 with screenScaling 1.5 gives 0.75.
		var scaleSize = ((exSpriteFont)scoreTextPrefab.GetComponent(typeof(exSpriteFont))).scale.x * screenScaling;
		// Vector2 is a struct, so the scale is copied, changed and assigned back. Changing the
		// returned copy alone would leave the component unchanged.
		Vector2 scoreScaleX = (((exSpriteFont)scoreSprite.GetComponent(typeof(exSpriteFont))).scale);scoreScaleX.x = scaleSize;((exSpriteFont)scoreSprite.GetComponent(typeof(exSpriteFont))).scale = scoreScaleX;

		scaleSize = (((exSpriteFont)scoreTextPrefab.GetComponent(typeof(exSpriteFont))).scale.y * screenScaling);
		Vector2 scoreScaleY = (((exSpriteFont)scoreSprite.GetComponent(typeof(exSpriteFont))).scale);scoreScaleY.y = scaleSize;((exSpriteFont)scoreSprite.GetComponent(typeof(exSpriteFont))).scale = scoreScaleY;

		((exScreenPosition)bonusSprite.GetComponent(typeof(exScreenPosition))).x = ((exScreenPosition)bonusSprite.GetComponent(typeof(exScreenPosition))).x * screenScaling;
		((exScreenPosition)bonusSprite.GetComponent(typeof(exScreenPosition))).y = (((exScreenPosition)bonusSprite.GetComponent(typeof(exScreenPosition))).y * screenScaling) - offset;

		scaleSize = (((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).scale.x * screenScaling);
		Vector2 bonusScaleX = (((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).scale);bonusScaleX.x = scaleSize;((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).scale = bonusScaleX;

		scaleSize = (((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).scale.y * screenScaling);
		Vector2 bonusScaleY = (((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).scale);bonusScaleY.y = scaleSize;((exSpriteFont)bonusSprite.GetComponent(typeof(exSpriteFont))).scale = bonusScaleY;

		// The child sprite is passed to AddPlane before the clip's width and height are enlarged.
		damageBarClip.AddPlane((exPlane)damageBarClip.GetComponentInChildren(typeof(exSprite)));
		var damageBarWidth = ((exClipping)damageBarClip.GetComponent(typeof(exClipping))).width;
		// Logs the clip width before and after scaling.
		Debug.Log("Width: " + damageBarWidth + " Scalled: " + (damageBarWidth * screenScaling));
		((exClipping)damageBarClip.GetComponent(typeof(exClipping))).width = ((exClipping)damageBarClip.GetComponent(typeof(exClipping))).width * screenScaling;
		((exClipping)damageBarClip.GetComponent(typeof(exClipping))).height = ((exClipping)damageBarClip.GetComponent(typeof(exClipping))).height * screenScaling;

		// The sprite inside the damage bar is scaled by the same factor as its clip rectangle.
		scaleSize = (((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).scale.x * screenScaling);var damageScaleX = ((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).scale;damageScaleX.x = scaleSize;((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).scale = damageScaleX;
		scaleSize = (((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).scale.y * screenScaling);var damageScaleY = ((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).scale;damageScaleY.y = scaleSize;((exSprite)damageBarClip.GetComponentInChildren(typeof(exSprite))).scale = damageScaleY;

		// The bonus bar gets the same AddPlane call as the damage bar. Unlike the damage bar, its
		// screen position is then scaled and has the offset subtracted.
		bonusClip.AddPlane((exPlane)bonusClip.GetComponentInChildren(typeof(exSprite)));

		((exScreenPosition)bonusClip.GetComponent(typeof(exScreenPosition))).x = ((exScreenPosition)bonusClip.GetComponent(typeof(exScreenPosition))).x * screenScaling;
		((exScreenPosition)bonusClip.GetComponent(typeof(exScreenPosition))).y = (((exScreenPosition)bonusClip.GetComponent(typeof(exScreenPosition))).y * screenScaling) - offset;

		((exClipping)bonusClip.GetComponent(typeof(exClipping))).width = ((exClipping)bonusClip.GetComponent(typeof(exClipping))).width * screenScaling;
		((exClipping)bonusClip.GetComponent(typeof(exClipping))).height = ((exClipping)bonusClip.GetComponent(typeof(exClipping))).height * screenScaling;

		if(timeSprite != null){
			scaleSize = (((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).scale.x * screenScaling);var timeScaleX = ((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).scale;timeScaleX.x = scaleSize;((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).scale = timeScaleX;
			scaleSize = (((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).scale.y * screenScaling);var timeScaleY = ((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).scale;timeScaleY.y = scaleSize;((exSpriteFont)timeSprite.GetComponent(typeof(exSpriteFont))).scale = timeScaleY;
		}

		((exScreenPosition)quitButtonSprite.GetComponent(typeof(exScreenPosition))).x = ((exScreenPosition)quitButtonSprite.GetComponent(typeof(exScreenPosition))).x * screenScaling;
		((exScreenPosition)quitButtonSprite.GetComponent(typeof(exScreenPosition))).y = ((exScreenPosition)quitButtonSprite.GetComponent(typeof(exScreenPosition))).y * screenScaling;

		scaleSize = (((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).scale.x * screenScaling);var quitScaleX = ((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).scale;quitScaleX.x = scaleSize;((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).scale = quitScaleX;
		scaleSize = (((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).scale.y * screenScaling);var quitScaleY = ((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).scale;quitScaleY.y = scaleSize;((exSprite)quitButtonSprite.GetComponent(typeof(exSprite))).scale = quitScaleY;

		scaleSize = (((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).scale.x * screenScaling);var pauseScaleX = ((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).scale;pauseScaleX.x = scaleSize;((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).scale = pauseScaleX;
		scaleSize = (((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).scale.y * screenScaling);var pauseScaleY = ((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).scale;pauseScaleY.y = scaleSize;((exSpriteFont)pauseSprite.GetComponent(typeof(exSpriteFont))).scale = pauseScaleY;


	}

	/// <summary>
	/// Relies on radarBase and the radar sizes that Awake set. Because one world unit equals one
	/// pixel, the local scale is in pixels: a 150 px radar gets a 158-unit background.
	/// </summary>
	public virtual void  Start (){
		radarBackground = (GameObject)Instantiate(radarBackgroundPrefab, radarBase, transform.rotation);
		var radarScaleX = radarBackground.transform.localScale;radarScaleX.x = radarSizeX + 8;radarBackground.transform.localScale = radarScaleX;
		var radarScaleY = radarBackground.transform.localScale;radarScaleY.y = radarSizeY + 8;radarBackground.transform.localScale = radarScaleY;
	}
}
