/*
 * Builds a decal mesh from receiver geometry inside a local box that is 2 × radius wide and high
 * and length deep along +z, with generated UVs that wrap around the z axis. Changing radius or
 * length calls CalculateDecal. CalculateLocalDecal gathers triangles from each usable receiver
 * through DecalTrianglesFromMesh, clips them with six planes and passes them through
 * ProcessLightmappedDecal. BuildMeshFromTriangles then writes them into decalMesh, which is put on
 * meshFilter. AlignAndRecalculate repeatedly turns the transform against the averaged mesh normal
 * and rebuilds.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using zalmeLio.Collections;

[AddComponentMenu("bbDecals/Decals/Cylinder")]
public class BBDecalCylinder : BBDecalBase
{
	[InspectorNote("Cylinder", "")]
	[SerializeField()] private float _radius = 1f;
	[SerializeField()] private float _length = 1f;

	public float radius
	{
		get { return _radius; }

		set
		{
			float p = _radius;
			_radius = value;

			// The decal rebuilds only when the value actually changes, so assigning the current
			// radius leaves the mesh as it is.
			if(_radius != p)
				CalculateDecal();
		}
	}

	public float length
	{
		get { return _length; }

		set
		{
			float p = _length;
			_length = value;

			if(_length != p)
				CalculateDecal();
		}
	}

	void DoNothing()
	{}

	/// <summary>
	/// Returns the world axis aligned bounding box for the decal.
	/// </summary>
	/// <value></value>
	public override Bounds bounds
	{
		get
		{
			// The box starts with zero size at the decal's origin and grows to the eight corners
			// of the local box, each taken to world space; with radius 1 and length 2 the local
			// corners are (±1, ±1, 0) and (±1, ±1, 2).
			Bounds b = new Bounds(transform.position, Vector3.zero);

			b.Encapsulate(transform.TransformPoint(Scale(new Vector3( .5f,  .5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3(-.5f,  .5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3(-.5f, -.5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3( .5f, -.5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3( .5f,  .5f,  1))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3(-.5f,  .5f,  1))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3(-.5f, -.5f,  1))));
			b.Encapsulate(transform.TransformPoint(Scale(new Vector3( .5f, -.5f,  1))));

			return b;
		}

	}

	Vector3 Scale(Vector3 value)
	{
		return Vector3.Scale(new Vector3(radius * 2, radius * 2, length), value);
	}

	public override void CalculateLocalDecal()
	{
		List<BBDecalTriangle> tris = ListPool<BBDecalTriangle>.Get();
		List<BBDecalTriangle> clippedTris = ListPool<BBDecalTriangle>.Get();

		// Entries that compare equal to null, destroyed Unity objects included, are removed from
		// targetMeshes itself, not just skipped.
		targetMeshes.RemoveAll(s => s == null);

		foreach (BBDecalReceiver bbdr in targetMeshes)
		{
			if (bbdr == null || bbdr.sharedMesh == null || bbdr.meshRenderer == null)
				continue;

			// No face filter is passed, so triangles are taken whichever way they face;
			// clippedTris is reused for each receiver and its contents are appended to tris.
			DecalTrianglesFromMesh(bbdr.transform, bbdr.sharedMesh, bbdr.sharedMesh.triangles, null, clippedTris);

			tris.AddRange(clippedTris);
		}

		ListPool<BBDecalTriangle>.Release(clippedTris);

		if (tris != null)
		{
			Vector2 bounds = CenterOffset;
			bounds.x = bounds.x * .5f + .5f;
			bounds.y = bounds.y * .5f + .5f;

			// The planes sit on the faces of the same box that bounds encloses, x and y within
			// ±radius and z from 0 to length, not on a round surface.
			Plane[] planes = new Plane[]
			{
				new Plane(Vector3.forward,	Vector3.forward * length),
				new Plane(Vector3.back,		Vector3.zero),
				new Plane(Vector3.right,	Vector3.right * radius),
				new Plane(Vector3.left,		Vector3.left * radius),
				new Plane(Vector3.down,		Vector3.down * radius),
				new Plane(Vector3.up,		Vector3.up * radius),
			};

			for (int i=0; i < planes.Length; i++)
			{
				if (tris.Count <= 0)
					break;

				BBDecalFunctions.ClipDecalTriangles(planes[i], tris);
			}
		}

		VerifyComponents(true);

		if (tris == null)
		{
			meshFilter.sharedMesh = null;
			return;
		}

		ProcessLightmappedDecal(tris);
		BuildMeshFromTriangles(decalMesh, tris);

		ListPool<BBDecalTriangle>.Release(tris);

		meshFilter.sharedMesh = decalMesh;

	}

	public override void BuildMeshFromTriangles(Mesh targetMesh, List<BBDecalTriangle> tris)
	{
		// Vertices are not shared: triangle i owns slots 3i to 3i+2 and the index buffer is simply
		// 0, 1, 2, …
		Vector3[] verts = new Vector3[tris.Count * 3];
		Vector3[] normals = new Vector3[tris.Count * 3];
		Vector2[] uv = new Vector2[tris.Count * 3];
		Vector2[] uv2 = new Vector2[tris.Count * 3];
		Vector4[] tangents = new Vector4[tris.Count * 3];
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
				normals[index] = tris[i].verts[j2].normal;

				tangents[index] = tris[i].verts[j2].tangent;

				if (colourOperation == BBDecalColourOperation.ReceiverColour)
					colours[index] = tris[i].verts[j2].colour;
				else if (colourOperation == BBDecalColourOperation.UserColour)
					colours[index] = colour;
				else if (colourOperation == BBDecalColourOperation.UserColourXReceiverColour)
					colours[index] = tris[i].verts[j2].colour * colour;

				if(fadeAtMaxAngle > 0)
				{
					// This alpha replaces the one set above and falls from 1 for a normal facing
					// −z; with maxAngle 90 (angle 0.5) and fadeAtMaxAngle 1, a normal 45° off −z
					// gives 1 − 0.25 / 0.5 = 0.5.
					colours[index].a = 1-Mathf.Pow((Mathf.Acos(Vector3.Dot(normals[index], -Vector3.forward)) / Mathf.PI) / angle, fadeAtMaxAngle);
				}
			}

		}

		if (uv1Operation == BBDecalUVOperation.Generated)
		{
			Vector3 v;
			Vector3 outerN;
			Plane p = new Plane();
			for (int i=0; i < tris.Count; i++)
			{
				// The triangle's centroid, flattened onto the xy plane, gives the direction around
				// the z axis that sets the triangle's base u.
				outerN = (verts[i*3 + 0] + verts[i*3 + 1] + verts[i*3 + 2]) / 3;
				outerN.z = 0;
				outerN.Normalize();

				float angleNorm = Vector3.Angle(Vector3.up, outerN)/360;
				if (outerN.x < 0)
					angleNorm = 1 - angleNorm;

				// Together with the mirror above, this gives u = 1 − angle/360 for x ≥ 0 and
				// angle/360 for x < 0: a centroid along +x (90°) gives 0.75, and one along −x
				// gives 0.25.
				angleNorm = (angleNorm - .5f)*-1 + .5f;
				float off = .5f;

				for (int j=0; j < 3; j++)
				{
					v = verts[i*3 + j];
					v.z = 0;
					v.Normalize();

					// Each vertex is offset from the centroid's u by its own angle to outerN,
					// signed by the side of the plane through the z axis and outerN, so a
					// triangle's u values stay together instead of splitting across the 0/1 seam.
					off = Vector3.Angle(outerN, v) / 360f;
					p.Set3Points(Vector3.zero, outerN, Vector3.forward);

					if (p.GetSide(v))
						off = -off;

					uv[i*3 + j].x = angleNorm + off;
					// v runs from 1 at z = 0 to 0 at z = length and is clamped outside that range;
					// with length 2, z = 0.5 gives 0.75.
					uv[i*3 + j].y = 1f - Mathf.InverseLerp(0, length, verts[i*3 + j].z);


					if (DecalData != null)
						uv[i*3 + j] = DecalData.TransformPoint(uv[i*3 + j]);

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
		
		// There is no Generated branch for uv2 here, so in that case uv2 stays all zeros.
		if (uv2Operation == BBDecalUVOperation.UseReceiverUV1)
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

		// Clearing first allows a vertex array shorter than the old triangles referenced;
		// triangles are set last so their indices refer to the new vertices.
		targetMesh.Clear();
		targetMesh.vertices = verts;
		targetMesh.normals = normals;
		targetMesh.tangents = tangents;
		targetMesh.uv = uv;
		targetMesh.uv2 = uv2;
		targetMesh.colors = colours;
		targetMesh.triangles = tri;

	}

	public void AlignAndRecalculate()
	{
		if (decalMesh == null)
			CalculateLocalDecal();

		for (int iterations=0; iterations < 20; iterations++)
		{
			// A rebuild that leaves no mesh, or an empty one, ends the alignment early.
			if (decalMesh == null || decalMesh.vertexCount == 0)
				return;

			Vector3[] normals = decalMesh.normals;
			Vector3 centerNormal = Vector3.zero;

			for (int i=0; i < normals.Length; i++)
				centerNormal += transform.TransformDirection(normals[i]);


			// Dividing by minus the count gives the negated mean world normal, so LookRotation
			// turns local +z into the surface: normals that all point up yield (0, −1, 0).
			centerNormal/= -normals.Length;

			transform.rotation = Quaternion.LookRotation(centerNormal, transform.up);
			// Each rebuild lets the next pass average the newly covered triangles; there is no
			// convergence test, so all 20 passes run unless the mesh empties.
			CalculateLocalDecal();
		}

	}

}
