/*
 * Tints every vertex of this object's mesh with one color. It gives the object its own copy of the
 * mesh, so the shared asset is left unchanged. Validate runs on Start and whenever an inspector
 * value changes.
 */
using UnityEngine;

public class MeshColor : MonoBehaviour
{
    public Color color = Color.white;

    public Mesh sharedMesh;
    Mesh mesh;
    MeshFilter filter;

    void OnValidate()
    {
        Validate();
    }

    void Validate()
    {
        if (filter == null)
        {
            filter = GetComponent<MeshFilter>();
        }
        if (sharedMesh == null)
        {
            sharedMesh = filter.sharedMesh;
        }
        if (sharedMesh != null)
        {
            // A copy is made when the filter still points at the original mesh or no copy exists
            // yet. After that the filter holds the copy, so later validations reuse it.
            if (sharedMesh == filter.sharedMesh || mesh == null)
            {
                mesh = Mesh.Instantiate(sharedMesh);
                mesh.name = name + " " + sharedMesh.name;
                filter.sharedMesh = mesh;
            }
        }

        if (mesh != null)
        {
            // Mesh.colors needs one color per vertex, so the array length matches vertexCount.
            Color[] colors = new Color[mesh.vertexCount];
            for (int x = 0; x < colors.Length; x++)
            {
                colors[x] = color;
            }
            mesh.colors = colors;
        }
    }

    void Start()
    {
        Validate();
    }
}
