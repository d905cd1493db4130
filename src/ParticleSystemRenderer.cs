/*
 * Builds one mesh with a quad per particle slot, sized from the particle system's maxParticles,
 * and hands it to the mesh filter.
 */
using UnityEngine;

public class ParticleSystemRenderer : MonoBehaviour {

	[SerializeField] private ParticleSystem _system;
	[SerializeField] private MeshFilter _filter;

	private Mesh _mesh;

	// Use this for initialization
	void Start () {
		ValidateMesh ();
	}

	private void ValidateMesh(){
		if (_mesh == null) {
			_mesh = new Mesh();
			_mesh.name = "ParticleMesh";
		}

		int count = _system.maxParticles;
		int[] tris = new int[count * 6];
		Vector3[] vertices = new Vector3[count * 4];
		Vector2[] uvs = new Vector2[count * 4];

		// Each quad uses four vertices split into triangles (0,2,1) and (1,2,3); for i = 1 that
		// gives indices 4,6,5,5,6,7, with UVs at the four unit-square corners.
		for (int i = 0; i < count; i++) {
			tris[i * 6 + 0] = i*4 + 0;
			tris[i * 6 + 1] = i*4 + 0 + 2;
			tris[i * 6 + 2] = i*4 + 0 + 1;
			tris[i * 6 + 3] = i*4 + 0+1;
			tris[i * 6 + 4] = i*4 + 0+2;
			tris[i * 6 + 5] = i*4 + 0+3;

			uvs[i*4 + 0] = Vector2.zero;
			uvs[i*4 + 1] = Vector2.right;
			uvs[i*4 + 1+1] = Vector2.up;
			uvs[i*4 + 1+1+1] = Vector2.one;
		}

		_mesh.vertices = vertices;
		_mesh.uv = uvs;
		_mesh.triangles = tris;

		if(_filter != null){
			_filter.sharedMesh = _mesh;
		}
	}
}
