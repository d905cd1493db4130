/*
 * Holds one player's saved progress: per-level metric tables, unlocked and not-yet-viewed item
 * lists, move replays, lives and a few UI flags. FromJsonObject rebuilds every field from a
 * JsonObject and ToJsonObject writes them back under the same keys, so any key renamed in one must
 * change in the other. Property setters and the unlock, theme and replay methods write to the
 * in-memory lists and then persist through Profiles.SaveCurrentProfile or Profiles.SaveProfile.
 * Completion and crown checks read the stars, moves and berry tables against the level data in
 * Profiles.Instance.levels.
 */
#pragma warning disable 219, 414
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Assertions;
using PelviVio;

[System.Serializable]
public class Profile : ProfileData 
{
	/// <summary>
	/// Number of entries playerLives is created with and refilled to when a loaded profile has
	/// none.
	/// </summary>
	public static readonly int InitialLives = 12;

	//owning
	protected int _lastLevel;
	/// <summary>
	/// Selected theme index, stored in JSON under the key "season" rather than "theme".
	/// </summary>
	protected int _theme;
	protected int _currentLevelPage;
	protected int _currentCustomization;
	protected bool _firstTimeRun;
	protected bool _seenCrowningMessage;
	protected bool _seenLimitedUndoMessage;

	/// <summary>
	/// Metric tables are rebuilt empty by Initialize and by FromJsonObject whenever their key is
	/// absent, so they are not null after either call.
	/// </summary>
	public ProfileData.Metric metrics;
	public ProfileData.Metric achievements;
	public ProfileData.MetricInt spriteParts;
	public ProfileData.MetricInt spriteColors;
	public ProfileData.MetricInt moves;
	public ProfileData.MetricInt berry;
	/// <summary>
	/// Star count per level, keyed by the two-digit level id built in IsCrowned (level 7 becomes
	/// "07"); TotalStars and CompletedLevelCount both read it.
	/// </summary>
	public ProfileData.MetricInt stars;
	public ProfileData.MetricInt seenHelpSigns;

	/// <summary>
	/// Unlock lists are kept in ascending order by the Unlock methods, and FromJsonObject puts
	/// index 0 back at the front if it is missing.
	/// </summary>
	public List<int> unlockedThemes;
	public List<int> unlockedSprites;
	public List<int> unlockedLevels;

	/// <summary>
	/// Indices unlocked but not yet viewed; Show* methods add to them and the Clear* methods remove
	/// them.
	/// </summary>
	public List<int> newThemes;
	public List<int> newSpriteWings;
	public List<int> newSpriteFlares;
	public List<int> newSpriteTrails;
	public List<int> newLevels;
	/// <summary>
	/// Replays are saved as encoded strings under the key "replay"; see Replay.ToDataString.
	/// </summary>
	public List<Replay> replays;
	public List<int> playerLives;

	//constructors
	public Profile()
	{
		// Resets every field to a fresh-profile state before any load replaces them.
		Initialize(-1);
	}

	public int lastLevel
	{
		get { return _lastLevel; }
		// Each setter below persists at once through Profiles.SaveCurrentProfile, so assigning in
		// a loop saves once per assignment.
		set 
		{
			_lastLevel = value;
			Profiles.SaveCurrentProfile();
		}
	}

	/// <summary>
	/// Read-only; it changes through SetTheme or the date-based theme handling in FromJsonObject.
	/// </summary>
	public int theme
	{
		get { return _theme; }
	}

	public int currentLevelPage
	{
		get { return _currentLevelPage; }
		set 
		{ 
			_currentLevelPage = value;
			Profiles.SaveCurrentProfile();
		}
	}

	public int currentCustomization
	{
		get { return _currentCustomization; }
		set 
		{
			_currentCustomization = value;
			Profiles.SaveCurrentProfile();
		}
	}

	public bool firstTimeRun
	{
		get { return _firstTimeRun; }
		set { 
			_firstTimeRun = value;
			Profiles.SaveCurrentProfile();
		}
	}

	public bool seenCrowningMessage
	{
		get { return _seenCrowningMessage; }
		set { 
			_seenCrowningMessage = value;
			Profiles.SaveCurrentProfile();
		}
	}

	public bool seenLimitedUndoMessage
	{
		get { return _seenLimitedUndoMessage; }
		set { 
			_seenLimitedUndoMessage = value;
			Profiles.SaveCurrentProfile();
		}
	}

