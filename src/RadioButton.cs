using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of toggles of which only the selected one is on. A click on an option (or a press on its
/// PagePip) selects it and reports the index when it changed; setting selection from code only
/// changes the look.
/// </summary>
public class RadioButton : MonoBehaviour
{
	public List<Toggle> options;

	public int initialSelection;

	public Action<int> onSelectionChanged;

	private int _selection;

	private int _optionCount;

	private bool _applying;

	public int selection
	{
		get { return _selection; }
		set
		{
			_selection = value;
			// Guarded so the toggles' own events do not come back as clicks.
			_applying = true;
			for (int i = 0; i < options.Count; i++)
			{
				options[i].isOn = i == _selection;
			}
			_applying = false;
		}
	}

	/// <summary>
	/// Shows the first optionCount options and hides the rest.
	/// </summary>
	public int optionCount
	{
		get { return _optionCount; }
		set
		{
			_optionCount = value;
			for (int i = 0; i < options.Count; i++)
			{
				options[i].gameObject.SetActive(i < _optionCount);
			}
		}
	}

	private void Awake()
	{
		for (int i = 0; i < options.Count; i++)
		{
			int index = i;
			PagePip pip;
			options[i].onValueChanged.AddListener((isOn) =>
			{
				if (!_applying)
				{
					Select(index);
				}
			});
			if (PagePip.Get(options[i], out pip))
			{
				pip.page = index;
				pip.onPress = Select;
			}
		}
		// Applied on the first activation, so a state that sets selection right after turning its
		// menu on keeps its own value.
		selection = initialSelection;
	}

	/// <summary>
	/// A click on the option already on turns its toggle off; selecting it again turns it back on
	/// without an event.
	/// </summary>
	private void Select(int index)
	{
		bool changed = index != _selection;
		selection = index;
		if (changed && onSelectionChanged != null)
		{
			onSelectionChanged(index);
		}
	}
}
