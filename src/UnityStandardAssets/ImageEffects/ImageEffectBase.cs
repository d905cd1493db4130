using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof (Camera))]
    [AddComponentMenu("")] // Hide in menu
    public class ImageEffectBase : MonoBehaviour
    {
        // Called when start
        protected virtual void Start()
        {
            // Disable if we don't support image effects
            if (!SystemInfo.supportsImageEffects)
            {
                // Returning here skips the shader check, since the effect is already off.
                enabled = false;
                return;
            }

            // Disable if the shader is unsupported
            if (!shader || !shader.isSupported)
                enabled = false;
        }

        public Shader shader;
        private Material m_Material;
        /// <summary>
        /// Created on first use from shader. HideAndDontSave keeps it out of the scene file and
        /// stops it being unloaded with the scene, so OnDisable must destroy it.
        /// </summary>
        protected Material material 
        { 
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(shader);
                    m_Material.hideFlags = HideFlags.HideAndDontSave;
                }
                return m_Material;
            }
        }        

        // Called when need to destroy the material
        protected virtual void OnDisable()
        {
            if (m_Material)
            {
                // DestroyImmediate is used because this also runs in edit mode. The next access to
                // material builds a new one.
                DestroyImmediate(m_Material);
            }
        }
    }
}
