/*
 * Builds one mesh of flat camera-facing quads, one quad for each segment that has exactly two
 * point transforms. OnEnable caches the MeshFilter and Camera.main, then runs UpdateMesh once.
 * UpdateMesh creates an empty SegmentMesh accumulator, and UpdateSegment appends four vertices,
 * four UVs and two triangles for each qualifying segment. WriteToMesh then replaces the mesh
 * contents. Segments with any other point count are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
[ExecuteInEditMode]
public class LineSegments : MonoBehaviour {
	
	[System.Serializable]
	public class Segment {
		public Transform[] points;
		public float width;
		public float uLength;
	}
	
	/// <summary>
	/// Grows vertex, triangle and UV arrays one piece at a time so several quads end up in a single
	/// mesh.
	/// </summary>
	public class SegmentMesh {
		
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv;
		
		public SegmentMesh (){}
		
		public void WriteToMesh (Mesh mesh)
		{
			// Clear comes first so the new vertex array never conflicts with triangles left from
			// the previous contents.
			mesh.Clear ();
			
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uv;
			
			mesh.RecalculateNormals ();
		}
		
		public void AddMesh (Vector3[] newVertices, int[] newTriangles, Vector2[] newUv)
		{
			// A vertex count that differs from the UV count, or a triangle list whose length is
			// not a multiple of 3, is dropped silently and the accumulator stays unchanged.
			if (newVertices.Length != newUv.Length || newTriangles.Length%3 != 0) return;
			int vertIndex = 0;
			
			
			// The first call adopts the caller's arrays by reference. Later calls resize the
			// arrays and copy the new data onto the end.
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
			
			if (triangles == null)
			{
				triangles = newTriangles;
			}
			else
			{
				int trIndex = triangles.Length;
				
				// New indices are shifted past the existing vertices, and this edits the caller's
				// array in place. For example, a second quad's indices 0..3 become 4..7.
				for (int i = 0; i < newTriangles.Length; i++) 
					newTriangles[i] += vertIndex;
				
				trIndex = triangles.Length;
				
				System.Array.Resize<int>(ref triangles, trIndex+newTriangles.Length);
				newTriangles.CopyTo(triangles, trIndex);
			}
		}
	}
	
	//References
	public Segment[] segments;
	public float width;
	public float uLength;
	
	MeshFilter meshFilter;
	Camera gameCamera;
	
	void OnEnable () 
	{
		meshFilter = GetComponent<MeshFilter> ();
		gameCamera = Camera.main;
		
		UpdateMesh ();
	}
	
	void Update () {
	
	}
	
	void UpdateMesh ()
	{
		SegmentMesh generated = new SegmentMesh ();
		
		foreach (Segment segment in segments) {
			if (segment.points.Length == 2) 
				UpdateSegment (segment, generated);
		}
		
		//Set Mesh
		if (meshFilter.sharedMesh == null) meshFilter.sharedMesh = new Mesh ();
		generated.WriteToMesh (meshFilter.mesh);
	
	}
	
	void UpdateSegment (Segment segment, SegmentMesh segmentMesh)
	{
		Vector3[] vertices = new Vector3[4];
		Vector2[] uv = new Vector2[4];
		int[] triangles = new int[6];
		
		//Remap local space
		Vector3 point1 = transform.InverseTransformPoint (segment.points[0].position);
		Vector3 point2 = transform.InverseTransformPoint (segment.points[1].position);

		Vector3 normal = point2 - point1;
		
		float length = normal.magnitude;
		// The per-segment width is multiplied by the component-wide width.
		float llWidth = segment.width * width;
		float uCoord = 0;
		
		normal /= length;
		
		Vector3 camFwd = gameCamera.transform.forward;
		
		// Crossing the line direction with the camera's forward gives a sideways vector
		// perpendicular to both, so the quad is seen face-on along the view direction. Half the
		// width goes to each side.
		Vector3 widthMod = Vector3.Cross (normal, camFwd) * llWidth * 0.5f;
		
		//Add Verts
		vertices[0] = point1 + widthMod;
		vertices[1] = point1 - widthMod;
		vertices[2] = point2 + widthMod;
		vertices[3] = point2 - widthMod;
		
		//Offset UV & cache
		uCoord = length/llWidth/(segment.uLength*uLength);
		uv[0] = new Vector2 (0, 0);
		uv[1] = new Vector2 (0, 1);
		uv[2] = new Vector2 (uCoord, 0);
		uv[3] = new Vector2 (uCoord, 1);
		
		//Triangles
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 1;
		triangles[4] = 3;
		triangles[5] = 2;
		
		segmentMesh.AddMesh (vertices, triangles, uv);
	}
}
