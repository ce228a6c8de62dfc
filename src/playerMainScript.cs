/*
 * Drives the player craft in Unity. Input calls such as MoveAngle and FireProjectile store values
 * and restart a one-second idle timer that pauses the game when no input arrives. FixedUpdate
 * turns and thrusts from the stored values. LateUpdate fires any queued shot, holds hover height
 * with a downward raycast, places the shadow and moves the tracker objects. Awake must run first
 * because it caches the scene objects, found by name, that every other method uses. Coroutines
 * time out the shield and weapon-power boosts, and a tractor-lock counter blocks thrust.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class playerMainScript : MonoBehaviour
{
    public GameObject pauseButton;

    public Transform leftEngine;

    public Transform rightEngine;

    public Transform shieldCube;

    public AnimationClip shieldGrowAnim;

    public AnimationClip shieldMovementAnim;

    private float gravity;

    /// <summary>
    /// Hover band: LateUpdate pushes up when the ground is nearer than the minimum (40) and down
    /// when it is farther than the maximum (42). Awake sets both values.
    /// </summary>
    private float minHoverTargetHeight;

    private float maxHoverTargetHeight;

    private RaycastHit hit;

    private Transform myTransform;

    private Rigidbody myRigidbody;

    private float horizontalThrust;

    public Transform shadowPrefab;

    private Transform shadow;

    private Transform shadowTransform;

    private Renderer shadowRenderer;

    private float shadowScale;

    private float fireRate;

    private float nextFire;

    private float moveForceX;

    private float moveForceZ;

    private Vector3 movementVector;

    private float movementAngle;

    private float movementForce;

    private float turningCircle;

    private float rayDistance;

    private int rayLayerMask;

    private Transform onscreenTargetList;

    private float targetAngle;

    private Vector3 target;

    public float autolockAngle;

    /// <summary>
    /// A target at or beyond this flat distance is never auto-aimed.
    /// </summary>
    public float autolockRange;

    private GlobalTargetManagerScript globalManager;

    private bulletPoolManager bulletManager;

    private explosionPoolManager explosionManager;

    private myCamera mainCamera;

    private globalSettings globSettings;

    private bool dead;

    /// <summary>
    /// Nesting counter. TractorLock raises it and TractorRelease lowers it. Thrust is added only
    /// while it is zero, so each lock needs a matching release.
    /// </summary>
    private byte tractorLock;

    private float shieldTimeoutValue;

    private bool shieldActive;

    /// <summary>
    /// Passed to every fired bullet. IncreaseWeaponPower raises it up to maxWeaponStrengh, and
    /// DecreaseWeaponPower steps it back toward 1.
    /// </summary>
    private int weaponStrength;

    private int maxWeaponStrengh;

    private float weaponPowerTimeout;

    public GameObject explosionPrefab;

    private Vector3 finalTarget;

    private Vector3 bulletTarget;

    private Vector3 tarDir;

    private Quaternion projectileAngle;

    /// <summary>
    /// Scratch values from the last auto-aim pass in FireProjectile. A lastMag of 99999 means no
    /// target was chosen.
    /// </summary>
    public float lastMag;

    public float mag;

    public float lerp;

    /// <summary>
    /// Firing angle in degrees, queued by FireProjectile(x, y). LateUpdate fires it once and resets
    /// it to -1, which means nothing is queued.
    /// </summary>
    private float firingAngle;

    private Vector3 moveObjectUp;

    private Vector3 moveObjectDown;

    private Vector3 _upVector;

    private Vector3 _downVector;

    private Transform attackTrackingObject;

    private Transform chaseTrackingObject;

    private AudioSource damageAudio;

    public Component levelManager;

    private bool isPaused;

    private bool disablePause;

    public playerMainScript()
    {
        // Minimum seconds between shots, which gives about 11 shots per second.
        fireRate = 0.09f;
        // -999 is the "no analog input yet" sentinel; FixedUpdate steers by the keys (DesktopMove)
        // until MoveAngle sets a real angle.
        movementAngle = -999;
        // Slerp factor per second. With a 0.02 s step, each step covers 0.2 of the remaining turn.
        turningCircle = 10;
        rayDistance = 100;
        // 512 is the bitmask 1 << 9, so the ground raycast only hits colliders on layer 9.
        rayLayerMask = 512;
        autolockAngle = 15;
        autolockRange = 150;
        shieldTimeoutValue = 10;
        weaponStrength = 1;
        maxWeaponStrengh = 3;
        // Each weapon level decays after this many seconds.
        weaponPowerTimeout = 20;
        firingAngle = -1;
    }

    public virtual void Awake()
    {
        myTransform = transform;
        myRigidbody = rigidbody;
        damageAudio = audio;
        Vector3 position = myTransform.position;
        // The shadow spawns 10 units off along x. LateUpdate moves it under the craft once the
        // ground ray hits.
        position.x -= 10;
        shadow = (Transform)Instantiate(shadowPrefab, position, myTransform.rotation);
        shadowTransform = shadow.transform;
        shadowRenderer = shadow.renderer;
        // Each of these named objects must exist in the scene when Awake runs, because
        // GameObject.Find returns null otherwise.
        onscreenTargetList = GameObject.Find("OnScreenTargets").transform;
        globalManager = (GlobalTargetManagerScript)GameObject.Find("GlobalManager").GetComponent(typeof(GlobalTargetManagerScript));
        mainCamera = (myCamera)GameObject.Find("MainCamera").GetComponent(typeof(myCamera));
        globSettings = (globalSettings)((Component)UnityEngine.Object.FindObjectOfType(typeof(globalSettings))).GetComponent(typeof(globalSettings));
        // On gamestick builds the idle auto-pause is switched off.
        if (globSettings.BUILD_FLAG_GAMESTICK)
        {
            disablePause = true;
        }
        bulletManager = (bulletPoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(bulletPoolManager));
        explosionManager = (explosionPoolManager)GameObject.Find("GlobalManager").GetComponent(typeof(explosionPoolManager));
        attackTrackingObject = GameObject.Find("Tracker").transform;
        chaseTrackingObject = GameObject.Find("TrackerForChase").transform;
        minHoverTargetHeight = 40;
        maxHoverTargetHeight = 42;
        gravity = 1f;
        horizontalThrust = 130f;
        nextFire = 0;
        moveForceX = 0;
        moveForceZ = 0;
        // Thrust runs along local forward. The up push (30) is stronger than the down push (20).
        movementVector = Vector3.forward * horizontalThrust;
        moveObjectUp = Vector3.up * gravity * 30;
        moveObjectDown = -Vector3.up * gravity * 20;
        _upVector = Vector3.up;
        _downVector = -Vector3.up;
        shieldActive = false;
        // The shield stays hidden and scoring stays off until a pickup or a ScoreZone trigger
        // turns them on.
        shieldCube.gameObject.active = false;
        globalManager.SetScoreEnabled(false);
    }

    public virtual void Start()
    {
        pauseButton = GameObject.Find("HUD_QuitButton");
        if (pauseButton == null)
        {
            Debug.LogError("Can't find pause object");
        }
        // The pause button starts hidden. ActivePause shows it.
        pauseButton.active = false;
    }

    public virtual void FixedUpdate()
    {
        if (dead)
        {
            shadowRenderer.enabled = false;
        }
        else if (movementAngle != -999)
        {
            float deltaTime = Time.deltaTime;
            // A step longer than 0.5 s produces no turn instead of a sudden large one.
            if (deltaTime > 0.5f)
            {
                deltaTime = 0;
            }
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, movementAngle, 0), turningCircle * deltaTime);
            if (tractorLock == 0)
            {
                // The force is 130 × movementForce. Because MoveAngle divides its input by 50, an
                // input of 50 gives 130, and the one-argument MoveAngle gives 0, so the craft
                // turns in place.
                myRigidbody.AddRelativeForce(movementVector * movementForce);
            }
        }
        else
        {
            DesktopMove();
        }
    }

    public virtual void DesktopMove()
    {
        if (moveForceZ != 0 || moveForceX != 0)
        {
            // Yaw is atan2(moveForceX, moveForceZ) in degrees minus 90. For example, X=1, Z=0
            // gives 90−90=0, and X=0, Z=1 gives −90. X comes from MoveForwardBack and Z from
            // MoveLeftRight.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, Mathf.Atan2(moveForceX, moveForceZ) * 57.29578f - 90, 0), turningCircle * Time.deltaTime);
            if (tractorLock == 0)
            {
                // Keyboard thrust is always full, whatever the input size.
                myRigidbody.AddRelativeForce(movementVector);
            }
        }
    }

    public virtual void MoveForwardBack(float dir)
    {
        moveForceX = dir;
        // Every input call restarts the idle-pause timer.
        UpdatePauseStatus();
    }

    public virtual void MoveLeftRight(float dir)
    {
        moveForceZ = dir;
        UpdatePauseStatus();
    }

    public virtual void MoveAngle(float angle)
    {
        UpdatePauseStatus();
        movementAngle = angle;
        movementForce = 0;
    }

    public virtual void MoveAngle(float angle, float force)
    {
        UpdatePauseStatus();
        movementAngle = angle;
        movementForce = force / 50;
    }

    private void UpdatePauseStatus()
    {
        if (disablePause)
        {
            return;
        }
        // Restarting by name keeps a single timer running. A string-based StopCoroutine only stops
        // coroutines that were started by string.
        StopCoroutine("ActivePause");
        StartCoroutine("ActivePause");
        // Any input while paused resumes the game at once.
        if (isPaused)
        {
            DeactivatePause();
        }
    }

    private IEnumerator ActivePause()
    {
        if (disablePause)
        {
            yield break;
        }
        // Only runs out after one second with no further input call.
        yield return new WaitForSeconds(1f);
        // No pause once pausing is disabled (death, a level's end), even if the timer was already
        // running.
        if (disablePause)
        {
            yield break;
        }
        pauseButton.active = true;
        isPaused = true;
        // A time scale of 0 halts physics and scaled timers until DeactivatePause.
        Time.timeScale = 0f;
    }

    private void DeactivatePause()
    {
        isPaused = false;
        Time.timeScale = 1f;
        pauseButton.active = false;
    }

    public virtual void FireProjectile(float x, float y)
    {
        UpdatePauseStatus();
        // Atan2(x, y) in degrees: (1, 0) gives 90 and (0, 1) gives 0. The shot is only queued, so
        // LateUpdate fires at most one stick shot per frame.
        firingAngle = Mathf.Atan2(x, y) * 57.29578f;
    }

    public virtual void LateUpdate()
    {
        if (dead)
        {
            return;
        }
        // While paused, a queued angle stays until play resumes.
        if (isPaused)
        {
            return;
        }
        if (firingAngle != -1)
        {
            // This overload calls UpdatePauseStatus again and applies the fire-rate limit.
            FireProjectile(firingAngle);
            firingAngle = -1;
        }
        if (Physics.Raycast(myTransform.position, _downVector, out hit, rayDistance, rayLayerMask))
        {
            shadowTransform.position = hit.point;
            // Lifts the shadow 2 units above the hit point.
            float y = shadowTransform.position.y + 2;
            Vector3 position = shadowTransform.position;
            position.y = y;
            shadowTransform.position = position;
            // The shadow shrinks with height: at 40 units its scale is 6, and at 100 units it is
            // 0.
            shadowScale = 10 - hit.distance / 10;
            Vector3 scale = shadow.localScale;
            scale.x = shadowScale;
            shadow.localScale = scale;
            scale = shadow.localScale;
            scale.z = shadowScale;
            shadow.localScale = scale;
            // Within 40 to 42 units no vertical force is added.
            if (hit.distance < minHoverTargetHeight)
            {
                myRigidbody.AddForce(moveObjectUp);
            }
            else if (hit.distance > maxHoverTargetHeight)
            {
                myRigidbody.AddForce(moveObjectDown);
            }
            // Only the shadow's yaw follows the craft. Its x and z tilt are kept.
            shadow.rotation = Quaternion.Euler(shadow.rotation.eulerAngles.x, myTransform.rotation.eulerAngles.y, shadow.rotation.eulerAngles.z);
        }
        else
        {
            // With no ground within 100 units, the craft is pushed down.
            myRigidbody.AddForce(moveObjectDown);
        }
        // The trackers copy the craft's position, and the chase tracker also copies its rotation.
        attackTrackingObject.position = myTransform.position;
        chaseTrackingObject.position = myTransform.position;
        chaseTrackingObject.localRotation = myTransform.localRotation;
    }

    /// <summary>
    /// Sets only the flag, without touching the time scale or the pause button.
    /// </summary>
    public virtual void setPauseFlag(bool pause)
    {
        isPaused = pause;
    }

    public virtual void FireProjectile(float angle)
    {
        UpdatePauseStatus();
        // The shot fires only after nextFire has passed and while the craft is alive.
        if (!(Time.time <= nextFire) && !dead)
        {
            bulletFromPool bullet = null;
            Transform bulletTransform = null;
            nextFire = Time.time + fireRate;
            // A pooled bullet starts at the craft, turned to the requested angle.
            projectileAngle = Quaternion.Euler(0, angle, 0);
            bullet = bulletManager.GetPoolObjectTransform();
            bulletTransform = bullet.myTransform;
            bulletTransform.localRotation = projectileAngle;
            bulletTransform.position = myTransform.position;
            // 99999 marks "no target yet". Any real pick has to be closer than this.
            lastMag = 99999;
            var enumerator = UnityRuntimeServices.GetEnumerator(onscreenTargetList);
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                if (!(current is Transform))
                {
                    current = RuntimeServices.Coerce(current, typeof(Transform));
                }
                Transform targetTransform = (Transform)current;
                target = targetTransform.position;
                UnityRuntimeServices.Update(enumerator, targetTransform);
                bulletTarget = bulletTransform.position;
                // Both points are flattened to the XZ plane, so height does not affect the cone or
                // the distance.
                target.y = 0;
                bulletTarget.y = 0;
                tarDir = target - bulletTarget;
                targetAngle = Vector3.Angle(tarDir, bulletTransform.forward);
                mag = tarDir.magnitude;
                // The allowed cone narrows from 45° up close to 15° at 300 units. With
                // autolockRange at 150, the widest reachable limit there is Lerp(45, 15, 0.5) =
                // 30°.
                lerp = Mathf.Lerp(45, 15, mag / 300);
                // The nearest target inside both the cone and the range wins.
                if (!(targetAngle >= lerp) && !(mag >= lastMag) && !(mag >= autolockRange))
                {
                    lastMag = mag;
                    finalTarget = targetTransform.position;
                    UnityRuntimeServices.Update(enumerator, targetTransform);
                }
            }
            if (lastMag != 99999)
            {
                // LookAt uses the unflattened target position, so the bullet can pitch toward it.
                bulletTransform.LookAt(finalTarget);
            }
            bullet.FireBulletAtEnemy(weaponStrength);
        }
    }

    public virtual void RegisterHit(int hitPoints)
    {
        // While the shield is active, hits cause no damage, shake or sound.
        if (!shieldActive)
        {
            globalManager.StartCoroutine_Auto(globalManager.PlayerHit(hitPoints));
            mainCamera.CameraShake();
            damageAudio.Play();
        }
    }

    public virtual IEnumerator BlowUp()
    {
        // Setting dead stops movement, firing and LateUpdate, and disablePause also cancels any
        // pause that is still waiting.
        dead = true;
        disablePause = true;
        explosionManager.CreateFragExplosion(1.2f, myTransform.position, myTransform.rotation, true);
        // Turning off the collider and physics keeps the wreck from being hit or moved again.
        myTransform.collider.enabled = false;
        myRigidbody.isKinematic = true;
        shadowRenderer.enabled = false;
        var enumerator = UnityRuntimeServices.GetEnumerator(onscreenTargetList);
        while (enumerator.MoveNext())
        {
            object current = enumerator.Current;
            if (!(current is Transform))
            {
                current = RuntimeServices.Coerce(current, typeof(Transform));
            }
            Transform child = (Transform)current;
            // Every on-screen target is told about the player's death.
            child.SendMessage("PlayerIsDead");
            UnityRuntimeServices.Update(enumerator, child);
        }
        // After 0.2 s the engine trails are turned off, and the engines are moved 1000 units up in
        // world space.
        yield return new WaitForSeconds(0.2f);
        ((TrailRenderer)leftEngine.GetComponentInChildren(typeof(TrailRenderer))).enabled = false;
        ((TrailRenderer)rightEngine.GetComponentInChildren(typeof(TrailRenderer))).enabled = false;
        leftEngine.Translate(new Vector3(0, 1000, 0), Space.World);
        rightEngine.Translate(new Vector3(0, 1000, 0), Space.World);
        renderer.enabled = false;
    }

    public virtual void TractorLock()
    {
        tractorLock++;
    }

    public virtual void TractorRelease()
    {
        tractorLock--;
    }

    public virtual void ActivateShield()
    {
        // Restarting the timer makes the shield last the full timeout from the latest pickup.
        StopCoroutine("DeactivateShield");
        if (shieldActive)
        {
            // Stopping the running animation lets it replay from the start.
            shieldCube.animation.Stop();
        }
        shieldCube.gameObject.active = true;
        shieldCube.animation.Play("anim_PlayerShield");
        shieldCube.audio.Play();
        StartCoroutine("DeactivateShield");
        shieldActive = true;
    }

    public virtual IEnumerator DeactivateShield()
    {
        yield return new WaitForSeconds(shieldTimeoutValue);
        shieldActive = false;
        shieldCube.gameObject.active = false;
    }

    public virtual void IncreaseWeaponPower()
    {
        // Each pickup raises the level by one, up to 3, and restarts the decay timer.
        StopCoroutine("DecreaseWeaponPower");
        if (weaponStrength < maxWeaponStrengh)
        {
            weaponStrength++;
        }
        StartCoroutine("DecreaseWeaponPower");
    }

    public virtual IEnumerator DecreaseWeaponPower()
    {
        yield return new WaitForSeconds(weaponPowerTimeout);
        // The decay chains itself. From 3, the level drops to 2 after 20 s and to 1 after 40 s,
        // then the chain stops.
        if (weaponStrength > 1)
        {
            weaponStrength--;
            StartCoroutine("DecreaseWeaponPower");
        }
    }

    public virtual void SetProximitySize(int size)
    {
        // The sphere's radius is set in the collider's local units.
        SphereCollider sphereCollider = (SphereCollider)GameObject.Find("playerTrackingSphere").transform.collider;
        sphereCollider.radius = size;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "ScoreZone")
        {
            globalManager.SetScoreEnabled(true);
            // Unity's bool conversion is false when levelManager is unassigned or destroyed.
            if ((bool)levelManager)
            {
                levelManager.SendMessage("InScoreZone");
            }
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        if (other.tag == "ScoreZone")
        {
            globalManager.SetScoreEnabled(false);
            if ((bool)levelManager)
            {
                levelManager.SendMessage("OutScoreZone");
            }
        }
    }

    public virtual bool IsMoving()
    {
        return (moveForceZ != 0 || moveForceX != 0) ? true : false;
    }

    /// <summary>
    /// A timer that is already running still checks this flag again after its wait.
    /// </summary>
    public virtual void DisablePause(bool b)
    {
        disablePause = b;
    }

    public virtual void Main()
    {
    }
}
