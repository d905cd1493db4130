using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every decal shape: gathers receiver triangles in decal-local space, and the colour, uv
/// and offset options the shapes build their meshes with.
/// </summary>
public abstract class BBDecalBase : MonoBehaviour
{
	/// <summary>
	/// Decides per receiver face (decal-local normal and centre) whether it is kept.
	/// </summary>
	public delegate bool BBFaceFilter(Vector3 normal, Vector3 center);

	[SerializeField] protected List<BBDecalReceiver> targetMeshes = new List<BBDecalReceiver>();
	[SerializeField] protected BBDecalData decalData;
	[SerializeField] protected float maxAngle = 90f;
	[SerializeField] protected float fadeAtMaxAngle = 0f;
	[SerializeField] protected BBDecalColourOperation colourOperation;
	[SerializeField] protected Color colour = Color.white;
	[SerializeField] protected BBDecalUVOperation uv1Operation;
	[SerializeField] protected BBDecalUVOperation uv2Operation;
	[SerializeField] protected BBDecalUVTransform uv1Transform = new BBDecalUVTransform();
	[SerializeField] protected BBDecalUVTransform uv2Transform = new BBDecalUVTransform();
	[SerializeField] protected float offsetDistance = 0.001f;
	[SerializeField] protected bool smoothNormals = false;
	[SerializeField] protected bool useLightmap = false;
	[SerializeField] protected bool batchable = true;

	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;
	protected Mesh decalMesh;

	public BBDecalUVOperation Uv1Operation { get { return uv1Operation; } }
	public BBDecalUVOperation Uv2Operation { get { return uv2Operation; } }
	public bool UseLightmap { get { return useLightmap; } }
	public BBDecalUVTransform Uv1Transform { get { return uv1Transform; } }
	public BBDecalUVTransform Uv2Transform { get { return uv2Transform; } }
	public BBDecalColourOperation ColourOperation { get { return colourOperation; } }
	public Color Colour { get { return colour; } }
	public BBDecalData DecalData { get { return decalData; } }
	public float MaxAngle { get { return maxAngle; } }
	public float OffsetDistance { get { return offsetDistance; } }
	public bool SmoothNormals { get { return smoothNormals; } }
	public bool Batchable { get { return batchable; } }

	/// <summary>
	/// The lightmap the decal's own renderer samples; -1 when it has none.
	/// </summary>
	public int LightmapIndex
	{
		get
		{
			Renderer r = GetComponent<Renderer>();
			return r == null ? -1 : r.lightmapIndex;
		}
	}

	/// <summary>
	/// Shift of the decal box in -1..1 of its size, taken from the decal data so the generated
	/// uvs land exactly on the atlas region.
	/// </summary>
	public Vector2 CenterOffset
	{
		get { return decalData != null ? decalData.centerOffset : Vector2.zero; }
	}

	/// <summary>
	/// World axis aligned box around the decal; shapes that know their volume override it, others
	/// give the box of the generated mesh.
	/// </summary>
	public virtual Bounds bounds
	{
		get
		{
			Renderer r = GetComponent<Renderer>();
			return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
		}
	}

	public abstract void CalculateLocalDecal();

	public abstract void BuildMeshFromTriangles(Mesh targetMesh, List<BBDecalTriangle> tris);

	/// <summary>
	/// Rebuilds the decal mesh, then tells the dependants below the decal.
	/// </summary>
	public void CalculateDecal()
	{
		CalculateLocalDecal();

		foreach (IDecalDependant dependant in GetComponentsInChildren<IDecalDependant>())
			dependant.OnDecalUpdated();
	}

