/*
 * Projects a decal whose outline is a user polygon in the local xy plane, extruded along +z from 0
 * to 1. Assigning Points stores the outline, may move some vertices, derives a normal and a
 * midpoint for each edge, and rebuilds. CalculateLocalDecal clips at z = 0 and z = 1 and then uses
 * those arrays to place one clip plane per edge. BuildMeshFromTriangles writes the result into
 * decalMesh, mapping generated UVs over the quad of the first four points, and the gizmo methods
 * draw the prism in local space.
 */
using System.Collections.Generic;
using UnityEngine;
using zalmeLio.Collections;

[AddComponentMenu("bbDecals/Decals/Free Form")]
public class BBDecalFreeForm : BBDecalBase
{
	[SerializeField()] Vector3[] points;
	[SerializeField()] Vector3[] normals;
	[SerializeField()] Vector3[] centers;

	/// <summary>
	/// User populated array vertexes containing the decal's bounds.
	/// </summary>
	/// <value></value>
	public Vector3[] Points
	{
		get
		{
			// A copy is returned, so editing it leaves the outline unchanged until it is assigned
			// back through the setter.
			return (Vector3[])points.Clone();
		}

		set
		{
			// The caller's array itself is kept and edited in place below, so that array also sees
			// any moved vertices.
			points = value;
			normals = new Vector3[points.Length];
			centers = new Vector3[points.Length];

			int a;
			int b;
			int len = points.Length;
			Vector3 forward = Vector3.forward;

			// Remove flat edges
			for(int i = 0; i < len; i++)
			{
				a = (i+1)%len;
				b = (i-1+len)%len;
				// The z of this cross product is positive where the outline turns the opposite way
				// to a counter-clockwise turn, which is a reflex corner for a counter-clockwise
				// outline. In the default square, point 0 gives cross((2,0,0), (0,−2,0)).z = −4,
				// so it is left alone. Such vertices are replaced by what DistancePointLine
				// returns for the line through their neighbours, and later iterations read the
				// moved values.
				if( Vector3.Cross(points[a]-points[i], points[i]-points[b]).z > 0.0f )
				{
					points[i] = BBDecalFunctions.DistancePointLine(points[i], points[a], points[b]);
				}
			}

			for(int i = 0; i < len; i++)
			{
				a = (i+1)%len;

				// This is the edge direction crossed with +z; for the default square's first edge,
				// (1,0,0) gives the normal (0,−1,0) with centre (0,−1,0), facing away from a
				// counter-clockwise outline.
				normals[i] = Vector3.Cross((points[a] - points[i]).normalized, forward);
				centers[i] = (points[i]+points[a])*0.5f;
			}

			CalculateDecal();
		}
	}

	void Reset()
	{
		// Unity calls Reset when the component is added or reset; a 2 × 2 square is assigned
		// through Points so normals and centers are derived as well.
		points = new Vector3[4];
		points[0] = new Vector3(-1.0f, -1.0f, 0.0f);
		points[1] = new Vector3(1.0f, -1.0f, 0.0f);
		points[2] = new Vector3(1.0f, 1.0f, 0.0f);
		points[3] = new Vector3(-1.0f, 1.0f, 0.0f);
		Points = points;
	}

