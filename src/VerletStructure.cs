/*
 * Simulates points linked by fixed-length joints with Verlet integration. Integrate runs from
 * FixedUpdate when realtime is set, and it initializes on first use. Each step sets gravity as the
 * force, runs the modifiers' Update, and moves each point by its last movement plus force times
 * dt². It then runs the modifiers' LateUpdate, relaxes the joints for the set number of passes,
 * and finally notifies IVerletTracker components and onUpdate. Initialize optionally rebuilds the
 * points and joints in world space from the initial lists, then initializes the modifiers.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class VerletStructure : MonoBehaviour {

	//
	// Nested
	//
	[System.Serializable]
	public class VerletPoint {
		public Vector3 pos;
		/// <summary>
		/// Velocity is implicit as pos minus lastPos. A mass of zero or below pins the point.
		/// </summary>
		public Vector3 lastPos;
		public Vector3 force;
		public float mass;
		
		public VerletPoint (VerletPoint point, Matrix4x4 matrix)
		{
			// The point is mapped into world space with lastPos equal to pos, so it starts at
			// rest.
			pos = lastPos = matrix.MultiplyPoint (point.pos);
			mass = point.mass;
			force = point.force;
		}
		
		public VerletPoint (Vector3 position)
		{
			pos = lastPos = position;
			mass = 1;
		}
	}
	
	/// OnValiate is not supported for nested structures. This has to be called by parent structure.
	[System.Serializable]
	public class VerletJoint {
		
		public int index1;
		public int index2;
		public float length;
		
		public VerletJoint (VerletJoint joint, VerletStructure verlet)
		{
			index1 = joint.index1;
			index2 = joint.index2;
			// The rest length is measured from the structure's current points, so those points
			// must exist before this runs.
			length = (verlet.points[index2].pos - verlet.points[index1].pos).magnitude;
		}
		
	    public VerletJoint (VerletJoint joint)
		{
			index1 = joint.index1;
			index2 = joint.index2;
			length = joint.length;
		}
		
		/// Create a new joint from 2 existing points
		public VerletJoint (int point1, int point2, VerletStructure verlet)
		{
			index1 = point1;
			index2 = point2;
			length = (verlet.points[index2].pos - verlet.points[index1].pos).magnitude;
		}
		
		public bool ImmovableJoint (VerletStructure verlet)
		{
			// A joint is skipped only when both of its ends are pinned.
			return verlet.points[index1].mass <= 0 && verlet.points[index2].mass <= 0;
		}
		
		public void Resolve (VerletStructure verlet)
		{
			if (ImmovableJoint (verlet))
				return;
			
			Vector3 p1p2 = verlet.points[index2].pos - verlet.points[index1].pos;
			
			float currentLength = p1p2.magnitude;

			// Each end moves in proportion to its own mass share, so a point of mass 0 never
			// moves. Example: masses 1 and 1, rest length 1, current length 2 gives correction
			// 0.25. Each end then moves 0.5 of the 2-unit vector, which restores length 1. A
			// current length of 0 divides by zero. A pinned mass below zero counts as 0.
			float mass1 = Mathf.Max (verlet.points[index1].mass, 0);
			float mass2 = Mathf.Max (verlet.points[index2].mass, 0);
			float correction = (currentLength - length) / (currentLength * (mass1 + mass2));
			
			verlet.points[index1].pos += mass1 * p1p2 * correction;
			verlet.points[index2].pos -= mass2 * p1p2 * correction;
			
			// Runs once for each resolve call, so once per solver pass in every step.
			if (onResolveJoint != null)
				onResolveJoint (this, verlet);
		}
		
		public VerletPoint GetP1 (VerletStructure verlet) { return verlet.points[index1]; }
		public VerletPoint GetP2 (VerletStructure verlet) { return verlet.points[index2]; }
		
		public ResolveJoint onResolveJoint;
		
		public void OnValidate (List<VerletPoint> points) 
		{
			//Limit input?
			index1 = Mathf.Clamp (index1, 0, points.Count-1);
			index2 = Mathf.Clamp (index2, 0, points.Count-1);
		}
	}
	
	[System.Serializable]
	public class VerletModifier {
		public VerletEffector effector;
		public List<int> joints;
		public List<int> points;
		
		public VerletModifier () {}
		
		/// <summary>
		/// Each call is forwarded only when an effector is set. The modifier passes itself so the
		/// effector can read its joint and point index lists.
		/// </summary>
		public void Initialize (VerletStructure verlet) {
			if (effector != null)
				effector.InitializeEffector (verlet, this); }
		
		public void Update (VerletStructure verlet) {
			if (effector != null)
				effector.UpdateEffector (verlet, this); }
		
		public void LateUpdate (VerletStructure verlet) {
			if (effector != null)
				effector.LateUpdateEffector (verlet, this); }
		
	}
	
	//
	// Class
	// 
	public delegate void UpdatePoints();
	
	public delegate void ResolveJoint (VerletJoint joint, VerletStructure verlet);
	
	public bool simulateInEditor = true;
	public bool initialized = false;
	
	[InspectorNote ("Structure", "")]
	public List<VerletPoint> initialPoints;
	public List<VerletJoint> initialJoints;
	
	/// <summary>
	/// When this is false, Initialize leaves points and joints null, and Integrate does nothing
	/// until other code fills both lists.
	/// </summary>
	public bool useInitialStructure = false;
	[SerializeField] bool _debugInitialStructure = false;
	public bool DebugInitialStructure { get { return _debugInitialStructure; } }
	
	[InspectorNote ("Modifiers", "")]
	public List<VerletModifier> modifiers;
	
	public bool realtime = false;
	[SerializeField] bool _debugSolution = false;
	
	[InspectorNote ("Solver", "")]
	public int iterations = 5;
	
	[InspectorNote ("Forces", "")]
	[Range (0, 60)]
	public float internalFriction = 1;
	public Vector3 gravity = new Vector3 (0, -9.81f, 0);
	
	[InspectorNote ("References", "Here be dragons")]
	public List<VerletPoint> points;
	public List<VerletJoint> joints;
	
	public UpdatePoints onUpdate;
	
	void Start ()
	{
		Initialize ();
	}
	
	List<IVerletTracker> _trackers = new List<IVerletTracker>();
	
	void GetTrackers ()
	{
		// Searches this object and its children, inactive ones included.
		MonoBehaviour[] monos = GetComponentsInChildren<MonoBehaviour>(true);
		_trackers.Clear();
		
		for (int i = 0; i < monos.Length; i++) {
			var tracker = monos[i] as IVerletTracker;
			if (tracker != null) _trackers.Add(tracker);
		}
	}
	
	//
	// Generic Function
	//
	void Initialize () 
	{
		// Cleared first so that calling Initialize again never duplicates points or joints.
		joints = null;
		points = null;
		
		if (useInitialStructure)
		{
			if (initialPoints != null && initialPoints.Count > 0) {
				if (points == null) points = new List<VerletPoint>();
				points.AddRange(initialPoints.ConvertAll<VerletPoint>((VerletPoint p) => {
					return new VerletPoint(p, transform.localToWorldMatrix);
				}));
			}
			
			if (initialJoints != null && initialJoints.Count > 0) {
				if (joints == null) joints = new List<VerletJoint>();
				joints.AddRange(initialJoints.ConvertAll<VerletJoint>((VerletJoint j) => {
					return new VerletJoint(j, this);
				}));
			}
			
		}
			
		
		//Initialise Modifiers
		if (modifiers != null && modifiers.Count > 0) {
			if (joints != null)
				joints.ForEach ((VerletJoint j) => { j.onResolveJoint = null; });
			
			modifiers.ForEach ((VerletModifier e) => {
				e.Initialize (this);
			});
		}
		
		//Get references to all verlet trackers and update them.
		GetTrackers ();
		
		initialized = true;
	}

	void FixedUpdate ()
	{		
		if (realtime) Integrate (Time.fixedDeltaTime);
	}
	
	//
	// Systems
	//
	static System.Action<VerletJoint> pl;
	
	public void Integrate(float deltaTime)
	{
		if (initialized == false)
			Initialize ();
		
		if (joints == null || joints.Count == 0 || points == null || points.Count == 0)
			return;
		
		//Apply forces
		if (gravity.sqrMagnitude > 0)
		foreach (VerletPoint point in points) {
			point.force = gravity;
		}
		
		
		//Modifier
		if (modifiers != null && modifiers.Count > 0) {
			modifiers.ForEach ((VerletModifier e) => {
				e.Update (this);
			});
		}
		

		//Calculate Integration
		for (int i = 0; i < points.Count; i++)
		{
			if (points[i].mass <= 0) {
				// A pinned point's lastPos follows its pos, so it carries no velocity.
				points[i].lastPos = points[i].pos;
			} else {
			
				Vector3 posBuffer = points[i].pos;
				Vector3 lastMov = points[i].pos - points[i].lastPos;
				
				if (internalFriction > 0)
					lastMov -= lastMov * Mathf.Clamp01 (internalFriction * deltaTime);
				
				// The force is used directly as an acceleration and mass does not scale it. For
				// example, gravity -9.81 at dt 0.02 adds about -0.0039 per step.
				points[i].pos += lastMov + points[i].force * deltaTime * deltaTime;
				points[i].lastPos = posBuffer;
			}
		}
		
		//Modification of velocity
		
		
		if (modifiers != null && modifiers.Count > 0) {
			modifiers.ForEach ((VerletModifier e) => {
				e.LateUpdate (this);
			});
		}
		
		//Resolve joints based on position
		for (int a = 0; a < iterations; a++)
		{
			// Joints are resolved in list order, so each one sees the positions already moved by
			// the joints before it.
			for (int j = 0; j < joints.Count; j++) 
				joints[j].Resolve (this);
		}
		
		//Update verlet trackers
		UpdateDependants ();
		
		//Update event

		if (onUpdate != null) onUpdate ();
		
	}
	
	//
	// Helper functions
	//
	void DestroyDependants () 
	{ 
		// The tracker list is rebuilt only when it is empty.
		if (_trackers == null || _trackers.Count == 0) GetTrackers ();
			
		for (int i = 0; i < _trackers.Count; i++) {
			// Only trackers whose RemoveAfterBake returns true are destroyed.
			if (_trackers[i].RemoveAfterBake ()) GameObject.DestroyImmediate(_trackers[i] as MonoBehaviour);
		}
	}
	
	void DisableDependants () 
	{ 
		if (_trackers == null || _trackers.Count == 0) GetTrackers ();
			
		for (int i = 0; i < _trackers.Count; i++) {
			if (_trackers[i].RemoveAfterBake ()) (_trackers[i] as MonoBehaviour).enabled = false;
		}
	}
		
	void UpdateDependants ()
	{
		if (_trackers == null || _trackers.Count == 0) GetTrackers ();
			
		for (int i = 0; i < _trackers.Count; i++) {
			_trackers[i].UpdateVerlet (this);
		}

	}
}
