/*
 * Turns named polylines into a ribbon mesh. Each Vector4 point holds a local-space position in xyz
 * and a width multiplier in w. UpdateMesh feeds each enabled segment with at least two points
 * through UpdateSegment into a SegmentMesh accumulator. It then writes the result into a mesh that
 * this component creates and tags with its name plus instance ID. When any segment faces the
 * camera, OnWillRenderObject rebuilds the mesh for every rendering camera. The string indexer
 * finds segments by name and, when permissive, creates missing ones.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
[ExecuteInEditMode]
public class SegmentRenderer : MonoBehaviour {
	
	[System.Serializable]
	public class Segment {
		public string name;
		
		public bool enabled;
		/// <summary>
		/// xyz is a position in this object's local space. w scales the width at that point, so a
		/// point with w = 0 collapses the ribbon to a line.
		/// </summary>
		public Vector4[] segmentPoints;
		public float baseWidth;
		public int materialIndex;
		public bool constantCrossSection;
		public bool closed;
		/// <summary>
		/// Shifts the ribbon across its centreline. With 0 the ribbon is centred; with 1 the full
		/// width lies on the minus side of the point; with -1 it lies on the plus side.
		/// </summary>
		public float bias;
		
		public SegmentUVMapping uvMapping;
		public SegmentNormal normalMethod = SegmentNormal.Local;
		public Vector3 normal = Vector3.up;
		
		public float uLength = 1;
		/// <summary>
		/// The V coordinates of the two ribbon edges under FollowMapping.
		/// </summary>
		public Vector2 vRange = Vector2.up;
		public Vector2 uvScale = Vector2.one;
		public Vector2 uvOffset = Vector2.zero;	
		
		public Segment ()
		{
			baseWidth = 1;
		}
		
		public Segment (string name)
		{
			this.name = name;
			baseWidth = 1;
		}
		
		public void SetPosition (int index, Vector3 position)
		{
			if (segmentPoints == null || segmentPoints.Length <= index || index < 0) { Debug.LogWarning (string.Format ("Segment index out of range: {0}", index)); return; }
			
			// Only xyz is written, so the point's width multiplier is kept.
			segmentPoints[index].x = position.x;
			segmentPoints[index].y = position.y;
			segmentPoints[index].z = position.z;
		}
		
		public void SetWidth (int index, float width)
		{
			if (segmentPoints == null || segmentPoints.Length <= index || index < 0) { Debug.LogWarning (string.Format ("Segment index out of range: {0}", index)); return; }
			
			segmentPoints[index].w = width;
		}
		
		/// Sets (constant) width across the segment
		public void SetWidth (float width)
		{
			if (segmentPoints == null) return;
			for (int i = 0; i < segmentPoints.Length; i++) {
				segmentPoints[i].w = width;
			}
		}
		
		
		/// Resizes segment points
		public void SetCount (int count)
		{
			//New
			if (segmentPoints == null)
			{
				segmentPoints = new Vector4[count];
				return;
			}
			//Same
			if (segmentPoints.Length == count) return;
			
			System.Array.Resize<Vector4> (ref segmentPoints, count);
		}
		
		
		/// <summary>
		/// Sums the straight distances between consecutive xyz positions. A closed segment also
		/// adds the edge from the last point back to the first.
		/// </summary>
		public float Length { get {
			float length = 0;
			for (int i = 0; i < segmentPoints.Length-1; i++) {
				length += (((Vector3)segmentPoints[i+1])-((Vector3)segmentPoints[i])).magnitude;
			}
			if (closed) length += (((Vector3)segmentPoints[0])-((Vector3)segmentPoints[segmentPoints.Length-1])).magnitude;
			return length;
		} }
		
		/// <summary>
		/// Returns a copy, so edits to the result reach the segment only when the array is assigned
		/// back through the setter.
		/// </summary>
		public Vector4[] Points { get { 
			if (segmentPoints == null) segmentPoints = new Vector4[0]; 
			Vector4[] clone = (Vector4[])segmentPoints.Clone (); return clone; 
		} set { segmentPoints = value; } }
	}
	
	//Properties
	[Label ("Permissive Segments", "Missing segments will be automatically added")]
	public bool permissive = true;
	public float width = 1;
	public Color colour = Color.white;
	
	public List<Segment> segments;
	
	/// <summary>
	/// Linear search that returns the first segment with a matching name. A new permissive segment
	/// has width 1, no points and enabled false, so it draws nothing until it is configured.
	/// </summary>
	public Segment this[string segmentName] { get {
			if (segments == null) { 
				if (!permissive) return null;
				segments = new List<Segment>();
			}
			
			for (int i = 0; i < segments.Count; i++) {
				if (segments[i].name == segmentName) return segments[i];
			}
			
			//Permssive
			if (permissive) {
				segments.Add (new Segment (segmentName));
				return segments[segments.Count-1];
			}
			else Debug.LogError (string.Format ("Segment {0} not found", segmentName));
			return null; } }

	//References
	MeshFilter meshFilter;
	
	/// <summary>
	/// Set by UpdateMesh and read by OnWillRenderObject.
	/// </summary>
	bool _constantUpdate = false;
	
	void OnEnable () 
	{
		meshFilter = GetComponent<MeshFilter> ();
		
		UpdateMesh ();
	}
	
	void OnWillRenderObject ()
	{
		Debug.Log(Camera.current);
		// Camera-facing vertices depend on Camera.current, so the mesh is rebuilt just before each
		// camera renders it.
		if (_constantUpdate) UpdateMesh ();
	}
	
	//
	// Calculation
	//
	public void UpdateMesh ()
	{
		SegmentMesh generated = new SegmentMesh ();
		
		//Error checking
		if (meshFilter == null) {
			meshFilter = GetComponent<MeshFilter> ();
			if (meshFilter == null) return;
		}
		
		if (segments == null) return;
		
		// The flag is reset before the loop so it reflects only the current segments. Disabled
		// segments also set it.
		_constantUpdate = false;
		
		foreach (Segment segment in segments) {
			// The enabled check runs first, so a new segment whose point array is null is never
			// dereferenced.
			if (segment.enabled && segment.segmentPoints.Length >= 2) 
				UpdateSegment (segment, generated);
			if (segment.normalMethod == SegmentNormal.CameraDirection) _constantUpdate = true;
		}
		
		//Set Mesh
		if (meshFilter.sharedMesh != null)
		{
			// A mesh with another name is not this component's own, for example one kept by a
			// duplicated object with a different instance ID. It is detached and replaced so that
			// editing never changes it.
			if (meshFilter.sharedMesh.name != name+GetInstanceID() ) meshFilter.sharedMesh = null;
		}
		
		if (meshFilter.sharedMesh == null) {
			meshFilter.sharedMesh = new Mesh ();
			meshFilter.sharedMesh.name = name+GetInstanceID();
			// DontSave keeps the generated mesh out of saved scenes, and MarkDynamic hints that it
			// is rewritten often.
			meshFilter.sharedMesh.hideFlags = HideFlags.DontSave;
			meshFilter.sharedMesh.MarkDynamic ();
		}
		generated.WriteToMesh (meshFilter.sharedMesh);
	
	}
	
	void UpdateSegment (Segment segment, SegmentMesh segmentMesh)
	{
		Vector4[] points = segment.Points;
		// A closed segment gets one extra vertex pair that copies the first pair. For example, 4
		// points give 8 vertices and 18 triangle indices when open, and 10 vertices and 24 indices
		// when closed.
		Vector4[] tangents = new Vector4[(points.Length + (segment.closed ? 1 : 0))*2];
		Vector3[] vertices = new Vector3[(points.Length + (segment.closed ? 1 : 0))*2];
		Vector2[] uv = new Vector2[(points.Length + (segment.closed ? 1 : 0))*2];
		Color[] colors = new Color[(points.Length + (segment.closed ? 1 : 0))*2];
		int[] triangles = new int[(points.Length - (segment.closed ? 0 : 1))*6];
		
		//Remap local space
		Vector3 lastPoint = Vector3.zero;
		Vector3 nextPoint = Vector3.zero;

		//Calculate mesh space
		Vector3 xMod, yMod, zMod;
		xMod = yMod = Vector3.up;
		zMod = Vector3.right;
		float xLength, yLength;
		float llWidth = segment.baseWidth*width;
		float mSqrMag = 1;
		//With variable width
		
		float uCoord = 0;
		Vector3 vertex, normal, widthMod;
		bool usingNext, usingLast;
		float totalLength = 0;
		float segLength = segment.Length;
		Vector3 cameraPos = Vector3.zero;
		if (segment.normalMethod == SegmentNormal.CameraDirection && Camera.current != null) cameraPos = transform.InverseTransformPoint (Camera.current.transform.position);
		
		for (int i = 0; i < points.Length; i++) {
		
			// The ends of an open segment have only one neighbour, so only one direction is
			// available there.
			usingLast = (i != 0 || segment.closed);
			usingNext = (i != points.Length-1 || segment.closed);
			vertex = points[i];
			
			if (usingLast) {
				
				if (i > 0) lastPoint = points[i-1];
				else lastPoint = points[points.Length-1];
				
				// xMod points toward the previous point and yMod points from the next point toward
				// this one. Both therefore run backwards along the line, and their sum averages
				// the direction at a corner.
				xMod = lastPoint-vertex;
				xLength = xMod.magnitude;
				xMod /= xLength;
			}
				
			if (usingNext) {
				
				if (i < points.Length-1) nextPoint = points[i+1];
				else nextPoint = points[0];
				
				yMod = vertex-nextPoint;
				yLength = yMod.magnitude;
				yMod /= yLength;
				
			}
			
			//Expand normal
			if (usingLast && usingNext) {
			
				zMod = xMod + yMod;
				
				//Constant cross section
				if (segment.constantCrossSection) mSqrMag = Mathf.Sqrt (Vector3.Dot ((xMod + yMod)/2, xMod));
				else mSqrMag = 1;
				
			}
			else {
			
				if (usingLast) zMod = xMod;
				else if (usingNext) zMod = yMod;
				
				mSqrMag = 1;
			
			}
			
			zMod.Normalize ();
			//Set Normal
			if (segment.normal.magnitude == 0) segment.normal = Vector3.forward;
			
			if (segment.normalMethod == SegmentNormal.CameraDirection) {
				// The normal points from the point toward the camera in local space, which turns
				// the ribbon to face that camera.
				normal = -((Vector3)points[i]-cameraPos).normalized;
				
				//Determine width mod
				widthMod = Vector3.Cross (zMod, normal)*llWidth/mSqrMag * points[i].w;
			}
			else {
				normal = segment.normal;
				widthMod = Vector3.Cross (zMod, normal)*llWidth/mSqrMag * points[i].w;
			}
			
			//Full width
			vertices[i*2] = vertex - (segment.bias*0.5f + 0.5f)* widthMod;
			vertices[i*2+1] = vertex + (1-(segment.bias*0.5f + 0.5f))* widthMod;
			
			//Tangents for shader pass?
			tangents[i*2] = tangents[i*2+1] = new Vector4 (widthMod.x, widthMod.y, widthMod.z, 1);
			
			//Optional UV generation
			if (segment.uvMapping == SegmentUVMapping.FollowMapping) {
				// U is the distance travelled along the path divided by width and uLength. For
				// example, points 2 apart with width 1 and uLength 1 give u = 0, 2, 4.
				if (i == 0) xLength = 0;
				else xLength = (vertex-lastPoint).magnitude;
				
				totalLength += xLength;
				uCoord = totalLength / llWidth / segment.uLength;
				
				//set UV
				uv[i*2] = new Vector2 (uCoord, segment.vRange.x);
				uv[i*2+1] = new Vector2 (uCoord, segment.vRange.y);
			}
			
			colors[i*2] = colors[i*2+1] = colour;
			//Triangles
			if (i < points.Length-1)
			{
				triangles[i*6] = i*2+2;
				triangles[i*6+1] = i*2+1;
				triangles[i*6+2] = i*2;
				triangles[i*6+3] = i*2+2;
				triangles[i*6+4] = i*2+3;
				triangles[i*6+5] = i*2+1;
			}
		}
		
		//Generate closed loop data
		if (segment.closed) {
			
			int index = vertices.Length-2;
			int tIndex = triangles.Length-6;
			
			vertices[index] = vertices[0];
			vertices[index+1] = vertices[1];
			
			if (segment.uvMapping == SegmentUVMapping.FollowMapping) {
				uCoord = segLength / llWidth / segment.uLength;
				
				uv[index] = new Vector2 (uCoord, segment.vRange.x);
				uv[index+1] = new Vector2 (uCoord, segment.vRange.y);
			}
			
			colors[index] = colors[0];
			colors[index+1] = colors[1];
			
			//Write final tris
			triangles[tIndex] = index;
			triangles[tIndex+1] = index-1;
			triangles[tIndex+2] = index-2;
			triangles[tIndex+3] = index;
			triangles[tIndex+4] = index+1;
			triangles[tIndex+5] = index-1;
		}
		
		//Other types of UV Mapping
		if (segment.uvMapping != SegmentUVMapping.FollowMapping) {
			//Find Bounds (only 2d)
			Vector2 size = new Vector2 (vertices[0].x, vertices[0].y);
			Vector2 pos = new Vector2 (vertices[0].x, vertices[0].y);
			Vector2 max;
			for (int i = 0; i < vertices.Length; i++) {
				size.x = Mathf.Min (vertices[i].x, size.x); size.y = Mathf.Min (vertices[i].y, size.y);
				 pos.x = Mathf.Max (vertices[i].x, pos.x); pos.y = Mathf.Max(vertices[i].y, pos.y);
			}
			max = new Vector2 (pos.x-size.x, pos.y-size.y);
			
			switch (segment.uvMapping) {
			
				case SegmentUVMapping.RelativePlanarMapping:
					//Find relative positions
					for (int i = 0; i < vertices.Length; i++) {
						// Relative mapping stretches the bounds to 0..uvScale. For example, a
						// vertex halfway across with scale 1 gets u = 0.5.
						uv[i] = new Vector2 ((vertices[i].x-size.x)/max.x*segment.uvScale.x, (vertices[i].y-size.y)/max.y*segment.uvScale.y) + segment.uvOffset;
					}
					break;
				
				case SegmentUVMapping.AbsolutePlanarMapping:
					//Find relative positions
					for (int i = 0; i < vertices.Length; i++) {
						// Absolute mapping divides the distance from the minimum corner by
						// uvScale. For example, 3 units with scale 2 gives u = 1.5.
						uv[i] = new Vector2 ((vertices[i].x-size.x)/segment.uvScale.x, (vertices[i].y-size.y)/segment.uvScale.y) + segment.uvOffset;
					}
					
					break;
			}
		}
		
		segmentMesh.AddMesh (vertices, triangles, uv, colors, tangents);
	}
	
	void OnDrawGizmosSelected ()
	{
		if (segments == null) return;
		// Lines are drawn in local space through the object's matrix. The closing edge of a closed
		// segment is not drawn.
		Gizmos.matrix = transform.localToWorldMatrix;
		foreach (Segment seg in segments) {
			
			Vector4[] points = seg.Points;
			
			for (int i = 0; i < points.Length-1; i++) {
				Gizmos.DrawLine (points[i],points[i+1]);
			}
		}
	}

	public class SegmentMesh {
		
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
		public Color[] colours;
		public Vector4[] tangents;
		
		public SegmentMesh (){}
		
		public void WriteToMesh (Mesh mesh)
		{
			mesh.Clear ();
			
			mesh.vertices = vertices;
			mesh.colors = colours;
			mesh.tangents = tangents;
			mesh.uv = uv;
			// Vertices are assigned before triangles because every triangle index must refer to a
			// vertex that already exists.
			mesh.triangles = triangles;
			
			mesh.RecalculateNormals ();
			mesh.RecalculateBounds ();
		}
		
		public void AddMesh (Vector3[] newVertices, int[] newTriangles, Vector2[] newUv, Color[] newColours, Vector4[] newTangents)
		{
			// Only vertices and UVs are checked against each other. Colours and tangents are
			// appended alongside them because UpdateSegment sizes all four arrays the same.
			if (newVertices.Length != newUv.Length || newTriangles.Length%3 != 0) return;
			int vertIndex = 0;
			
			
			if (vertices == null)
			{
				vertices = newVertices;
			}
			else
			{
				vertIndex = vertices.Length;
				System.Array.Resize<Vector3> (ref vertices, vertIndex+newVertices.Length);
				newVertices.CopyTo (vertices, vertIndex);
			}
			
			if (uv == null)
			{
				uv = newUv;
			}
			else
			{
				int uvIndex = uv.Length;
				System.Array.Resize<Vector2> (ref uv, uvIndex+newUv.Length);
				newUv.CopyTo (uv, uvIndex);
			}
			
			if (colours == null) {
				colours = newColours;
			}
			else {
				int uvIndex = colours.Length;
				System.Array.Resize<Color> (ref colours, uvIndex+newColours.Length);
				newColours.CopyTo (colours, uvIndex);
			}
			
			if (tangents == null) {
				tangents = newTangents;
			}
			else {
				int uvIndex = tangents.Length;
				System.Array.Resize<Vector4> (ref tangents, uvIndex+newTangents.Length);
				newTangents.CopyTo (tangents, uvIndex);
			}
			
			if (triangles == null)
			{
				triangles = newTriangles;
			}
			else
			{
				int trIndex = triangles.Length;
				
				for (int i = 0; i < newTriangles.Length; i++) 
					newTriangles[i] += vertIndex;
				
				trIndex = triangles.Length;
				
				System.Array.Resize<int>(ref triangles, trIndex+newTriangles.Length);
				newTriangles.CopyTo(triangles, trIndex);
			}
		}
	}
}
