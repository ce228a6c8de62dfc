/*
 * Awake gives the global target manager fixed arena bounds with 50 as the last argument, then sets
 * the radar scale to 0.25 unless the settings lookup throws.
 */
using UnityEngine;

public class invasion : MonoBehaviour {
	
	GlobalTargetManagerScript globalTargetManager;
	
	public virtual void Awake () {
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find ("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
		globalTargetManager.SetBoundingArea(-870, 865, 865, -870, 50);
		
		try {
			globalSettings settings = null;
			settings = (globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings));
			globalSettings.radarExtraScaling = 0.25f;
		}catch (System.Exception){}
	}
}