	/// <summary>
	/// Builds empty metric tables and lists, marks the profile as a first run, and sets theme,
	/// level page and last level to 0.
	/// </summary>
	public override void Initialize(int index)
	{
		base.Initialize (index);

		metrics = new ProfileData.Metric ();
        achievements = new ProfileData.Metric();
        moves = new ProfileData.MetricInt ();
        stars = new ProfileData.MetricInt ();
        berry = new ProfileData.MetricInt();
		seenHelpSigns = new ProfileData.MetricInt();
		spriteParts = new ProfileData.MetricInt ();
		spriteColors = new ProfileData.MetricInt ();
        unlockedThemes = new List<int>();
		unlockedSprites = new List<int>();
		unlockedLevels = new List<int>();

		if (!unlockedSprites.Contains(0))
		{
			unlockedLevels.Insert (0, 0);
		}

		newThemes = new List<int>();
		newSpriteWings = new List<int>();
		newSpriteFlares = new List<int>();
		newSpriteTrails = new List<int>();
		_lastLevel = 0;
		replays = new List<Replay>();
		_theme = 0;

		_currentLevelPage = 0;
		_firstTimeRun = true;
		_seenCrowningMessage = false;
        playerLives = new List<int>(InitialLives);
        playerLives.Fill(0, InitialLives);

		_seenLimitedUndoMessage = false;
	}

	/// <summary>
	/// Keys that are absent fall back to empty tables or the given defaults, so a partial or older
	/// save still loads; firstTimeRun alone defaults to true.
	/// </summary>
	public override void FromJsonObject(JsonObject obj)
	{
		JsonElement child;

		if (obj.TryGetValue ("metrics", out child)) {
			metrics = new ProfileData.Metric (child);
		} else {
			metrics = new ProfileData.Metric ();
		}

        if (obj.TryGetValue("achievements", out child))
        {
            achievements = new ProfileData.Metric(child);
        }
        else
        {
            achievements = new ProfileData.Metric();
        }

        if (obj.TryGetValue("moves", out child)) {
			moves = new ProfileData.MetricInt (child);
		} else {
			moves = new ProfileData.MetricInt ();
		}

        if (obj.TryGetValue("stars", out child)) {
			stars = new ProfileData.MetricInt (child);
		} else {
			stars = new ProfileData.MetricInt ();
		}

		if (obj.TryGetValue ("berry", out child)) {
			berry = new ProfileData.MetricInt (child);
		} else {
			berry = new ProfileData.MetricInt ();
		}

		if (obj.TryGetValue ("spriteParts", out child)) {
			spriteParts = new ProfileData.MetricInt (child);
		} else {
			spriteParts = new ProfileData.MetricInt ();
		}

		if (obj.TryGetValue ("spriteColors", out child)) {
			spriteColors = new ProfileData.MetricInt (child);
		} else {
			spriteColors = new ProfileData.MetricInt ();
		}

		if (obj.TryGetValue ("seenHelpSigns", out child)) {
			seenHelpSigns = new ProfileData.MetricInt (child);
		} else {
			seenHelpSigns = new ProfileData.MetricInt ();
		}

        // Guarantees index 0 is in each unlock list, so a default theme, sprite and level are
        // always reachable even from an empty save.
        unlockedThemes = LoadIntData(obj, "unlockedThemes");
		if (!unlockedThemes.Contains(0))
		{
			unlockedThemes.Insert (0, 0);
		}

		unlockedSprites = LoadIntData (obj, "unlockedSprites");
		if (!unlockedSprites.Contains(0))
		{
			unlockedSprites.Insert (0, 0);
		}

		unlockedLevels = LoadIntData (obj, "unlockedLevels");
		if (!unlockedLevels.Contains(0))
		{
			unlockedLevels.Insert (0, 0);
		}

		newThemes = LoadIntData (obj, "newThemes");
		newSpriteWings = LoadIntData (obj, "newSpriteWings");
		newSpriteFlares = LoadIntData (obj, "newSpriteFlares");
		newSpriteTrails = LoadIntData (obj, "newSpriteTrails");
		_lastLevel = LoadInt (obj, "lastLevel", 0);

		// Each string is decoded by the Replay(string) constructor; strings too short to hold a
		// level and a move yield a replay with level -1.
		List<string> stringReplays = LoadStringData (obj, "replay");
		replays = stringReplays.ConvertAll<Replay> ((string r) => { return new Replay(r); });

		_currentLevelPage = LoadInt (obj, "currentLevelPage", 0);
		_currentCustomization = LoadInt (obj, "currentCustomization", 0);
		_theme = LoadInt (obj, "season", 0);

		_seenCrowningMessage = LoadBool (obj, "seenCrowningMessage");
		_firstTimeRun = obj.Get ("firstTimeRun", true);

		// Reuses the list LoadIntData returns; it is refilled only when the save held no lives at
		// all.
		playerLives = LoadIntData (obj, "playerLives");
		if (playerLives.Count == 0)
		{
            playerLives.Fill(0, InitialLives);
		}

		_seenLimitedUndoMessage = LoadBool (obj, "seenLimitedUndoMessage");

		Debug.LogFormat("{0} completed levels", CompletedLevelCount);

		// Reconciles date-limited themes on every load: a theme whose date window is open is added
		// and becomes the active theme, and one whose window has closed is removed and the active
		// theme falls back to the first remaining entry.
		List<UnlockManager.Unlock> themeUnlocks = UnlockManager.GetAllOfType(Unlockable.Theme).FindAll(u => {
				return u.unlockEvent == UnlockEvent.Date;
		});
		foreach (UnlockManager.Unlock unlock in themeUnlocks)
		{
			if (unlock.DateUnlocked() && !unlockedThemes.Contains(unlock.index))
			{
				unlockedThemes.Add (unlock.index);
				_theme = unlock.index;
			}
			else if (!unlock.DateUnlocked() && unlockedThemes.Contains(unlock.index))
			{
				unlockedThemes.RemoveAll(t => t == unlock.index);
				_theme = unlockedThemes [0];
			}
		}
	}

