/*
 * Animates a menu backdrop in one of two modes, switched by static methods: a row of ships sliding
 * along and wrapping around, or a stream of random explosions. Start spawns the ships and caches
 * the explosion pool, and Update then moves the ships while shipsActive is set. It also fires one
 * explosion every 0.2 seconds while explosionsActive is set. The ship array and both mode flags
 * are static, so the static Start/Stop calls act on the ships created by whichever instance ran
 * Start last.
 */
using System;
using UnityEngine;

public class menuRollingEnemies : MonoBehaviour {
	
    public float endX = 500;
	
    public int numShips = 10;
    static GameObject[] ships;
	
    public GameObject ship1;
    public GameObject ship2;
	
    public float ship1speed;
    public float ship2speed;
	
    public static bool shipsActive;
	
    static explosionPoolManager explosionManager;
    static bool explosionsActive = false;
    static MonoBehaviour myself;
	float createTime;
	
//===========================================================================

    public void Start()
    {
        ships = new GameObject[numShips];

        // Only the first half of the array gets ships. With numShips 10, slots 0 to 4 hold ship1
        // clones at x = -200, -140, -80, -20, 40, and the other slots stay null.
        for (int i = 0; i < ships.Length/2; i++)
            ships[i] = (GameObject)Instantiate(ship1, new Vector3(-200 + i * 60, -50, UnityEngine.Random.Range(-720, -590)), Quaternion.Euler(0, 90, 0));


        explosionManager = (explosionPoolManager)gameObject.GetComponent( typeof(explosionPoolManager));
        myself = this;
    }

//===========================================================================

    public void Update()
    {
        if (shipsActive)
        {
            for (int i = 0; i < ships.Length/2; i++)
            {
                ships[i].transform.Translate(Vector3.forward * ship1speed * Time.deltaTime);

                // A ship past endX jumps back to x = 100 at a fresh random depth and keeps its
                // height. Its renderer is hidden for the jump.
                if (ships[i].transform.position.x > endX)
                {
                    ships[i].renderer.enabled = false;
                    ships[i].transform.position = new Vector3(100, ships[i].transform.position.y, UnityEngine.Random.Range(-720, -590));
                    ships[i].renderer.enabled = true;
                }
            }
        }


        //explosions!
        if (explosionsActive)
        {
            if (Time.time > createTime)
            {
                CreateExplosion();
                // This schedules the next explosion 0.2 seconds ahead, so at most one is made per
                // frame.
                createTime = (Time.time + 0.2f);
            }
        }
    }

//===========================================================================

	public static void StartShips()
	{	
		shipsActive = true;
		explosionsActive = false;
	}

//===========================================================================
	
	public static void StopShips()
	{	
        if (shipsActive)
        {
            shipsActive = false;

            for (int i = 0; i < ships.Length; i++)
                Destroy(ships[i]);
            // Swapping in an empty array means a later StartShips makes Update loop zero times
            // (Length/2 = 0) rather than touch destroyed ships.
            ships = new GameObject[0];
        }
	}
	
//===========================================================================

    public static void StartExplosions()
    {
        explosionsActive = true;
        // Ships are paused, not destroyed. StopExplosions turns shipsActive back on, and they
        // carry on from where they stopped.
        shipsActive = false;
    }

//===========================================================================
	
	public static void StopExplosions()
	{	
        explosionsActive = false;
        shipsActive = true;
	}
	
//===========================================================================

    public void CreateExplosion()
    {
        // Any exception from the pool call is swallowed, including one from a missing
        // explosionPoolManager, so a failure just skips that explosion.
        try
        {
            explosionManager.CreateExplosion(
                UnityEngine.Random.Range(0.5f, 1.5f),
                new Vector3(UnityEngine.Random.Range(150, 500), UnityEngine.Random.Range(-150, -100), UnityEngine.Random.Range(-800, -500)),
                Quaternion.Euler(0, 0, 0),
                false);
        }
        catch (Exception e) {}
    }
//===========================================================================
	
	public void Main () {}
}
