/*
 * Plays layered looping music whose loudness follows game state. Start launches a silent loop for
 * every track in the three lists, and Update then fades each source toward count × volumePerTile ×
 * volume. ReevaluateTracks fills in the counts: tile tracks count arena tiles of their type,
 * season tracks get 1 for the current season, and the general list gives 1 to the entry at
 * randomTrack. General tracks are also held at zero while GameController.InPlay is true.
 */
using UnityEngine;
using System;

public class MusicManager : MonoBehaviour
{
  public MusicTrack[] musicTileTracks;
  public MusicTrack[] musicSeasonTracks;
  public MusicTrack[] musicTracks;

  public int randomTrack;
  public float volume = 1.0f;
  
  static MusicManager _instance;
  
  public static MusicManager Instance
  {
    get { return _instance; }
  }

  void OnDisable()
  {
    // Clears the shared instance only when it points to this object, so disabling a second copy
    // leaves the registered one in place.
    if (_instance == this)
      _instance = null;
  }

  void OnEnable ()
  {
    // Master volume comes from saved prefs on every enable; with none saved it keeps its value.
    volume = PlayerPrefs.GetFloat ("MusicVolume", volume);
    // The first manager enabled becomes Instance; later ones are not published.
    if (_instance == null)
    _instance = this;
  }

  /// <summary>
  /// Editor default: one tile track per entry in HexTile.tileTypes, each at 1 volume per tile.
  /// </summary>
  void Reset()
  {
    musicTileTracks = new MusicTrack[HexTile.tileTypes.Length];
    for(int i = 0; i < HexTile.tileTypes.Length; i++)
    {
      musicTileTracks[i] = new MusicTrack();
      musicTileTracks[i].type = HexTile.tileTypes[i];
      musicTileTracks[i].volumePerTile = 1.0f;
    }
  }
  
  [Serializable]
  public class MusicTrack
  {
    public string type;
    [SoundPrototype]
    public string soundRegister;
    public float volumePerTile;

    [NonSerialized]
    public int count;
    [NonSerialized]
    public SoundFactoryInstance source;
    /// <summary>
    /// Time for a full 0-to-1 volume change, since Update moves the volume by deltaTime /
    /// transitionTime per frame.
    /// </summary>
    public float transitionTime = 1f;

    public MusicTrack()
    {
      type = string.Empty;
      soundRegister = string.Empty;
      volumePerTile = 1.0f;
    }
  }

  // Use this for initialization
  void Start ()
  {
    foreach(var tileTrack in musicTileTracks)
    {
      tileTrack.source = SoundFactory
          .Prefetch(tileTrack.soundRegister)
          .SetTransform(transform)
          .SetVolume(0.0f)
          .PlayLoop()
          .instance;
    }
    
    foreach(var seasonTrack in musicSeasonTracks)
    {
      seasonTrack.source = SoundFactory
          .Prefetch(seasonTrack.soundRegister)
          .SetTransform(transform)
          .SetVolume(0.0f)
          .PlayLoop()
          .instance;
    }
    
    foreach(var track in musicTracks)
    {
      track.source = SoundFactory
            .Prefetch(track.soundRegister)
            .SetTransform(transform)
            .SetVolume(0.0f)
            .PlayLoop()
            .instance;
    }

    randomTrack = 0;
    
    // Counts stay as set here until ReevaluateTracks runs again; Update only fades toward them.
    ReevaluateTracks();
  }

  // Update is called once per frame
  void Update () 
  {
    foreach(var tileTrack in musicTileTracks)
    {
      if(tileTrack.source != null)
      {
          // Example: 3 matching tiles, volumePerTile 0.2 and volume 1 give a target of 0.6; with
          // transitionTime 1 it is reached about 0.6 seconds after the count rises from zero.
          tileTrack.source.Volume = Mathf.MoveTowards(tileTrack.source.Volume, tileTrack.count * tileTrack.volumePerTile * volume, Time.deltaTime / tileTrack.transitionTime);
      }
    }
    
    foreach(var seasonTrack in musicSeasonTracks)
    {
      if(seasonTrack.source != null)
      {
          seasonTrack.source.Volume = Mathf.MoveTowards(seasonTrack.source.Volume, seasonTrack.count * seasonTrack.volumePerTile * volume, Time.deltaTime / seasonTrack.transitionTime);
      }
    }
    
    foreach(var track in musicTracks)
    {
      if(track != null && track.source != null)
      {
          track.source.Volume = Mathf.MoveTowards(track.source.Volume, track.count * track.volumePerTile * volume * (GameController.InPlay ? 0.0f : 1f), Time.deltaTime / track.transitionTime);
      }
    }
  }

  public void ReevaluateTracks()
  {
    foreach(MusicTrack track in musicTileTracks)
      track.count = 0;
    
    if(Arena.Instance != null && Arena.Instance.Tiles != null)
    {
      foreach(var tile in Arena.Instance.Tiles)
      {
        foreach(MusicTrack track in musicTileTracks)
        {
          if(tile.tileType == track.type)
            track.count++;
        }
      }
    }
    
    foreach(var track in musicSeasonTracks)
    {
      track.count = track.type == Arena.CurrentSeason.ToString() ? 1 : 0;
    }

    for(var i = 0; i < musicTracks.Length; i++)
      musicTracks[i].count = (i == randomTrack) ? 1 : 0;
  }
}
