/*
 * Handles one airdrop package. It falls while enabled until it touches a Ground-tagged trigger,
 * then spawns an enemy from its parent's s_EnemyPoolManager at the landing spot and parks itself
 * offscreen. It starts offscreen and disabled until the manager positions it and calls
 * DeliverPackage. The explosion manager is static and shared, set once through DoStaticInit.
 */
using UnityEngine;

[System.Serializable]
public class s_AirdropPackage : MonoBehaviour
{
	[System.NonSerialized]
	private static explosionPoolManager explosionManager;
	private bool falling = true;
	private s_EnemyPoolManager m_DeployedEnemy;
	[System.NonSerialized]
	private static float fallSpeed = 150f;
	[System.NonSerialized]
	private static Vector3 offscreenVec = new Vector3(-9000f, -9050f, -9010f);
	public Transform myTransform;
	private Renderer myRenderer;

	public virtual void DoStaticInit()
	{
		explosionManager = (explosionPoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(explosionPoolManager));
	}

	public virtual void Awake()
	{
		myTransform = transform;
		myTransform.position = offscreenVec;
		myRenderer = myTransform.renderer;
		enabled = false;
	}

	public virtual void Start()
	{
		m_DeployedEnemy = (s_EnemyPoolManager)transform.parent.gameObject.GetComponent(typeof(s_EnemyPoolManager));
	}

	/// <summary>
	/// A frame longer than 0.04 s counts as 0.016 s, so a hitch moves the package at most 150 *
	/// 0.016 = 2.4 units.
	/// </summary>
	public virtual void Update()
	{
		var delta = Time.deltaTime;
		if (delta > 0.04f)
		{
			delta = 0.016f;
		}
		if (falling)
		{
			myTransform.Translate(-Vector3.up * fallSpeed * delta);
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag.Equals("Ground"))
		{
			falling = false;
			StartCoroutine("DeliverPayload");
			enabled = false;
		}
	}

	/// <summary>
	/// The explosion plays only when the package is visible, and a landing at or below y 0 is
	/// lifted to 5. The enemy pool can return null when no slot is free; the package still resets
	/// offscreen.
	/// </summary>
	public virtual void DeliverPayload()
	{
		if (myRenderer.isVisible)
		{
			explosionManager.CreateExplosion(0.8f, myTransform.position, myTransform.rotation, false);
		}

		if (myTransform.position.y <= 0)
		{
			myTransform.position = new Vector3(myTransform.position.x, 5f, myTransform.position.z); // adjust slightly for precision
		}

		var deployedEnemy = m_DeployedEnemy.GetPoolObjectTransform();

		if (null != deployedEnemy)
		{
			deployedEnemy.position = myTransform.position;
			deployedEnemy.rotation = myTransform.rotation;
			deployedEnemy.SendMessage("Launch");
		}

		myTransform.position = offscreenVec;

		enabled = false;
	}

	public virtual void DeliverPackage()
	{
		myTransform.Rotate(0, UnityEngine.Random.Range(1, 360), 0);
		falling = true;

		enabled = true;
	}

	public virtual void Main()
	{
	}
}
