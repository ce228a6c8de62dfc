/*

- Builds Level
- creates turrets, tractors and dropships

- Also uses sweep tests to push gameobject and all childen down onto terrain. Also has exclusion area to keep from placing
objects into a restricted area

*/

using UnityEngine;

/// <summary>
/// Builds the level once at Start: scatters ground targets and seed ships with escorts, then drops
/// children onto terrain and removes any left hanging.
/// </summary>
[System.Serializable]
public class randomTargetCreator : MonoBehaviour
{
	//--------------------------------
	// Publicly-assigned variables
	//--------------------------------

	public GameObject turretPrefab;
	public GameObject tractorPrefab;
	public GameObject airDrop;
	public GameObject gunship;
	public GameObject missileShip;
	public GameObject seedShip;
	public GameObject escortShip;

	public int turretNum;
	public int tractorNum;
	public int airDropNum;
	public int gunshipNum;
	public int missileNum;
	public int seedshipNum;

	//--------------------------------
	// Private variables
	//--------------------------------

	private enemyBehaviorEscort escortScript;

	private float leftPos = 200.0f;
	private float rightPos = 1800.0f;
	private float topPos = 200.0f;
	private float bottomPos = 1800.0f;

	private float rayDistance = 1000;
	private int rayLayerMask = 1 << 9;
	private RaycastHit hit;

	public float leftExclusion;

	public float rightExclusion;

	public float topExclusion;

	public float bottomExclusion;

	public bool pushRight;

	public bool pushDown;

	private GameObject target;		//temporary variable for assigning to targetList

	private Transform targetList;

	private GlobalTargetManagerScript globalTargetManager;
	private float startHeight = 100.0f;

