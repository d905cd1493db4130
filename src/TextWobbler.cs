/*
 * Declares a UI mesh effect whose ModifyMesh leaves the vertices unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWobbler : BaseMeshEffect
{
    public override void ModifyMesh(VertexHelper vh)
    {
        
    }
}
