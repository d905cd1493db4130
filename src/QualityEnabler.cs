/*
 * Switches behaviours and renderer materials according to the current quality level. On enable it
 * applies the active QualitySettings level and then listens for MessageSetQuality to reapply. Each
 * QualityItem decides one on/off state, then sets it on its behaviours and passes it to its
 * material settings.
 */
#pragma warning disable 219, 414
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Enables quality settings on a series of behaviours
/// </summary>
public class QualityEnabler : MonoBehaviour {
    [System.Serializable]
    public class MaterialSetting
    {
        public Renderer renderer;
        public int materialIndex;
        public Material enabledMaterial;
        public Material disabledMaterial;
        public bool useSharedMaterials = true;

        /// <summary>
        /// Swaps one material slot; a missing renderer or an index past the end of the array leaves
        /// the materials unchanged.
        /// </summary>
        public void Execute(bool enabledState)
        {
            if (renderer == null)
            {
                return;
            }

            Material[] materials = useSharedMaterials ? renderer.sharedMaterials : renderer.materials;
            if (materials.Length > materialIndex)
            {
                materials[materialIndex] = enabledState ? enabledMaterial : disabledMaterial;
            }

            // Renderer material arrays are returned as copies, so the edited array must be
            // assigned back for the swap to take effect.
            if (useSharedMaterials)
            {
                renderer.sharedMaterials = materials;
            }
            else
            {
                renderer.materials = materials;
            }
        }
    }

    [System.Serializable]
    public class QualityItem
    {
        [Tooltip("Is the behaviour enabled then the quality doesn't match?"), FormerlySerializedAs("defaultValue")]
        public bool enabledByDefault;
        [Tooltip("Is the behaviour enabled then the quality matches?"), FormerlySerializedAs("qualityValue")]
        public bool enabledOnQuality;
        public List<Behaviour> behaviours;
        public List<MaterialSetting> materialSettings;
        public bool nonMobileOnly;
		public List<int> qualities;

        /// <summary>
        /// Null behaviours are pruned first; e.g. with qualities {2, 3}, quality 3 uses
        /// enabledOnQuality and quality 1 uses enabledByDefault, and nonMobileOnly then forces
        /// false on mobile platforms.
        /// </summary>
        public void Execute(int quality)
        {
            behaviours.RemoveAll(b => b == null);
            bool enabled = qualities.Contains(quality) ? enabledOnQuality : enabledByDefault;
            if (nonMobileOnly && Application.isMobilePlatform && enabled) {
                enabled = false;
            }
            behaviours.ForEach(b => b.enabled = enabled);
            materialSettings.ForEach(b => b.Execute(enabled));
        }
    }

    /// <summary>
    /// Which behaviours to apply for each quality state
    /// </summary>
    public List<QualityItem> qualityItems;

	void OnEnable () {
		UpdateQuality(QualitySettings.GetQualityLevel());

		Messenger.AddListener<MessageSetQuality>(HandleSetQuality);
	}
	
	void OnDisable () {
		Messenger.RemoveListener<MessageSetQuality>(HandleSetQuality);
	}

	void HandleSetQuality(MessageSetQuality message) 
	{
		UpdateQuality(message.qualityLevel);
	}

	void UpdateQuality(int quality)
	{
        qualityItems.ForEach(q => q.Execute(quality));
	}
}
