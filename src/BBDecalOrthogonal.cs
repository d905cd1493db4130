/*
 * Projects a decal onto receivers within a box of extent size in local space, running from z = 0
 * to size.z and shifted in x and y by CenterOffset. Changing size calls CalculateDecal.
 * CalculateLocalDecal gathers triangles that pass a facing filter, drops those whose bounding box
 * misses a depth box, and clips the rest with six planes. It then hands them to
 * ProcessLightmappedDecal and BuildMeshFromTriangles, which fills decalMesh with planar UVs scaled
 * by size. bounds encloses the same shifted box in world space, and AlignAndRecalculate turns the
 * transform against the mean normal and rebuilds up to 20 times.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("bbDecals/Decals/Orthogonal")]
public class BBDecalOrthogonal : BBDecalBase
{
	[SerializeField()] private Vector3 _size = Vector3.one;

	public Vector3 size
	{
		get { return _size; }

		set
		{
			Vector3 p = _size;
			_size = value;

			// The decal rebuilds only when the vector actually changes.
			if(_size != p)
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
			Bounds b = new Bounds(transform.position, Vector3.zero);

			// The offset shifts the unit box to match the clip planes. With CenterOffset (1, 1),
			// off becomes (−0.5, 0.5, 0), so local x spans −size.x to 0 and y spans 0 to size.y.
			// The planes in CalculateLocalDecal give the same spans, because bounds becomes (1, 1)
			// and bounds2 becomes (0, 0).
			Vector3 off = CenterOffset;
			off.x *= -.5f;
			off.y *= .5f;
			off.z = 0;

			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3( .5f,  .5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3(-.5f,  .5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3(-.5f, -.5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3( .5f, -.5f,  0))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3( .5f,  .5f,  1))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3(-.5f,  .5f,  1))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3(-.5f, -.5f,  1))));
			b.Encapsulate(transform.TransformPoint(Scale(off + new Vector3( .5f, -.5f,  1))));

			return b;
		}

	}

	Vector3 Scale(Vector3 value)
	{
		return Vector3.Scale(size, value);
	}

	public override void CalculateLocalDecal()
	{
		// As in the free-form decal, the threshold is the cosine of maxAngle, so 60 gives 0.5 and
		// the filter is true for normals facing back along −z.
		float minAngle = Mathf.Cos(maxAngle * Mathf.Deg2Rad);

		/// test direction of each surface first, skip if we aren't interested
		BBFaceFilter filter = (normal, center) => Vector3.Dot(Vector3.forward, normal) < minAngle;

		/// grab decal triangles for each receiver.
		List<BBDecalTriangle> unclipped = zalmeLio.Collections.ListPool<BBDecalTriangle>.Get();
		List<BBDecalTriangle> clippedTriangles = zalmeLio.Collections.ListPool<BBDecalTriangle>.Get();

		// Destroyed or null receivers are removed from the list itself.
		targetMeshes.RemoveAll(s => s == null);

		foreach (BBDecalReceiver bbdr in targetMeshes)
		{
			if (bbdr == null || bbdr.sharedMesh == null || bbdr.meshRenderer == null)
				continue;

			DecalTrianglesFromMesh(bbdr.transform, bbdr.sharedMesh, bbdr.sharedMesh.triangles, filter, clippedTriangles);
			unclipped.AddRange(clippedTriangles);
		}

		zalmeLio.Collections.ListPool<BBDecalTriangle>.Release(clippedTriangles);

		/// bounds filter
		List<BBDecalTriangle> decalTriangles = zalmeLio.Collections.ListPool<BBDecalTriangle>.Get();

		// The gathered triangles move into decalTriangles so that unclipped can be emptied and
		// refilled with only the triangles that pass the bounds test; decalTriangles is released
		// afterwards.
		decalTriangles.AddRange(unclipped);

		if (decalTriangles == null)
			return;

		unclipped.Clear();

		// The depth box ignores CenterOffset and spans ±size.x/2 and ±size.y/2 with z from 0 to
		// size.z; size (2, 2, 1) gives centre (0, 0, 0.5) and size (2, 2, 1).
		Bounds depthBounds = new Bounds(Scale(Vector3.forward * .5f), Scale(Vector3.one));
		Bounds triangleBounds = new Bounds();

		Vector3 boundsSize = Vector3.zero;

		foreach (BBDecalTriangle tri in decalTriangles)
		{
			// Resetting to zero size at the first vertex and encapsulating the other two makes the
			// box exactly this triangle's bounds, with nothing left over from the last triangle.
			triangleBounds.size = boundsSize;
			triangleBounds.center = tri.verts[0].position;
			triangleBounds.Encapsulate(tri.verts[1].position);
			triangleBounds.Encapsulate(tri.verts[2].position);

			if (depthBounds.Intersects(triangleBounds))
				unclipped.Add(tri);
		}

		zalmeLio.Collections.ListPool<BBDecalTriangle>.Release(decalTriangles);

		if (unclipped != null)
		{
			Vector2 bounds = CenterOffset;
			bounds.x = bounds.x * .5f + .5f;
			bounds.y = bounds.y * .5f + .5f;

			// bounds holds each axis's share below the centre and bounds2 the share above; with
			// CenterOffset zero both are 0.5, so the side planes sit at ±size/2.
			Vector2 bounds2 = new Vector2(1f-bounds.x, 1f-bounds.y);
			Plane[] planes = new Plane[]
			{
				new Plane(Vector3.forward,	Vector3.forward * size.z),
				new Plane(Vector3.back,		Vector3.zero),
				new Plane(Vector3.right,	Vector3.right * bounds2.x * size.x),
				new Plane(Vector3.left,		Vector3.left * bounds.x * size.x),
				new Plane(Vector3.down,		Vector3.down * bounds2.y * size.y),
				new Plane(Vector3.up,		Vector3.up * bounds.y * size.y),
			};

			for (int i=0; i < planes.Length; i++)
			{
				if (unclipped.Count <= 0)
					break;

				BBDecalFunctions.ClipDecalTriangles(planes[i], unclipped);
			}
		}

		VerifyComponents(true);

		if (unclipped == null)
		{
			meshFilter.sharedMesh = null;
			return;
		}

		ProcessLightmappedDecal(unclipped);
		BuildMeshFromTriangles(decalMesh, unclipped);
		zalmeLio.Collections.ListPool<BBDecalTriangle>.Release(unclipped);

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
					// This uses the same fade curve as the other decal shapes and overrides the
					// alpha chosen by the colour step.
					colours[index].a = 1-Mathf.Pow((Mathf.Acos(Vector3.Dot(normals[index], -Vector3.forward)) / Mathf.PI) / angle, fadeAtMaxAngle);
				}
			}
		}

		if (uv1Operation == BBDecalUVOperation.Generated)
		{
			for (int i=0; i < tris.Count; i++)
			{
				for (int j2=0; j2 < 3; j2++)
				{
					// Planar mapping scales the local x and y by size and adds 0.5: with size.x 4,
					// x = −2 gives 0, x = 1 gives 0.75 and x = 2 gives 1.
					uv[i*3 + j2] = uv1Transform.TransformUV(new Vector2(verts[i*3 + j2].x/size.x+.5f, verts[i*3 + j2].y/size.y+.5f));

					if (DecalData != null)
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
			for (int i=0; i < tris.Count; i++)
			{
				for (int j=0; j < 3; j++)
				{
					uv2[i*3 + j] = uv2Transform.TransformUV(new Vector2(verts[i*3 + j].x/size.x+.5f, verts[i*3 + j].y/size.y+.5f));

					if (DecalData)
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

		// Clearing first allows a vertex array shorter than the previous triangles used, and
		// triangles are assigned last.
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
			// A rebuild that yields no vertices stops the loop early; otherwise all 20 passes run.
			if (decalMesh == null || decalMesh.vertexCount == 0)
				return;

			Vector3[] normals = decalMesh.normals;
			Vector3 centerNormal = Vector3.zero;

			for (int i=0; i < normals.Length; i++)
				centerNormal += transform.TransformDirection(normals[i]);

			// The negated mean world normal becomes the new local +z; normals all pointing up give
			// (0, −1, 0), aiming the decal down.
			centerNormal/= -normals.Length;

			transform.rotation = Quaternion.LookRotation(centerNormal, transform.up);
			CalculateLocalDecal();
		}

	}
}
