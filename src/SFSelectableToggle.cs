/*
 * Mirrors the Toggle's state in _currentValue so that a navigation click can flip it. Focus is
 * forced back onto this element after each change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * A selectable UI element with a toggle on it
 */
public class SFSelectableToggle : SFSelectableFocusable
{
	Toggle _toggle;
	Dropdown _dropdown;

	private bool _currentValue;

	public SFSelectableToggle(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
	{
		_toggle = selectableConfig.Object.GetComponent<Toggle>();
		_currentValue = _toggle.isOn;

		// This listener also fires for changes made outside OnClick, which keeps _currentValue
		// current.
		_toggle.onValueChanged.AddListener(
			(value) => 
			{
				_currentValue = value;
				ForceFocus();
			}
		);
	}

	protected override bool OnClick(UnityEngine.EventSystems.PointerEventData pointer)
	{
		_toggle.isOn = !_currentValue;
		ForceFocus();

		return true;
	}
}
