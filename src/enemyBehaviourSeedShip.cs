/*
 * Flies a ship between random points and drops seed objects. Update runs a byte state machine.
 * State 0 cruises to a marker object, 9 levels out, 1 descends to dropOffHeight, 2 sets a seedTime
 * deadline, 3 waits and then spawns a seed and picks the next point, and 4 climbs to cruiseHeight
 * and returns to 0. LandingAbortTimeout starts on arrival and stops at drop height; if the landing
 * takes more than 20 seconds, it sends the ship climbing toward a new point. A shadow object under
 * the ship is scaled by CheckShadow while the ship descends or climbs.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class enemyBehaviourSeedShip : MonoBehaviour
{
	public GameObject locationPrefab;
	public GameObject seedPrefab;
	public float seedTime;

	private float currentSeedTime;
	private GameObject targetLocation;
	private byte state;

	public float speed;
	public float turningCircle;
	public float distance;

	private float cruiseHeight;
	private float groundLevel;
	private float dropOffHeight;
	private float dropOffset;
	private int layerMask;

	public Transform shadowPrefab;
	private Transform shadow;
	private Renderer shadowRend;
	private float distanceToGround;

	private float leftBound;
	private float rightBound;
	private float topBound;
	private float bottomBound;

	private Transform myTransform;
	private Vector3 movementVec;
	private Vector3 upwardMoveVec;

	public enemyBehaviourSeedShip()
	{
		cruiseHeight = 100f;
		dropOffset = 20f;
		// Layer bitmask for the ground raycast: 512 is bit 9, so only layer 9 is hit.
		layerMask = 512;
	}

	public void Start()
	{
		GlobalTargetManagerScript globalTargetManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
		// Targets are kept 100 units inside each game edge.
		leftBound = globalTargetManager.gameBoundsLeft + 100f;
		rightBound = globalTargetManager.gameBoundsRight - 100f;
		topBound = globalTargetManager.gameBoundsTop - 100f;
		bottomBound = globalTargetManager.gameBoundsBottom + 100f;
		// The marker is created at the ship and then moved, because PickNewTarget offsets from the
		// marker's current position.
		targetLocation = (GameObject)UnityEngine.Object.Instantiate(locationPrefab, transform.position, Quaternion.identity);
		SetNewTargetLocation();
		state = 0;
		shadow = (Transform)UnityEngine.Object.Instantiate(shadowPrefab, transform.position, transform.rotation);
		shadowRend = shadow.renderer;
		shadowRend.enabled = false;
		movementVec = Vector3.forward * speed;
		upwardMoveVec = Vector3.up * speed;
		myTransform = transform;
		myTransform.rotation = Quaternion.identity;
	}

	public void Update()
	{
		float frameTime = Time.deltaTime;
		if (frameTime > 0.04f)
		{
			frameTime = 0.016f;
		}
		if (state == 0)
		{
			Vector3 toTarget = targetLocation.transform.position - myTransform.position;
			myTransform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toTarget), turningCircle * frameTime);
			// Arrival is tested with the true distance, not the squared one.
			if (!(toTarget.magnitude <= distance))
			{
				myTransform.Translate(movementVec * frameTime);
				return;
			}
			// State 9 makes the ship rotate back to identity before it descends.
			state = 9;
			StartCoroutine("LandingAbortTimeout");
			RaycastHit hitInfo = default(RaycastHit);
			// The ray goes 500 units straight down against the ground layer, and groundLevel sits
			// half the ship's y scale above the hit point. If nothing is hit, groundLevel and
			// dropOffHeight keep their previous values.
			if (Physics.Raycast(myTransform.position, -Vector3.up, out hitInfo, 500f, layerMask))
			{
				groundLevel = hitInfo.point.y + myTransform.localScale.y / 2f;
				dropOffHeight = groundLevel + dropOffset;
				shadow.transform.position = hitInfo.point;
			}
		}
		else if (state != 9)
		{
			// Any other state, such as 99 after a kill, matches no case and leaves the ship where
			// it is.
			switch (state)
			{
			case 1:
				if (!(myTransform.position.y <= dropOffHeight))
				{
					myTransform.Translate(-upwardMoveVec * frameTime);
					distanceToGround = myTransform.position.y - groundLevel;
					CheckShadow(distanceToGround);
				}
				else
				{
					state = 2;
					StopCoroutine("LandingAbortTimeout");
				}
				break;
			case 2:
				state = 3;
				// Case 2 lasts a single frame and only sets the deadline.
				currentSeedTime = Time.time + seedTime;
				break;
			case 3:
				if (!(Time.time < currentSeedTime))
				{
					GameObject seed = (GameObject)UnityEngine.Object.Instantiate(seedPrefab, myTransform.position, Quaternion.identity);
					Vector3 seedPosition = seed.transform.position;
					// The seed spawns at the ship and is lowered by dropOffset, which puts it near
					// groundLevel because the ship stopped at about groundLevel plus dropOffset.
					seedPosition.y = seed.transform.position.y - dropOffset;
					seed.transform.position = seedPosition;
					SetNewTargetLocation();
					state = 4;
				}
				break;
			case 4:
				if (!(myTransform.position.y > cruiseHeight))
				{
					myTransform.Translate(upwardMoveVec * frameTime);
					distanceToGround = myTransform.position.y - groundLevel;
					CheckShadow(distanceToGround);
				}
				else
				{
					state = 0;
				}
				break;
			}
		}
		else
		{
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.identity, turningCircle * frameTime);
			// Unity's quaternion equality allows a tiny tolerance, so the slerp toward identity
			// can end this state.
			if (myTransform.rotation == Quaternion.identity)
			{
				state = 1;
			}
		}
	}

	public virtual void CheckShadow(float distanceToGround)
	{
		// The shadow shows only below 80 units, and it shrinks with height. At 40 units the width
		// is 30 - 15 = 15 and the length is 22.5; at 0 units it is 30 by 45.
		if (!(distanceToGround >= 80f))
		{
			shadowRend.enabled = true;
			float shadowWidth = 30f - 30f * (distanceToGround / 80f);
			Vector3 localScale = shadow.localScale;
			localScale.x = shadowWidth;
			shadow.localScale = localScale;
			localScale = shadow.localScale;
			localScale.z = shadowWidth * 1.5f;
			shadow.localScale = localScale;
		}
		else
		{
			shadowRend.enabled = false;
		}
	}

	public virtual void SetNewTargetLocation()
	{
		Vector2 newTarget = default(Vector2);
		bool targetFound = false;
		// The loop keeps drawing candidates until one passes both checks, with no limit on
		// attempts.
		while (!targetFound)
		{
			newTarget = PickNewTarget();
			if (CheckInBounds(newTarget))
			{
				targetFound = CheckDistance(newTarget);
			}
		}
		Vector3 position = targetLocation.transform.position;
		position.x = newTarget.x;
		targetLocation.transform.position = position;
		position = targetLocation.transform.position;
		position.z = newTarget.y;
		targetLocation.transform.position = position;
	}

	public virtual Vector2 PickNewTarget()
	{
		// Integer Random.Range excludes its upper bound, so each axis moves by -400 to 399 from
		// the current marker.
		return new Vector2(targetLocation.transform.position.x + UnityEngine.Random.Range(-400, 400), targetLocation.transform.position.z + UnityEngine.Random.Range(-400, 400));
	}

	public virtual bool CheckInBounds(Vector2 newPos)
	{
		Vector2 result = default(Vector2);
		result.x = Mathf.Clamp(newPos.x, leftBound, rightBound);
		result.y = Mathf.Clamp(newPos.y, bottomBound, topBound);
		// Clamping leaves the point unchanged only when it already lies inside the bounds.
		return result == newPos;
	}

	public virtual bool CheckDistance(Vector2 newPos)
	{
		int result;
		// Both axes must move by more than 50. A point 300 away on x but 30 away on z is rejected.
		if (!(Mathf.Abs(newPos.x - targetLocation.transform.position.x) <= 50f) && !(Mathf.Abs(newPos.y - targetLocation.transform.position.z) <= 50f))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	public virtual void HaveBeenKilled()
	{
		// 99 matches no state, so the ship stops moving.
		state = 99;
		StopAllCoroutines();
		shadowRend.enabled = false;
	}

	public void OnDestroy()
	{
		if (shadow != null)
		{
			UnityEngine.Object.Destroy(shadow.gameObject);
		}
		// The marker and the shadow are separate scene objects, so they are removed along with the
		// ship.
		UnityEngine.Object.Destroy(targetLocation);
	}

	public virtual void PlayerIsDead()
	{
	}

	public virtual IEnumerator LandingAbortTimeout()
	{
		yield return new WaitForSeconds(20f);
		// A ship still landing after 20 s (state 9 or 1, because reaching drop height stops this
		// timer) gives up, picks a new point and climbs.
		if (state > 0)
		{
			SetNewTargetLocation();
			state = 4;
		}
	}

	public void Main()
	{
	}
}
