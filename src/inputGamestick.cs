/*
 * Reads a dual-analog gamepad each frame and drives the tagged Player's playerMainScript with an
 * angle and force for movement and an angle for firing. The Start button toggles pause as the
 * desktop keys do, and also shows or hides the renderer of HUD_PauseText. While paused, Home,
 * Escape or Menu resumes time and ends the game through GlobalTargetManagerScript.GameLost. Start
 * looks up the Player tag and objects named GlobalManager and HUD_PauseText, so these must exist
 * when it runs.
 */
using UnityEngine;

public class inputGamestick : MonoBehaviour {
 
    private playerMainScript player;
    private gamepadManager gamepad;
	private float fireAngle;
    private int controllerMove;
    private int controllerFire;
    private int stickMove;
    private int stickFire;
    private bool dualStick = false;

    private bool clearedMovement = false;
    
    private GlobalTargetManagerScript globalManager;
    private GameObject pauseTextSprite;
    private float nextButtonPressAllowed;
    /// <summary>
    /// Held while Start is down, so that one press toggles pause only once.
    /// </summary>
    private bool buttonLatched = false;
    private float initialFixedTime;

    public void Start () 
    {
    	player = (playerMainScript) GameObject.FindWithTag("Player").GetComponent (typeof(playerMainScript));
        globalManager = (GlobalTargetManagerScript) GameObject.Find("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
        pauseTextSprite = GameObject.Find("HUD_PauseText");
        nextButtonPressAllowed = 0f;

        initialFixedTime = Time.fixedDeltaTime;
    }

    public void Update () 
    {
        // Check pause button is down (once): Pause game for button press.
        if (Input.GetButton("Start"))
        {
            if(buttonLatched == false)
            {
                buttonLatched = true;
                if (Time.timeScale != 0)
                {
                    player.setPauseFlag(true);
                    pauseTextSprite.renderer.enabled = true;
                    Time.timeScale =0;
                    Time.fixedDeltaTime = 0;
                }
                else
                {
                    pauseTextSprite.renderer.enabled = false;
                    Time.timeScale = 1;
                    Time.fixedDeltaTime = initialFixedTime;
                    player.setPauseFlag(false);
                }      
            }
        }
        else
            buttonLatched = false;
        
        // Have to do by hand at same time as pausing for back button
        if (Time.timeScale == 0 && (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))) {
            // Restores timeScale and the saved fixed step before GameLost, so the game is no
            // longer frozen when it is declared lost.
            Time.timeScale = 1;
            Time.fixedDeltaTime = initialFixedTime;
            globalManager.GameLost();            
        }

        float controlStickX;
        float controlStickY;
		float fireStickX;
		float fireStickY;
		controlStickX = 0f;
		controlStickY = 0f;
		fireStickX = 0f;
		fireStickY = 0f;
        controlStickX = Input.GetAxis("Left Analog X");
		// Both Y axes are negated before use, and the angles below are computed from these flipped
		// values.
		controlStickY = -Input.GetAxis("Left Analog Y");
		fireStickX = Input.GetAxis("Right Analog X");
		fireStickY = -Input.GetAxis("Right Analog Y");
        
        // Movement dead zone: a value within ±0.2 on an axis becomes 0. The fire stick has no such
        // filter, so any nonzero reading fires.
        if (controlStickX >= -0.2f && controlStickX <= 0.2f)
            controlStickX = 0;
        
        if (controlStickY >= -0.2f && controlStickY <= 0.2f)
            controlStickY = 0;
        
        if (controlStickX != 0 || controlStickY != 0) {
			// Vector2
            float myforce = 0f;
            Vector2 vec = new Vector2();
            Vector2 windowCentre = new Vector2(0,0);
            vec = new Vector2(controlStickX, controlStickY);
            // Force is the stick deflection scaled to 0..50. For example, (0.3, 0) gives 15, and
            // the diagonal (0.8, 0.8) has a magnitude of about 1.13, which gives 56.6 and is
            // capped to 50.
            myforce = (vec - windowCentre).magnitude*50;
            if (myforce > 50) {
                myforce = 50;
            }	
           
            // Atan2(x, y) measures degrees from +Y toward +X: (0, 1) gives 0, (1, 0) gives 90 and
            // (0, -1) gives 180.
            float angle = Mathf.Atan2(controlStickX, controlStickY) * Mathf.Rad2Deg;
			player.MoveAngle(angle, myforce);
            
			fireAngle = angle;
            
            clearedMovement = false;
        }
        else if (!clearedMovement) {
            // Sent once when the stick returns to the dead zone; clearedMovement stops repeats
            // until movement resumes.
            player.MoveAngle(-999, 0);	// Cannot be a valid angle		
            clearedMovement = true;
        }
        
        if ((fireStickX != 0 || fireStickY != 0)) {
            player.FireProjectile(Mathf.Atan2(fireStickX, fireStickY)*Mathf.Rad2Deg);
        }
    }
}