	public override void CalculateLocalDecal()
	{
		// With maxAngle 60 the threshold is 0.5, so a normal along −z (dot −1) makes the filter
		// true and one along +z (dot 1) makes it false.
		float minAngle = Mathf.Cos(maxAngle * Mathf.Deg2Rad);

		// test direction of each surface first, skip if we aren't interested
		BBFaceFilter filter = (normal, center) => Vector3.Dot(Vector3.forward, normal) < minAngle;

		// operates on a local data set, we don't clip and keep track of
		// bounds because we don't know that info ahead of time
		List<BBDecalTriangle> decalTriangles = ListPool<BBDecalTriangle>.Get();
		List<BBDecalTriangle> clippedTris = ListPool<BBDecalTriangle>.Get();

		foreach (BBDecalReceiver bbdr in targetMeshes)
		{
			DecalTrianglesFromMesh(bbdr.transform, bbdr.sharedMesh, bbdr.sharedMesh.triangles, filter, clippedTris);
			decalTriangles.AddRange(clippedTris);
		}
		
		// Each clip is skipped once no triangles remain; the depth of the cut is fixed at one
		// local unit, from z = 0 to z = 1.
		if(decalTriangles.Count > 0)
			BBDecalFunctions.ClipDecalTriangles(new Plane(Vector3.forward, Vector3.forward), decalTriangles);

		if(decalTriangles.Count > 0)
			BBDecalFunctions.ClipDecalTriangles(new Plane(Vector3.back, Vector3.zero), decalTriangles);

		// One plane per edge passes through the edge's midpoint with the normal computed in the
		// Points setter.
		for(int i = 0; i < points.Length; i++)
		{
			if(decalTriangles.Count > 0)
			{
				BBDecalFunctions.ClipDecalTriangles(new Plane(normals[i], centers[i]), decalTriangles);
			}
		}

		VerifyComponents(true);

		ProcessLightmappedDecal(decalTriangles);
		BuildMeshFromTriangles(decalMesh, decalTriangles);
		

		meshFilter.sharedMesh = decalMesh;
	}

		/// <summary>
	/// creates a mesh from a list of decal triangles.
	/// </summary>
	public override void BuildMeshFromTriangles(Mesh targetMesh, List<BBDecalTriangle> tris)
	{
		Vector3[] verts = new Vector3[tris.Count * 3];
		Vector3[] normals = new Vector3[tris.Count * 3];
		Vector2[] uv = new Vector2[tris.Count * 3];
		Vector2[] uv2 = new Vector2[tris.Count * 3];
		Color[] colours = new Color[tris.Count * 3];
		int[] tri = new int[tris.Count * 3];
		int index = 0;
		float angle = maxAngle * Mathf.Deg2Rad / Mathf.PI;


		for (int i=0; i < tris.Count; i++)
		{
			for (int j2=0; j2 < 3; j2++)
			{
				index = i*3+j2;

				tri[index] = index;
				verts[index] = tris[i].verts[j2].position;
				// Unlike the other decal shapes, normals are normalized here, and no tangents are
				// written.
				normals[index] = tris[i].verts[j2].normal.normalized;

				if (colourOperation == BBDecalColourOperation.ReceiverColour)
					colours[index] = tris[i].verts[j2].colour;
				else if (colourOperation == BBDecalColourOperation.UserColour)
					colours[index] = colour;
				else if (colourOperation == BBDecalColourOperation.UserColourXReceiverColour)
					colours[index] = tris[i].verts[j2].colour * colour;

				if(fadeAtMaxAngle > 0)
				{
					colours[index].a = 1-Mathf.Pow((Mathf.Acos(Vector3.Dot(normals[index], -Vector3.forward)) / Mathf.PI) / angle, fadeAtMaxAngle);
				}
			}
		}


		if (uv1Operation == BBDecalUVOperation.Generated)
		{
			Vector2 uv0;
			Vector2 lr;

			for (int i=0; i < tris.Count; i++)
			{
				for (int j2=0; j2 < 3; j2++)
				{
					// Corners 0,1,3,2 are read as a bilinear quad, so this mapping follows only
					// the first four points; with fewer points, or where the inverse fails, u,v
					// falls back to local x,y shifted by 0.5.
					if(points.Length > 3 && BBDecalFunctions.InverseBilerp(points[0], points[1], points[3], points[2], verts[i*3 + j2], out uv0, out lr) > 0)
					{
						uv[i*3 + j2] = uv1Transform.TransformUV(uv0);
					}
					else
					{
						uv[i*3 + j2] = uv1Transform.TransformUV(new Vector2(verts[i*3 + j2].x + .5f, verts[i*3 + j2].y + .5f));
					}

					if (DecalData)
						uv[i*3 + j2] = DecalData.TransformPoint(uv[i*3 + j2]);
				}
			}
		}
		else if (uv1Operation == BBDecalUVOperation.UseReceiverUV1)
		{
			for (int i=0; i < tris.Count; i++)
			{
				for (int j=0; j < 3; j++)
					uv[i*3 + j] = tris[i].verts[j].uv;
			}
		}
		else if (uv1Operation == BBDecalUVOperation.UseReceiverUV2)
		{
			for (int i=0; i < tris.Count; i++)
			{
				for (int j=0; j < 3; j++)
					uv[i*3 + j] = tris[i].verts[j].uv2;
			}
		}
		
		if (uv2Operation == BBDecalUVOperation.Generated)
		{
			Vector2 uv0;
			Vector2 lr;

			for (int i=0; i < tris.Count; i++)
			{
				for (int j=0; j < 3; j++)
				{
					// This mirrors the uv1 mapping but uses uv2Transform.
					if(points.Length > 3 && BBDecalFunctions.InverseBilerp(points[0], points[1], points[3], points[2], verts[i*3 + j], out uv0, out lr) > 0)
					{
						uv2[i*3 + j] = uv2Transform.TransformUV(uv0);
					}
					else
					{
						uv2[i*3 + j] = uv2Transform.TransformUV(new Vector2(verts[i*3 + j].x + .5f, verts[i*3 + j].y + .5f));
					}

					if (DecalData != null)
						uv2[i*3 + j] = DecalData.TransformPoint(uv2[i*3 + j]);
				}
			}
		}
		else if (uv2Operation == BBDecalUVOperation.UseReceiverUV1)
		{
			for (int i=0; i < tris.Count; i++)
			{
				for (int j=0; j < 3; j++)
					uv2[i*3 + j] = tris[i].verts[j].uv;
			}
		}
		else if (uv2Operation == BBDecalUVOperation.UseReceiverUV2)
		{
			for (int i=0; i < tris.Count; i++)
			{
				for (int j=0; j < 3; j++)
					uv2[i*3 + j] = tris[i].verts[j].uv2;
			}
		}

		
		WeldAndOffset(ref verts, ref normals);

		targetMesh.Clear();
		targetMesh.vertices = verts;
		targetMesh.normals = normals;
		targetMesh.uv = uv;
		targetMesh.uv2 = uv2;
		targetMesh.colors = colours;
		targetMesh.triangles = tri;

	}

