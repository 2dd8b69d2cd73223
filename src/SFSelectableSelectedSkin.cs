/*
 * Routes a navigation click on the selected-skin area to SFSelectedSkinArea.OnPointerDown with the
 * same pointer data. When IsInteractable reports false, it forwards nothing and returns false.
 */
using System;
using UnityEngine;

/**
 * used only for skin area
 * has action only for clicking
 */
class SFSelectableSelectedSkin : SFSelectableFocusable
{
	SFSelectedSkinArea _selectedSkinArea;

	public SFSelectableSelectedSkin(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
	{
		_selectedSkinArea = selectableConfig.Object.GetComponent<SFSelectedSkinArea>();
	}

	protected override bool OnClick(UnityEngine.EventSystems.PointerEventData pointer)
	{
		if (!IsInteractable()) 
		{
			return false;
		}

		_selectedSkinArea.OnPointerDown(pointer);
		return true;
	}
}
