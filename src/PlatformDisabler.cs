/*
 * Deactivates its own GameObject whenever it is enabled on a platform missing from the excluded
 * list, so it stays active only on listed platforms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class PlatformDisabler : MonoBehaviour
{
    [SerializeField]
    [FormerlySerializedAs("_includedPlatforms")]
    [Tooltip("These platforms won't be disabled when they are enabled by external calls")]
    private List<RuntimePlatform> _excludedPlatforms;

    void OnEnable()
    {
        if(!_excludedPlatforms.Contains(Application.platform))
        {
            gameObject.SetActive(false);
        }
    }
}
