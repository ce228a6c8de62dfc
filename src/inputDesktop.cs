/*
 * Reads keyboard keys each frame and forwards them to the tagged Player's playerMainScript: P
 * toggles pause, the arrow keys or I/J/K/L move, and W/A/S/D fire. Each movement axis sends a
 * nonzero value every frame a key is held, but sends zero only once after release, tracked per
 * axis by the sentZero flags. Pausing freezes both Time.timeScale and Time.fixedDeltaTime, and
 * unpausing restores the fixed step saved in Start, so Start must run before the first unpause.
 */
using UnityEngine;

public class inputDesktop : MonoBehaviour {

    private playerMainScript control;
    private float nextFire;
    private float fireRate = .6f;
    private float xfire;
    private float yfire;
    private bool sentZeroMoveUpDown;
    private bool sentZeroLeftRight;
    private bool sentZeroFire;
    /// <summary>
    /// Set while P is held so that one press toggles pause only once, not once per frame; cleared
    /// when P is released.
    /// </summary>
    private bool buttonLatched = false;
    private float initialFixedTime;

    public void Start() {
        control = (playerMainScript) GameObject.FindWithTag("Player").GetComponent(typeof(playerMainScript));
        initialFixedTime = Time.fixedDeltaTime;
    }

    public void Update() {
        /* Pause the game */
        if (Input.GetKey("p")) {
            if(buttonLatched == false)
            {
                buttonLatched = true;
                if (Time.timeScale != 0)
                {
                    control.setPauseFlag(true);
                    Time.timeScale = 0;
                    Time.fixedDeltaTime = 0;
                }
                else
                {
                    Time.timeScale = 1;
                    Time.fixedDeltaTime = initialFixedTime;
                    control.setPauseFlag(false);
                }
            }
        }
        else
            buttonLatched = false;

        // Up wins over down when both are held, and left wins over right below.
        if (Input.GetKey("up") || Input.GetKey("i")) {
            control.MoveForwardBack(1);
            sentZeroMoveUpDown = false;
        }
        else
        {
            if (Input.GetKey("down") || Input.GetKey("k")) {
                control.MoveForwardBack(-1);
                sentZeroMoveUpDown = false;
            }
            else {
				if (!sentZeroMoveUpDown) {
					sentZeroMoveUpDown = true;
					
					control.MoveForwardBack (0);
				}
			}
		}

        if (Input.GetKey ("left") || Input.GetKey ("j")) {
            control.MoveLeftRight(1);
            sentZeroLeftRight = false;
        }
        else
        {
            if (Input.GetKey("right") || Input.GetKey("l")) {
                control.MoveLeftRight(-1);
                sentZeroLeftRight = false;
            }
            else {
                if (!sentZeroLeftRight) {
                    sentZeroLeftRight = true;
                    
                    control.MoveLeftRight(0);
                }
            }
        }
        
		if (Input.GetKey("w"))
			yfire = 1;
		else if (Input.GetKey("s"))
			yfire = -1;
		else
			yfire = 0;
		
		if (Input.GetKey("a"))
			xfire = 1;
		else if (Input.GetKey("d"))
			xfire = -1;
		else
			xfire = 0;
		
		if (yfire != 0 || xfire != 0) {			
			// The fire X value is negated: A sets xfire to 1, so FireProjectile receives -1, and D
			// sends 1. Both axes can be nonzero at once, giving diagonals.
			control.FireProjectile(-xfire, yfire);
		}
    }
}
