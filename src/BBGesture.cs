/*
 * Converts per-frame touches from UserInput.touches into gesture events for the camera this
 * component sits on. Update keeps one BBGestureTouch per finger id in gestures. A tracker is
 * created only on a Began phase, and only if every IGestureFilter on the object accepts the
 * position. Each tracker reads its touch's phase and distances and reports Down, Move, Hold, Drag,
 * Swipe, Tap and Up through OnGesture. OnGesture hands each event to the regions, then to the
 * global callbacks. Awake must run Initialize so the arc sets have their spans before any swipe is
 * mapped to a direction.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class BBGesture : MonoBehaviour {
	public delegate void BBGestureResponse(BBGestureType gestureType, BBGestureTouch gestureTouch);

	[System.Serializable]
	public class BBGestureRegion{
		public string name;
		public Rect region;
		BBGestureResponse onGesture;

		public void Execute(BBGestureType gestureType, BBGestureTouch gestureTouch){
			if( region.Contains(gestureTouch.viewportDownPosition) && onGesture != null )
				onGesture(gestureType, gestureTouch);
		}

		public void AddCallback(BBGestureResponse callback){
			if(onGesture != callback)
				onGesture += callback;
		}
		
		public void RemoveCallback(BBGestureResponse callback){
			onGesture -= callback;
		}
	}

	public List<BBGestureRegion> regions;
	public bool enforceUniqueRegionNames = false;

	/// <summary>
	/// Static, so all instances share it. Awake assigns defaultDPI, so Screen.dpi (or 72 when the
	/// screen reports none) is read only when defaultDPI is zero or negative, or before any Awake
	/// has run.
	/// </summary>
	static float _dpi = -1;
	public static float DPI{
		get{
			if( _dpi <= 0 ){
				_dpi = Screen.dpi;
				if( _dpi <= 0 ) 
					_dpi = 72;
			}

			return _dpi;
		}
	}

	[NamedToggle("Measurements in <b><color=white>Millimetres</color></b>", "Measurements in <b><color=white>Pixels</color></b>")]
	public bool distanceInMillimetres = true;


	/// <summary>
	/// 10 mm at 160 DPI gives 10*160/25.4, about 63 px.
	/// </summary>
	public static float CalcPixelDistanceFromMM( float mmDistance ){
		return (mmDistance * DPI) / 25.4f;
	}

	/// <summary>
	/// Converts raw pixels to the unit the inspector toggle selects. At 160 DPI, 100 px becomes
	/// 100/160*25.4, about 15.9 mm.
	/// </summary>
	public float CalcDistance(float pixelDistance){
		if( !distanceInMillimetres )
			return pixelDistance;
		return (pixelDistance / DPI)*25.4f;
	}

	public Vector3 CalcDistance(Vector3 pixelDistance){
		if( !distanceInMillimetres )
			return pixelDistance;
		return (pixelDistance / DPI)*25.4f;
	}

	/// <summary>
	/// Minimum swipe distance over maximum swipe time. With the defaults this is 100/0.15, about
	/// 667 per second.
	/// </summary>
	public float velocity{
		get{
			return minSwipeDistance/maxSwipeTime;
		}
	}

	/// <summary>
	/// Looked up once on first use and then cached; the RequireComponent attribute guarantees a
	/// Camera exists.
	/// </summary>
	Camera _camera;
	public Camera camera{
		get{
			if( _camera == null )
				_camera = GetComponent<Camera>();
			return _camera;
		}
	}

	/// <summary>
	/// Trackers keyed by fingerId; created in Awake, so callers must not use it before then.
	/// </summary>
	public Dictionary<int, BBGestureTouch> gestures;
	BBGestureResponse onGesture;
	
	[InspectorNote("Swipe")]
	public float maxSwipeTime = 0.15f;
	public float minSwipeDistance = 100f;
	public float swipeFromVelocity = 1000f;
	
	[System.Serializable]
	public class BBGestureArc{
		public string name;
		public float weight;
		public float center{get;protected set;}
		public float angle{get;protected set;}
		/// <summary>
		/// Start and end are wrapped into 0..360 while center is not, so an arc around 0 can have
		/// start greater than end.
		/// </summary>
		public float start{get{return Mathf.Repeat(center-angle*0.5f,360);}}
		public float end{get{return Mathf.Repeat(center+angle*0.5f, 360);}}
		
		/// <summary>
		/// Arcs sit edge to edge: each center is the previous center plus half of both angles. This
		/// depends on index-1 already being computed. Example: four weights of 1 and offset 0 give
		/// 90 degree arcs centred on 0, 90, 180 and 270, so the first spans 315..45.
		/// </summary>
		public void Calculate(float total, int index, BBGestureArcSet arcSet){
			angle = 360*weight/total;
			if( index > 0 ){
				center = arcSet.swipeArcs[index-1].center+(arcSet.swipeArcs[index-1].angle+angle)*0.5f;
			}else{
				center = arcSet.offset;
			}
		}
		
		/// <summary>
		/// When start &gt; end the arc crosses 0, so either side matches: with 315..45, both 350
		/// and 10 pass. Both bounds are inclusive, so an angle on a shared edge matches two arcs.
		/// </summary>
		public bool Test(float angle){
			float trueAngle = Mathf.Repeat( angle, 360 );
			if( start > end ){
				return trueAngle >= start || trueAngle <= end;
			}else{
				return trueAngle >= start && trueAngle <= end;
			}
		}
	}
	
	[System.Serializable]
	public class BBGestureArcSet{
		public string name;
		public float offset;
		public List<BBGestureArc> swipeArcs = new List<BBGestureArc>();
		
		/// <summary>
		/// The total weight must be known before any angle can be computed, hence two passes.
		/// </summary>
		public void Calculate(){
			float total = 0;
			for( int i = 0; i < swipeArcs.Count; ++i )
				total += swipeArcs[i].weight;
			for( int i = 0; i < swipeArcs.Count; ++i ){
				swipeArcs[i].Calculate(total, i, this);
			}
		}
	}
	
	[HideInInspector]
	[SerializeField]
	List<BBGestureArc> swipeArcs = new List<BBGestureArc>();
	public List<BBGestureArcSet> swipeArcSets = new List<BBGestureArcSet>();
	
	public float defaultDPI = 72.0f;
	
	
	[InspectorNote("Tap")]
	public float maxTapTime = 0.15f;
	public float maxTapDistance = 40f;
	
	[InspectorNote("Drag")]
	public float minDragDistance = 100f;
	[Label("Max. Drag Time (0 to disable)", "If the touch lasts longer than this, consider it a drag. (0 to disable)")]
	public float maxDragTime = 1.35f;
	public float minDragTime = 0.175f;
	
	/// <summary>
	/// Runs in edit mode too because of ExecuteInEditMode. The arc sets are only recalculated here,
	/// so weights changed later do not take effect until the next Awake.
	/// </summary>
	void Awake(){
		_dpi = defaultDPI;
		gestures = new Dictionary<int, BBGestureTouch>();
		Initialize();
	}
	
	void Initialize(){
		if( swipeArcSets != null )
			for( int i = 0; i < swipeArcSets.Count; ++i )
				swipeArcSets[i].Calculate();
	}
	
	public Dictionary<int, Vector3[]> debugPoints = new Dictionary<int, Vector3[]>();
	
	/// <summary>
	/// Entries are keyed by Animator.StringToHash of the reference, so equal strings share one
	/// slot.
	/// </summary>
	public void RemoveDebugPoint(string reference){
		int hash = Animator.StringToHash(reference);
		if( debugPoints.ContainsKey(hash))
			debugPoints.Remove(hash);
	}
	
	public void AddDebugPoint(string reference, Vector3 screenPoint){
		AddDebugPoints(reference, screenPoint);
	}
	
	/// <summary>
	/// An existing entry for the same reference is replaced, not appended to.
	/// </summary>
	public void AddDebugPoints(string reference, params Vector3[] screenPoints){
		int hash = Animator.StringToHash(reference);
		if( debugPoints.ContainsKey(hash))
			debugPoints[hash] = screenPoints;
		else
			debugPoints.Add(hash, screenPoints);
	}
	
	/// <summary>
	/// Finger ids of touches that ended or were cancelled, held until the start of the next Update.
	/// </summary>
	List<int> remove = new List<int>();
	
	void Update(){
		if( remove.Count > 0 ){
			for( int i = 0; i < remove.Count; ++i )
				gestures.Remove(remove[i]);
			remove.Clear();
		}
		
		// Ended and cancelled touches were queued in the previous frame and removed above. They stay
		// readable in gestures for the whole frame in which they end.
		bbTouch[] touches = UserInput.touches;
		if( touches == null )
			return;
		
		for( int i = 0; i < touches.Length; ++i ){
			bbTouch touch = touches[i];
			int id = touch.fingerId;
			if( gestures.ContainsKey(id) ){
				gestures[id].Update(touch);
				// A cancelled touch ends without Tap or Swipe: Clear sends DragEnd and Up.
				if( touch.phase == TouchPhase.Canceled )
					gestures[id].Clear();
				if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
					remove.Add(id);
			}else if( touch.phase == TouchPhase.Began ){
				// Only a Began phase creates a tracker, so a touch first seen in a later phase
				// (for example one still down after ResetInput) is ignored until a new touch
				// begins. With no filters, GetComponents returns an empty array and TrueForAll
				// accepts it.
				IGestureFilter[] filters = GetComponents<IGestureFilter>();
				if( filters == null || System.Array.TrueForAll(filters, f => f.Filter(touch.position)) )
					gestures.Add(id, new BBGestureTouch(touch, this));
			}
		}
	}
	
	/// <summary>
	/// The check only skips when the delegate is exactly this one callback. If other callbacks are
	/// attached, the same callback can be added twice.
	/// </summary>
	public void AddCallback(BBGestureResponse callback){
		if( onGesture != callback )
			onGesture += callback;
	}
	
	public void RemoveCallback(BBGestureResponse callback){
		onGesture -= callback;
	}
	
	public void AddCallback(string name, BBGestureResponse callback){
		if( string.IsNullOrEmpty(name) ){
			AddCallback(callback);
			return;
		}
		
		// A null or empty name goes to the global delegate. Otherwise every region with that name
		// receives the callback, unless enforceUniqueRegionNames stops at the first one.
		bool found = false;
		for( int i = 0; i < regions.Count; ++i ){
			if( regions[i].name.Equals(name) ){
				regions[i].AddCallback(callback);
				found = true;
				if( enforceUniqueRegionNames )
					break;
			}
		}
		
		if( !found )
			Debug.Log(string.Format("BBGesture.RemoveCallback: '{0}' not found in {1}", name, this.name));
	}
	
	public void RemoveCallback(string name, BBGestureResponse callback){
		if( string.IsNullOrEmpty(name) ){
			RemoveCallback(callback);
			return;
		}
		
		// Removal ignores enforceUniqueRegionNames and detaches the callback from every region
		// with a matching name.
		bool found = false;
		for( int i = 0; i < regions.Count; ++i ){
			if( regions[i].name.Equals(name) ){
				regions[i].RemoveCallback(callback);
				found = true;
			}
		}
		
		if( !found )
			Debug.Log(string.Format("BBGesture.RemoveCallback: {0} not found in {1}", name, this.name));
	}
	
	/// <summary>
	/// With sendUpMessages, each live tracker first sends DragEnd (if dragging) and Up through
	/// Clear. Dropping the trackers means fingers still down produce no further events.
	/// </summary>
	public void ResetInput(bool sendUpMessages){
		if( sendUpMessages ){
			foreach( KeyValuePair<int, BBGestureTouch> pair in gestures )
				pair.Value.Clear();
		}
		
		if( gestures != null )
			gestures.Clear();
		
		Input.ResetInputAxes();
	}
	
	public void ResetInput(){
		ResetInput(false);
	}
	
	/// <summary>
	/// Regions run before the global callbacks. A region fires only if the touch began inside its
	/// rect, even if the touch later leaves it.
	/// </summary>
	void OnGesture(BBGestureType gestureType, BBGestureTouch gestureTouch){
		for( int i = 0; i < regions.Count; ++i )
			regions[i].Execute(gestureType, gestureTouch);
		
		if( onGesture != null )
			onGesture(gestureType, gestureTouch);
	}
	
	static float _maxVelocity = 0;
	/// <summary>
	/// Tracks one finger from Began to Ended. Raw pixel values are stored in the protected fields
	/// and converted on read by the capitalised properties.
	/// </summary>
	public class BBGestureTouch {
		public int fingerId;
		public Vector3 downPosition;
		public Vector3 position;
		public Vector3 deltaPosition;
		[SerializeField]
		protected Vector3 fullDelta;
		[SerializeField]
		protected float fullMagnitude;
		public Vector3 viewportDownPosition;
		public Vector3 viewportPosition;
		public Vector3 viewportDeltaPosition;
		public Vector3 viewportFullDelta;
		public float downTime;
		public float deltaTime;
		public float velocity;
		public float fullTime;
		public TouchPhase phase;
		public BBGesture gesture;
		public float swipeAngle;
		public float swipeRadians;
		[SerializeField]
		protected float swipeDistance;
		float _swipeTime;
		bool _swiping;

		public Vector3 FullDelta{
			get{
				return gesture.CalcDistance(fullDelta);
			}
		}

		public float FullMagnitude{
			get{
				return gesture.CalcDistance(fullMagnitude);
			}
		}

		public float SwipeDistance{
			get{
				return gesture.CalcDistance(swipeDistance);
			}
		}

		bool swiping{
			get{
				return _swiping;
			}
			set{
				_swiping = value;
			}
		}
		
		bool dragging = false;
		
		/// <summary>
		/// Ends by calling Update with the same touch, so a Began touch fires Down during
		/// construction.
		/// </summary>
		public BBGestureTouch( bbTouch touch, BBGesture parentGesture ){
			fingerId = touch.fingerId;
			deltaPosition = touch.deltaPosition;
			deltaTime = touch.deltaTime;
			phase = touch.phase;
			downPosition = position = touch.position;
			fullDelta = Vector3.zero;
			downTime = Time.realtimeSinceStartup;
			gesture = parentGesture;
			viewportDownPosition = viewportPosition = gesture.camera.ScreenToViewportPoint(position);
			dragging = false;
			Update(touch);
		}
		
		public void Update( bbTouch touch ){
			phase = touch.phase;
			position = touch.position;
			
			// velocity
			deltaPosition = touch.deltaPosition;
			deltaTime = touch.deltaTime;
			
			// time
			fullDelta = position-downPosition;
			fullMagnitude = fullDelta.magnitude;
			fullTime = Time.realtimeSinceStartup-downTime;
			
			// Raw pixels per second, not converted. swipeFromVelocity is therefore always compared
			// in pixels, whatever the millimetre toggle says.
			velocity = deltaPosition.magnitude/deltaTime;
			_maxVelocity = Mathf.Max( velocity, _maxVelocity );
			
			
			viewportPosition = gesture.camera.ScreenToViewportPoint(position);
			viewportDeltaPosition = gesture.camera.ScreenToViewportPoint(deltaPosition);
			viewportFullDelta = gesture.camera.ScreenToViewportPoint(fullDelta);
			
			if( phase == TouchPhase.Began ){
				_maxVelocity = 0;
				swiping = false;
				OnDown();
			}else if( phase == TouchPhase.Ended ){
				// FullMagnitude is in millimetres when that toggle is on, so minSwipeDistance,
				// maxTapDistance and minDragDistance are read in the same unit.
				if( Time.realtimeSinceStartup - downTime < gesture.maxSwipeTime && FullMagnitude > gesture.minSwipeDistance ){
					swipeDistance = fullMagnitude;
					Vector3 normal = fullDelta/swipeDistance;
					// Acos against up gives 0..180 degrees. Mirroring the left half makes
					// swipeAngle run clockwise from up, while swipeRadians stays unmirrored.
					// Example: delta (-100, 0) gives acos(0) = 90, then x < 0 turns it into 270,
					// which means left.
					swipeRadians = Mathf.Acos( Vector3.Dot( Vector3.up, normal ) );
					swipeAngle = swipeRadians*Mathf.Rad2Deg;
					if( normal.x < 0 )
						swipeAngle = 360 - swipeAngle;
					OnSwipe(false);
				}
				
				// With the defaults (tap under 40, swipe over 100) a release cannot be both a tap
				// and a swipe. Events are sent in the order Swipe, Tap, DragEnd, Up.
				if( Time.realtimeSinceStartup - downTime < gesture.maxTapTime && FullMagnitude < gesture.maxTapDistance )
					OnTap();
				
				if( dragging ){
					OnDragEnd();
					dragging = false;
				}
				
				swiping = false;
				OnUp();
			}else if( phase == TouchPhase.Stationary ){
				OnHold();
				if( dragging ){
					OnDragHold();
				}
			}else if( phase == TouchPhase.Moved ){
				OnMove();
				
				// Fires at most once while swiping stays true. The release swipe is also
				// suppressed if a velocity swipe already fired during this touch, because swiping
				// is still set at that point.
				if( gesture.swipeFromVelocity > 0 ){
					if( velocity > gesture.swipeFromVelocity ){
						swipeDistance = deltaPosition.magnitude;
						Vector3 normal = deltaPosition/swipeDistance;
						swipeRadians = Mathf.Acos( Vector3.Dot( Vector3.up, normal ) );
						swipeAngle = swipeRadians*Mathf.Rad2Deg;
						if( normal.x < 0 )
							swipeAngle = 360 - swipeAngle;
						OnSwipe(true);
					}else if( swiping ){
						// When speed drops below the threshold, further swipes are blocked for 0.1
						// s, so one flick cannot be reported twice.
						_swipeTime = Time.realtimeSinceStartup+0.1f;
						swiping = false;
					}
				}
				
				// A drag started on this frame sends DragStart only; DragUpdate begins on the next
				// Moved frame.
				if( !dragging ){
					if( FullMagnitude > gesture.minDragDistance ){
						OnDragStart();
						dragging = true;
					}
				}else{
					OnDragUpdate();
				}
			}
			
			// A touch held for maxDragTime becomes a drag even without movement. The dragging flag
			// stops DragStart from being sent twice.
			if( (phase == TouchPhase.Stationary || phase == TouchPhase.Moved) && !dragging ){
				if( gesture.maxDragTime > 0 && fullTime >= gesture.maxDragTime ){
					OnDragStart();
					dragging = true;
				}
			}
		}
		
		/// <summary>
		/// Ends the touch without Tap or Swipe and fires DragEnd (if dragging) and Up. The phase is
		/// forced to Ended before the branch, so those events always run.
		/// </summary>
		public void Clear(){
			phase = TouchPhase.Ended;
			fullDelta = position-downPosition;
			fullMagnitude = fullDelta.magnitude;
			fullTime = Time.realtimeSinceStartup-downTime;
			
			velocity = deltaPosition.magnitude/deltaTime;
			_maxVelocity = Mathf.Max( velocity, _maxVelocity );
			
			
			viewportPosition = gesture.camera.ScreenToViewportPoint(position);
			viewportDeltaPosition = gesture.camera.ScreenToViewportPoint(deltaPosition);
			viewportFullDelta = gesture.camera.ScreenToViewportPoint(fullDelta);
			
			if( phase == TouchPhase.Ended ){
				if( dragging ){
					OnDragEnd();
					dragging = false;
				}
				
				swiping = false;
				OnUp();
			}
		}
		
		/// <summary>
		/// Both the swiping latch and the _swipeTime cooldown must allow a swipe before one is
		/// sent.
		/// </summary>
		void OnSwipe(bool velocityBased){
			if( !swiping && _swipeTime < Time.realtimeSinceStartup ){
				swiping = true;
				gesture.OnGesture(BBGestureType.Swipe, this);
			}
		}
		
		void OnDragStart(){
			gesture.OnGesture(BBGestureType.DragStart, this);
		}
		
		void OnDragUpdate(){
			gesture.OnGesture(BBGestureType.DragUpdate, this);
		}
		
		void OnDragHold(){
			gesture.OnGesture(BBGestureType.DragHold, this);
		}
		
		void OnDragEnd(){
			gesture.OnGesture(BBGestureType.DragEnd, this);
		}
		
		void OnHold(){
			gesture.OnGesture(BBGestureType.Hold, this);
		}
		
		void OnMove(){
			gesture.OnGesture(BBGestureType.Move, this);
		}
		
		void OnDown(){
			gesture.OnGesture(BBGestureType.Down, this);
		}
		
		void OnUp(){
			gesture.OnGesture(BBGestureType.Up, this);
		}
		
		void OnTap(){
			gesture.OnGesture(BBGestureType.Tap, this);
		}


		[System.Obsolete("Use SwipeDirectionFromAngle instead")]
		public int SwipeAngleToSegment( int numSegments ){
			return SwipeDirectionFromAngle(numSegments);
		}


		public int SwipeDirectionFromAngle( int numSegments ){
			return AngleToSegment( swipeAngle, numSegments );
		}


		[System.Obsolete("Use SwipeDirectionFromArc instead")]
		public int SwipeAngleFromArc(string arcSetName){
			return SwipeDirectionFromArc (arcSetName);
		}


		/// <summary>
		/// Returns -1 when no set has this name or no arc contains the angle. If two arcs share an
		/// edge, the first one in the list wins.
		/// </summary>
		public int SwipeDirectionFromArc(string arcSetName){
			var set = gesture.swipeArcSets.Find (a => a.name == arcSetName);
			if (set == null) {
				Debug.LogError (string.Format ("Error: '{0}' is an invalid arc set in - '{1}'", arcSetName, gesture.name), gesture);
				return -1;
			}
			return set.swipeArcs.FindIndex (a => a.Test (swipeAngle));
		}

		
		/// <summary>
		/// Segment 0 is centred on up. With 4 segments the spacing is 90: an angle of 80 shifts to
		/// 125 and floors to 1, while 350 shifts to 395, wraps to 35 and gives 0.
		/// </summary>
		public static int AngleToSegment( float angle, int numSegments ){
			float spacing = 360.0f/numSegments;
			return Mathf.FloorToInt( Mathf.Repeat(angle+spacing*0.5f, 360)/spacing );
		}
	}	
}
