/*
 * Forwards a navigation click to SFGooSkinContainer.OnPointerDown on the configured object. When
 * IsInteractable is false, it forwards nothing and returns false.
 */
using System;
using UnityEngine;

/**
 * used only for skin area
 * has action only for clicking
 */
class SFSelectableSkin : SFSelectableFocusable
{
	SFGooSkinContainer _gooSkin;

	public SFSelectableSkin(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
	{
		_gooSkin = selectableConfig.Object.GetComponent<SFGooSkinContainer>();
	}

	protected override bool OnClick(UnityEngine.EventSystems.PointerEventData pointer)
	{
		if (!IsInteractable()) 
		{
			return false;
		}

		_gooSkin.OnPointerDown(pointer);
		return true;
	}
}
