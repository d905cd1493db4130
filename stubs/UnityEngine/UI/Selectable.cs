// Stand-in for Unity's Selectable, Button, Toggle, ToggleGroup, Slider, InputField and ScrollRect (UnityEngine.UI): values, events, clicks, typing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Takes pointer down and up, so a press lands on the selectable rather than on a parent.</summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		bool _interactable = true;

		public bool interactable { get { return _interactable; } set { _interactable = value; } }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && interactable)
				_onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		bool _isOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group;

		/// <summary>
		/// Setting a new value fires onValueChanged. In a group, one turned on turns the others off, and
		/// without allowSwitchOff the one that is on stays on.
		/// </summary>
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				if (group != null && IsActive() && (_isOn || !group.allowSwitchOff && !group.AnyTogglesOn()))
				{
					_isOn = true;
					group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(_isOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (group != null)
				group.toggles.Add(this);
		}

		protected override void OnDisable()
		{
			if (group != null)
				group.toggles.Remove(this);
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && interactable)
				isOn = !isOn;
		}
	}

	/// <summary>Its enabled toggles register with it.</summary>
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;

		internal readonly List<Toggle> toggles = new List<Toggle>();

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (var other in toggles.ToArray())
				if (other != toggle)
					other.isOn = false;
		}

		public bool AnyTogglesOn()
		{
			return toggles.Exists(t => t.isOn);
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		float _minValue;
		[SerializeField]
		float _maxValue = 1f;
		[SerializeField]
		float _value;
		[SerializeField]
		SliderEvent _onValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

		public float minValue
		{
			get { return _minValue; }
			set
			{
				if (_minValue == value)
					return;
				_minValue = value;
				Set(_value);
			}
		}

		public float maxValue
		{
			get { return _maxValue; }
			set
			{
				if (_maxValue == value)
					return;
				_maxValue = value;
				Set(_value);
			}
		}

		/// <summary>Clamped to minValue..maxValue; a change fires onValueChanged.</summary>
		public float value { get { return _value; } set { Set(value); } }

		void Set(float input)
		{
			float clamped = Mathf.Clamp(input, _minValue, _maxValue);
			if (_value == clamped)
				return;
			_value = clamped;
			_onValueChanged.Invoke(clamped);
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		string _text = "";
		[SerializeField]
		SubmitEvent _onEndEdit = new SubmitEvent();
		bool _allowInput;

		public string text { get { return _text; } set { _text = value ?? ""; } }
		public SubmitEvent onEndEdit { get { return _onEndEdit; } set { _onEndEdit = value; } }
		public bool isFocused { get { return _allowInput; } }

		public void ActivateInputField()
		{
			if (IsActive() && interactable)
				_allowInput = true;
		}

		/// <summary>A press focuses the field.</summary>
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			ActivateInputField();
		}

		protected override void OnDisable()
		{
			_allowInput = false;
			base.OnDisable();
		}

		/// <summary>Host-facing: typing text then pressing Return. The field loses focus and onEndEdit gets the text.</summary>
		public void Submit(string text)
		{
			this.text = text;
			_allowInput = false;
			_onEndEdit.Invoke(_text);
		}
	}

	/// <summary>Holds the scroll position only; content is not moved.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		float _horizontalNormalizedPosition;

		public float horizontalNormalizedPosition { get { return _horizontalNormalizedPosition; } set { _horizontalNormalizedPosition = value; } }
	}
}
