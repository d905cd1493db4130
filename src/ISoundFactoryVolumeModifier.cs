using UnityEngine;

/// <summary>
/// The volume modifier interface.
/// </summary>
public interface ISoundFactoryVolumeModifier
{
    /// <summary>
    /// This method is invoked from a SoundFactorySource every time it recalculates volume.
    /// </summary>
    /// <param name="volume">The current calculated volume by the SoundFactorySource.</param>
    float ModifyVolume(ref float volume);
}
