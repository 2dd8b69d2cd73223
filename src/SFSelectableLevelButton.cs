/*
 * Adapts a level button to the navigation system. Pointer focus goes to the SFLevelButton on the
 * configured object, and leaving the button does nothing. A click only goes ahead when the level
 * is unlocked, and it logs either outcome.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SFSelectableLevelButton : SFSelectableDefault
{
	SFLevelButton _levelButton;

	public SFSelectableLevelButton(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
	{
		_levelButton = selectableConfig.Object.GetComponent<SFLevelButton>();
	}

	protected override bool OnPointerEnter(UnityEngine.EventSystems.PointerEventData pointer)
	{
		_levelButton.OnButtonFocus();
		return true;
	}

	protected override bool OnPointerExited(UnityEngine.EventSystems.PointerEventData pointer)
	{
		return true;
	}

	protected override bool OnClick(UnityEngine.EventSystems.PointerEventData pointer)
	{
		if(!_levelButton.IsLocked())
		{
			_levelButton.OnButtonClicked();
			SFDebug.Log("Level : " + _levelButton.LevelName + " is unlocked");
			return true;
		}
		else
		{
			SFDebug.Log("Level : " + _levelButton.LevelName + " is locked");
			// Locked levels return false and skip OnButtonClicked, unlike the other handlers here.
			return false;
		}
	}
}
