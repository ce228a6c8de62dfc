/*
 * Plays a pooled explosion made of child flare objects, plus, in ultra mode, eight fragments and a
 * shockwave, all parked offscreen between uses. DoStaticInit fills static settings and start
 * offsets that every instance shares. It must run before Start, because Start sizes its arrays
 * from those statics, spawns and hides the children, randomizes this instance's movement vectors
 * and disables itself. CreateExplosion or CreateSilentExplosion places the children, turns Update
 * on and starts a three-second SelfExpire timer. Update shrinks and moves the flares each frame
 * and calls ObjectExpired once they are small enough; that hides everything and disables the
 * component again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class explosionFromPool : MonoBehaviour
{	
	public Transform flarePrefab;
	public Transform fragmentPrefab;
	public Transform shockwavePrefab;
	private float selfExpireTime = 0;
	
	private Transform[] flares;
	private Transform[] fragment;
	private Transform[] trans;
	private Renderer[] rend;
	/// <summary>
	/// Shared by every instance and filled only in DoStaticInit: per-index offsets from the
	/// explosion centre, multiplied by explodeSize when a blast is placed.
	/// </summary>
	static Vector3[] startVec;
	/// <summary>
	/// Per instance and randomized once in Start, so each pooled object keeps its own spread
	/// pattern every time it is reused.
	/// </summary>
	private Vector3[] movementVec;
	private Vector3 origFlareScale;
	private Vector3 origFragScale;
	private Vector3 shockwaveOrigScale;
	// Rubbish I know...
	private float movementAdjustment = 0.8f;
	/// <summary>
	/// Shrink speed in scale units per second; a new blast resets it to 10 and Update raises it by
	/// 30 each second, so the flares shrink faster as they age.
	/// </summary>
	private float sizeDecay;
	/// <summary>
	/// Movement multiplier; a new blast resets it to 1.2 and Update lowers it by 0.75 each second,
	/// so it reaches zero after 1.6 s and the pieces then drift back along their vectors.
	/// </summary>
	private float moveDecay;
	private byte totalElements;
	/// <summary>
	/// Exclusive end of the flare range Update animates: 16 for blasts of size 0.5 or more, 12
	/// below that.
	/// </summary>
	private byte endFlare = 16;
	private Transform shockwave;
	private bool useShockwave;
	private bool useFrags;
	/// <summary>
	/// Shockwave x scale at which Update stops growing it and hides it: explodeSize times 150.
	/// </summary>
	private float shockwaveLimit;
	
	/// <summary>
	/// Position that hidden pieces and the idle explosion are moved to.
	/// </summary>
	static Vector3 offscreenVec = new Vector3( -9970f, -9970f, -9970f );
	/// <summary>
	/// Index layout shared by all arrays: flares live at 8 to 15 (8 to 11 for small blasts) and
	/// fragments at 16 to 23; slots 0 to 7 hold no spawned objects.
	/// </summary>
	static int flareExtraStart = 8;
	static int flareExtraMid = 12;
	static int flareExtraEnd = 16;
	static int FRAG_START = 16;
	static int FRAG_END = 24;
	
	public Transform myTransform;
	private  AudioSource myAudio;
	
	static bool haveDoneInit = false;
	/// <summary>
	/// Filled by DoStaticInit and shared by every instance; Start reads numFlares and numFrags to
	/// size its arrays.
	/// </summary>
	static byte numFrags;
	static byte numFlares;
	static byte startFlare;
	static bool useDetails;
	static bool useUltra;
	static bool useDynamicLights;
	
	public void DoStaticInit()
	{
		haveDoneInit = true;
		// Each setting is looked up separately; if the globalSettings object or its component is
		// missing, the resulting exception is caught and that option falls back to true.
		try {
			useDetails = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseExtraDetails();
		}
		catch ( System.Exception )
			{
				useDetails = true;
			}
		try {
			useDynamicLights = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseDynamicLights();
		}
		catch ( System.Exception )
			{
				useDynamicLights = true;
			}
		try {
			useUltra = ((globalSettings)GameObject.Find("globalSettings").GetComponent(typeof(globalSettings))).UseUltraMode();
		}
		catch ( System.Exception )
			{
				useUltra = true;
			}
		
		startFlare = (byte)flareExtraStart;
		
		
		// numFlares is an end index, not a count: 16 means flares 8..15 exist. Without details
		// their start and movement vectors stay zero, so the flares shrink in place.
		if (useUltra)
		{
			numFlares = (byte)flareExtraEnd;
			// Only the fragment count differs between modes: 8 extra slots in ultra (arrays of
			// 24), none otherwise (arrays of 16).
			numFrags = 8;
		}
		else if (useDetails)
		{
			numFlares = (byte)flareExtraEnd;
			numFrags = 0;
		}
		else
		{
			numFlares = (byte)flareExtraEnd;
			numFrags = 0;
		}
		
	
		// Always sized for all 24 slots; entries that the current settings leave unset stay at
		// zero, so those pieces start at the blast centre.
		startVec = new Vector3[FRAG_END];
		// Center
		startVec[0] = new Vector3( -2.75f, 3.45f, -2.75f );
		startVec[1] = new Vector3( 2.75f, 3.45f, -2.75f );
		startVec[2] = new Vector3( -2.75f, 3.45f, 2.75f );
		startVec[3] = new Vector3( 2.75f, 3.45f, 2.75f );
		startVec[4] = new Vector3( -2.75f, -3.25f, -2.75f );
		startVec[5] = new Vector3( 2.75f, -3.25f, -2.75f );
		startVec[6] = new Vector3( -2.75f, -3.25f, 2.75f );
		startVec[7] = new Vector3( 2.75f, -3.25f, 2.75f );
		
		if (useDetails) {

			startVec[8] = new Vector3( -3.45f, 0.25f, -3.45f );
			startVec[9] = new Vector3( 3.45f, 0.25f, -3.45f );
			startVec[10] = new Vector3( -3.45f, 0.25f, 3.45f );
			startVec[11] = new Vector3( 3.45f, 0.25f, 3.45f );
			startVec[12] = new Vector3( -3.45f, 0.25f, -3.45f );
			startVec[13] = new Vector3( 3.45f, 0.25f, -3.45f );
			startVec[14] = new Vector3( -3.45f, 0.25f, 3.45f );
			startVec[15] = new Vector3( 3.45f, 0.25f, 3.45f );
			
		}
		// Fragment offsets need both options; ultra without details leaves them at zero, so
		// fragments begin at the centre.
		if (useUltra && useDetails) {

			startVec[16] = new Vector3( -2.45f, -2.45f, -2.45f );
			startVec[17] = new Vector3( 2.45f, -2.45f, -2.45f );
			startVec[18] = new Vector3( -2.45f, -2.45f, 2.45f );
			startVec[19] = new Vector3( 2.45f, -2.45f, 2.45f );
			startVec[20] = new Vector3( -2.45f, 2.45f, -2.45f );
			startVec[21] = new Vector3( 2.45f, 2.45f, -2.45f );
			startVec[22] = new Vector3( -2.45f, 2.45f, 2.45f );
			startVec[23] = new Vector3( 2.45f, 2.45f, 2.45f );
		}
		
	}
	
	public void Start()
	{
		
		// Cached because the pool manager and later calls move the explosion through myTransform.
		myTransform = transform;
		myAudio = audio;
		
		// Translate moves relative to the current position and rotation, so the object is parked
		// offset by offscreenVec from where it was spawned.
		myTransform.Translate(offscreenVec);
		light.enabled = false;
		
		// All four arrays follow the index layout above; slots below startFlare stay null.
		flares = new Transform[numFlares + numFrags];
		trans = new Transform[numFlares + numFrags];
		rend = new Renderer[numFlares + numFrags];
		movementVec = new Vector3[numFlares + numFrags];
		totalElements = (byte)(numFlares + numFrags);
		
		byte i;
		// Flares are children of this object, so moving the root offscreen moves them too; their
		// renderers stay off until a blast enables them.
		for (i = startFlare; i < numFlares; i++)
		{
			
			flares[i]= (Transform)Instantiate(flarePrefab, myTransform.position, myTransform.rotation);
			flares[i].parent = myTransform;
			trans[i] = flares[i].transform;
			trans[i].parent = myTransform;
			rend[i] = trans[i].renderer;
			// Deactivate the renderer component.
			rend[i].enabled = false;
		}
		
		if (useUltra) {
			// Fragments use their own prefab but share the flares' arrays at indices 16 to 23.
			for (i = (byte)FRAG_START; i < FRAG_END; i++)
			{
				flares[i]= (Transform)Instantiate(fragmentPrefab, myTransform.position, myTransform.rotation);
				flares[i].parent = myTransform;
				trans[i] = flares[i].transform;
				trans[i].parent = myTransform;
				rend[i] = trans[i].renderer;
				// Deactivate the renderer component.
				rend[i].enabled = false;
			}
		}
		if (useUltra) {
			shockwave= (Transform)Instantiate(shockwavePrefab, myTransform.position, myTransform.rotation);
			shockwave.parent = myTransform;
			shockwave.renderer.enabled = false;
		}
		
		
		// Base scales are read from the first spawned pieces so that blasts can multiply them by
		// explodeSize; outside ultra the fragment and shockwave bases stay zero.
		origFlareScale = flares[startFlare].localScale;
		if (useUltra) origFragScale = flares[FRAG_START].localScale;
		if (useUltra) shockwaveOrigScale = shockwave.localScale;
		
		movementVec[0] = new Vector3( -3.45f, 3.25f, -3.45f );
		movementVec[1] = new Vector3( 3.45f, 3.25f, -3.45f );
		movementVec[2] = new Vector3( -3.45f, 3.25f, 3.45f );
		movementVec[3] = new Vector3( 3.45f, 3.25f, 3.45f );
		movementVec[4] = new Vector3( -3.45f, -2.25f, -3.45f );
		movementVec[5] = new Vector3( 3.45f, -2.25f, -3.45f );
		movementVec[6] = new Vector3( -3.45f, -2.25f, 3.45f );
		movementVec[7] = new Vector3( 3.45f, -2.25f, 3.45f );
		
		
		// Each axis is jittered: x and z within 70 to 130 percent, y within 80 to 120 percent,
		// then doubled; for entry 0, x ends between -4.83 and -8.97.
		for (i = 0; i < flareExtraStart; i++)
		{
			movementVec[i] = new Vector3( Random.Range(movementVec[i].x*0.7f, movementVec[i].x*1.3f), 
				Random.Range(movementVec[i].y*0.8f, movementVec[i].y*1.2f), 
				Random.Range(movementVec[i].z*0.7f, movementVec[i].z*1.3f));
			movementVec[i] = movementVec[i] * 2;
		}
		
		
		if (useDetails) {
			movementVec[8] = new Vector3( 0f, 1.25f, -3.45f );
			movementVec[9] = new Vector3( 0f, 1.25f, -0.45f );
			movementVec[10] = new Vector3( -3.45f, 1.25f, 0f );
			movementVec[11] = new Vector3( 3.45f, 1.25f, 0f );
			movementVec[12] = new Vector3( -3.45f, 0.25f, -3.45f );
			movementVec[13] = new Vector3( 3.45f, 0.25f, -3.45f );
			movementVec[14] = new Vector3( -3.45f, 0.25f, 3.45f );
			movementVec[15] = new Vector3( 3.45f, 0.25f, 3.45f );
			
		
			for (i = (byte)flareExtraStart; i < flareExtraEnd; i++)
			{
				// Worked example for entry 8, base (0, 1.25, -3.45): x stays 0, y becomes 0.875 to
				// 1.5625 and z -2.415 to -4.485, then all are scaled by 6.5, so y ends between
				// about 5.7 and 10.2.
				movementVec[i] = new Vector3( Random.Range(movementVec[i].x*0.7f, movementVec[i].x*1.3f), 
					Random.Range(movementVec[i].y*0.8f, movementVec[i].y*1.2f), 
					Random.Range(movementVec[i].z*0.7f, movementVec[i].z*1.3f));
				movementVec[i] = movementVec[i] * 6.5f;
			}
		
			// The Length check keeps this loop inside the 16-slot arrays used outside ultra mode;
			// in ultra mode the block below assigns slots 16 to 23 afterwards.
			for (i = (byte)FRAG_START; i < FRAG_END && i < movementVec.Length; i++)
			{
				movementVec[i] = new Vector3( Random.Range(movementVec[i].x*0.5f, movementVec[i].x*1.5f), 
					Random.Range(movementVec[i].y*0.2f, movementVec[i].y*1.2f), 
					Random.Range(movementVec[i].z*0.5f, movementVec[i].z*1.5f));
				movementVec[i] = movementVec[i] * 8;
			}
		}
		
		if (useUltra && useDetails) {
			movementVec[16] = new Vector3( 0f, 1.25f, -3.45f );
			movementVec[17] = new Vector3( 0f, 1.25f, -0.45f );
			movementVec[18] = new Vector3( -3.45f, 1.25f, 0f );
			movementVec[19] = new Vector3( 3.45f, 1.25f, 0f );
			movementVec[20] = new Vector3( -3.45f, 0.25f, -3.45f );
			movementVec[21] = new Vector3( 3.45f, 0.25f, -3.45f );
			movementVec[22] = new Vector3( -3.45f, 0.25f, 3.45f );
			movementVec[23] = new Vector3( 3.45f, 0.25f, 3.45f );
		
			for (i = (byte)FRAG_START; i < FRAG_END; i++)
			{
				// Fragments get a wider jitter: x and z within 50 to 150 percent, y within 20 to
				// 120 percent, then times 6.5.
				movementVec[i] = new Vector3( Random.Range(movementVec[i].x*0.5f, movementVec[i].x*1.5f), 
					Random.Range(movementVec[i].y*0.2f, movementVec[i].y*1.2f), 
					Random.Range(movementVec[i].z*0.5f, movementVec[i].z*1.5f));
				movementVec[i] = movementVec[i] * 6.5f;
			}
		}
		
		// Stays disabled so Update does nothing until a blast is created.
		enabled = false;
		
	}
	
	public void Update ()
	{
		var deltaTime = Time.deltaTime;
		
		// Stop any strange behaviour after loading screens and such...
		if ( deltaTime > 0.5f) deltaTime = 0f;
		
		// Per-frame shrink is sizeDecay times deltaTime; at 60 fps the first frame removes about
		// 10 × 0.0167 ≈ 0.17 from each axis, and because sizeDecay grows by 30 per second, a flare
		// starting at x = 5 drops to 0.2 after roughly 0.32 s.
		var sizeDeltaAdjustment = sizeDecay*deltaTime;
		var movementDeltaAdjustment = moveDecay*deltaTime;
		// Fragments move twice as fast as flares.
		var fragMovementDeltaAdjustMent = moveDecay*deltaTime*2;
		// All active flares share one scale, so the first flare's scale is the source for every
		// one of them.
		var tempScale = trans[startFlare].localScale - new Vector3( sizeDeltaAdjustment, sizeDeltaAdjustment, sizeDeltaAdjustment);
		byte i;
		
		if (useShockwave)
		{
			// The shockwave grows 20 times as fast as the flares shrink; once its x scale passes
			// the limit it is hidden and stops growing.
			var tempShockScale = shockwave.localScale + new Vector3(sizeDeltaAdjustment, sizeDeltaAdjustment, sizeDeltaAdjustment) * 20;
			shockwave.localScale = tempShockScale;
			if (shockwave.localScale.x >= shockwaveLimit) {
				useShockwave = false;
				shockwave.renderer.enabled = false;
			}
		}
		
		// The decays change after this frame's amounts are computed, so the new values take effect
		// next frame.
		sizeDecay += deltaTime * 30;
		moveDecay -= deltaTime * 0.75f;
		
		// The first flare's scale decides expiry for the whole blast, including fragments and
		// shockwave.
		if (trans[startFlare].localScale.x > 0.2f) {
			for (i = startFlare; i < endFlare; i++) 
			{
				trans[i].localScale = tempScale;
				trans[i].Translate(movementVec[i] * movementDeltaAdjustment);
			}
			
		} else {
			ObjectExpired();
			return;
		}
			
		if (useFrags) {
			var fragscale = trans[FRAG_START].localScale - new Vector3( sizeDeltaAdjustment, sizeDeltaAdjustment, sizeDeltaAdjustment);
			
			// Fragments stop shrinking and moving at x 0.1 but stay visible until ObjectExpired
			// hides them.
			if (trans[FRAG_START].localScale.x > 0.1f) {
				for (i = (byte)FRAG_START; i < FRAG_END; i++) 
				{
					trans[i].localScale = fragscale;
					trans[i].Translate(movementVec[i] * fragMovementDeltaAdjustMent);
				}
			}
		}
}
	
	public void ObjectExpired()
	{
		
		// Moving the root first carries every child with it; each piece is then also moved and
		// hidden one by one.
		myTransform.position = offscreenVec;
		byte i;
		// totalElements starts at the array length (16, or 24 in ultra mode); a large silent blast
		// sets 16, an ultra large one 24.
		for (i= startFlare; i < totalElements; i++)
		{
			trans[i].position = offscreenVec;
			rend[i].enabled = false;
		}
		// Only a shockwave that was still growing is moved and reset here; one that reached its
		// limit was already hidden by Update.
		if (useShockwave) {
			shockwave.position = offscreenVec;
			shockwave.localScale = new Vector3(10,10,10);
		}
		enabled = false;
	}

	public void CreateExplosion(float explodeSize, bool useFragments)
		{
			var flareScale = origFlareScale * explodeSize;
			var fragScale = origFragScale * explodeSize;
			Vector3 shockScale = Vector3.zero;
			if (useUltra) shockScale = shockwaveOrigScale * explodeSize;
			
			// Resets the flare start index to 8 before any pieces are placed.
			startFlare = 8;			
			
			
			// Blasts of size 0.5 or more use all eight flares, and in ultra mode also fragments
			// and the shockwave; smaller ones use only flares 8 to 11. For example, size 0.8 in
			// ultra gives a shockwave limit of 120.
			if (explodeSize >= 0.5f) {
					endFlare = 16;
					if (useUltra) {
						useShockwave = true;
						useFrags = true;
						shockwaveLimit = explodeSize*150f;
						totalElements = (byte)FRAG_END;
					} else {
					useShockwave = false;
					useFrags = false;
					}
				}
				else {
					useShockwave = false;
					useFrags = false;
					endFlare = 12;
				}
			
			byte i;
			for (i = startFlare; i < endFlare; i++)
			{
				
				// Each flare starts at 1.2 times its base scale, at the blast centre, then offset
				// by its start vector; identity rotation makes that offset and later Update moves
				// follow world axes.
				trans[i].localScale = flareScale * 1.2f;
				trans[i].position = myTransform.position;
				trans[i].Translate(startVec[i] * explodeSize);
				trans[i].rotation = Quaternion.identity;
				rend[i].enabled = true;
				
			
			}
			
			if (useFrags) {
				for (i = (byte)FRAG_START; i < FRAG_END; i++)
				{
					trans[i].localScale = fragScale *9;
					trans[i].position = myTransform.position;
					trans[i].Translate(startVec[i] * explodeSize);
					// Fragments take the explosion's rotation, so their offsets and movement
					// follow its orientation.
					trans[i].rotation = myTransform.rotation;
					rend[i].enabled = true;
				}
			}
			
			
			if (useShockwave) {
				shockwave.localScale = shockScale;
				shockwave.position = myTransform.position;
				shockwave.renderer.enabled = true;
				shockwave.localRotation = Quaternion.identity;
				// The y tilt uses the integer overload of Random.Range, so it is a whole number
				// from -20 to 19, while the x tilt is any float in range.
				shockwave.Rotate(new Vector3(Random.Range(-20f,20f), Random.Range(-20,20), 0));
			}
			
			// These are the same starting decays as in the silent variant, so both shrink at the
			// same rate.
			sizeDecay = 10;
			moveDecay = 1.2f;	
			
			enabled = true;
			
			// Stops the timer of an earlier use, so it cannot end the new explosion early.
			StopCoroutine("SelfExpire");
			StartCoroutine("SelfExpire");
			// Lerp clamps its factor, so size 0.5 plays at volume 0.3 and any size from 1 upward
			// at 0.6.
			myAudio.volume = Mathf.Lerp(0f, 0.6f, explodeSize);
			myAudio.Play();
			
		}
		
	public void CreateSilentExplosion(float explodeSize) {
		try
		{
			// Places only flares, with no sound, shockwave or fragments, and keeps whatever
			// startFlare already holds; any exception is swallowed, leaving the blast as far as it
			// got.
			var flareScale = origFlareScale * explodeSize;
			
			
			if (explodeSize >= 0.5f) {
					endFlare = 16;
					// Below size 0.5 totalElements keeps its previous value, so ObjectExpired may
					// hide more slots than this blast used.
					totalElements = 16;
				}
				else {
					endFlare = 12;
				}
			useShockwave = false;
			useFrags = false;
			
			for (byte i = startFlare; i < endFlare; i++)
			{
				
				trans[i].localScale = flareScale * 1.2f;
				trans[i].position = myTransform.position;
				trans[i].Translate(startVec[i] * explodeSize);
				trans[i].rotation = Quaternion.identity;
				rend[i].enabled = true;
			
			}
			
			sizeDecay = 10;
			moveDecay = 1.2f;		
			enabled = true;
			StopCoroutine("SelfExpire");
			StartCoroutine("SelfExpire");
		}
		catch ( System.Exception )
		{
			
		}	
	}
	
	/// <summary>
	/// Ends the blast after three seconds even if the flares have not shrunk below the expiry size;
	/// each new blast restarts this timer.
	/// </summary>
	public IEnumerator SelfExpire() {
		yield return new WaitForSeconds (3);
		ObjectExpired();
	}
	
	public void OnDestroy() {
		for (var i=0; i < numFrags; i++)
		{
			Destroy(flares[i]);
			trans[i] = null;
		}
	}
}