    /// <summary>
    /// Counts crowned levels 0 to 59 on the current profile, and only once the crowning message has
    /// been seen, logging when all 60 are crowned.
    /// </summary>
    public void CheckCrownedAll()
    {
        if (Profiles.CurrentProfile.seenCrowningMessage)
        {
            uint crownedCount = 0;
            for (int i = 0; i < 60; ++i)
            {
                if (Profiles.CurrentProfile.IsCrowned(i))
                {
                    crownedCount++;
                }
            }

            if (crownedCount == 60)
            {
                Debug.Log("Got CROWN 60");
            }
        }
    }

	/// <summary>
	/// Starts from the base class object and adds each field under the key FromJsonObject reads;
	/// the theme goes out as "season".
	/// </summary>
	public override JsonObject ToJsonObject()
	{
		JsonObject json = base.ToJsonObject ();

		json.Add ("metrics", this.metrics.ToJson());
		json.Add ("achievements", this.achievements.ToJson());
		json.Add ("moves", this.moves.ToJson());
		json.Add ("stars", this.stars.ToJson());
		json.Add ("berry", this.berry.ToJson());
		json.Add ("seenHelpSigns", this.seenHelpSigns.ToJson());
		json.Add ("spriteParts", this.spriteParts.ToJson());
		json.Add ("spriteColors", this.spriteColors.ToJson());

		json.Add ("unlockedThemes", SaveData(unlockedThemes));
		json.Add ("unlockedSprites", SaveData(unlockedSprites));
		json.Add ("unlockedLevels", SaveData(unlockedLevels));

		json.Add ("newThemes", SaveData(newThemes));
		json.Add ("newSpriteWings", SaveData(newSpriteWings));
		json.Add ("newSpriteFlares", SaveData(newSpriteFlares));
		json.Add ("newSpriteTrails", SaveData(newSpriteTrails));
		json.Add ("lastLevel", lastLevel);

		json.Add ("replay", SaveData(ConvertReplays (replays)));
		json.Add ("currentLevelPage", currentLevelPage);
		json.Add ("season", theme);
		json.Add ("seenCrowningMessage", _seenCrowningMessage);
		json.Add ("firstTimeRun", _firstTimeRun);
		json.Add ("currentCustomization", currentCustomization);
		json.Add ("seenLimitedUndoMessage", _seenLimitedUndoMessage);
		json.Add ("playerLives", SaveData(playerLives));

		return json;
	}

	/// <summary>
	/// Sums stars over every level entry, e.g. {"00":3, "01":0, "02":2} gives 5.
	/// </summary>
	public int TotalStars
	{
		get
		{
			int starCount = 0;
			foreach(KeyValuePair<string, int> kvp in stars.metrics)
			{
				starCount += kvp.Value;
			}
			return starCount;
		}
	}