	public virtual void Awake()
	{
		globalTargetManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));

		// Placement area is the game bounds pulled in by the global border.
		leftPos = globalTargetManager.gameBoundsLeft + globalTargetManager.gameBoundsBorder;
		rightPos = globalTargetManager.gameBoundsRight - globalTargetManager.gameBoundsBorder;
		topPos = globalTargetManager.gameBoundsTop - globalTargetManager.gameBoundsBorder;
		bottomPos = globalTargetManager.gameBoundsBottom + globalTargetManager.gameBoundsBorder;
	}

	//--------------------------------
	// Called at start
	//--------------------------------

	public virtual void Start()
	{
		// An exclusion area without a push flag is only logged; the flags themselves are never
		// read here.
		if (leftExclusion != 0 || rightExclusion != 0)
		{
			if (pushRight == false && pushDown == false)
				Debug.LogError("Exclusion area is set but no push flag!");
		}

		Vector3 newV3 = Vector3.zero;

		byte i = 0;

		// The counter is a byte, so a count above 255 would wrap and never end the loop.
		for (i = 0; i < turretNum; i++)
		{
			newV3.x = Random.Range(leftPos, rightPos);
			newV3.z = Random.Range(topPos, bottomPos);
			newV3.y = startHeight;

			// Rejected positions are skipped, not retried, so fewer objects than requested may
			// appear.
			if (CheckPosition(newV3))
			{
				target = (GameObject)Instantiate(turretPrefab, newV3, transform.rotation);
				target.name = "Turret" + i;
				target.transform.parent = transform;
			}
		}

		for (i = 0; i < tractorNum; i++)
		{
			newV3.x = Random.Range(leftPos, rightPos);
			newV3.z = Random.Range(topPos, bottomPos);
			newV3.y = startHeight;

			if (CheckPosition(newV3))
			{
				target = (GameObject)Instantiate(tractorPrefab, newV3, transform.rotation);
				target.name = "Tractor" + i;
				target.transform.parent = transform;
			}
		}

		for (i = 0; i < airDropNum; i++)
		{
			newV3.x = Random.Range(leftPos, rightPos);
			newV3.z = Random.Range(topPos, bottomPos);
			newV3.y = startHeight;

			if (CheckPosition(newV3))
			{
				target = (GameObject)Instantiate(airDrop, newV3, transform.rotation);
				target.name = "AirDrop" + i;
				target.transform.parent = transform;
			}
		}

		for (i = 0; i < gunshipNum; i++)
		{
			newV3.x = Random.Range(leftPos, rightPos);
			newV3.z = Random.Range(topPos, bottomPos);
			newV3.y = startHeight;

			if (CheckPosition(newV3))
			{
				target = (GameObject)Instantiate(gunship, newV3, transform.rotation);
				target.name = "Gunship" + i;
				target.transform.parent = transform;
			}
		}

		for (i = 0; i < missileNum; i++)
		{
			newV3.x = Random.Range(leftPos, rightPos);
			newV3.z = Random.Range(topPos, bottomPos);
			newV3.y = startHeight;

			if (CheckPosition(newV3))
			{
				target = (GameObject)Instantiate(missileShip, newV3, transform.rotation);
				target.name = "MissileShip" + i;
				target.transform.parent = transform;
			}
		}

		for (i = 0; i < seedshipNum; i++)
		{
			//set bounds values
			newV3.x = Random.Range(0.0f, rightPos);
			newV3.z = Random.Range(0.0f, bottomPos);
			newV3.y = 100;

			Vector3 escortV3 = newV3;
			escortV3.y = 60;

			target = (GameObject)Instantiate(seedShip, newV3, transform.rotation);
			target.name = "Seeder" + i;

			// Both escorts start 40 units below the seeder and find their place through the
			// seeder's named escort zone children, which must exist on the prefab.
			GameObject escortLeft = (GameObject)Instantiate(escortShip, escortV3, transform.rotation);
			GameObject escortRight = (GameObject)Instantiate(escortShip, escortV3, transform.rotation);

			escortLeft.name = "EscortLeft" + i;
			escortRight.name = "EscortRight" + i;

			escortScript = (enemyBehaviorEscort)escortLeft.GetComponent(typeof(enemyBehaviorEscort));

			escortScript.escortTarget = target.transform.Find("leftEscortZone");
			escortScript.escortCollider = target.transform.Find("leftEscortZone").collider;

			escortScript = (enemyBehaviorEscort)escortRight.GetComponent(typeof(enemyBehaviorEscort));

			escortScript.escortTarget = target.transform.Find("rightEscortZone");
			escortScript.escortCollider = target.transform.Find("rightEscortZone").collider;
		}

		//sweep down from each object laid out and check tag for ground, if not shift the object
		foreach (Transform child in transform)
		{
			//send ray down from the centered Rigidbody object

			if (child.rigidbody.SweepTest(-Vector3.up, out hit, 50))
			{
				//hit something...
				if (hit.transform.tag != "Ground")
				{
					// Every child must have a rigidbody for SweepTest.
					bool placeFound;
					// Shifts the child 2 units left at a time until the sweep below it hits ground
					// or nothing; this never ends if non-ground stays beneath.
					while (true)
					{
						//if there are still collisions, continue shifting
						child.Translate(Vector3.left * 2);

						if (child.rigidbody.SweepTest(-Vector3.up, out hit, 50))
						{
							//set collision flag
							if (hit.transform.tag != "Ground") placeFound = false;
							else placeFound = true;

						}
						else placeFound = true;

						if (placeFound == true) break;
					}
				}
			}
			else
			{
				//didn't hit anything so move down
				child.Translate(-Vector3.up * 50);
			}
		}

		foreach (Transform child in transform)
		{
			//go down towards landscape
			if (child.rigidbody.SweepTest(-Vector3.up, out hit, 500))
			{
				if (hit.transform.tag == "Ground")
					child.Translate(-Vector3.up * (hit.distance - 3));
			}
		}

		foreach (Transform child in transform)
		{
			//remove objects left above the landscape (at 100, or 50 after the first sweep missed)
			if (child.position.y >= 50)
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// True means the point lies outside the exclusion rectangle; with all four limits at zero only
	/// points on the origin axes are rejected.
	/// </summary>
	public virtual bool CheckPosition(Vector3 vec)
	{
		bool outsideExclusion;

		//Check the visual x/z position
		if (vec.x < leftExclusion || vec.x > rightExclusion)
		{
			//make sure the object is placed far away from the origin (in the base)
			outsideExclusion = true;
		}
		else if (vec.z < bottomExclusion || vec.z > topExclusion)
		{
			outsideExclusion = true;
		}
		else
		{
			outsideExclusion = false;
		}

		return outsideExclusion;
	}

	public virtual void Main() {}
}
