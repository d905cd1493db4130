/*
 * Switches one named blob on a flare on or off to match the arena season. It applies this when
 * enabled or spawned, and again on each season-change message. The listener is removed on disable
 * or recycle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SeasonalFlare : MonoBehaviour {
    [SerializeField]
    private bbFlare flare;

    [SerializeField]
    private EnabledBlob defaultBlob;
    [SerializeField]
    private List<SeasonableBlob> seasonalBlobs = new List<SeasonableBlob>();

    [Serializable]
    public class EnabledBlob {
        public string blobName = string.Empty;
        public bool enabled = false;
    }
    [Serializable]
    public class SeasonableBlob : EnabledBlob {
        public Arena.Season season;
    }

    public void OnSpawn() {
        SetSeason();
        Messenger.AddListener<MessageSetSeason>(HandleSetSeason);
    }

    public void OnRecycle() {
        Messenger.RemoveListener<MessageSetSeason>(HandleSetSeason);
    }

    void OnEnable() {
        OnSpawn();
    }

    void OnDisable() {
        OnRecycle();
    }

    private void HandleSetSeason(MessageSetSeason message) {
        SetSeason(message.arenaSeason);
    }

    private void SetSeason() {
        SetSeason(Arena.CurrentSeason);
    }

    private void SetSeason(Arena.Season season) {
        // The first entry for the season wins. With none, defaultBlob's name and state are used,
        // so a season without an entry still sets a blob.
        EnabledBlob action = seasonalBlobs.Find((s) => s.season == season);
        if(action == null) {
            action = defaultBlob;
        }

        flare.EnableBlob(action.blobName, action.enabled);
    }
}