	/// <summary>
	/// Counts entries with at least one star; the same example gives 2, since a 0 entry means the
	/// level is recorded but not completed.
	/// </summary>
	public int CompletedLevelCount
	{
		get
		{
			int levelCount = 0;
			foreach(KeyValuePair<string, int> kvp in stars.metrics)
			{
				if (kvp.Value > 0)
				{
					++levelCount;
				}
			}
			return levelCount;
		}
	}

	/// <summary>
	/// True once completed levels reach or pass the number of levels in the current LevelSet.
	/// </summary>
	public bool AllLevelsComplete
	{
		get{
			return Profiles.Instance.levels.Count <= CompletedLevelCount;
		}
	}

	/// <summary>
	/// Encodes each replay with Replay.ToDataString in list order, for storage under "replay".
	/// </summary>
	public List<string> ConvertReplays(List<Replay> replays)
	{
		List<string> result = new List<string>();
		foreach (Replay r in replays)
		{
			result.Add (r.ToDataString());
		}
		return result;
	}

	/// <summary>
	/// A repeat unlock logs and returns early, so the analytics event, save and "new" marking
	/// happen once per sprite.
	/// </summary>
	public void UnlockSprite(int spriteIndex)
	{
		if (unlockedSprites == null)
		{
			unlockedSprites = new List<int>();
		}

		Debug.Log (string.Format("Sprite {0}", spriteIndex));
		if (IsSpriteUnlocked(spriteIndex))
		{
			Debug.Log ("Unlocked");
			return;
		}

        string eventName = "Unlock";
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("Sprite", spriteIndex);

        Analytics.CustomEvent(eventName, param);

		unlockedSprites.Add (spriteIndex);
		// Keeps the list in ascending index order after each insert.
		unlockedSprites.Sort (delegate(int x, int y) {
			return x - y;
		});

		Profiles.SaveCurrentProfile ();

		// Marks the sprite as new for every wisp part at once, so each customisation tab can show
		// it.
		ShowNewSprite (spriteIndex);
	}

	public bool IsSpriteUnlocked(int spriteIndex)
	{
		return unlockedSprites != null && unlockedSprites.Contains (spriteIndex);
	}

	/// <summary>
	/// Part names "WispWing", "WispFlare" and "WispTrail" select the matching new-item list; any
	/// other name logs and returns false.
	/// </summary>
	public bool HasNewSprite(string part)
	{
		if (part == "WispWing")
		{
			if (newSpriteWings == null)
				return false;

			return newSpriteWings.Count > 0;
		}
		else if (part == "WispFlare")
		{
			if (newSpriteFlares == null)
				return false;

			return newSpriteFlares.Count > 0;
		}
		else if (part == "WispTrail")
		{
			if (newSpriteTrails == null)
				return false;

			return newSpriteTrails.Count > 0;
		}

        Debug.Log(string.Format("HasNewSprite: {0} is invalid", part));
		return false;
	}

	public bool IsNewSprite(int index, string part)
	{
		if (part == "WispWing")
		{
			if (newSpriteWings == null)
				return false;

			return newSpriteWings.Contains(index);
		}
		else if (part == "WispFlare")
		{
			if (newSpriteFlares == null)
				return false;

			return newSpriteFlares.Contains(index);
		}
		else if (part == "WispTrail")
		{
			if (newSpriteTrails == null)
				return false;

			return newSpriteTrails.Contains(index);
		}

        // An empty or null part returns false without logging; other unknown names are logged.
        if (!string.IsNullOrEmpty(part))
        {
            Debug.LogFormat("IsNewSprite: '{0}' is invalid", part);
        }

		return false;
	}

	/// <summary>
	/// Removes every copy of the index from the chosen part's new list; an unknown part only logs.
	/// </summary>
	public void ClearNewSprite(int index, string part)
	{
		if (part == "WispWing")
		{
			if (newSpriteWings == null)
				return;

			newSpriteWings.RemoveAll(s => s == index);
		}
		else if (part == "WispFlare")
		{
			if (newSpriteFlares == null)
				return;

			newSpriteFlares.RemoveAll(s => s == index);
		}
		else if (part == "WispTrail")
		{
			if (newSpriteTrails == null)
				return;

			newSpriteTrails.RemoveAll(s => s == index);
		}
		else
		{
            Debug.Log(string.Format("ClearNewSprite: {0} is invalid", part));
			return;
		}
	}

