using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One slot of the level select grid. Shows a level's number, stars and lock; a click opens an
/// unlocked level through gotoLevel and sends a locked one to GameController.OnLockedLevel.
/// </summary>
public class LevelSelectButton : MonoBehaviour, IPointerClickHandler
{
	public Text label;

	public GameObject[] stars;

	public GameObject locked;

	public GameObject unlocked;

	public Action<int> gotoLevel;

	private int _level;

	private bool _isUnlocked;

	public int Level
	{
		get { return _level; }
		set
		{
			_level = value;
			_isUnlocked = ProfileController<Profiles, Profile>.CurrentProfile.IsLevelUnlocked(_level) && Arena.Instance.levels.LevelIsStarUnlocked(_level);
			// Star keys are two-digit level strings, as Arena stores them.
			int levelStars = ProfileController<Profiles, Profile>.CurrentProfile.stars.MetricGet(_level.ToString("00"), 0);

			label.text = (_level + 1).ToString();
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].SetActive(i < levelStars);
			}
			locked.SetActive(!_isUnlocked);
			unlocked.SetActive(_isUnlocked);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!_isUnlocked)
		{
			GameController.Instance.OnLockedLevel();
		}
		else if (gotoLevel != null)
		{
			gotoLevel(_level);
		}
	}
}
