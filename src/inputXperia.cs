/*
 * Turns touches on the Android secondary touch surface into ship control each frame. Touches left
 * of x 483 drive a movement stick centred at (220, 165), and other touches drive an aim-and-fire
 * stick centred at (800, 165). Update clears both sticks, assigns up to two touches, steers by the
 * left stick's angle and fires along the right stick's angle.
 */
using UnityEngine;

public class inputXperia : MonoBehaviour {
	
	playerMainScript control;
	float nextFire;
	float fireRate = 0.6f;
	int touchCount;
	
    int leftStickCentre = 220; 
    int rightStickCentre = 800; 
    int stickVerticalCentre = 165;

    int touchWidth;
    int touchHeight;

	Touch touch1;
	Touch touch2;

    public Vector2 stickA; // Normalized input vector for force [ 0 .. 1 ] 
    public Vector2 stickB; // Normalized input vector for aim and fire [ 0 .. 1 ] 

    Vector2 stickAOrigin; 
    Vector2 force;
	float forceMovement;
	
	
	// Use this for initialization
	public virtual void Start () {
		
		control = (playerMainScript)GameObject.FindWithTag("Player").GetComponent(typeof(playerMainScript));
		
		touchWidth = AndroidInput.secondaryTouchWidth;
		touchHeight = AndroidInput.secondaryTouchHeight;
		
		stickAOrigin = new Vector2(leftStickCentre, stickVerticalCentre);
	}
	
	// Update is called once per frame
	float angle;
	float projectileAngle;
	bool leftStickReleased = false;
	
	public virtual void Update () {

        stickA = Vector2.zero;
        stickB = Vector2.zero;

        touchCount = AndroidInput.touchCountSecondary;
		
		 
        if (touchCount == 1) {
			touch1 = AndroidInput.GetSecondaryTouch( 0 );
			
			if (touch1.position.x < 483) {
				SetLeftStick (touch1);
			} else {
				SetRightStick (touch1);
			}
		}
		else if (touchCount == 2) {
			touch1 = AndroidInput.GetSecondaryTouch( 0 );
			touch2 = AndroidInput.GetSecondaryTouch( 1 );
			
			// With two touches only the first touch's x is checked, and the second touch always
			// goes to the other stick, even when both are on the same side. Three or more touches
			// leave both sticks at zero.
			if (touch1.position.x < 483) {
				SetLeftStick (touch1);
				SetRightStick (touch2);
			} else {
				SetLeftStick (touch2);
				SetRightStick (touch1);
			}
			
		}
		

        if ((stickA.x != 0 || stickA.y != 0)) {
			// Atan2(x, -y) in degrees: a stick pointing along +x gives 90, and one pointing along
			// +y gives 180.
			angle = Mathf.Atan2(this.stickA.x, -this.stickA.y)*Mathf.Rad2Deg;
			control.MoveAngle(angle, forceMovement);
		
			leftStickReleased = false;
		}// Left joystick angle-based movement
        else if (!leftStickReleased)
        {
			control.MoveAngle(-999, 0);	//Tell ship to torque back to 0 to idle.
			// This flag sends the idle command once per release, not on every frame.
			leftStickReleased = true;
		}

        if (stickB.x != 0 || stickB.y != 0) {
			projectileAngle = Mathf.Atan2(stickB.x, -stickB.y)*Mathf.Rad2Deg;
			control.FireProjectile(projectileAngle);
		}
	}
	
	public virtual void SetLeftStick(Touch stickInfo){
		if (stickInfo.phase!=TouchPhase.Ended) { 
		force = stickInfo.position - this.stickAOrigin;
		// Example: a touch at (300, 165) is 80 from the origin, so forceMovement is capped at 50.
		// A touch exactly at the centre normalizes to zero, and Update treats it as a release.
		forceMovement = force.magnitude;
		if(forceMovement>50)
			forceMovement = 50;
		stickA.x = stickInfo.position.x - leftStickCentre;
		stickA.y = stickInfo.position.y - stickVerticalCentre;
		stickA.Normalize(); 
		}
		else
			stickA=Vector2.zero;
	}
	
	public virtual void SetRightStick(Touch stickInfo){
		if (stickInfo.phase!=TouchPhase.Ended) {
			stickB.x = stickInfo.position.x - rightStickCentre;
        	stickB.y = stickInfo.position.y - stickVerticalCentre;
            stickB.Normalize();
		}
		else
			stickB = Vector2.zero;
	}
}
