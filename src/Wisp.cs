/*
 * Animates a floating sprite built from three swappable parts: a flare, a trail and a wing. Each
 * part is spawned from ObjectRegistry and tinted from the colors palette, using indices stored in
 * the current profile. A parent wispTransform glides toward the current target every frame, while
 * this object wobbles inside it on Perlin noise and turns to face its motion or the camera. A
 * state machine built in Awake picks the motion settings and target for the menu, game or
 * customize state when SetState posts a signal. Part indices must be set before color indices,
 * because the color setters search the spawned part objects; UpdateSprite uses that order.
 */
using UnityEngine;

public class Wisp : MonoBehaviour {
	/// <summary>
	/// Set only by the first enabled wisp that is not inert.
	/// </summary>
	public static Wisp instance { get; private set;}
	/// <summary>
	/// Shared by the three color index setters, which wrap their index by its length.
	/// </summary>
	public Color[] colors;

	public Transform target;
	public Transform defaultTarget;
	[SerializeField]
	private Transform _customizeTarget;
	public Transform customizeTarget {
		get {
			return _customizeTarget;
		}
		set {
			_customizeTarget = value;
			Debug.Log("!!!!");
		}
	}
	public Transform tileTarget;
	public Transform wispTransform;

	/// <summary>
	/// Noise coordinate that Update advances by speed each second; it drives the local wobble.
	/// </summary>
	protected float phase;

	protected GameObject flare;
	protected GameObject trail;
	protected GameObject wing;

	public float xDivergance = 5.0f; 
	public float yDivergance = 5.0f; 
	public float zDivergance = 5.0f;

	public bool autoDivergence = true;

	public float speed = 5.0f;
	public Color wingColor = Color.white; 
	public Color trailColor = Color.white; 
	public Color flareColor = Color.white;
    
	/// <summary>
	/// motionSpeed, in units per second toward target, is copied from gameSpeed or menuSpeed on
	/// state entry. Customize uses five times gameSpeed, which is 20 with the default 4.
	/// </summary>
	public float gameSpeed = 4f;
	public float menuSpeed = 5f;
	private float motionSpeed = 5.0f;

	/// <summary>
	/// Stays -1 until the first assignment, so reading a getter before UpdateSprite returns -1.
	/// </summary>
	protected int wingColorIndex = -1;
	protected int flareColorIndex = -1;
	protected int trailColorIndex = -1;

	public int WingColorIndex {
		get {
			return wingColorIndex;
		}
		// Wraps the index by palette size, so 6 with four colors gives 2. It then re-layers the
		// children and tweens the tint of every renderer tagged ColourMod in the current wing. The
		// wing must already exist, so WingIndex has to be set first.
		set {
			int mod = colors.Length;
			wingColorIndex = value % mod;
			wingColor = colors[wingColorIndex];
			UpdateRenderers();
			
			Renderer[] rendis = wing.GetComponentsInChildren<Renderer>(true); //of type Renderer
			foreach(Renderer r in rendis){
				if (r.CompareTag("ColourMod")){
					SetColor(r, wingColor);
				}
			}
		}
	}
	public int FlareColorIndex {
		get {
			return flareColorIndex;
		}
		set {
			int mod = colors.Length;
			flareColorIndex = value % mod;
			flareColor = colors[flareColorIndex];
			UpdateRenderers();

			Renderer[] rendis = flare.GetComponentsInChildren<Renderer>(true); //of type Renderer
			foreach(Renderer r in rendis){
				if (r.CompareTag("ColourMod")){
					SetColor(r, flareColor);
				}
			}
			// Flare parts also carry bbFlare components, which hold their own color and are
			// tweened apart from the renderer tints.
			bbFlare[] flares = flare.GetComponentsInChildren<bbFlare>(true);
			foreach(bbFlare f in flares){
				if (f.CompareTag("ColourMod")){
					SetColor(f, flareColor);
				}
			}
            
			// The Light on this object follows the flare color.
			GetComponent<Light>().color = flareColor;
		}
	}
	public int TrailColorIndex {
		get {
			return trailColorIndex;
		}
		set {
			int mod = colors.Length;
			trailColorIndex = value % mod;
			trailColor = colors[trailColorIndex];
			UpdateRenderers();

			Renderer[] rendis = trail.GetComponentsInChildren<Renderer>(true); //of type Renderer
			foreach(Renderer r in rendis){
				if (r.CompareTag("ColourMod")){
					SetColor(r, trailColor);
				}
			}
		}
	}