	/// <summary>
	/// Clears output, then fills it with the listed triangles of the receiver mesh moved into
	/// decal-local space, keeping those the filter accepts (all when it is null).
	/// </summary>
	protected void DecalTrianglesFromMesh(Transform receiver, Mesh mesh, int[] tris, BBFaceFilter filter, List<BBDecalTriangle> output)
	{
		output.Clear();

		Matrix4x4 toDecal = transform.worldToLocalMatrix * receiver.localToWorldMatrix;
		MeshRenderer source = receiver.GetComponent<MeshRenderer>();
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		Vector4[] tangents = mesh.tangents;
		Vector2[] uv = mesh.uv;
		Vector2[] uv2 = mesh.uv2;
		Color[] colours = mesh.colors;
		BBDecalVertex[] corners = new BBDecalVertex[3];

		for (int i = 0; i + 2 < tris.Length; i += 3)
		{
			for (int j = 0; j < 3; j++)
			{
				int v = tris[i + j];
				Vector4 tangent = v < tangents.Length ? tangents[v] : new Vector4();
				Vector3 t = toDecal.MultiplyVector(new Vector3(tangent.x, tangent.y, tangent.z));

				corners[j] = new BBDecalVertex(
					toDecal.MultiplyPoint3x4(vertices[v]),
					v < normals.Length ? toDecal.MultiplyVector(normals[v]).normalized : Vector3.zero,
					v < uv.Length ? uv[v] : Vector2.zero,
					v < uv2.Length ? uv2[v] : Vector2.zero,
					v < colours.Length ? colours[v] : Color.white,
					new Vector4(t.x, t.y, t.z, tangent.w));
			}

			Vector3 faceNormal = Vector3.Cross(corners[1].position - corners[0].position, corners[2].position - corners[0].position).normalized;

			// Meshes without normals get the face normal on each corner.
			if (normals.Length == 0)
			{
				for (int j = 0; j < 3; j++)
					corners[j].normal = faceNormal;
			}

			if (filter != null && !filter(faceNormal, (corners[0].position + corners[1].position + corners[2].position) / 3f))
				continue;

			output.Add(new BBDecalTriangle(corners[0], corners[1], corners[2], source));
		}
	}

	/// <summary>
	/// Keeps the arrays' lengths: with SmoothNormals, corners at the same place share their mean
	/// normal; then every corner is pushed OffsetDistance along its normal, off the receiver.
	/// </summary>
	protected void WeldAndOffset(ref Vector3[] verts, ref Vector3[] normals)
	{
		if (smoothNormals)
		{
			Dictionary<(int, int, int), Vector3> sums = new Dictionary<(int, int, int), Vector3>();
			(int, int, int)[] keys = new (int, int, int)[verts.Length];

			for (int i = 0; i < verts.Length; i++)
			{
				Vector3 cell = verts[i] / BBDecalFunctions.EPSILON;
				keys[i] = (Mathf.RoundToInt(cell.x), Mathf.RoundToInt(cell.y), Mathf.RoundToInt(cell.z));

				Vector3 sum;
				sums.TryGetValue(keys[i], out sum);
				sums[keys[i]] = sum + normals[i];
			}

			for (int i = 0; i < verts.Length; i++)
				normals[i] = sums[keys[i]].normalized;
		}

		for (int i = 0; i < verts.Length; i++)
			verts[i] += normals[i].normalized * offsetDistance;
	}

	/// <summary>
	/// Replaces the decal's fragments. A lightmapped decal is drawn by one fragment per receiver,
	/// each carrying that receiver's lightmap, and its own renderer is switched off.
	/// </summary>
	protected void ProcessLightmappedDecal(List<BBDecalTriangle> tris)
	{
		foreach (BBDecalFragment old in GetComponentsInChildren<BBDecalFragment>(true))
		{
			if (old.parent == this)
				Destroy(old.gameObject);
		}

		if (!useLightmap)
			return;

		Dictionary<MeshRenderer, List<BBDecalTriangle>> groups = new Dictionary<MeshRenderer, List<BBDecalTriangle>>();

		foreach (BBDecalTriangle tri in tris)
		{
			List<BBDecalTriangle> group;

			if (!groups.TryGetValue(tri.sourceRenderer, out group))
			{
				group = new List<BBDecalTriangle>();
				groups.Add(tri.sourceRenderer, group);
			}

			group.Add(tri);
		}

		foreach (List<BBDecalTriangle> group in groups.Values)
			BBDecalFragment.CreateFragment(this, group);

		if (meshRenderer != null)
			meshRenderer.enabled = false;
	}

	/// <summary>
	/// Finds or adds the filter and renderer and creates the decal mesh once; clear empties it for
	/// a rebuild.
	/// </summary>
	protected void VerifyComponents(bool clear)
	{
		if (meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();

			if (meshFilter == null)
				meshFilter = gameObject.AddComponent<MeshFilter>();
		}

		if (meshRenderer == null)
		{
			meshRenderer = GetComponent<MeshRenderer>();

			if (meshRenderer == null)
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}

		if (decalMesh == null)
		{
			decalMesh = new Mesh();
			decalMesh.name = "DecalMesh" + GetInstanceID();
		}

		if (clear)
			decalMesh.Clear();
	}
}
