/*
 * Keeps a rigidbody floating in a band above layer-9 ground by pushing it up or down each frame,
 * and moves a spawned shadow to the ground point below it. The script switches itself off in Awake
 * and runs, with the shadow shown, only while a collider tagged playerProximity is inside its
 * trigger. The shadow is destroyed along with this object.
 */
using UnityEngine;

[System.Serializable]
public class hoverOverTerrain : MonoBehaviour
{
	private float gravity = 9.81f;

	private float upwardForce;
	private float hoverTargetHeight = 60.0f;
	private float hoverTargetHeightMax;
	private RaycastHit hit;
	private Transform myTransform;
	private Rigidbody myRigidBody;
	private float rayDistance = 150;
	private int rayLayerMask = 1 << 9;

	public Transform shadowPrefab;
	private Transform shadow;
	private Renderer shadowRender;
	private Transform shadowTransform;
	private float shadowScale;

	private Vector3 moveObjectUp;
	private Vector3 moveObjectDown;
	private Vector3 downwardVector;
	private Vector3 upwardVector;
	private Vector3 adjustmentVec;

	public virtual void Awake()
	{
		myTransform = transform;
		myRigidBody = myTransform.rigidbody;

		shadow = (Transform)Instantiate(shadowPrefab, myTransform.position, myTransform.rotation);
		shadowRender = shadow.renderer;
		shadowTransform = shadow.transform;

		float massDivide = 50;

		// Fixed push of 9.81 * 10 * 50 = 4905 per second; Update scales it by the frame time
		// before AddForce.
		moveObjectUp = Vector3.up * gravity * 10 * massDivide;

		moveObjectDown = -Vector3.up * gravity * 10 * massDivide;

		downwardVector = -Vector3.up;
		upwardVector = Vector3.up;
		adjustmentVec = upwardVector * 2;

		shadowRender.enabled = false;

		// Gives a 5-unit dead band (60 to 65) where no force is applied, so the body settles
		// instead of flipping between up and down pushes.
		hoverTargetHeightMax = hoverTargetHeight + 5;
		// With the default height of 60 this is 10 - 10/60 ≈ 9.83 on x and z.
		shadowScale = 10 - 10 / hoverTargetHeight;

		Vector3 scale = shadow.localScale;
		scale.x = shadowScale;
		scale.z = shadowScale;
		shadow.localScale = scale;

		// Update stays off until OnTriggerEnter sees a playerProximity collider.
		enabled = false;
	}

	public virtual void Update()
	{
		float dTime = Time.deltaTime;
		// A long frame (over 40 ms) is replaced by a 60 fps step, so one stall cannot apply a
		// large burst of force.
		if (dTime > .04f) dTime = .016f;	//.016 is the constant fps time (60fps)

		if (Physics.Raycast(myTransform.position, downwardVector, out hit, rayDistance, rayLayerMask))
		{
			shadowTransform.position = hit.point;
			Vector3 shadowPos = shadowTransform.position;
			shadowPos.y += 2;
			shadowTransform.position = shadowPos;
			shadow.rotation = Quaternion.Euler(shadow.rotation.eulerAngles.x, myTransform.rotation.eulerAngles.y, shadow.rotation.eulerAngles.z);
			if (hit.distance < hoverTargetHeight)
			{
				myRigidBody.AddForce(moveObjectUp * dTime);
			}
			else if (hit.distance > hoverTargetHeightMax)
			{
				myRigidBody.AddForce(moveObjectDown * dTime);
			}
		}
		else
		{
			// Nothing on layer 9 lies within 150 units below. A body that has sunk to y 5 or lower
			// is put back at y 60; otherwise it is pushed down to find ground.
			if (myTransform.position.y <= 5)
			{
				Vector3 pos = myTransform.position;
				pos.y = hoverTargetHeight;
				myTransform.position = pos;
			}
			else
			{
				myRigidBody.AddForce(moveObjectDown * dTime);
			}
		}
	}

	public virtual void OnDestroy()
	{
		if (shadow != null)
			Destroy(shadow.gameObject);
	}

	public virtual void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag("playerProximity"))
		{
			enabled = true;
			shadowRender.enabled = true;
		}
	}

	public virtual void OnTriggerExit(Collider c)
	{
		if (c.CompareTag("playerProximity"))
		{
			enabled = false;
			shadowRender.enabled = false;
		}
	}

	public virtual void SetShadowParent(GameObject obj)
	{
		Vector3 objectScale = obj.transform.localScale;

		// Example: an x scale of 3 gives 1.98 - 1.98/60 = 1.947.
		float newScaleX = (objectScale.x * .66f) - (objectScale.x * .66f / hoverTargetHeight);
		float newScaleZ = (objectScale.z * .66f) - (objectScale.z * .66f / hoverTargetHeight);

		Vector3 scale = shadow.localScale;
		scale.x = newScaleX;
		shadow.localScale = scale;
		scale = shadow.localScale;
		scale.z = newScaleZ;
		shadow.localScale = scale;
	}

	public virtual void Main() {}
}
