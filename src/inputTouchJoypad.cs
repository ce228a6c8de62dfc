/*
 * Turns touches into two virtual analog sticks: a finger landing on the left half of the screen
 * becomes the movement pad, and one on the right half becomes the fire pad, each centred where the
 * finger first lands. Update tracks each pad's finger by fingerId in leftId and rightId. It feeds
 * that finger's latest touch to SetLeftStick or SetRightStick, which reduce it to a unit direction
 * in stickA or stickB, and then sends angles to the tagged Player's playerMainScript.
 * SetLeftSprites and SetRightSprites place the pad sprites and record the centres those directions
 * are measured from. While paused, a touch on the quit button or a back key ends the game through
 * GameLost; while running, a back key starts the CheckReturnMenu delay.
 */
using UnityEngine;
using System.Collections;

public class inputTouchJoypad : MonoBehaviour {
  
	public GameObject leftPad;
	public GameObject rightPad;
    
    private playerMainScript control;
    private int touchCount;
    private int touchWidth;
    private int touchHeight;
    
	private Touch          touch1;
	private Touch          touch2;
    
    /// <summary>
    /// Finger ids of the fingers holding each pad; -1 means that pad is free.
    /// </summary>
    private int leftId = -1;
    private int rightId = -1;
    /// <summary>
    /// Per-frame unit directions of the move (A) and fire (B) sticks; zero means no input.
    /// </summary>
    Vector2 stickA;
    Vector2 stickB;
    Vector2 stickAOrigin;
    /// <summary>
    /// Offset from the move pad's origin. Its length, capped at 50 pixels, becomes forceMovement,
    /// the force passed to MoveAngle.
    /// </summary>
    Vector2 force;
    private float forceMovement;
    
	private float angle;
	private float projectileAngle;
    /// <summary>
    /// Pad centres in screen pixels, truncated to whole pixels by SetLeftSprites and
    /// SetRightSprites.
    /// </summary>
    private int leftStickCentre;
    private int rightStickCentre;
    private int leftStickVerticalCentre;
    private int rightStickVerticalCentre;

    /// <summary>
    /// Margins that keep pad centres at least this many pixels from the screen edges.
    /// </summary>
    private int leftGutter;
    private int rightGutter;
    private int topGutter;
    private int bottomGutter;
    
    /// <summary>
    /// Per-axis dead zone around a pad centre, in pixels.
    /// </summary>
    private int deadzone = 5;
    private int screenCentre;
    private exScreenPosition leftPadSpritePos;
    private exScreenPosition leftDotSpritePos;
    private exScreenPosition rightPadSpritePos;
    private exScreenPosition rightDotSpritePos;
    private Vector2 offscreenPosition = new Vector2(-50,-50);
    /// <summary>
    /// Set once the stop sentinel has been sent, so that it goes out only once per release.
    /// </summary>
    private bool leftStickReleased = false;

    private GlobalTargetManagerScript globalManager;
    
    /// <summary>
    /// Guards CheckReturnMenu so that only one delayed check runs at a time.
    /// </summary>
    private bool m_checkingKey=false;

	private Camera hudCamera;
	private GameObject quitButton;
	
