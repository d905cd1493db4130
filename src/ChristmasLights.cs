/*
 * Draws each light point as a camera-facing quad in one shared mesh, with the quad's size and
 * colour pulsing along an animation curve. OnValidate finds each named set's child objects and
 * copies their local positions into lightPositions. UpdateMesh runs every frame from Update and
 * once more from OnValidate. It flattens those positions into a single list in set order, builds
 * the quad topology once per mesh, and then rewrites vertices, normals and colours each frame. A
 * light hidden from the camera by a collider collapses to a point.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChristmasLights : MonoBehaviour {

	[System.Serializable]
	public class LightSet {
		public string name;
		public List<GameObject> points;
		public Vector3[] lightPositions;
		public Color color;
		public float phaseOffset;
	}

	public LightSet[] lights;
	/// <summary>
	/// Time.time is divided by this value, so with 0.5 the curve advances two units per second.
	/// </summary>
	public float phaseDuration = 0.5f;
	public AnimationCurve curve;
	public float ledSize = 0.05f;
	public float brightness = 1f;

	private int currentSet = 0;

	public bool getLights;


	private Camera flareCamera;

	private Mesh mesh;
	private MeshFilter filter;
	
	private Vector3[] vertices;
	private Vector3[] normals;
	private Color[] colors;

	/// <summary>
	/// Flat copy of every set's lightPositions in set order; the mesh loop walks it with one
	/// running index, so its order must match the lights array.
	/// </summary>
	private List<Vector3> points;

	void Awake()
	{
		flareCamera = Camera.main;
	}


	void Update () {
		UpdateMesh();
	}

	void OnValidate()
	{

		if(flareCamera == null)
		{
			flareCamera = Camera.main;
		}


		for(int i = 0; i < lights.Length; i++)
		{
			if(string.IsNullOrEmpty(lights[i].name))
			{
				continue;
			}
			// Children are collected only when the list is empty, so a hand-filled list is kept as
			// is.
			if(lights[i].points == null || lights[i].points.Count == 0)
			{
				// This includes this object's own transform, and the match is a substring test, so
				// "Red" also picks up "DarkRed1".
				Transform[] transforms = GetComponentsInChildren<Transform>();
				if(lights[i].points == null)
				{
					lights[i].points = new List<GameObject>();
				}
				foreach(Transform t in transforms)
				{
					if(t.name.Contains(lights[i].name))
					{
						lights[i].points.Add(t.gameObject);
					}
				}

				// Ordinal sort orders by character code, so "Red10" comes before "Red2".
				lights[i].points.Sort((GameObject x, GameObject y) => 
				{
					return string.CompareOrdinal(x.name, y.name);
				});
				
			}
			if(lights[i].points != null && lights[i].points.Count > 0)
			{
				// If no points were found, the previous lightPositions array is left in place.
				lights[i].lightPositions = new Vector3[lights[i].points.Count];
				for(int j = 0; j < lights[i].points.Count; j++)
				{
					lights[i].lightPositions[j] = lights[i].points[j].transform.localPosition;
				}
			}
		}
		// Dropping the mesh and the point list forces a rebuild, since the quad count may have changed.
		mesh = null;
		points = null;
		UpdateMesh();
	}


	void UpdateMesh()
	{
		if(flareCamera == null)
		{
			flareCamera = Camera.main;
			if(flareCamera == null){
				return;
			}
		}

		if(filter == null)
		{
			filter = GetComponent<MeshFilter>();
		}

		// Camera axes are brought into this object's space so the quads, built in mesh space, face
		// the camera.
		Vector3 up = transform.InverseTransformDirection(flareCamera.transform.up);
		Vector3 right = transform.InverseTransformDirection(flareCamera.transform.right);
		Vector3 forward = transform.InverseTransformDirection(-flareCamera.transform.forward);

		if(points == null)
		{
			points = new List<Vector3>();
		}
		// The flat point list is filled once, and again after OnValidate drops it.
		if(points.Count == 0)
		{
			for(int i = 0; i < lights.Length; i++)
			{
				for(int j = 0; j < lights[i].lightPositions.Length; j++)
				{
					points.Add(lights[i].lightPositions[j]);
				}
			}
		}

		// Each light uses four vertices; the buffers are reallocated only when the light count
		// changes.
		if(vertices == null || vertices.Length != points.Count * 4)
		{
			vertices = new Vector3[points.Count * 4];
		}
		if(normals == null || normals.Length != points.Count * 4)
		{
			normals = new Vector3[points.Count * 4];
		}
		if(colors == null || colors.Length != points.Count * 4)
		{
			colors = new Color[points.Count * 4];
		}

		// Triangles and UVs are set only when the mesh is created; the per-frame code below moves
		// only vertices, normals and colours.
		if(mesh == null)
		{
			mesh = new Mesh();
			mesh.name = "FlareMesh";
			mesh.Clear();
			Vector2[] uv = new Vector2[points.Count * 4];
			int[] indices = new int[points.Count * 6];

			for(int i = 0; i < points.Count; i++)
			{
				// Corners 0 to 3 are bottom-left, bottom-right, top-right and top-left, matching
				// the offsets below; the triangles are (0,3,1) and (3,2,1).
				indices[i*6] = i*4;
				indices[i*6+1] = i*4+3;
				indices[i*6+2] = i*4+1;
				indices[i*6+3] = i*4+3;
				indices[i*6+4] = i*4+2;
				indices[i*6+5] = i*4+1;

				uv[i*4] = Vector2.zero;
				uv[i*4+1] = Vector2.right;
				uv[i*4+2] = Vector2.one;
				uv[i*4+3] = Vector2.up;
			}
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = indices;
		}

		if(filter.sharedMesh != mesh)
		{
			filter.sharedMesh = mesh;
		}

		int index = 0;
		float flarePower = 0f;
		float linecast;
		float time = (Time.time / phaseDuration);
		Color c;
		Color white = Color.white;

		Vector3 cameraPosition = flareCamera.transform.position;

		// Seeding with the set index replays the same random values every frame, so each light
		// keeps a fixed jitter of up to 0.05. The global seed is restored after the loop.
		int seed = Random.seed;
		for(int i = 0; i < lights.Length; i++)
		{
			Random.seed = i;
			for(int j = 0; j < lights[i].lightPositions.Length; j++)
			{
				flarePower = curve.Evaluate(time + lights[i].phaseOffset + Random.value * 0.05f);
				// Eases the curve value upward: 0.5 becomes 1 - 0.25 = 0.75.
				flarePower = 1 - Mathf.Pow(1 - flarePower, 2);
				c = RetroMath.Lerp(lights[i].color, white, 0.5f);

				// If anything lies between the light and the camera, the factor is 0 and all four
				// corners collapse onto the light's centre.
				linecast = Physics.Linecast(transform.TransformPoint(points[index]), cameraPosition) ? 0 : 1;

				vertices[index*4] = points[index] + (-right - up)*ledSize * flarePower * linecast;
				vertices[index*4+1] = points[index] + (right - up)*ledSize * flarePower * linecast;
				vertices[index*4+2] = points[index] + (right + up)*ledSize * flarePower * linecast;
				vertices[index*4+3] = points[index] + (-right + up)*ledSize * flarePower * linecast;

				normals[index*4] = forward;
				normals[index*4+1] = forward;
				normals[index*4+2] = forward;
				normals[index*4+3] = forward;

				// The colour is scaled by the same pulse, so a light dims as it shrinks.
				colors[index*4] = c * flarePower;
				colors[index*4+1] = c * flarePower;
				colors[index*4+2] = c * flarePower;
				colors[index*4+3] = c * flarePower;


				index++;
			}
		}

		Random.seed = seed;

		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.colors = colors;
	}
}
