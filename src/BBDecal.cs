/*
 * Decal geometry types: a vertex that carries position, normal, two UV sets, colour and tangent,
 * and a three-vertex triangle tied to the MeshRenderer it came from. BBDecalVertex.Lerp blends
 * every attribute at once, so a corner made where an edge is cut keeps all of its data. A triangle
 * can sort its corners against a plane and flip its winding to face a given normal. SetPlanes
 * caches each plane with that sorting, worked out from the vertex positions at the time of the
 * call.
 */
using UnityEngine;
using System;

public class BBDecalVertex {
	public Vector3 position;
	public Vector3 normal;
	public Vector2 uv;
	public Vector2 uv2;
	public Color colour;
	public Vector4 tangent;
	
	/// <summary>
	/// Fields not set here keep their defaults: zero vectors and a colour whose channels are all 0.
	/// </summary>
	public BBDecalVertex(Vector3 inPosition, Vector2 inUv) {
		position = inPosition;
		uv = inUv;
	}
	
	public BBDecalVertex(Vector3 inPosition) {
		position = inPosition;
	}
	
	public BBDecalVertex(Vector3 inPosition, Vector3 inNormal, Vector2 inUv, Vector2 inUv2, Color inColor, Vector4 inTangent) {
		position = inPosition;
		normal = inNormal;
		uv = inUv;
		uv2 = inUv2;
		colour = inColor;
		tangent = inTangent;
	}
	
	/// <summary>
	/// Blends component-wise, so the blended normal is not renormalized; t = 0.5 gives the midpoint
	/// of every attribute.
	/// </summary>
	public static BBDecalVertex Lerp(BBDecalVertex v1, BBDecalVertex v2, float t) {
		return new BBDecalVertex(
			Vector3.Lerp(v1.position, v2.position, t),
			Vector3.Lerp(v1.normal, v2.normal, t),
			Vector2.Lerp(v1.uv, v2.uv, t),
			Vector2.Lerp(v1.uv2, v2.uv2, t),
			Color.Lerp(v1.colour, v2.colour, t),
			Vector4.Lerp(v1.tangent, v2.tangent, t)
		);
	}
}

public class BBDecalTriangle {
	public BBDecalVertex[] verts;
	public System.Collections.Generic.List<BBDecalPlane> planes;
	/// <summary>
	/// Caches a plane with its per-corner sides and the number of corners not on its positive side.
	/// </summary>
	public class BBDecalPlane {
		public Plane plane;
		public bool[] sides;
		public int count;
		
		public BBDecalPlane(Plane plane, BBDecalTriangle triangle) {
			this.plane = plane;
			count = triangle.Sides(plane, out sides);
		}
	}
	
	public MeshRenderer sourceRenderer;
	public BBDecalTriangle(BBDecalVertex v0, 
							BBDecalVertex v1,
							BBDecalVertex v2,
							MeshRenderer renderer) {
		verts = new BBDecalVertex[3];
		verts[0] = v0;
		verts[1] = v1;
		verts[2] = v2;
		sourceRenderer = renderer;
	}
	
	public BBDecalTriangle(BBDecalVertex v0, 
							BBDecalVertex v1,
							BBDecalVertex v2,
							MeshRenderer renderer,
							System.Collections.Generic.List<BBDecalPlane> planes) {
		verts = new BBDecalVertex[3];
		verts[0] = v0;
		verts[1] = v1;
		verts[2] = v2;
		this.planes = planes;
		sourceRenderer = renderer;
	}
	
	public BBDecalTriangle(Vector3 v0, 
							Vector3 v1,
							Vector3 v2,
							MeshRenderer renderer) {
		verts = new BBDecalVertex[3];
		verts[0] = new BBDecalVertex(v0);
		verts[1] = new BBDecalVertex(v1);
		verts[2] = new BBDecalVertex(v2);
		sourceRenderer = renderer;
	}
	
	/// <summary>
	/// Counts corners for which GetSide is false, so a corner lying exactly on the plane is counted
	/// with those behind it.
	/// </summary>
	public int Sides(Plane plane, out bool[] sides) {
		sides = new bool[3];
		int count = 0;
		for (int i = 0; i < sides.Length; i++) {
			sides[i] = plane.GetSide(verts[i].position);
			if (!sides[i])
				count++;
		}
		return count;
	}

	public void AlignToNormal(Vector3 alignNormal) {
		// Face normal from the cross product of two edges; a zero-area triangle gives a zero
		// vector and a dot of 0, so it is never flipped.
		Vector3 triangleNormal = Vector3.Cross(verts[0].position - verts[1].position, verts[1].position - verts[2].position).normalized;
		if (Vector3.Dot(triangleNormal, alignNormal.normalized) < 0) {
			// Reversing swaps corners 0 and 2, which flips the winding and so the face normal.
			Array.Reverse(verts);
		}
	}
	
	/// <summary>
	/// Replaces any earlier list; cached sides do not follow later changes to verts, so call this
	/// after AlignToNormal.
	/// </summary>
	public void SetPlanes(Plane[] inPlanes) {
		planes = new System.Collections.Generic.List<BBDecalPlane>();
		for (int i = 0; i < inPlanes.Length; i++) {
			planes.Add(new BBDecalPlane(inPlanes[i], this));
		}
	}
}