	/// <summary>
	/// Stay -1 until the first assignment; the setters also respawn whenever the part object is
	/// null.
	/// </summary>
	protected int flareIndex = -1;
	protected int trailIndex = -1;
	protected int wingIndex = -1;
	public int FlareIndex{
		get {
			return flareIndex;
		}
		// Wraps by the registered variant count, so value 4 with 3 variants gives 1. A new flare
		// is spawned only when the wrapped index changed or no flare exists; otherwise only the
		// layers are refreshed. The old flare shrinks and is recycled while the new one grows in.
		set {
			int count = ObjectRegistry.GetVariantCount("WispFlare");
			int prev = flareIndex;
			flareIndex = value % count;
            
			if (flareIndex != prev || flare == null){
				ClearPart(flare);
				flare = ObjectRegistry.Spawn("WispFlare", flareIndex);
				flare.transform.parent = transform;
				EmissionEnabled = false; //stop emitting particles for a couple frames (particles have issues with routines)
				flare.transform.position = transform.position;
				flare.transform.localScale = Vector3.one;
				SelneVio.NextThink(1, ()=>{
					EmissionEnabled = true;
				}); //turn it back on
                
				ShowPart(flare);
			}
			
            UpdateRenderers(); //the new flare didn't have these layers, realign it
		}
	}
	public int TrailIndex{
		get {
			return trailIndex;
		}
		set {
			int count = ObjectRegistry.GetVariantCount("WispTrail");
			int prev = trailIndex;
			trailIndex = value % count;
            
			if (trailIndex != prev || trail == null){
				ClearPart(trail);
				EmissionEnabled = false;

				// Detached at once, so the outgoing trail stays where it is in world space instead
				// of following the wisp while it shrinks.
				if(trail != null)
					trail.transform.parent = null;

				trail = ObjectRegistry.Spawn("WispTrail", trailIndex);
				trail.transform.parent = transform;
				EmissionEnabled = false; //stop emitting particles for a couple frames (particles have issues with routines)
				trail.transform.position = transform.position;
				trail.transform.localScale = Vector3.one;
				SelneVio.NextThink(1, ()=>{
					EmissionEnabled = true;
				}); //turn it back on
				
				ShowPart(trail);
			}
			
            UpdateRenderers(); //the new trail didn't have these layers, realign it
		}
	}
	public int WingIndex{
		get {
			return wingIndex;
		}
		set {
			int count = ObjectRegistry.GetVariantCount("WispWing");
			int prev = wingIndex;
			wingIndex = value % count;
            
			if (wingIndex != prev || wing == null){
				ClearPart(wing);
				wing= ObjectRegistry.Spawn("WispWing", wingIndex);
				wing.transform.parent = transform;
				// Unlike the flare and trail, the wing is placed by local position and leaves
				// emission untouched.
				wing.transform.localPosition = Vector3.zero;
				wing.transform.localScale = Vector3.one;
				ShowPart(wing);
			}
			
			UpdateRenderers(); //the new wing didn't have these layers, realign it
		}
	}

	/// <summary>
	/// Shrinks the part to zero over 0.15 s, then detaches it and returns it to ObjectFactory. Null
	/// is ignored, so the first spawn can pass an empty slot.
	/// </summary>
	static void ClearPart(GameObject gameObject){
		if (gameObject != null){
			SelneVio.ScaleTo(gameObject, Vector3.zero, 0.15f, SelneVio.Options.Single("clear").CallbackEnd((o)=>{
				gameObject.transform.parent = null;
				ObjectFactory.Recycle(gameObject);
			}));
		}
	}

