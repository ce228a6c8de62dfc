/*
 * Makes a gunship chase the player on the flat plane once it is inside the player's tracking
 * trigger. It starts parked: kinematic, disabled and not flying. Entering a "playerTracker"
 * trigger enables it and runs TakeOff once, which sets isFlying after two seconds so that Update
 * turns and thrusts. Leaving the trigger disables the ship and freezes its body again. The ship
 * counts itself in the manager's numGunships until it is killed.
 */
using System;
using UnityEngine;

[Serializable]
public class enemyBehaviourTrackPlayer : MonoBehaviour
{
	[NonSerialized]
	private static Transform player;

	[NonSerialized]
	private static GlobalTargetManagerScript globalTargetManager;

	public float speed;
	public float distance;
	public float turningCircle;

	private Transform myTransform;
	private Rigidbody myRigidbody;

	[NonSerialized]
	private static int referenceCount;

	private Vector3 movement;
	private float sqrDistance;
	private RaycastHit hit;

	private bool isFlying;
	private bool takeoffTrigger;

	public Transform leftEngine;
	public Transform rightEngine;

	public enemyBehaviourTrackPlayer()
	{
		distance = 20f;
		turningCircle = 1f;
	}

	public void Start()
	{
		if (!player) player = GameObject.Find("hoverShip").transform;
		// Both statics are looked up only when empty, and all instances share them.
		if (!globalTargetManager) globalTargetManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
		referenceCount++;
		myTransform = transform;
		myRigidbody = myTransform.rigidbody;
		myRigidbody.isKinematic = true;
		movement = Vector3.forward * speed * 50;
		// Integer Random.Range gives -5 to 4, so the default 20 becomes 15 to 24 for each ship
		// before it is squared.
		distance += UnityEngine.Random.Range(-5, 5);
		sqrDistance = distance * distance;
		// The engines are moved one unit apart along the ship's local x axis.
		leftEngine.transform.Translate(new Vector3(1f, 0f, 0f), Space.Self);
		rightEngine.transform.Translate(new Vector3(-1f, 0f, 0f), Space.Self);
		((TrailRenderer)leftEngine.GetComponentInChildren(typeof(TrailRenderer))).enabled = false;
		((TrailRenderer)rightEngine.GetComponentInChildren(typeof(TrailRenderer))).enabled = false;
		// The ship starts disabled, so Update does nothing until the tracking trigger enables it.
		enabled = false;
		globalTargetManager.numGunships++;
	}

	public void Update()
	{
		// The ship stays idle until TakeOff finishes, even while enabled.
		if (!isFlying) return;
		float frameTime = Time.deltaTime;
		if (frameTime > .04f) frameTime = .016f;
		var toPlayer = player.position - myTransform.position;
		toPlayer.y = 0;
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(toPlayer), turningCircle * frameTime);
		// The ship pushes forward only while beyond its own distance, so it hovers at range while
		// still turning to face the player.
		if (toPlayer.sqrMagnitude > sqrDistance) myRigidbody.AddRelativeForce((movement * frameTime), ForceMode.Acceleration);
	}

	public void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("playerTracker"))
		{
			enabled = true;
			myRigidbody.isKinematic = false;
			// The takeoffTrigger check inside TakeOff keeps later entries from running the takeoff
			// again.
			if (!isFlying) StartCoroutine("TakeOff");
		}
	}

	public void OnTriggerExit(Collider c)
	{
		if (c.CompareTag("playerTracker"))
		{
			enabled = false;
			myRigidbody.isKinematic = true;
		}
	}

	public void OnDestroy()
	{
		referenceCount--;
		// Only the player static is cleared here.
		if (referenceCount == 0) player = null;
	}

	public virtual void HaveBeenKilled()
	{
		enabled = false;
		myRigidbody.isKinematic = true;
		// This balances the increment made in Start.
		globalTargetManager.numGunships--;
	}

	public void PlayerIsDead()
	{
		enabled = false;
	}

	public virtual System.Collections.IEnumerator TakeOff()
	{
		if (takeoffTrigger) yield break;
		takeoffTrigger = true;
		yield return new WaitForSeconds(1);
		leftEngine.animation.Play();
		rightEngine.animation.Play();
		yield return new WaitForSeconds(1);
		isFlying = true;
		((hoverOverTerrain)myTransform.GetComponent(typeof(hoverOverTerrain))).enabled = true;
	}

	public void Main()
	{
	}

	[NonSerialized]
	private static float rayDistance = 20;
}
