/*
 * Tracks hit points and destruction for one target, and shares scene lookups across all targets
 * through static fields. The first target to reach Start fills those statics in DoStaticInit;
 * referenceCount counts live targets and clears the init flag when the last one is destroyed.
 * RegisterHit, run as a coroutine, subtracts damage and, on the first lethal hit, explodes the
 * target, awards score, may drop a bonus and then destroys the target or, for pooled objects,
 * resets it. Visibility changes and the player's proximity trigger move the target between the
 * OnScreenTargets and OffScreenTargets parents.
 */
using UnityEngine;
using System.Collections;

public class targetManager : MonoBehaviour {
    //** Initialisers **//
    private bool exploding=false;
    public bool delayExplosion=true;
    public bool showFragments=false;
    public int hitPoints;
    private int currentHitPoints;
    public float explodeSize=1.0f;
    public int scorePoints;
    public bool canDropBonus        = false;
    public bool winTarget           = true;
    public bool showScorePoints     = false;
    public bool isGroundBased       = false;
    
	/// <summary>
	/// Shared by all targets; hit points and score are multiplied by it.
	/// </summary>
	static int difficulty;
	
    Vector3 heading;
    static Transform onscreenParent;
    static Transform offscreenParent;
    static GlobalTargetManagerScript globalTargetManager;
    static explosionPoolManager explosionManager;
    static ingameLabelPoolManager textLabelManager;

    /// <summary>
    /// Lets DoStaticInit run once for each set of live targets.
    /// </summary>
    static bool haveDoneStaticInit = false;
    static int referenceCount=0;
    
    // ONLY FOR AnomalyTakeover :-(
    static bonusPoolManager bonusManager;   // Filled by global target manager

    Transform myTransform;
    Rigidbody myRigidbody;

    /// <summary>
    /// Pooled targets are reset and reused instead of destroyed.
    /// </summary>
    public bool isPooledObject;
    /// <summary>
    /// When set, the kill sends HaveBeenKilled to this object's components.
    /// </summary>
    public bool hasBehaviourToStop;

    private Transform scoreDisplayObj;
    private bool inProximity = false;

    /** Functions **/
    public void DoStaticInit() {
        // Requires scene objects named OnScreenTargets, OffScreenTargets and GlobalManager, with
        // GlobalManager carrying all four manager components.
        onscreenParent = GameObject.Find("OnScreenTargets").transform;
        offscreenParent = GameObject.Find("OffScreenTargets").transform;
        globalTargetManager = (GlobalTargetManagerScript) GameObject.Find("GlobalManager").GetComponent (typeof(GlobalTargetManagerScript));
        explosionManager = (explosionPoolManager) GameObject.Find("GlobalManager").GetComponent (typeof(explosionPoolManager));
        bonusManager = (bonusPoolManager) GameObject.Find("GlobalManager").GetComponent (typeof(bonusPoolManager));
        textLabelManager = (ingameLabelPoolManager) GameObject.Find("GlobalManager").GetComponent (typeof(ingameLabelPoolManager));

		// Difficulty is the modifier plus one, truncated: a modifier of 0 gives 1, and 2 gives 3.
		difficulty = (int) (globalTargetManager.GetDifficultyModifier()+1);
 
        haveDoneStaticInit = true;
    }

     public void Awake()
     {
        // Cached once here; myRigidbody can be null, which RegisterHit checks before using it.
        myTransform = transform;
        myRigidbody = myTransform.rigidbody;
     }
        
   public void Start() {
        if (!haveDoneStaticInit)
            DoStaticInit();
        // Read again: DoStaticInit may have run in a pool's Awake, before the game state's Start.
        difficulty = (int) (globalTargetManager.GetDifficultyModifier()+1);
        
        referenceCount++;
        // Only scoring win targets count toward the win total.
        if (scorePoints != 0 && winTarget)
            globalTargetManager.AddTarget();

        // Starts under OffScreenTargets until OnBecameVisible or the proximity trigger moves it.
        myTransform.parent = offscreenParent;
        
		// For example, hitPoints 10 at difficulty 3 gives 30.
		currentHitPoints = hitPoints * difficulty;
        
        // Score is scaled in place, so 100 becomes 200 at difficulty 2. ResetTargetManager
        // rescales hit points but not score.
        scorePoints *= difficulty;
    }
    
    
       