	/// <summary>
	/// Resets the scale to one first, so ScaleFrom grows the part from zero back to one over 0.2 s
	/// after a 0.015 s delay.
	/// </summary>
	static void ShowPart(GameObject gameObject){
		if (gameObject != null){
			gameObject.transform.localScale = Vector3.one; //use the defaults
			SelneVio.ScaleFrom(gameObject, Vector3.zero, 0.2f, SelneVio.Options.Delay(0.015f).Single("set").TweenBackIn());
		}
	}

	/// <summary>
	/// Jumps the parent straight to target, skipping the per-frame MoveTowards; target must not be
	/// null.
	/// </summary>
	public void SnapToTarget(){
		wispTransform.position = target.position;
	}

	void OnEnable(){
		// Inert wisps never claim the static instance and, in Update, never follow their target.
		if (instance == null && !inert){
			instance = this;
		}
		// Paired with RemoveListeners in OnDisable, so only enabled wisps rebuild their parts when
		// a customize message arrives.
		Messenger.AddListener<MessageCustomizeSprite>(HandleCustomizeSprite);
	}

	void HandleCustomizeSprite(MessageCustomizeSprite message){
		UpdateSprite();
	}

  void OnDisable () {
    Messenger.RemoveListeners(this);
  }


	protected ZalmeLio.Hsm hsm;

	void Awake(){
		// Cached once; Update skips camera facing if there was no main camera at Awake.
		mainCamera = Camera.main;
		//setup hsm
		hsm = new ZalmeLio.Hsm("Wisp");
		var baseState = hsm.Root.CreateState("menu", EnterMenu, ExitMenu);
		var gameState = hsm.Root.CreateState("game", EnterGame, ExitGame);
		var customizeState = hsm.Root.CreateState("customize", EnterCustomize, ExitCustomize);
		// Each of the three states has a transition for every signal, including one back to
		// itself, so any state can be reached from any other.
		baseState.CreateTransition(WispSignals.customizeSignal, customizeState);
		baseState.CreateTransition(WispSignals.gameSignal, gameState);
		baseState.CreateTransition(WispSignals.menuSignal, baseState);
		gameState.CreateTransition(WispSignals.customizeSignal, customizeState);
		gameState.CreateTransition(WispSignals.gameSignal, gameState);
		gameState.CreateTransition(WispSignals.menuSignal, baseState);
		customizeState.CreateTransition(WispSignals.customizeSignal, customizeState);
		customizeState.CreateTransition(WispSignals.gameSignal, gameState);
		customizeState.CreateTransition(WispSignals.menuSignal, baseState);
		hsm.Start();
	}

	// Use this for initialization
	void Start () {
		phase = 1.0f;
		// Without an assigned wispTransform, a new empty parent is created under this object's old
		// parent and this object becomes its child. The parent then carries the travel, and this
		// object's localPosition carries only the wobble.
		if (wispTransform == null){
			GameObject wispTransformGO = new GameObject("WispTransform");
			wispTransform = wispTransformGO.transform;
			wispTransform.parent = transform.parent;
		}
		wispTransform.position = transform.position;
		transform.parent = wispTransform;
        
		UpdateSprite();
		// Seeds last so the first Update has no false motion direction.
		last = transform.position;
	}

	
	public void SetState(int signal){
		hsm.Post(signal);
	}


	public void ExitGame(){
	}

	/// <summary>
	/// Game, menu and customize set divergence only when autoDivergence is on, so hand-tuned values
	/// survive state changes when it is off.
	/// </summary>
	public void EnterGame(){
		if (autoDivergence){
			xDivergance = 0.5f;
			yDivergance = 0.5f;
			zDivergance = 0.5f;
		}
		motionSpeed = gameSpeed;
		speed = 0.5f;
		target = tileTarget;
	}


	public void ExitMenu(){
		
	}
	public void EnterMenu(){
		if (autoDivergence){
			xDivergance = 8.0f;
			yDivergance = 4.0f;
			zDivergance = 0.5f;
		}
		motionSpeed = menuSpeed;
		speed = 0.5f;
		target = defaultTarget;
	}

