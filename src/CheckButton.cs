/*
 * Flips a check state on each click of a Button on the same object, swaps the checked and
 * unchecked graphics and scales the checked graphic through SelneVio. Awake applies startChecked,
 * and every later assignment of isChecked, even to the same value, invokes onChecked.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

public class CheckButton : MonoBehaviour 
{
	public GameObject checkedGraphic;
	public GameObject uncheckedGraphic;

	public float animationDuration = 0.25f;
	public Vector3 checkedScale = Vector3.one;
	public Vector3 uncheckedScale = Vector3.one;

	public bool startChecked = false;
	private bool _checked = false;


    public Action<bool> onChecked;

    public Button button                {get; private set;}

	public bool keepUncheckedVisible	= true;

	private bool _initialized;

    void Awake()
    {
    	// Stays false until the startChecked assignment below is done, so that assignment does not
    	// invoke onChecked.
    	_initialized = false;

        if (button == null)
            button = GetComponent<Button>();

        if (button != null)
            button.onClick.AddListener(CheckPressed);

        isChecked = startChecked;
		_initialized = true;
    }

    void OnDestroy()
    {
        if (button != null)
            button.onClick.RemoveListener(CheckPressed);
    }

    void CheckPressed()
    {
		isChecked = !isChecked;
    }

	public bool isChecked
	{
		get{ return _checked; }
		set
		{
			_checked = value;

			if (_checked)
			{
				if (!checkedGraphic.activeSelf)
				{
					// A hidden graphic restarts from zero scale before it is shown.
					checkedGraphic.transform.localScale = Vector3.zero;

					if (uncheckedGraphic != null)
						checkedGraphic.SetActive(_checked);
					else 
						checkedGraphic.SetActive(true);
				}

				SelneVio.ScaleTo(checkedGraphic, checkedScale, 0.1f);
			}
			else
				SelneVio.ScaleTo(checkedGraphic, uncheckedScale, 0.1f, SelneVio.Options.CallbackEnd((o)=>
					{
						// Rechecks _checked when the callback runs, so checking again before then
						// keeps the graphic active; without an uncheckedGraphic it stays active.
						checkedGraphic.SetActive(_checked || uncheckedGraphic == null);
					}));

			if (uncheckedGraphic != null)
				uncheckedGraphic.SetActive(keepUncheckedVisible || !_checked);

			if (_initialized && onChecked != null) 
				onChecked(_checked);
		}
	}
}
