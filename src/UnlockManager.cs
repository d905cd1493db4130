/*
 * Holds the table of unlock rules in a ScriptableObject asset, loaded lazily from Resources as a
 * shared instance, and answers which items are available. Each rule ties an Unlockable type and
 * index to an event: initially unlocked, a star threshold, or a date window. starUnlocks and
 * dateUnlocks are filtered views over unlocks, and the static methods forward to the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnlockManager : ScriptableObject
{
	[Serializable]
	public class Unlock
	{
		public Unlockable unlockable;

		public UnlockEvent unlockEvent;

		public int index;

		public int starCount;

		public int day;

		public int month;

		public int world;

		public bool hideIfLocked;

		/// <summary>
		/// Evaluated once at type initialization, so it stays at 1 January of the year the type was
		/// first used.
		/// </summary>
		public static readonly DateTime epoch = new DateTime(DateTime.Today.Year, 1, 1);

		public string GetUnlockText()
		{
			if (unlockable == Unlockable.Theme)
			{
				return string.Format(GameLocalization.GetString("UNLOCK_THEME"), GameLocalization.GetString(((Arena.Season)index).ToString().ToUpper()));
			}
			return GameLocalization.GetString("UNLOCK_SPRITE");
		}

		/// <summary>
		/// True within 7 days either side of this year's month/day; a 4 July rule holds from 27
		/// June to 11 July inclusive. new DateTime throws if the pair is invalid for the year, such
		/// as 29 February in a non-leap year.
		/// </summary>
		public bool DateUnlocked()
		{
			DateTime today = DateTime.Today;
			DateTime value = new DateTime(today.Year, month, day);
			return Mathf.Abs((float)(today - value).TotalDays) <= 7f;
		}

		/// <summary>
		/// Returns epoch minus the rule's date, so the result is zero or negative: 1 March in a
		/// non-leap year gives -59.
		/// </summary>
		public int EpochDays()
		{
			DateTime value = new DateTime(epoch.Year, month, day);
			return (int)(epoch - value).TotalDays;
		}
	}

	public List<Unlock> unlocks;

	private List<Unlock> _starUnlocks;

	private List<Unlock> _dateUnlocks;

	private static UnlockManager instance;

	public List<Unlock> starUnlocks
	{
		get
		{
			// The cache is rebuilt whenever it is null or empty, so with no star rules FindAll
			// runs on every access.
			if (_starUnlocks == null || _starUnlocks.Count == 0)
			{
				_starUnlocks = unlocks.FindAll((Unlock u) => u.unlockEvent == UnlockEvent.StarCount);
			}
			return _starUnlocks;
		}
	}

	public List<Unlock> dateUnlocks
	{
		get
		{
			if (_dateUnlocks == null || _dateUnlocks.Count == 0)
			{
				_dateUnlocks = unlocks.FindAll((Unlock u) => u.unlockEvent == UnlockEvent.Date);
			}
			return _dateUnlocks;
		}
	}

	public static UnlockManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (UnlockManager)Resources.Load("UnlockManager");
			}
			return instance;
		}
	}

	public static bool HasMoreUnlocks()
	{
		return Instance.DoesHaveMoreUnlocks();
	}

	public static int HighestUnlocked(Unlockable unlockType)
	{
		return Instance.GetHighestUnlock(unlockType);
	}

	public static int NextUnlock()
	{
		return Instance.GetNextUnlock();
	}

	public static List<Unlock> NewUnlock(int previousStars, int currentStars)
	{
		return Instance.IsNewUnlock(previousStars, currentStars);
	}

	public static bool Unlocked(Unlockable unlockType, int index)
	{
		return Instance.IsUnlocked(unlockType, index);
	}

	public bool DoesHaveMoreUnlocks()
	{
		int totalStars = Arena.TotalStars;
		for (int i = 0; i < starUnlocks.Count; i++)
		{
			if (totalStars < starUnlocks[i].starCount)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects rules whose threshold lies in (previousStars, currentStars]: going from 10 to 15
	/// stars reports thresholds 11 through 15, but not 10.
	/// </summary>
	public List<Unlock> IsNewUnlock(int previousStars, int currentStars)
	{
		List<Unlock> list = new List<Unlock>();
		for (int i = 0; i < starUnlocks.Count; i++)
		{
			if (starUnlocks[i].starCount > previousStars && starUnlocks[i].starCount <= currentStars)
			{
				list.Add(starUnlocks[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Compares neighbouring entries of the full unlocks list: with thresholds 0, 5, 10 and 7 stars
	/// it returns 10. Below the first threshold it returns that threshold, and at or past the last
	/// it returns -1.
	/// </summary>
	public int GetNextUnlock()
	{
		if (starUnlocks != null && unlocks.Count > 0)
		{
			int totalStars = Arena.TotalStars;
			for (int i = 1; i < unlocks.Count; i++)
			{
				if (unlocks[i - 1].starCount <= totalStars && unlocks[i].starCount > totalStars)
				{
					return unlocks[i].starCount;
				}
			}
			if (totalStars < unlocks[0].starCount)
			{
				return unlocks[0].starCount;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the index from the last rule, in list order, whose threshold is reached; -1 when
	/// none is.
	/// </summary>
	public int GetHighestUnlock(Unlockable unlockType)
	{
		int totalStars = Arena.TotalStars;
		int result = -1;
		for (int i = 0; i < starUnlocks.Count; i++)
		{
			if (starUnlocks[i].starCount <= totalStars && starUnlocks[i].unlockable == unlockType)
			{
				result = starUnlocks[i].index;
			}
		}
		return result;
	}

	public int GetLockStars(Unlockable unlockType, int index)
	{
		for (int i = 0; i < starUnlocks.Count; i++)
		{
			if (starUnlocks[i].unlockable == unlockType && starUnlocks[i].index == index)
			{
				return starUnlocks[i].starCount;
			}
		}
		return -1;
	}

	/// <summary>
	/// Reads stars from the current profile. A matching rule whose event isn't met can still pass
	/// if the profile holds the sprite or theme, while an item with no rule returns false.
	/// </summary>
	public bool IsUnlocked(Unlockable unlockType, int index)
	{
		int totalStars = ProfileController<Profiles, Profile>.CurrentProfile.TotalStars;
		for (int i = 0; i < unlocks.Count; i++)
		{
			if (unlocks[i].unlockable != unlockType || unlocks[i].index != index)
			{
				continue;
			}
			switch (unlocks[i].unlockEvent)
			{
			case UnlockEvent.InitiallyUnlocked:
				return true;
			case UnlockEvent.StarCount:
				if (unlocks[i].starCount <= totalStars)
				{
					return true;
				}
				break;
			case UnlockEvent.Date:
				if (unlocks[i].DateUnlocked())
				{
					return true;
				}
				break;
			}
			if (unlockType == Unlockable.Sprite && ProfileController<Profiles, Profile>.CurrentProfile.IsSpriteUnlocked(index))
			{
				return true;
			}
			if (unlockType == Unlockable.Theme && ProfileController<Profiles, Profile>.CurrentProfile.IsThemeUnlocked(index))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike IsUnlocked, this counts only rule events, not profile ownership, and uses
	/// Arena.TotalStars; an index with several satisfied rules appears once per rule.
	/// </summary>
	public static List<Unlock> GetUnlocked(Unlockable unlockType)
	{
		List<Unlock> list = new List<Unlock>();
		int totalStars = Arena.TotalStars;
		for (int i = 0; i < Instance.unlocks.Count; i++)
		{
			if (Instance.unlocks[i].unlockable != unlockType)
			{
				continue;
			}
			switch (Instance.unlocks[i].unlockEvent)
			{
			case UnlockEvent.InitiallyUnlocked:
				list.Add(Instance.unlocks[i]);
				break;
			case UnlockEvent.StarCount:
				if (Instance.unlocks[i].starCount <= totalStars)
				{
					list.Add(Instance.unlocks[i]);
				}
				break;
			case UnlockEvent.Date:
				if (Instance.unlocks[i].DateUnlocked())
				{
					list.Add(Instance.unlocks[i]);
				}
				break;
			}
		}
		return list;
	}

	public static List<Unlock> GetAllOfType(Unlockable unlockType)
	{
		List<Unlock> list = new List<Unlock>();
		for (int i = 0; i < Instance.unlocks.Count; i++)
		{
			if (Instance.unlocks[i].unlockable == unlockType)
			{
				list.Add(Instance.unlocks[i]);
			}
		}
		return list;
	}
}
