/*
 * Polls UserInput each frame and reports one gesture per touch. A gesture is a swipe along the
 * dominant axis, a tap, or a touch down or up. Each is sent through the global delegates, through
 * the named zones whose viewport rect contains the down position, and as an optional SendMessage
 * to target. gestureComplete latches after a swipe, tap or too-slow move and blocks further
 * detection until release, ResetInput, or (with the keyboard) all axes returning to zero. Arrow
 * axes can raise swipes when useKeyboard is set.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SwipeGesture : MonoBehaviour {
	public delegate void GestureCallback(SwipeGestureType gestureType);
	public delegate void GestureFullCallback(SwipeGestureType gestureType, Vector3 inPosition, Vector3 outPosition);
	public delegate void GestureUpdateCallback(Vector3 downPosition, Vector3 currentPosition);
	
	public GameObject target;
	public string upMessage;
	public string downMessage;
	public string leftMessage;
	public string rightMessage;
	public string touchDownMessage;
	public string touchUpMessage;
	public string tapMessage;
	
	public bool includeTouchCount = false;
	public bool useKeyboard = false;
	public Rect activeRect;
	
	[System.Serializable]
	public class SwipeZone {
		public string name;
		public Rect activeArea;
		public GestureCallback onGesture;
		public GestureFullCallback onGestureFull;
		public bool Contains(Vector3 point){
			return activeArea.Contains(point);
		}
		
		public void Execute(Vector3 testPoint, SwipeGestureType type, Vector3 down, Vector3 up){
			if( Contains(testPoint) ){
				if( onGesture != null ) onGesture( type );
				if( onGestureFull != null ) onGestureFull( type, down, up );
			}
		}
	}
	
	public List<SwipeZone> zones;
	
	public Camera camera;
	public float maxSwipeTime = 0.5f; // Maximum time (seconds) before a swipe is deemed too slow
	public float swipeThreshold = 100f; // Minimum distance (pixels) before a swipe is detected
	public float tapThreshold = 10f;
	public bool useFullScreen = true;
	
	Vector2 down;
	Vector2 up;
	float downTime;
	float upTime;
	
	int touchCount;
	/// <summary>
	/// Latch: while true, no new swipe or tap is detected.
	/// </summary>
	bool gestureComplete = false;
	
	public GestureCallback onGesture;
	public GestureFullCallback onGestureFull;
	public GestureUpdateCallback onGestureUpdate;
	
	static Material regionMaterial;
	static void CreateRegionMaterial(){
		if( regionMaterial == null ){
			regionMaterial = new Material(Shader.Find("Hidden/SolidWireShader"));
			regionMaterial.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	/// <summary>
	/// With no target assigned, messages go to this component's own GameObject.
	/// </summary>
	void OnEnable(){
		if( target == null )
			target = this.gameObject;
		gestureComplete = false;
	}
	
	void Awake(){
		gestureComplete = false;
	}
	
	string GetMessage( SwipeGestureType type ){
		switch(type){
			case SwipeGestureType.Tap: return tapMessage;
			case SwipeGestureType.SwipeUp: return upMessage;
			case SwipeGestureType.SwipeDown: return downMessage;
			case SwipeGestureType.SwipeLeft: return leftMessage;
			case SwipeGestureType.SwipeRight: return rightMessage;
			case SwipeGestureType.TouchUp: return touchUpMessage;
			case SwipeGestureType.TouchDown: return touchDownMessage;
			default: return string.Empty;
		}
	}
	
	/// <summary>
	/// activeRect is tested in viewport space against the down position, so it uses 0..1
	/// coordinates. camera must be assigned, since nothing fills the field in.
	/// </summary>
	void Send( SwipeGestureType type, int touches ){
		if( useFullScreen || activeRect.Contains(camera.ScreenToViewportPoint(down)) ){
			string message = GetMessage( type );
			if( onGesture != null ) onGesture( type );
			if( onGestureFull != null ) onGestureFull( type, down, up );
			if( !string.IsNullOrEmpty(message) ){
				// The touch count is passed as the SendMessage argument, so the receiving method
				// must accept an int.
				if( includeTouchCount ) target.SendMessage( message, touches );
				else target.SendMessage( message );
			}
		}
		
		// Zones are checked even when the down point is outside activeRect.
		if( zones != null ){
			zones.ForEach(z=>{
				z.Execute(camera.ScreenToViewportPoint(down), type, down, up);
			});
		}
		
		gestureComplete = true;
	}
	void Send( SwipeGestureType type ){
		if( useFullScreen || activeRect.Contains(camera.ScreenToViewportPoint(down)) ){
			if( onGesture != null ) onGesture( type );
			if( onGestureFull != null ) onGestureFull( type, down, up );
			string message = GetMessage( type );
			if( !string.IsNullOrEmpty(message) ){
				target.SendMessage( message );
			}
		}
		
		if( zones != null ){
			zones.ForEach(z=>{
				z.Execute(camera.ScreenToViewportPoint(down), type, down, up);
			});
		}
	
		gestureComplete = true;
	}
	
	/// <summary>
	/// Touch down and up events skip the activeRect test and never set the latch.
	/// </summary>
	void SendTouch( SwipeGestureType type ){
		if( onGesture != null ) onGesture( type );
		if( onGestureFull != null ) onGestureFull( type, down, up );
		if( zones != null ){
			zones.ForEach(z=>{
				z.Execute(camera.ScreenToViewportPoint(down), type, down, up);
			});
		}
		
		string message = GetMessage( type );
		if( !string.IsNullOrEmpty(message) ){
			target.SendMessage( message );
		}
	}
	
	void Update(){
		if( (UserInput.Down()) ){
			SendTouch( SwipeGestureType.TouchDown );
		}
		if( (UserInput.Up()) ){
			// up is swapped in only for the TouchUp dispatch and then restored.
			Vector2 previousUp = up;
			up = UserInput.Position();
			SendTouch( SwipeGestureType.TouchUp );
			up = previousUp;
		}
		
		// down and downTime are recorded only when the latch is clear, so the start of the next
		// touch is not missed.
		if( !gestureComplete && UserInput.Touches() > 0 ){
			if( UserInput.Down() ){
				down = UserInput.Position();
				downTime = Time.realtimeSinceStartup;
			}
			
			
			// Keeps the highest finger count seen during this touch.
			touchCount = Mathf.Max( touchCount, UserInput.Touches() );
			Vector2 moved = (Vector2)UserInput.Position()-down;
			
			
			var dist = moved.magnitude;
			// Defaults give max(100, 10) = 100; a move must exceed both thresholds to count as a
			// swipe.
			var thresh = Mathf.Max( swipeThreshold, tapThreshold );
			if( dist > thresh && (UserInput.Stay() || UserInput.Up() )){
				up = UserInput.Position();
				upTime = Time.realtimeSinceStartup;
				
				// Make sure it was a swip and not just a lingered touch drag
				if( maxSwipeTime <= 0 || upTime-downTime < maxSwipeTime ){
					// The larger component decides the axis, and equal components go to the Y
					// axis. Example: moved (120, -50) becomes SwipeRight.
					if( Mathf.Abs(moved.x) > Mathf.Abs(moved.y) ){	// swipe on the X axis
						if( moved.x > 0 ) Send(SwipeGestureType.SwipeRight, touchCount);
						else Send(SwipeGestureType.SwipeLeft, touchCount);
					}else{	// swipe on the Y axis
						if( moved.y > 0 ) Send(SwipeGestureType.SwipeUp, touchCount);
						else Send(SwipeGestureType.SwipeDown, touchCount);
					}
				}else{
					// A move that is too slow sends nothing but still latches, so this touch
					// cannot become a swipe later.
					gestureComplete = true;
				}
				touchCount = 0;
			}else{
				if( UserInput.Up() ){
					up = UserInput.Position();
					// A release that moved between tapThreshold and the swipe threshold reports
					// nothing.
					if( dist < tapThreshold ){
						Send(SwipeGestureType.Tap);
					}
					touchCount = 0;
				}else if( onGestureUpdate != null ){
					// Called every frame while a touch is held and not yet resolved, with the
					// start and current positions.
					onGestureUpdate( down, UserInput.Position() );
				}
			}
		}
		
		// Cleared at the end of the frame, after any release gesture, so the next touch is
		// detected afresh.
		if( UserInput.Up() ){
			gestureComplete = false;
		}
		
		// Any non-zero axis value counts as a swipe and uses the same latch as touch.
		if( useKeyboard ){
			if( !gestureComplete ){
				float h = Input.GetAxisRaw("Horizontal");
				if( h > 0 ) Send(SwipeGestureType.SwipeRight, touchCount);
				else if( h < 0 ) Send(SwipeGestureType.SwipeLeft, touchCount);
				
				h = Input.GetAxisRaw("Vertical");
				if( h > 0 ) Send(SwipeGestureType.SwipeUp, touchCount);
				else if( h < 0 ) Send(SwipeGestureType.SwipeDown, touchCount);
			}
			
			// The keyboard latch releases only when both axes are zero and no touch is held.
			if( Input.GetAxisRaw("Horizontal") == 0 && Input.GetAxisRaw("Vertical") == 0 && !UserInput.Stay() ){
				gestureComplete = false;
			}
		}
	}
	
	/// <summary>
	/// Every zone with this name gets the callback; a warning is logged if none match.
	/// </summary>
	public void AddCallback(string name, GestureCallback callback){
		bool found = false;
		for( int i = 0; i < zones.Count; ++i ){
			if( zones[i].name.Equals(name) ){
				zones[i].onGesture += callback;
				found = true;
			}
		}
		
		if( !found )
			Debug.LogWarning(string.Format("ADD CALLBACK: Zone '{0}' not found, check your spelling.", name));
	}
	
	public void RemoveCallback(string name, GestureCallback callback){
		bool found = false;
		for( int i = 0; i < zones.Count; ++i ){
			if( zones[i].name.Equals(name) ){
				zones[i].onGesture -= callback;
				found = true;
			}
		}
		
		if( !found )
			Debug.LogWarning(string.Format("REMOVE CALLBACK: Zone '{0}' not found, check your spelling.", name));
	}
	
	public void AddCallback(string name, GestureFullCallback callback){
		bool found = false;
		for( int i = 0; i < zones.Count; ++i ){
			if( zones[i].name.Equals(name) ){
				zones[i].onGestureFull += callback;
				found = true;
			}
		}
		
		if( !found )
			Debug.LogWarning(string.Format("ADD CALLBACK: Zone '{0}' not found, check your spelling.", name));
	}
	
	public void RemoveCallback(string name, GestureFullCallback callback){
		bool found = false;
		for( int i = 0; i < zones.Count; ++i ){
			if( zones[i].name.Equals(name) ){
				zones[i].onGestureFull -= callback;
				found = true;
			}
		}
		
		if( !found )
			Debug.LogWarning(string.Format("REMOVE CALLBACK: Zone '{0}' not found, check your spelling.", name));
	}
	
	/// <summary>
	/// No duplicate check, so adding the same callback twice invokes it twice.
	/// </summary>
	public void AddCallback(GestureCallback callback){
		onGesture += callback;
	}
	
	public void RemoveCallback(GestureCallback callback){
		onGesture -= callback;
	}
	
	public void AddCallback(GestureFullCallback callback){
		onGestureFull += callback;
	}
	
	public void RemoveCallback(GestureFullCallback callback){
		onGestureFull -= callback;
	}
	
	/// <summary>
	/// Clears only the latch; down, up and touchCount keep their values.
	/// </summary>
	public void ResetInput(){
		gestureComplete = false;
	} 
}
