/*
 * Bridges navigation events to the SFTutorialNextPointer on the configured object. Focus gain and
 * focus loss pass that component's own boolean results through. A click calls its OnClick and
 * always returns true.
 */
using System;
using UnityEngine;

class SFSelectableTutorial : SFSelectableFocusable
{
	SFTutorialNextPointer _tutorialNextPointer;

	public SFSelectableTutorial(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
	{
		_tutorialNextPointer = selectableConfig.Object.GetComponent<SFTutorialNextPointer>();
	}

	protected override bool OnPointerEnter(UnityEngine.EventSystems.PointerEventData pointer)
	{
		return _tutorialNextPointer.FocusGain();
	}

	protected override bool OnPointerExited(UnityEngine.EventSystems.PointerEventData pointer)
	{
		return _tutorialNextPointer.FocusLost();
	}

	protected override bool OnClick(UnityEngine.EventSystems.PointerEventData pointer)
	{
		_tutorialNextPointer.OnClick();
		return true;
	}
}
