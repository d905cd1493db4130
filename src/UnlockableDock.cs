/*
 * Builds a horizontal row of UnlockButton clones for one Unlockable type (and, for sprites, one
 * subtype) and keeps the ScrollRect on the selected cell. Validate runs on enable and on Start,
 * reuses clones from earlier passes, and ends by jumping to the selection; buttons call
 * OnSelectionChanged to scroll there with animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockableDock : MonoBehaviour
{
	public Unlockable unlockType;

	public string unlockSubType;

	public UnlockButton prototype;

	public ScrollRect dragArea;

	public float spacing = 4f;

	private List<UnlockButton> buttons;

	public int selection
	{
		set
		{
		}
	}

	private void OnEnable()
	{
		Validate();
	}

	private void Start()
	{
		Validate();
	}

	public void Validate()
	{
		List<UnlockManager.Unlock> allOfType = UnlockManager.GetAllOfType(unlockType);
		// After sorting by index, only the first rule seen for each index is kept, so several
		// rules for one item still give one button.
		allOfType.Sort((UnlockManager.Unlock x, UnlockManager.Unlock y) => x.index.CompareTo(y.index));
		List<UnlockManager.Unlock> unlocked = new List<UnlockManager.Unlock>();
		allOfType.ForEach(delegate(UnlockManager.Unlock u)
		{
			if (unlocked.FindIndex((UnlockManager.Unlock ul) => ul.index == u.index) < 0)
			{
				unlocked.Add(u);
			}
		});
		if (buttons == null)
		{
			buttons = new List<UnlockButton>();
		}
		// Hiding every pooled button first keeps clones beyond this pass's count out of view.
		for (int i = 0; i < buttons.Count; i++)
		{
			buttons[i].gameObject.SetActive(false);
		}
		prototype.gameObject.SetActive(false);
		int shown = 0;
		List<string> names = null;
		names = ((unlockType == Unlockable.Sprite) ? ObjectRegistry.GetVariantNames(unlockSubType) : new List<string>(Enum.GetNames(typeof(Arena.Season))));
		dragArea.horizontalNormalizedPosition = 0f;
		for (int j = 0; j < unlocked.Count; j++)
		{
			UnlockButton unlockButton;
			if (buttons.Count > j)
			{
				unlockButton = buttons[j];
			}
			else
			{
				unlockButton = UnityEngine.Object.Instantiate(prototype);
				buttons.Add(unlockButton);
			}
			// An entry gets a button only when a name exists at its index and it is either
			// unlocked or not marked hideIfLocked.
			if (names.Count > unlocked[j].index && (UnlockManager.Instance.IsUnlocked(unlocked[j].unlockable, unlocked[j].index) || !unlocked[j].hideIfLocked))
			{
				unlockButton.gameObject.SetActive(false);
				unlockButton.name = "Unlock_" + names[unlocked[j].index];
				unlockButton.transform.SetParent(prototype.transform.parent);
				// Only shown buttons advance the count, so hidden entries leave no gap in the row.
				unlockButton.transform.localPosition = prototype.transform.localPosition + Vector3.right * shown * spacing;
				unlockButton.transform.localScale = prototype.transform.localScale;
				unlockButton.transform.localRotation = prototype.transform.localRotation;
				// Set fills the cell while it is inactive; activating it afterwards runs its
				// OnEnable, which subscribes to sprite messages and validates again.
				unlockButton.Set(names[unlocked[j].index], unlocked[j].index, unlockType, unlockSubType);
				unlockButton.gameObject.SetActive(true);
				shown++;
			}
			else
			{
				unlockButton.name = "Unlock_None";
				unlockButton.gameObject.SetActive(false);
			}
		}
		OnSelectionChanged(false);
	}

	public void OnSelectionChanged(bool animated)
	{
		List<UnlockButton> btns = buttons.FindAll((UnlockButton b) => b.gameObject.activeSelf);
		if (btns.Count <= 0)
		{
			return;
		}
		int idx = btns.FindIndex((UnlockButton b) => b.toggle.isOn);
		if (idx >= 0)
		{
			SelneVio.NextThink(1, delegate
			{
				// The position is the selection's share of the row: the third of five active
				// buttons (idx 2) gives 2/4 = 0.5, and a single button gives 0.
				ScrollTo((btns.Count > 1) ? ((float)idx / (btns.Count - 1)) : 0f, animated);
			});
		}
	}

	private void ScrollTo(float value, bool animated)
	{
		if (animated)
		{
			float v = dragArea.horizontalNormalizedPosition;
			SelneVio.Juice(dragArea, delegate(float t)
			{
				// v holds the position from when the tween was set up, so the scroll eases from
				// there to the target.
				dragArea.horizontalNormalizedPosition = RetroMath.Lerp(v, value, t);
			}, 0.25f, SelneVio.Options.TweenQuadInOut().Single("Scroll"));
		}
		else
		{
			dragArea.horizontalNormalizedPosition = value;
		}
	}
}
