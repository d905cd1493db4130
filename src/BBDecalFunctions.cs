/*
 * Geometry helpers for building decals: clipping a triangle list against a plane, barycentric
 * weights, projecting a point onto a line and inverse bilinear mapping, plus a UV scale-and-offset
 * transform. ClipDecalTriangles rewrites the caller's list in place, keeping only what lies on the
 * negative side of the plane, so clipping against several planes in turn leaves their shared
 * region. It classifies corners with BBDecalTriangle.Sides, makes new corners with
 * BBDecalVertex.Lerp, and takes scratch lists from ListPool, releasing them before it returns.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using zalmeLio.Collections;

public static class BBDecalFunctions {
	/// <summary>
	/// InverseBilerp squares this to 1e-6 for its degeneracy tests; InRange and Approximately use
	/// it unsquared.
	/// </summary>
	public const float EPSILON = 0.001f;
	
	/// <summary>
	/// Ratios of unsigned sub-triangle areas, so x pairs with v3, y with v1 and z with v2:
	/// v1=(0,0,0), v2=(1,0,0), v3=(0,1,0), point=(0.25,0.25,0) gives (0.25, 0.5, 0.25), and the
	/// weights sum to 1 only for points inside the triangle.
	/// </summary>
	public static Vector3 BarycentricCoordinate(Vector3 point, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		var magnitudeArea = Vector3.Cross((v2 - v3), (v3 - v1)).magnitude;
        var x = Vector3.Cross((v1 - point), (v2 - point)).magnitude / magnitudeArea;
        var y = Vector3.Cross((v2 - point), (v3 - point)).magnitude / magnitudeArea;
		var z = Vector3.Cross((v3 - point), (v1 - point)).magnitude / magnitudeArea;
		return new Vector3(x, y, z);
	}
	
	/// <summary>
	/// Triangles that are kept whole stay the same objects; cut ones are rebuilt with the
	/// 4-argument constructor, so their planes list is null.
	/// </summary>
	public static void ClipDecalTriangles(Plane plane, List<BBDecalTriangle> triangles) {
		if (triangles.Count == 0)
			return;
		
		// The input is copied so that the caller's list can be cleared and refilled as output.
		List<BBDecalTriangle> srcTriangles = ListPool<BBDecalTriangle>.Get();
		srcTriangles.AddRange(triangles);
		triangles.Clear();
		
		bool[] sides;
		int count, nextCorner;
		BBDecalVertex v1, v2;
		Vector3 diff;
		float mag, rayDist;
		List<BBDecalVertex> vertices = ListPool<BBDecalVertex>.Get();
		foreach (var tri in srcTriangles) {
			count = tri.Sides(plane, out sides);
			vertices.Clear();

			// Zero means every corner is on the positive side, which is the side clipped away.
			if (count == 0) // we can discard this triangle
				continue;
			if (count == 3) {// the triangle is contained inside the plane, add it to the list
				triangles.Add(tri);
				continue;
			}
			
			// Walks each corner after the one before it, adding crossing points and kept corners
			// in order; with corner 0 cut away this yields [crossing on edge 2-0, crossing on edge
			// 1-0, v1, v2].
			for (int i = 0; i < 3; i++) {
                // The previous corner, with 0 wrapping round to 2.
                nextCorner = (i == 0) ? 2 : i - 1;
				if (!sides[i]) {
					v1 = tri.verts[i];
					v2 = tri.verts[nextCorner];
					
					if (sides[nextCorner]) {
						diff = v2.position - v1.position;
						mag = diff.magnitude;
						diff /= mag; // normalize direction
						
						// The ray starts at the kept corner and points at the cut one, so rayDist
						// / mag falls in 0..1 along the edge.
						plane.Raycast(new Ray(v1.position, diff), out rayDist);
						
						vertices.Add(BBDecalVertex.Lerp(v1, v2, rayDist / mag));
					}
					
					vertices.Add(v1);
				}
				else {
					if (!sides[nextCorner]) {
						v1 = tri.verts[nextCorner];
						v2 = tri.verts[i];
						
						diff = v2.position - v1.position;
						mag = diff.magnitude;
						diff /= mag; // normalize direction
						
						plane.Raycast(new Ray(v1.position, diff), out rayDist);
						
						vertices.Add(BBDecalVertex.Lerp(v1, v2, rayDist / mag));
					}
				}
			}
			
			// Two corners cut away leave three points; one cut away leaves four, split along the
			// shorter diagonal (0-2 or 1-3) into two triangles.
			if (vertices.Count == 3) {
				triangles.Add(new BBDecalTriangle(vertices[0], vertices[1], vertices[2], tri.sourceRenderer));
			}
            else if ((vertices[0].position - vertices[2].position).sqrMagnitude < (vertices[1].position - vertices[3].position).sqrMagnitude)
            {
                triangles.Add(new BBDecalTriangle(
                        vertices[0], vertices[1], vertices[2], tri.sourceRenderer
                        ));
                triangles.Add(new BBDecalTriangle(
                        vertices[2], vertices[3], vertices[0], tri.sourceRenderer
                        ));
            }
			else {
                triangles.Add(new BBDecalTriangle(
                        vertices[3], vertices[0], vertices[1], tri.sourceRenderer
                        ));
                triangles.Add(new BBDecalTriangle(
                        vertices[1], vertices[2], vertices[3], tri.sourceRenderer
                        ));
			}
		}
		
		ListPool<BBDecalVertex>.Release(vertices);
		ListPool<BBDecalTriangle>.Release(srcTriangles);
	}
	
	
	/// <summary>
	/// Returns the closest point on the unbounded line, not a distance: line (0,0,0)-(2,0,0) and
	/// point (3,1,0) give u = 6/4 = 1.5 and the result (3,0,0).
	/// </summary>
	public static Vector3 DistancePointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
		float length = Vector3.Distance(lineEnd, lineStart);
		float u = (((point.x - lineStart.x) * (lineEnd.x - lineStart.x)) + 
			((point.y - lineStart.y) * (lineEnd.y - lineStart.y)) + 
			((point.z - lineStart.z) * (lineEnd.z - lineStart.z))) / (length * length);
		
		return Vector3.Lerp(lineStart, lineEnd, u);
	}
	
	/// <summary>
	/// Finds u,v in the xy plane with p = bilinear(p0 at (0,0), p1 at (1,0), p2 at (0,1), p3 at
	/// (1,1)). Returns how many solutions lie inside the quad; uv is the first, uvAlt the second.
	/// </summary>
	public static int InverseBilerp(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p, out Vector2 uv, out Vector2 uvAlt) {
		// The Vector2 casts drop z, so the whole solve is done in the xy plane.
		Vector2 e = (Vector2)(p1 - p0);
		Vector2 f = (Vector2)(p2 - p0);
		Vector2 g = (Vector2)(p0 - p1 - p2 + p3);
		Vector2 h = (Vector2)(p - p0);
		uv = uvAlt = Vector2.zero;
		
		// h = u*e + v*f + u*v*g; crossing h - v*f with its direction e + v*g leaves a quadratic in v.
		float a = Vector2Cross(g, f);
		float b = Vector2Cross(h, g) + Vector2Cross(e, f);
		float c = Vector2Cross(h, e);
		float[] roots;
		
		// With a near zero the quadratic becomes linear in v.
		if (Mathf.Abs(a) < EPSILON * EPSILON) {
			if (Mathf.Abs(b) < EPSILON * EPSILON)
				return 0;
			roots = new float[] { -c / b };
		}
		else {
			float discriminant = b * b - 4 * a * c;
			if (discriminant < 0)
				return 0;
			float root = Mathf.Sqrt(discriminant);
			roots = new float[] { (-b + root) / (2 * a), (-b - root) / (2 * a) };
		}
		
		int found = 0;
		foreach (float v in roots) {
			Vector2 along = h - v * f;
			Vector2 direction = e + v * g;
			// Divides by the larger component of direction to keep the quotient stable.
			float u = Mathf.Abs(direction.x) > Mathf.Abs(direction.y) ? along.x / direction.x : along.y / direction.y;
			
			// Roots within EPSILON of 0..1 are accepted; a double root passes twice and fills both
			// outputs.
			if (!InRange(u, 0, 1) || !InRange(v, 0, 1))
				continue;
			if (found == 0)
				uv = new Vector2(u, v);
			else
				uvAlt = new Vector2(u, v);
			found++;
		}
		return found;
	}
	
	static bool InRange(float val, float range_min, float range_max) {
		return val + EPSILON >= range_min && val - EPSILON <= range_max;
	}
	
	static float Vector2Cross(Vector2 v1, Vector2 v2) {
		return (v1.x * v2.y) - (v1.y * v2.x);
	}
	
	/// <summary>
	/// Compares magnitudes only, so -0.5 matches 0.5.
	/// </summary>
	public static bool Approximately(float f, float target) {
		return Mathf.Abs(Mathf.Abs(f) - Mathf.Abs(target)) < EPSILON;
	}
}

[System.Serializable]
public class BBDecalUVTransform {
	public float x = 0;
	public float y = 0;
	public float width = 1;
	public float height = 1;
	
	/// <summary>
	/// Scales first, then offsets: uv (0.5,0.5) with width 0.25, height 0.5, x 0.1 and y 0 gives
	/// (0.225, 0.25).
	/// </summary>
	public Vector2 TransformUV(Vector2 uv) {
		return new Vector2(uv.x * width + x, uv.y * height + y);
	}
}
