/*
 * Camera image effect that passes effect and color to the base class's material as _Effect and
 * _Color every frame. It then blits the source image through that material into the destination.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Color Adjustments/Advanced Sepia Tone")]
    public class AdvancedSepiaTone : ImageEffectBase
    {
        public float effect = 1.0f;
        public Vector4 color = new Vector4(0.191f, -0.054f, -0.221f, 0.0f);

        // Called by camera to apply image effect
        void OnRenderImage (RenderTexture source, RenderTexture destination)
        {
            material.SetFloat("_Effect", effect);
            material.SetVector("_Color", color);

            Graphics.Blit(source, destination, material);
        }
    }
}
