/*
 * Stretches a mesh horizontally to fit a TextMesh's rendered width, clamped between xMin and xMax
 * on each side, and fits a BoxCollider around the result. Vertices beyond ±xRange are shifted
 * outward by half the width change, while inner vertices are scaled, so the outer ends keep their
 * shape. In play mode the first fit waits for sharedMesh, and Update refits whenever the text
 * changes; in edit mode only the collider is resized.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class ScaleMeshToText : MonoBehaviour {
    private MeshFilter _meshFilter;

    public TextMesh textMesh;
    public float xRange;
    public float xMin;
    public float xMax;

    private float diff;
    private float ratio;
    private float size;

    public MeshFilter meshFilter {
        get {
            if(_meshFilter == null) {
                _meshFilter = GetComponent<MeshFilter>();
            }
            return _meshFilter;
        }
    }

    public BoxCollider boxCollider {
        get {
            // Returns an existing BoxCollider. Any other collider type is destroyed and replaced
            // by a new BoxCollider, then the getter calls itself to return it.
            if(GetComponent<Collider>() as BoxCollider != null) return GetComponent<Collider>() as BoxCollider;
            
            // If we don't have a valid box collider, check if we have any other collider, and destroy it
            if(GetComponent<Collider>() != null) DestroyImmediate(GetComponent<Collider>());

            gameObject.AddComponent<BoxCollider>();
            return boxCollider;
        }
    }

    /// <summary>
    /// Full width of the mesh's stretchable middle, from -xRange to xRange.
    /// </summary>
    public float range {
        get {
            return xRange * 2;
        }
    }

    void ValidateCollider() {
        // Reading boxCollider on every instance in the scene makes each one get a BoxCollider.
        ScaleMeshToText[] validators = (ScaleMeshToText[])FindObjectsOfType(typeof(ScaleMeshToText));

        for(int i = 0; i < validators.Length; i++) {
            if(validators[i].boxCollider == null) {
                print("Processed " + name);
            }
        }
    }


    public Mesh sharedMesh;

    void Reset() {
        textMesh = GetComponentInChildren<TextMesh>();
    }

    /// <summary>
    /// Draws markers in local space: the ±xRange limits, the scaled inner edge in blue, the shifted
    /// outer edge in red, and ±half of xMax in green.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.DrawLine(new Vector3(-xRange, 0.25f, 0), new Vector3(-xRange, -0.25f, 0));
        Gizmos.DrawLine(new Vector3(xRange, 0.25f, 0), new Vector3(xRange, -0.25f, 0));

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(new Vector3(-xRange * ratio, 0.25f, 0), new Vector3(-xRange * ratio, -0.25f, 0));
        Gizmos.DrawLine(new Vector3(xRange * ratio, 0.25f, 0), new Vector3(xRange * ratio, -0.25f, 0));

        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(-xRange - diff * 0.5f, 0.2f, 0), new Vector3(-xRange - diff * 0.5f, -0.2f, 0));
        Gizmos.DrawLine(new Vector3(xRange + diff * 0.5f, 0.2f, 0), new Vector3(xRange + diff * 0.5f, -0.2f, 0));

        Gizmos.color = Color.green;
        Gizmos.DrawLine(new Vector3(-xMax * 0.5f, 0.15f, 0), new Vector3(-xMax * 0.5f, -0.15f, 0));
        Gizmos.DrawLine(new Vector3(xMax * 0.5f, 0.15f, 0), new Vector3(xMax * 0.5f, -0.15f, 0));
    }

    void Start() {
        UpdateScale();
    }

    IEnumerator Init() {
        // Waits frame by frame until sharedMesh is assigned, then fits once.
        while(sharedMesh == null) {
            yield return null;
        }

        UpdateScale();
    }

    void OnEnable() {
        if(Application.isPlaying) {
            StartCoroutine(Init());
        }


        // Assigned on every enable, in edit mode too, so the filter shows the source mesh before
        // any refit.
        meshFilter.sharedMesh = sharedMesh;

        ValidateCollider();
    }

    private string text = null;

    void UpdateScale() {
        if(sharedMesh == null) return;
        text = textMesh.text;

        // Mesh.vertices returns a copy of the source mesh's vertices, so each refit starts from
        // the original positions instead of building on the previous result.
        Vector3[] newVertices = sharedMesh.vertices;

        Renderer renderer = textMesh.GetComponent<Renderer>();
        Bounds bounds = renderer.bounds;
        // Width is clamped to between 2·xMin and 2·xMax in world units. For example, with xRange
        // 1, x scale 1 and text width 3, ratio = 3/2 = 1.5 and diff = 3 − 2 = 1. Outer vertices
        // then move 0.5 outward and inner ones scale by 1.5.
        size = Mathf.Clamp(bounds.size.x, xMin * 2, xMax * 2);

        ratio = size / (range * transform.localScale.x);
        diff = size / transform.localScale.x - range;

        // The bounds start at the first vertex rather than at the origin, so the collider encloses
        // only the mesh.
        Bounds _bound = new Bounds(newVertices[0], Vector3.zero);
        for(int i = 0; i < newVertices.Length; i++) {
            if(newVertices[i].x >= xRange) {
                newVertices[i].x += diff * 0.5f;
            } else if(newVertices[i].x <= -xRange) {
                newVertices[i].x -= diff * 0.5f;
            } else {
                newVertices[i].x *= ratio;
            }

            _bound.Encapsulate( newVertices[i] );
        }

        boxCollider.size = _bound.size;
        boxCollider.center = _bound.center;

        if(!Application.isPlaying) return;

        meshFilter.mesh.vertices = newVertices;
        meshFilter.mesh.RecalculateBounds();
        meshFilter.mesh.RecalculateNormals();
    }

    void Update() {
        // Refits only when the text differs from the one last fitted.
        if(text != textMesh.text) {
            UpdateScale();
        }
    }
}
