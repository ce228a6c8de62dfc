/*
 * Follow camera that trails the object tagged Player from a fixed offset, rises with the target's
 * movement, eases its height toward a set value and can shake sideways. Awake reads the shake
 * strength from globalSettings and Start applies the stored volume. LateUpdate places the camera
 * after other scripts have moved the target.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class myCamera : MonoBehaviour {
	
	private Transform target;
	private float distance = 68.0f;
	private float height = 130.0f;
	private int heightDamping = 1;
	
	private globalSettings globSettings;
	
	private AudioListener audioComp;
	
	private Transform myTransform;
	
	private Vector3 distanceVec;
	private Vector3 prevTargetPosition;
	private Vector3 magVec;
	
	private float cameraShakeAmount =0;
	private bool cameraShakeActive =false;
	private float cameraShakeLimit;
	private float cameraShakeIncrease;
	
	public virtual void Awake()
	{
		// globSettings is null when no globalSettings exists; the try blocks below then fall back
		// to defaults.
		globSettings = (globalSettings)FindObjectOfType(typeof(globalSettings));
		target = GameObject.FindWithTag("Player").transform;
		myTransform = transform; 
		distanceVec = Vector3.forward * distance;

		int camshake;
		try
		{
			camshake = globSettings.GetCameraShake();
		}
		catch (System.Exception)
		{
			camshake = 0;
		}
		
		// 0 means no shake, 1 a mild shake (limit 8, step 2) and 2 a strong one (limit 20, step
		// 4). Any other value leaves both at 0, so CameraShake never starts.
		switch(camshake)
		{
			case 0: cameraShakeLimit = 0;
					cameraShakeIncrease = 0;
					break;
			case 1: cameraShakeLimit = 8;
					cameraShakeIncrease = 2;
					break;
			case 2: cameraShakeLimit = 20;
					cameraShakeIncrease = 4;
					break;
		}		
	}
	
	
	public virtual void Start () {
		// Volume hackery...
		// There isn't really a clean way to get pref data for the first time into immediate scripts
		// as the awake function is random, and I don't want to hack the globalsettings script start order
		// hence put it here instead...
		
		float prefVol;
		try
		{
			prefVol = globSettings.GetVolumeLevel();
		}
		catch (System.Exception)
		{
			prefVol = 0.25f;
		}
		// Falls back to 0.25 when the settings object is missing.
		AudioListener.volume = prefVol;
		
		myTransform.position = target.position;
		prevTargetPosition = target.position;
		
		// Auto Res defaults to 640x480 regardless
		if (globSettings != null && globSettings.BUILD_FLAG_GAMESTICK == true)
		{
			// test is required to stop the screen
			// session being reset whenever the screen
			// is locked then unlocked
			if (Screen.width > globalSettings.GameStickWidth)
				Screen.SetResolution(globalSettings.GameStickWidth,
									 globalSettings.GameStickHeight, true);
		}
	}
	
	
	
	public virtual void LateUpdate () {
		float wantedHeight = target.position.y + height;
		float currentHeight = myTransform.position.y;
		
		// Movement since the last frame lifts the camera. Example: a move of 2 units gives a
		// squared length of 4, and at deltaTime 0.02 the lerp factor is 0.08, adding 0.8. Squared
		// lengths above 10 are capped.
		magVec = (target.position - prevTargetPosition);
		float newMag = Mathf.Lerp(0, 10, Mathf.Clamp(magVec.sqrMagnitude, 0, 10) * Time.deltaTime);
		
		currentHeight += newMag;
		
		// With heightDamping 1, each frame closes about deltaTime of the gap to the wanted height.
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		myTransform.position = target.position;
		
		myTransform.position -= distanceVec;
		
		myTransform.position = new Vector3(myTransform.position.x, currentHeight, myTransform.position.z);
		
		// The shake offset moves only x; LookAt then keeps the target centred.
		myTransform.position = new Vector3(myTransform.position.x + cameraShakeAmount, myTransform.position.y, myTransform.position.z);
		
		myTransform.LookAt(target);
		prevTargetPosition = target.position;
	}

	
	
	public virtual void LockCamera()
	{
		enabled = false;
	}
	
	
	public virtual void UnlockCamera()
	{
		enabled = true;
	}
	
	
	/// <summary>
	/// While a shake runs, each repeat hit adds one step, capped at the limit, until the
	/// coroutine's next assignment replaces the value.
	/// </summary>
	public virtual void CameraShake()
	{
		if (cameraShakeActive)
		{
			cameraShakeAmount += cameraShakeIncrease;
			if (cameraShakeAmount > cameraShakeLimit)
				cameraShakeAmount = cameraShakeLimit;
		}
		else
			if (cameraShakeLimit !=0)
			  StartCoroutine("DoCameraShake");
	}
	
	
	/// <summary>
	/// Alternates +n and -n, each held for two frames, counting n down from the step. Step 4 gives
	/// 4, -4, 3, -3, 2, -2, 1, -1 over 16 frames, then 0.
	/// </summary>
	public virtual IEnumerator DoCameraShake()
	{
		int framecount = (int)cameraShakeIncrease;
		cameraShakeActive = true;
		
		while (framecount != 0)
		{
			cameraShakeAmount = framecount;
			yield return null;
			yield return null;
			cameraShakeAmount = -framecount;
			yield return null;
			yield return null;
			framecount--;
		}
		cameraShakeActive = false;
		cameraShakeAmount = 0;		
	}
}