	/// <summary>
	/// Creates missing lists lazily and adds the index only once to each, then saves.
	/// </summary>
	private void ShowNewSprite(int spriteIndex)
	{
		if (newSpriteWings == null)
		{
			newSpriteWings = new List<int>();
		}

		if (newSpriteFlares == null)
		{
			newSpriteFlares = new List<int>();
		}

		if (newSpriteTrails == null)
		{
			newSpriteTrails = new List<int>();
		}

		if (!newSpriteWings.Contains (spriteIndex))
		{
			newSpriteWings.Add (spriteIndex);
		}

		if (!newSpriteFlares.Contains (spriteIndex))
		{
			newSpriteFlares.Add (spriteIndex);
		}

		if (!newSpriteTrails.Contains (spriteIndex))
		{
			newSpriteTrails.Add (spriteIndex);
		}

		Profiles.SaveCurrentProfile ();
	}

	/// <summary>
	/// Compares against the stored value before overwriting, with -1 when the part has never been
	/// set; e.g. stored 2 and new 2 gives false, while a first set of 0 gives true.
	/// </summary>
	public bool SetSpritePart(string unlockSubType, int unlockIndex)
	{
        bool changed = spriteParts.MetricGet(unlockSubType, -1) != unlockIndex;

        spriteParts.MetricSet(unlockSubType, unlockIndex);
        Profiles.SaveProfile(this);


        // Selecting a part also clears its "new" marker for that part.
        ClearNewSprite(unlockIndex, unlockSubType);

        return changed;
	}

    public void LevelCompleted(int level)
    {
        Debug.LogFormat("Level Completed: {0}", CompletedLevelCount);
    }

	/// <summary>
	/// Same flow as UnlockSprite without an analytics event: skip if already present, add, sort
	/// ascending, save, then mark as new.
	/// </summary>
	public void UnlockLevel(int levelIndex)
	{
		if (unlockedLevels == null)
		{
			unlockedLevels = new List<int>();
		}

		if (IsLevelUnlocked(levelIndex))
		{
			Debug.Log ("Unlocked");
			return;
		}

		unlockedLevels.Add (levelIndex);
		unlockedLevels.Sort (delegate(int x, int y) {
			return x - y;
		});

		Profiles.SaveCurrentProfile ();

		ShowNewLevel (levelIndex);
	}

	public bool IsLevelUnlocked(int levelIndex)
	{
		return unlockedLevels != null && unlockedLevels.Contains (levelIndex);
	}

	public bool HasNewLevel()
	{
		if (newLevels == null)
			return false;

		return newLevels.Count > 0;
	}

	private void ShowNewLevel(int levelIndex)
	{
		if (newLevels == null)
		{
			newLevels = new List<int>();
		}

		if (!newLevels.Contains (levelIndex))
		{
			newLevels.Add (levelIndex);
		}

		Profiles.SaveCurrentProfile ();
	}

	/// <summary>
	/// An already unlocked theme only re-sorts the list and returns, with no event, save or new
	/// marker.
	/// </summary>
	public void UnlockTheme(int themeIndex)
	{
		if (unlockedThemes == null)
		{
			unlockedThemes = new List<int>();
		}

        Debug.Log(string.Format("Theme {0}", themeIndex));
		if (IsThemeUnlocked(themeIndex))
		{
			Debug.Log (themeIndex);
			unlockedThemes.Sort (delegate(int x, int y) { return x - y; });
			return;
		}

		string eventName = "Level";
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("Theme", themeIndex);
		Analytics.CustomEvent(eventName, param);

		unlockedThemes.Add (themeIndex);
		unlockedThemes.Sort (delegate(int x, int y) {
			return x - y;
		});

		Profiles.SaveCurrentProfile ();

		// Theme 0 is the default and is never flagged as new.
		if (themeIndex > 0)
			ShowNewTheme(themeIndex);
	}

	public bool IsThemeUnlocked(int themeIndex)
	{
		return unlockedThemes != null && unlockedThemes.Contains (themeIndex);
	}

	public void ClearNewTheme(int index)
	{
		if (newThemes == null)
			return;

		newThemes.RemoveAll(s => s == index);
	}

	public bool HasNewTheme()
	{
		if (newThemes == null)
			return false;

		return newThemes.Count > 0;
	}

	public bool IsNewTheme(int index)
	{
		if (newThemes == null)
			return false;

		return newThemes.Contains (index);
	}

