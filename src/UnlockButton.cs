/*
 * Drives one cell of an unlockables row. Set stores the item's name, index, type and subtype, and
 * Validate then shows either the locked panel with its star requirement or the unlocked panel with
 * a selectable Toggle. Every MessageCustomizeSprite received while the cell is enabled revalidates
 * it, which is how the other cells learn of a new sprite choice. Turning a toggle on applies the
 * choice through Press and asks the dock to scroll to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockButton : MonoBehaviour
{
	public Unlockable type
	{
		get;
		set;
	}

	[InspectorNote("Locked", "")]
	public GameObject locked;

	public Text stars;

	[InspectorNote("Unlocked", "")]
	public GameObject unlocked;

	public GameObject newUnlock;

	public Text unlockName;

	public Toggle toggle;

	public UnlockableDock dock;

	private int _unlockIndex;

	private bool _isUnlocked;

	private string _unlockName = string.Empty;

	private string _unlockSubType = string.Empty;

	private void OnEnable()
	{
		Messenger.AddListener<MessageCustomizeSprite>(HandleCustomizeSprite, 0);
		Validate();
	}

	private void OnDisable()
	{
		Messenger.RemoveListener<MessageCustomizeSprite>(HandleCustomizeSprite);
	}

	private void HandleCustomizeSprite(MessageCustomizeSprite message)
	{
		Validate();
	}

	public void Set(string unlockName, int unlockIndex, Unlockable type, string unlockSubType)
	{
		_unlockName = unlockName;
		_unlockIndex = unlockIndex;
		_unlockSubType = unlockSubType;
		this.type = type;
		Validate();
	}

	private void Validate()
	{
		// The listener is detached before isOn is set below, so syncing the toggle to the profile
		// doesn't run Press. It is attached again only for unlocked items, and never twice.
		toggle.onValueChanged.RemoveListener(Press);
		unlockName.text = GameLocalization.GetString(_unlockName.ToUpper());
		_isUnlocked = UnlockManager.Instance.IsUnlocked(type, _unlockIndex);
		if (type == Unlockable.Sprite)
		{
			newUnlock.SetActive(ProfileController<Profiles, Profile>.CurrentProfile.IsNewSprite(_unlockIndex, _unlockSubType));
			if (!string.IsNullOrEmpty(_unlockSubType))
			{
				toggle.isOn = _unlockIndex == ProfileController<Profiles, Profile>.CurrentProfile.spriteParts.MetricGet(_unlockSubType, -1);
			}
		}
		else if (type == Unlockable.Theme)
		{
			newUnlock.SetActive(ProfileController<Profiles, Profile>.CurrentProfile.IsNewTheme(_unlockIndex));
			toggle.isOn = _unlockIndex == ProfileController<Profiles, Profile>.CurrentProfile.theme;
		}
		toggle.interactable = _isUnlocked;
		locked.SetActive(!_isUnlocked);
		unlocked.SetActive(_isUnlocked);
		if (_isUnlocked)
		{
			toggle.onValueChanged.AddListener(Press);
		}
		else
		{
			toggle.onValueChanged.RemoveListener(Press);
			// Shows the threshold from the first star-count rule for this item, or -1 when it has
			// none.
			stars.text = string.Format("{0}", UnlockManager.Instance.GetLockStars(type, _unlockIndex));
		}
	}

	private void Press(bool value)
	{
		// Turning a toggle off does nothing; only the newly selected cell acts.
		if (value)
		{
			Dictionary<string, object> dictionary;
			if (type == Unlockable.Sprite)
			{
				if (ProfileController<Profiles, Profile>.CurrentProfile.SetSpritePart(_unlockSubType, _unlockIndex))
				{
				}
				// Broadcasting makes every enabled cell revalidate, so their toggles resync to the
				// profile.
				MessageCustomizeSprite.Send();
				dictionary = new Dictionary<string, object>();
				dictionary.Add(_unlockSubType, _unlockName);
				UnityEngine.Analytics.Analytics.CustomEvent("Customize", dictionary);
			}
			else
			{
				if (Arena.Instance.SetSeason(_unlockIndex))
				{
				}
				dictionary = new Dictionary<string, object>();
				dictionary.Add(type.ToString(), Arena.CurrentSeason);
				UnityEngine.Analytics.Analytics.CustomEvent("Customize", dictionary);
			}
			dock.OnSelectionChanged(true);
		}
	}
}