    /// <summary>
    /// A coroutine, so it only runs when started with StartCoroutine, as InstantKill does.
    /// </summary>
    public IEnumerator RegisterHit(int damageAmount) {
        if (!haveDoneStaticInit)
            Debug.LogError ("Haven't done init before first hit!.");
        	
        currentHitPoints -= damageAmount;
        // Damage keeps accumulating after death, but exploding lets only the first lethal hit run
        // the kill sequence.
        if (currentHitPoints <= 0 && exploding==false) 
        {
            exploding = true;

            if (hasBehaviourToStop)
                SendMessage ("HaveBeenKilled");
            
            // Stop it crazy behaviour! - AnomalyDefence
            if (myRigidbody)
                myRigidbody.isKinematic = true;

            //** CREATE EXPLOSION PARTICLE **//
            if (showFragments == true)
                explosionManager.CreateFragExplosion (explodeSize, myTransform.position, myTransform.rotation, true);
            else
                explosionManager.CreateExplosion (explodeSize, myTransform.position, myTransform.rotation, true);
            
            // Win targets report through TargetDestroyed; other targets only add score.
            if (scorePoints != 0) {
                if (winTarget)
                    globalTargetManager.TargetDestroyed (scorePoints);
                else
                    globalTargetManager.UpdateScore (scorePoints);

                // The label shows the score multiplied by the current bonusMultiplier.
                if (showScorePoints)
                    textLabelManager.ShowScore (myTransform.position, scorePoints*globalTargetManager.bonusMultiplier, isGroundBased);					
            }
                        
            // The explosion and score happen at once; when delayExplosion is set, the bonus drop
            // and removal wait 0.2 seconds.
            if (delayExplosion == true)
                yield return new WaitForSeconds (0.2f);
      
            // Drop bonus
            if (canDropBonus)
            {
                int number = Random.Range(0,10);
                // Random.Range(0, 10) returns 0 to 9, so the values 0, 1 and 2 give a 3 in 10
                // chance of a bonus.
                if (number <= 2)
                {
                    Transform newBonus = bonusManager.GetPoolObjectTransform();
                    newBonus.position = myTransform.position;
                    newBonus.SendMessage("ResetBonus");
                }
            }
            
            if (isPooledObject==false) {
                  Destroy (gameObject);
            }
            else {
                // Pooled targets receive ObjectExpired, and then their hit points and exploding
                // flag are reset for reuse.
                SendMessage("ObjectExpired");
                ResetTargetManager();
            }
        }
    }
       
    public void InstantKill() {
        // Zero hit points let RegisterHit(0) pass the lethal check.
        currentHitPoints = 0;
        StartCoroutine(RegisterHit (0));
    }

    public void OnBecameVisible() {
        myTransform.parent = onscreenParent;
    }
    
    /// <summary>
    /// While inside the player's proximity trigger, the target stays under OnScreenTargets even
    /// when it is not rendered.
    /// </summary>
    public void OnBecameInvisible() {
        if (inProximity==false)
            myTransform.parent = offscreenParent;
    }

    public void ResetTargetManager() {
        currentHitPoints = hitPoints * difficulty;
        exploding = false;
    }

    public void OnDestroy() {
        // When the last target goes, the next target's Start fetches the statics again.
        referenceCount--;
        if (referenceCount == 0)
            haveDoneStaticInit = false;
    }
    
    public void OnTriggerEnter(Collider other) {
        // Entering the playerProximity trigger forces on-screen parenting. Leaving it only clears
        // the flag, and the parent changes at the next OnBecameInvisible.
        if (other.tag.Equals("playerProximity")) {
            myTransform.parent = onscreenParent;
            inProximity = true;
        }
    }
    
    public void OnTriggerExit(Collider other) {
        if (other.tag.Equals("playerProximity"))
            inProximity = false;
    }
}