	private void ShowNewTheme(int themeIndex)
	{
		if (newThemes == null)
		{
			newThemes = new List<int>();
		}

		if (!newThemes.Contains (themeIndex))
		{
			newThemes.Add (themeIndex);
		}

		Profiles.SaveCurrentProfile ();
	}

	/// <summary>
	/// Stores the enum value as the theme index and clears its new marker before saving this
	/// profile.
	/// </summary>
	public void SetTheme(Arena.Season theme)
	{
		_theme = (int)theme;
		ClearNewTheme (_theme);
		Profiles.SaveProfile (this);
	}

	/// <summary>
	/// Entries with a negative level that still carry moves are dropped first; a level counts only
	/// if its replay holds at least one move.
	/// </summary>
	public bool HasReplayLevel(int level)
	{
		replays.RemoveAll(r => r.level < 0 && r.moves.Count > 0);
		if (replays != null && replays.Find(r => r.level == level && r.moves != null && r.moves.Count > 0) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the stored list itself, so changes made by the caller change the profile's replay;
	/// null when the level has no replay.
	/// </summary>
	public List<int> GetReplay(int level)
	{
		replays.RemoveAll(r => r.level < 0 && r.moves.Count > 0);
		if (replays != null)
		{
			Replay r = replays.Find(r2 => r2.level == level);
			if (r != null)
			{
				return r.moves;
			}
		}
		return null;
	}

	/// <summary>
	/// Overwrites the moves of an existing replay for the level or appends a new one, then saves;
	/// the given list is stored, not copied.
	/// </summary>
	public void SetReplay(int level, List<int> moves)
	{
		replays.RemoveAll(r => r.level < 0 && r.moves.Count > 0);
		if (replays == null)
			return;

		Replay r = replays.Find(r2 => r2.level == level);
		if (r != null)
		{
			r.moves = moves;
		}
		else
		{
			replays.Add(new Replay() { level = level, moves = moves });
		}
		Profiles.SaveProfile(this);
	}

	/// <summary>
	/// Removes every replay for the level and saves, even if none existed.
	/// </summary>
	public void ClearReplayLevel(int level)
	{
		replays.RemoveAll(r => r.level == level);
		Profiles.SaveProfile (this);
	}

	/// <summary>
	/// Crowned means all levels are complete and, for this level, the collected berries equal the
	/// level's berries, the recorded moves are at most ocdPar and the stars are exactly 3; tables
	/// with no entry read as -1.
	/// </summary>
	public bool IsCrowned(int level)
	{
		if (!AllLevelsComplete)
		{
			return false;
		}

		string levelId = level.ToString("00");

		return Profiles.Instance.levels[level].berries == berry.MetricGet (levelId, -1)
			&& Profiles.Instance.levels[level].ocdPar >= moves.MetricGet (levelId, -1) 
			&& stars.MetricGet(levelId, -1) == 3;
	}

	/// <summary>
	/// Same as IsCrowned except the recorded moves must be strictly below ocdPar, e.g. ocdPar 10
	/// with 10 moves is crowned but not super-crowned.
	/// </summary>
	public bool IsSuperCrowned(int level)
	{
		if (!AllLevelsComplete)
		{
			return false;
		}

		string levelId = level.ToString("00");

		return Profiles.Instance.levels[level].berries == berry.MetricGet (levelId, -1)
			&& Profiles.Instance.levels[level].ocdPar > moves.MetricGet (levelId, -1) 
			&& stars.MetricGet (levelId, -1) == 3;
	}

	/// <summary>
	/// A recorded move list for one level, saved as a single encoded string.
	/// </summary>
	public class Replay
	{
		public List<int> moves;
		public int level;

		public Replay()
		{
			moves = new List<int>();
		}

		public Replay(string dataString) : this()
		{
			FromString(dataString);
		}

		public string ToDataString()
		{
			// Packs the level first and then the moves, e.g. level 4 with moves [1, 2] encodes [4,
			// 1, 2].
			List<int> allData = new List<int>() { this.level };
			allData.AddRange (this.moves);
			return Profile.ToBase64String (allData);
		}

		public void FromString(string dataString)
		{
			List<int> allData = new List<int>(LoadIntData (dataString));

			// At least two values are needed, a level and one move; otherwise level becomes -1 and
			// moves stays the empty list from the constructor.
			if (allData.Count > 1)
			{
				this.level = allData [0];
				allData.RemoveAt (0);
				this.moves = allData;
			}
			else
			{
				allData = null;
				this.level = -1;
			}
		}
	}
}