	/// <summary>
	/// Warp(null) sends the wisp back to defaultTarget with the warp effect. A following Enter
	/// method may set another target, but the landing point is fixed when Warp is called.
	/// </summary>
	public void ExitCustomize(){
		Warp(null);
	}

	public void EnterCustomize(){
		if (autoDivergence){
			xDivergance = 4.0f;
			yDivergance = 2.5f;
			zDivergance = 0.25f;
		}
		motionSpeed = gameSpeed * 5f;
		speed = 0.5f;
		Warp(customizeTarget);
	}
	public void UpdateSprite(){
		// Parts are set first and colors second, because the color setters search the spawned part
		// objects.
		TrailIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet("WispTrail" );
		FlareIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet("WispFlare" );
		WingIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet("WispWing" );

		TrailColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("WispTrail" );
		FlareColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("WispFlare" );
		WingColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("WispWing" );

		UpdateRenderers();
	}

	public void UpdateTrail(){
		// Demo mode forces variant 0. These per-part methods read the keys trail, flare and wing,
		// while UpdateSprite reads WispTrail, WispFlare and WispWing.
		TrailIndex = GameController.Demo ? 0 : ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet("trail" );

		TrailColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("trail" );

		UpdateRenderers();
	}
	public void UpdateFlare(){
		FlareIndex = GameController.Demo ? 0 : ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet("flare" );

		FlareColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("flare" );

		UpdateRenderers();
	}
	public void UpdateWing(){
		WingIndex = GameController.Demo ? 0 : ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet("wing" );

		WingColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("wing" );

		UpdateRenderers();
	}
	public void UpdateColor(){
		TrailColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("trail" );
		FlareColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("flare" );
		WingColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("wing" );

		UpdateRenderers();
	}
	
	// Update is called once per frame
	void Update () {
		// Each axis samples Perlin noise at its own offset, recentred by subtracting 0.5. With the
		// menu xDivergance of 8, the x offset stays roughly within plus or minus 4 units.
		transform.localPosition = new Vector3(
			(Mathf.PerlinNoise (phase + 20f, phase + 70f) - 0.5f) * xDivergance,
			(Mathf.PerlinNoise (phase + 40f, phase + 50f) - 0.5f) * yDivergance,
			(Mathf.PerlinNoise (phase + 60f, phase + 30f) - 0.5f) * zDivergance
		);

		if (!inert && target != null){
			// Travel moves the parent at a capped motionSpeed, for example 4 units per second in
			// game, so the wobble above stays relative to it.
			wispTransform.position = Vector3.MoveTowards (wispTransform.position, target.position, motionSpeed * Time.deltaTime);
		}
		// dir points from the new position back to the previous one, opposite to the motion. Its
		// vertical part is scaled by 0.2, so climbs and drops tilt the wisp only slightly.
		Vector3 dir = last - transform.position;
		dir.y*= 0.2f;
		Quaternion rot = transform.rotation;
		// With no movement the previous rotation is kept, since a zero look direction is
		// undefined; otherwise the turn is limited to 720 degrees per second.
		if (dir.magnitude > float.Epsilon){
			rot.SetLookRotation(dir, Vector3.up);
			rot = Quaternion.RotateTowards(transform.rotation, rot, 720f * Time.deltaTime);
		}

		// Positive faceCameraAmount looks toward the camera and negative looks away from it. Its
		// absolute value is the weight passed to RetroMath.Lerp against the motion rotation; 0
		// uses the motion rotation alone.
		if (mainCamera != null && faceCameraAmount != 0f){
			Quaternion cameraRotation = Quaternion.identity;
			if (faceCameraAmount < 0f){
				cameraRotation.SetLookRotation(transform.position - mainCamera.transform.position);
			} else {
				cameraRotation.SetLookRotation(mainCamera.transform.position - transform.position);
			}
			transform.rotation = RetroMath.Lerp(rot, cameraRotation, Mathf.Abs(faceCameraAmount));
		} else {
			transform.rotation = rot;
		}
		
		// With speed 0.5 the noise coordinate moves half a unit per second, which gives a slow
		// drift.
		phase += Time.deltaTime * speed;

		// While a target exists, the wisp copies that target's local scale every frame.
		if (useTargetScale && target != null){
			transform.localScale = target.localScale;
		}
		
		last = transform.position;
	}

