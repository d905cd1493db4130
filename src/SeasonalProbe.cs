/*
 * Sets the scene skybox and ambient intensity when a season-change message arrives, then
 * re-renders the reflection probes found on Awake. It listens from Awake until it is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SeasonalProbe : MonoBehaviour {
    [Serializable]
    public class SeasonCubeMap : SeasonHandler.SeasonValue {
        public Material skybox;
        public float ambientEffect;
    }

    public List<SeasonCubeMap> cubemapActions;
    public Material defaultSkybox;
    public float defaultAmbientEffect;

    private List<ReflectionProbe> _probes;

    void Awake() {
        Messenger.AddListener<MessageSetSeason>(HandleSetSeason);
        // Probes are gathered only once, so probes added later are not re-rendered.
        _probes = new List<ReflectionProbe>(FindObjectsOfType<ReflectionProbe>());
    }

    void OnDestroy() {
        Messenger.RemoveListener<MessageSetSeason>(HandleSetSeason);
    }

    private void HandleSetSeason(MessageSetSeason message) {
        SeasonCubeMap action = cubemapActions.Find(action1 => action1.season == message.arenaSeason);
        if(action != null) {
            // A matching entry with no skybox falls back to defaultSkybox but still uses its own
            // ambientEffect.
            RenderSettings.skybox = action.skybox == null ? defaultSkybox : action.skybox;
            RenderSettings.ambientIntensity = action.ambientEffect;
        } else {
            RenderSettings.skybox = defaultSkybox;
            RenderSettings.ambientIntensity = defaultAmbientEffect;
        }

        _probes.ForEach(p => p.RenderProbe());

        // Probes are rendered a second time in a callback scheduled with SelneVio.NextThink using
        // 1.
        SelneVio.NextThink(1, () => {
            _probes.ForEach(p => p.RenderProbe());
        });
    }
}
