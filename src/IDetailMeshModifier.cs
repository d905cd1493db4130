using UnityEngine;

/// <summary>
/// Interface for any BBDetail that implements a mesh modification.
/// </summary>
public interface IDetailMeshModifier
{
    /// <summary>
    /// Modify a mesh in-place.
    /// </summary>
    void ModifyDetailMesh(Mesh mesh);
}