    public void Start () {

        float pad = globalSettings.touchPadScale;

        leftPad.GetComponent<exSprite>().scale = new Vector2(pad, pad);
        rightPad.GetComponent<exSprite>().scale = new Vector2(pad, pad);

        // Touch positions are in screen pixels, so the halves split at half of Screen.width.
        screenCentre = Screen.width/2;
      
        // On an 800 by 480 screen, pad centres are limited to x 80..720 and y 80..400.
        leftGutter = 80;
        rightGutter = Screen.width-leftGutter;
        topGutter = leftGutter;
        bottomGutter = Screen.height-topGutter;
        
        control = (playerMainScript) GameObject.FindWithTag("Player").GetComponent(typeof(playerMainScript));
        leftPadSpritePos = (exScreenPosition) leftPad.GetComponent(typeof(exScreenPosition));
        rightPadSpritePos = (exScreenPosition) rightPad.GetComponent(typeof(exScreenPosition));
        
        // Needs the exScreenPosition lookups above. The off-screen point is clamped to the gutter
        // corner, and the pads are then hidden and freed, because SetLeftSprites and
        // SetRightSprites activate their pad.
        SetLeftSprites(offscreenPosition);
        SetRightSprites(offscreenPosition);
        leftPad.active = false;
        rightPad.active = false;
        leftId = -1;
        rightId = -1;
		
		globalManager = (GlobalTargetManagerScript) GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));

		hudCamera = (Camera) GameObject.Find("UICamera").GetComponent(typeof(Camera));
    }
    
    public void Update () {        
        // Return to main screen
		if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu)) {
            // While running, a back key only counts if no pad is active after CheckReturnMenu's
            // half-second wait. While paused, time resumes and the game is lost at once.
            if (Time.timeScale != 0)
                StartCoroutine("CheckReturnMenu");
            else
            {
                Time.timeScale = 1;
                globalManager.GameLost();            
            }
        }
        
        // Cleared every frame, so a stick only gives output when a tracked finger has set it this
        // frame.
        stickA = Vector2.zero;
        stickB = Vector2.zero;
        
        touchCount = Input.touchCount;
        foreach(Touch touch in Input.touches) {            
			// A finger id above 2 ends the loop, so touches listed after it are not read this
			// frame.
			if (touch.fingerId > 2)
			{
				break;
			}
			
            if (touch.phase == TouchPhase.Began) {
            	
				// Screen is paused.
				if (Time.timeScale == 0)				
				{
					// Check end button 								
	                quitButton = GameObject.Find("HUD_QuitButton");
				    float quitHalfWidth = (quitButton.GetComponent<exSprite>().width*quitButton.GetComponent<exSprite>().scale.x)/2;
				    // The sprite's Y is subtracted from Screen.height to compare it with the touch
				    // Y. The hit area is a square extending half the scaled sprite width each way
				    // from a centre at screenCentre: a 100-pixel sprite at scale 1 accepts touches
				    // within 50 pixels of that centre.
				    float quitCentreY = (float) Screen.height-((exScreenPosition)quitButton.GetComponent(typeof(exScreenPosition))).y;
				    			    
				    if (touch.position.x >= screenCentre-quitHalfWidth && touch.position.x <= screenCentre+quitHalfWidth &&
				        touch.position.y >= quitCentreY-quitHalfWidth && touch.position.y <= quitCentreY+quitHalfWidth)
	                {
			            Time.timeScale = 1f;
			            globalManager.GameLost();	            
			            return;           
			        } 
				}            	
			
                // A new touch always takes over the pad on its side, even if another finger was
                // holding it.
                if (touch.position.x < screenCentre) {
                    touch1 = touch;
                    leftId = touch.fingerId;                    
                    // With a single touch on screen, the other pad's finger is dropped and the
                    // loop ends early.
                    if (touchCount == 1) {                        
                        rightId = -1;
                        break;
                    }
                }
                else {
                    touch2 = touch;
                    rightId = touch.fingerId;
                    
                    if (touchCount == 1) {
                        leftId = -1;
                        break;                    
                    }
                }
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                if (touch.fingerId == leftId) {
                    leftId = -1;
                    // Called with an Ended or Canceled touch only to hide the pad and zero the stick.
                    SetLeftStick(touch);
                }
                else if (touch.fingerId == rightId) {
                    rightId = -1;
                    SetRightStick(touch);
                }
            }
            else {
                // Moved and Stationary touches refresh the stored touch of the pad they belong to.
                if (touch.fingerId == leftId)
                    touch1 = touch;
                else if (touch.fingerId == rightId)
                    touch2 = touch;            
            }
        }
                
        if (leftId != -1) {
            // A Began touch stored here recentres the pad. For example, touching at x 40 puts the
            // centre on the 80-pixel gutter, so stickA starts at (-1, 0) and movement begins at
            // once.
            SetLeftStick(touch1);
        }
        if (rightId != -1) {
            SetRightStick(touch2);
        }
        
        if (stickA.x != 0 || stickA.y != 0) {
            // Move
            angle = Mathf.Atan2(stickA.x, stickA.y) * Mathf.Rad2Deg;
            // Clearing the flag re-arms the single stop message. The angle uses Atan2(x, y),
            // degrees from screen up toward the right, the same convention as inputGamestick.
            leftStickReleased = false;
            control.MoveAngle(angle, forceMovement);
        }
        else if (!leftStickReleased) {
            control.MoveAngle(-999, 0);	// Cannot be a valid angle
            leftStickReleased = true;
        }
        
        if (stickB.x != 0 || stickB.y != 0) {
            // Fire
            projectileAngle = Mathf.Atan2(stickB.x, stickB.y) * Mathf.Rad2Deg;            
			control.FireProjectile(projectileAngle);
        }
    }
    
    public void SetLeftStick(Touch stickInfo) {
        // Began also places the pad, so the offset computed below is zero unless the gutters moved
        // the centre.
        if (stickInfo.phase == TouchPhase.Began) {
            SetLeftSprites(stickInfo.position);
        }
        else if (stickInfo.phase == TouchPhase.Ended || stickInfo.phase == TouchPhase.Canceled) {
            // Release UI elements, so they are no-longer touch-captured
            leftPad.active = false;
            
            // With stickA zero and leftId cleared, Update sends the stop sentinel this frame.
            stickA = Vector2.zero;
            return;
        }
        
        force = stickInfo.position-stickAOrigin;
        // For example, origin (100, 200) and finger (130, 240) give 50, while finger (160, 280)
        // gives 100, which is capped to 50.
        forceMovement = force.magnitude;
        if (forceMovement > 50) {
            forceMovement = 50;
        }
        
        stickA.x = stickInfo.position.x - leftStickCentre;
		stickA.y = stickInfo.position.y - leftStickVerticalCentre;
        // Each axis whose offset is less than 5 pixels reads 0 on its own: offset (3, 40) becomes
        // (0, 40).
        if (stickA.x > -deadzone && stickA.x < deadzone)
            stickA.x = 0;
        if (stickA.y > -deadzone && stickA.y < deadzone)
            stickA.y = 0;

        // Only direction is kept: (0, 40) becomes (0, 1). A zero vector stays zero, so the idle
        // test in Update still holds.
        stickA.Normalize();
    }
    
    public void SetRightStick(Touch stickInfo) {
        if (stickInfo.phase == TouchPhase.Began) {
            SetRightSprites(stickInfo.position);
        }
        else if (stickInfo.phase == TouchPhase.Ended || stickInfo.phase == TouchPhase.Canceled) {
            // Release UI elements, so they are no-longer touch-captured
            rightPad.active = false;
            stickB = Vector2.zero;
            return;
        }
        
        // Same offset, dead zone and normalising as the left stick, but with no force, since
        // firing uses only the angle.
        stickB.x = stickInfo.position.x - rightStickCentre;
        stickB.y = stickInfo.position.y - rightStickVerticalCentre;
        if (stickB.x > -deadzone && stickB.x < deadzone)
            stickB.x = 0;
        if (stickB.y > -deadzone && stickB.y < deadzone)
            stickB.y = 0;
        
        stickB.Normalize();
    }

    public void SetLeftSprites(Vector2 pos) {
        // Gutter code        
        if (pos.x < leftGutter)
            pos.x = leftGutter;
        
        // X was clamped only at the left edge above; Y is held between the top and bottom gutters.
        if (pos.y < topGutter)
            pos.y = topGutter;
        else if (pos.y > bottomGutter)
            pos.y = bottomGutter;
            
        leftPadSpritePos.x = pos.x;
        leftPadSpritePos.y = pos.y;

        // These clamped centres, not the raw touch, are what stickA is measured from.
        leftStickCentre = (int) pos.x;
		leftStickVerticalCentre = (int) pos.y;
		                
        leftPad.active = true;
        
        // Kept as floats for the force measurement in SetLeftStick.
        stickAOrigin = pos;
    }

    public void SetRightSprites(Vector2 pos) {
        // Mirror of SetLeftSprites: only the right edge is clamped in X, and no force origin is
        // kept.
        if (pos.x > rightGutter)
            pos.x = rightGutter;
        if (pos.y < topGutter)
            pos.y = topGutter;
        else if (pos.y > bottomGutter)
            pos.y = bottomGutter;
            
        rightPadSpritePos.x = pos.x;
        rightPadSpritePos.y = pos.y;        

        rightStickCentre = (int) pos.x;
		rightStickVerticalCentre = (int) pos.y;

        rightPad.active = true;
    }
    
    public IEnumerator CheckReturnMenu() {
        // Update starts this on every frame a back key is held, and the flag drops all but the
        // first.
        if (m_checkingKey)
            yield break;
        m_checkingKey=true;
        
        // WaitForSeconds follows scaled time; this coroutine is only started while timeScale is
        // nonzero.
        yield return new WaitForSeconds(0.5f);
        // If any pad is active, the press is dropped and the flag is cleared for a later press;
        // otherwise the game is lost and the flag stays set.
        if (rightPad.active==false && leftPad.active==false)
            globalManager.GameLost();            
        else
            m_checkingKey=false;
    }
    
    public IEnumerator CheckReturnHome() {
        yield return new WaitForSeconds(0.5f);
    }
}