	void OnDrawGizmosSelected()
	{
		// Just draw the region boundaries
		Gizmos.matrix = transform.localToWorldMatrix;
		// Gizmos.matrix puts the local points in place, so each edge draws its bottom line, its
		// top line at z = 1 and an upright line at its first point.
		Gizmos.color = Color.white;
		int a;
		int len = points.Length;

		for(int i = 0; i < len; i++)
		{
			a = (i+1)%len;

			Gizmos.color = Color.white;

			Gizmos.DrawLine(points[i] + Vector3.forward, points[a] + Vector3.forward);
			Gizmos.DrawLine(points[i],  points[a]);
			Gizmos.DrawLine(points[i],  points[i] + Vector3.forward);
		}
	}

	void OnDrawGizmos()
	{
		// Draw the decal
		Gizmos.matrix = transform.localToWorldMatrix;
		int a;
		int len = points.Length;

		// A half-transparent black outline of the same prism is drawn even when the object is not
		// selected.
		Gizmos.color = new Color(0f, 0f, 0f, .5f);
		for(int i = 0; i < len; i++)
		{
			a = (i+1)%len;
			Gizmos.DrawLine(points[i] + Vector3.forward, points[a] + Vector3.forward);
			Gizmos.DrawLine(points[i],  points[a]);
			Gizmos.DrawLine(points[i],  points[i] + Vector3.forward);
		}
	}

}
