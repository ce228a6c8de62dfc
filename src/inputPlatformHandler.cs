/*
 * Chooses which input components on this GameObject are active on the running platform, and shows
 * or hides the leftstick and rightstick objects. Start reads globalSettings, if one exists in the
 * scene, for the Xperia check and the gamestick build flag, and then applies the Android, iOS or
 * fallback set. DisableControls switches the input off, and EnableControls restores the platform
 * choice by rerunning Start.
 */
using UnityEngine;

public class inputPlatformHandler : MonoBehaviour {
	public GameObject leftstick;
	public GameObject rightstick;

	inputDesktop desktopControls;
	inputTouchJoypad touchControls;
	inputXperia xperiaControls;
	inputControllerPad joystickControls;
    inputZeemote zeemoteControls;
    inputGamestick gamestickControls;
    
    globalSettings globSettings;
    /// <summary>
    /// False when no globalSettings object is found.
    /// </summary>
    bool useXperia;

	public void Start () {
        globSettings = (globalSettings) FindObjectOfType(typeof(globalSettings));
        if (globSettings != null)
            useXperia = ((globalSettings) globSettings.GetComponent(typeof(globalSettings))).IsXperiaDevice();
        else
            useXperia = false;
        if (Debug.isDebugBuild)
            Debug.Log("Use Xperia: " + useXperia);
        
		// All input components are fetched from this same GameObject. Each must be attached here,
		// because the branches below set enabled on them without null checks.
		joystickControls = (inputControllerPad) GetComponent(typeof(inputControllerPad));
        desktopControls = (inputDesktop) GetComponent(typeof(inputDesktop));
        touchControls = (inputTouchJoypad) GetComponent(typeof(inputTouchJoypad));
        xperiaControls = (inputXperia) GetComponent(typeof(inputXperia));
        zeemoteControls = (inputZeemote) GetComponent(typeof(inputZeemote));	
        gamestickControls = (inputGamestick) GetComponent(typeof(inputGamestick));	
        // Android: the touch joypad is on, the desktop and controller pad are off, and both stick
        // objects are hidden.
        if (Application.platform == RuntimePlatform.Android && Application.platform != RuntimePlatform.OSXEditor) {
			desktopControls.enabled = false;
			joystickControls.enabled = false;
			
			touchControls.enabled = true;
			leftstick.active = false;
			rightstick.active = false;
            
			// The Xperia component follows IsXperiaDevice.
			if (!useXperia) {
                if (Debug.isDebugBuild)
                    Debug.Log("Xperia DISABLED in input handler");
                
				xperiaControls.enabled = false;
            }
            else
            {
                if (Debug.isDebugBuild)
	                Debug.Log("Xperia ENABLED in input handler");
                
                xperiaControls.enabled = true;
            }
            
            // Override if using custom gamestick.
            if (globSettings != null && globSettings.BUILD_FLAG_GAMESTICK)
            {
                // With the gamestick flag set, inputGamestick is the only input component this
                // branch leaves enabled; the touch, Xperia, controller pad and Zeemote components
                // are all switched off.
                zeemoteControls.enabled = false;
                gamestickControls.enabled = true;
                
                joystickControls.enabled = false;
			    touchControls.enabled = false;
			    xperiaControls.enabled = false;
            }
            else
            {
                // Can be disabled (internal conditions)
                zeemoteControls.enabled = true;
                gamestickControls.enabled = false;
            }      
            
		}else if(Application.platform == RuntimePlatform.IPhonePlayer){
			
			// iOS: the touch joypad is on and both stick objects are shown. The Zeemote and
			// gamestick components are left as they were.
			if (Debug.isDebugBuild)
				Debug.Log("Running on iOS");
			
			desktopControls.enabled = false;
			joystickControls.enabled = false;
			
			touchControls.enabled = true;
			leftstick.active = true;
			rightstick.active = true;
			
			xperiaControls.enabled = false;	
			
		} else {
            // Any other platform, the editor included: the desktop and controller pad are on,
            // touch and Xperia are off, and the sticks are hidden. Zeemote and gamestick are left
            // untouched.
            joystickControls.enabled = true;
			desktopControls.enabled = true;
			touchControls.enabled = false;
			
			xperiaControls.enabled = false;	
			
			leftstick.active = false;
			rightstick.active = false;
		}
	}
	
	public void DisableControls() {	
		desktopControls.enabled = false;
		joystickControls.enabled = false;
		touchControls.enabled = false;
		leftstick.active = false;
		rightstick.active = false;
		xperiaControls.enabled = false;	
        zeemoteControls.enabled = false;
	}
	
	public void EnableControls() {
        // Reruns Start, so the components are fetched again, globalSettings is read again and the
        // platform branch is applied anew.
        Start();
	}
}