	/// <summary>
	/// Tweens a flare's color from its current value to color over 0.15 s, and stops if the flare
	/// is destroyed mid-tween.
	/// </summary>
	void SetColor(bbFlare renderer, Color color){
		Color old = renderer.color;
		SelneVio.Juice(renderer, (t)=>{
			if (renderer != null)
				renderer.color = RetroMath.Lerp(old, color, t);
		}, 0.15f, SelneVio.Options.CancelOn(() => {
				return renderer == null;
			}).Single("color"));
	}



	/// <summary>
	/// Reads and writes the _TintColor shader property. Renderer.material gives this renderer its
	/// own material copy, so other objects sharing the asset keep their tint. A target color equal
	/// to the current one skips the tween.
	/// </summary>
	void SetColor(Renderer renderer, Color color){
		Color old = renderer.material.GetColor("_TintColor");
		if (old != color){
			SelneVio.Juice(renderer, (t)=>{
				if (renderer != null)
					renderer.material.SetColor("_TintColor",RetroMath.Lerp(old, color, t));
			}, 0.15f, SelneVio.Options.CancelOn(() => {
					return renderer == null;
				}).Single("color"));
		}
	}

	[Range(-1f, 1f)]
	public float faceCameraAmount;

	public bool inert = false;

	/// <summary>
	/// Copies this object's layer onto every child renderer and bbFlare, inactive ones included,
	/// and caches both arrays. Newly spawned parts arrive with their own layer, so each part setter
	/// calls this afterwards.
	/// </summary>
	void UpdateRenderers(){
		renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer r in renderers){
			r.gameObject.layer = gameObject.layer;	
		}

		flares = gameObject.GetComponentsInChildren<bbFlare>(true);
		foreach(bbFlare f in flares){
			f.gameObject.layer = gameObject.layer;	
		}
	}

	protected Renderer[] renderers;
	protected bbFlare[] flares;
	
	protected Vector3 lastPosition;
	Vector3 last;  //motion direction is inverted since dS is based on last position
	bool useTargetScale = true;

	protected Camera mainCamera;



	
	// Warp to a remote location on screen
	void Warp(Transform warpTarget){
		// Null warps to defaultTarget. The sequence is: emission off, WarpOut effect at the old
		// spot, shrink to zero over 0.1 s after a 0.1 s delay, move the parent, WarpIn effect,
		// regrow over 0.1 s after a 0.5 s delay, then emission back on one think later.
		Vector3 targetPosition;
		if (warpTarget == null) {
			target = defaultTarget;
			targetPosition = target.position;
		} else {
			target = warpTarget;
			targetPosition = warpTarget.position;
		}
		EmissionEnabled = false; //stop flare/emitter

		ObjectFactory.Prefetch("WarpOut").Position(wispTransform.position).Spawn();

		SelneVio.ScaleTo(gameObject, Vector3.zero, 0.1f, SelneVio.Options.Delay(0.1f).CallbackEnd((o) => {
				wispTransform.position = targetPosition;

				ObjectFactory.Prefetch("WarpIn").Position(wispTransform.position).Spawn();


				SelneVio.ScaleTo(gameObject, Vector3.one, 0.1f, SelneVio.Options.Delay(0.5f).CallbackEnd((obj) => {
						SelneVio.NextThink(1, () => {
							EmissionEnabled = true; //start flare/emitter again
						});
					}));
			}));
	}
	
	/// <summary>
	/// Write-only. It toggles emission on every child particle system, inactive ones included;
	/// particles already alive keep playing.
	/// </summary>
	bool EmissionEnabled {
		set {
			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
			foreach (ParticleSystem sys in particles){
				var emission = sys.emission;
				emission.enabled = value;
			}
		}
	}
}
