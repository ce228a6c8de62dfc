/*
 * Steers a rigidbody enemy on the flat plane between two targets. It heads for escortTarget until
 * a trigger puts it inside the escort zone, then turns on the player, and goes back when that
 * trigger is left. The trigger callbacks only set zone flags and call MakeMovementDecision, which
 * picks trackingTarget and trackingDistance; Update reads those two fields each frame to turn and
 * thrust. The player transform is a static shared by all instances, counted with referenceCount.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class enemyBehaviorEscort : MonoBehaviour
{
	[NonSerialized]
	private static Transform player;

	private Transform myTransform;
	private Rigidbody myRigidbody;

	[NonSerialized]
	private static int referenceCount;

	private Transform trackingTarget;
	private float trackingDistance;

	public float speed;
	private Vector3 movement;

	public float distanceToEscort;
	public float distanceToPlayer;
	private float sqrDistanceEscort;
	private float sqrDistancePlayer;

	public float turningCircle;

	private RaycastHit hit;

	private bool isFlying;
	private bool takeoffTrigger;

	public Transform leftEngine;
	public Transform rightEngine;

	public Transform escortTarget;
	public Collider escortCollider;

	private bool inEscortZone;
	private bool inPlayerZone;

	[NonSerialized]
	private static float rayDistance = 20f;

	public enemyBehaviorEscort()
	{
		distanceToEscort = 20f;
		distanceToPlayer = 60f;
		turningCircle = 1f;
		isFlying = true;
	}

	public void Start()
	{
		// The shared static is looked up only when empty, so only the first instance, or the first
		// one after the last was destroyed, runs the Find.
		if (!player) player = GameObject.Find("hoverShip").transform;
		referenceCount++;
		myTransform = transform;
		myRigidbody = myTransform.rigidbody;
		myRigidbody.isKinematic = false;
		// Update scales this by frameTime and applies it as acceleration, so speed 2 gives a
		// vector of 100, or 1.6 in a 0.016 s frame.
		movement = Vector3.forward * speed * 50f;
		// Squared so that Update can compare against sqrMagnitude without a square root; 20
		// becomes 400.
		sqrDistanceEscort = distanceToEscort * distanceToEscort;
		sqrDistancePlayer = distanceToPlayer * distanceToPlayer;
		if (!isFlying)
		{
			leftEngine.position = new Vector3(0f, 0f, 0f);
			rightEngine.position = new Vector3(0f, 0f, 0f);
		}
		((hoverOverTerrain)myTransform.GetComponent(typeof(hoverOverTerrain))).enabled = true;
		((TrailRenderer)leftEngine.GetComponentInChildren(typeof(TrailRenderer))).enabled = false;
		((TrailRenderer)rightEngine.GetComponentInChildren(typeof(TrailRenderer))).enabled = false;
		// The ship always starts by heading for the escort target, until a trigger changes the
		// choice.
		trackingTarget = escortTarget;
		trackingDistance = sqrDistanceEscort;
		isFlying = true;
	}

	public void Update()
	{
		float frameTime = Time.deltaTime;
		// A long frame, such as 0.1 s during a hitch, is replaced by 0.016, so one frame cannot
		// turn or push the ship by a large step.
		if (frameTime > 0.04f)
		{
			frameTime = 0.016f;
		}
		if (!isFlying)
		{
			return;
		}
		if (trackingTarget == null)
		{
			return;
		}
		Vector3 toTarget = trackingTarget.position - myTransform.position;
		// Flattening the offset keeps the ship level, so it only yaws toward the target.
		toTarget.y = 0f;
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(toTarget), turningCircle * frameTime);
		// Thrust is applied only while the ship is farther than the chosen distance; inside it the
		// ship still turns but coasts.
		if (!(toTarget.sqrMagnitude <= trackingDistance))
		{
			myRigidbody.AddRelativeForce(movement * frameTime, ForceMode.Acceleration);
		}
	}

	public void OnTriggerEnter(Collider c)
	{
		// Player proximity is recorded and returns early, so it never changes the tracked target.
		if (c.CompareTag("playerProximity"))
		{
			inPlayerZone = true;
			return;
		}
		// With no escortCollider assigned, any other trigger counts as the escort zone; with one
		// assigned, only a collider of the same name counts.
		if (escortCollider != null)
		{
			if (c.name == escortCollider.name)
			{
				inEscortZone = true;
			}
		}
		else
		{
			inEscortZone = true;
		}
		MakeMovementDecision();
	}

	public void OnTriggerExit(Collider c)
	{
		if (c.CompareTag("playerProximity"))
		{
			inPlayerZone = false;
		}
		if (escortCollider != null && c.name == escortCollider.name)
		{
			inEscortZone = false;
		}
		MakeMovementDecision();
	}

	public virtual void MakeMovementDecision()
	{
		// The choice depends only on inEscortZone. Inside the zone the ship chases the player and
		// keeps distanceToPlayer; outside it returns to escortTarget and keeps distanceToEscort.
		if (!inEscortZone)
		{
			trackingTarget = escortTarget;
			trackingDistance = sqrDistanceEscort;
		}
		else
		{
			trackingTarget = player;
			trackingDistance = sqrDistancePlayer;
		}
	}

	public void OnDestroy()
	{
		referenceCount--;
		// The last instance to be destroyed clears the shared player, so a later Start looks it up
		// again.
		if (referenceCount == 0)
		{
			player = null;
		}
	}

	public virtual void HaveBeenKilled()
	{
		// Disabling stops Update, and making the body kinematic stops physics from moving the
		// wreck.
		enabled = false;
		myRigidbody.isKinematic = true;
	}

	public void PlayerIsDead()
	{
		enabled = false;
	}

	public virtual IEnumerator TakeOff()
	{
		// takeoffTrigger makes every start of this coroutine after the first do nothing; the
		// engines animate one second in, and flight resumes a second later.
		if (takeoffTrigger)
		{
			yield break;
		}
		takeoffTrigger = true;
		yield return new WaitForSeconds(1f);
		leftEngine.animation.Play();
		rightEngine.animation.Play();
		yield return new WaitForSeconds(1f);
		isFlying = true;
		((hoverOverTerrain)myTransform.GetComponent(typeof(hoverOverTerrain))).enabled = true;
	}

	public void Main()
	{
	}
}
