/*
 * Lets navigation input step the Slider on the configured object up or down by 0.1 per call. The
 * Slider clamps each result to its own range.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * A selectable UI element with a slider on it
 */
public class SFSelectableSlider : SFSelectableFocusable
{
	Slider _slider;

	public SFSelectableSlider(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
	{
		_slider = selectableConfig.Object.GetComponent<Slider>();
	}

	protected override bool OnIncreaseValue()
	{
		_slider.value += 0.1f;
		return true;
	}

	protected override bool OnDecreaseValue()
	{
		_slider.value -= 0.1f;
		return true;
	}
}
