/*
 * Keeps a serialized path of points, each an origin with a normal, and shows it two ways: as gizmo
 * rays and joining lines drawn in this object's local space, and each frame as line renderer
 * vertices lifted off the surface along each normal by lineStandOff. SmoothNormals and PolyLine
 * read and change the same points array.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class MeshPaint : MonoBehaviour
{
  [Serializable]
  public class PaintPoint
  {
    public Vector3 origin;
    public Vector3 normal;
    
    public PaintPoint(Vector3 inOrigin, Vector3 inNormal)
    {
      origin = inOrigin;
      normal = inNormal;
    }

    public Ray ray
    {
      get { return new Ray(origin, normal); }
      set { origin = value.origin; normal = value.direction; }
    }
  }

  public PaintPoint[] points;
  public LineRenderer lineRenderer;
  public float lineStandOff = 0.1f;
  
  void OnDrawGizmos()
  {
    if(points == null)
      return;
    
    Gizmos.matrix = transform.localToWorldMatrix;
    
    for(int i = 0; i < points.Length; i++)
    {
      Gizmos.DrawRay(points[i].origin, points[i].normal * 0.1f);
    }

    for(int i = 1; i < points.Length; i++)
      Gizmos.DrawLine(points[i].origin, points[i - 1].origin);
  }

  /// <summary>
  /// Smooths in place from the second to the next-to-last point, so both end normals stay unchanged
  /// and each step already sees its smoothed left neighbour.
  /// </summary>
  public void SmoothNormals()
  {
    for(int i = 1; i < points.Length - 1; i++)
        points[i].normal = Vector3.Normalize(points[i - 1].normal + points[i].normal + points[i + 1].normal);
  }

  public void Update()
  {
    if(lineRenderer != null)
    {
      lineRenderer.SetVertexCount(points.Length);

      for(int i = 0; i < points.Length; i++)
      {
        lineRenderer.SetPosition(i, points[i].origin + points[i].normal * lineStandOff);
      }
    }
  }

  public Vector3[] PolyLine()
  {
    Vector3[] output = new Vector3[points.Length];
      
    for(int i = 0; i < points.Length; i++)
      output[i] = points[i].origin;
    
    return output;
  }
}
