/*
 * Navigation wrapper for an ability button: a click presses and then releases the button's
 * SFAbilityGui, and upgrade input becomes a CrystalPressed broadcast.
 */
using UnityEngine;
using UnityEngine.EventSystems;

class SFSelectableAbility : SFSelectableFocusable
{

    SFAbilityGui _ability;

    public SFSelectableAbility(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
    {

        _ability = selectableConfig.Object.GetComponent<SFAbilityGui>();
    }

	protected override bool OnClick(PointerEventData pointer)
	{
        _ability.OnPointerDown(pointer);
        SFTimerManager timerManager = SFTimerManager.GetInstance();

        if (timerManager != null)
        {
            // The release comes from a timer 0.01 seconds later and uses the same pointer data.
            // Without a timer manager, only the press is sent.
            timerManager.AddTimer(0.01f,
                delegate ()
                {
                    _ability.OnPointerUp(pointer);
                }, false, string.Empty);
        }
       
        return true;
	}

    /// <summary>
    /// Upgrade input is passed on as CrystalPressed rather than handled by the ability itself.
    /// </summary>
    protected override bool OnIncreaseValue()
    {
        SFEventDelegator.Broadcast(SFEventTypes.CrystalPressed);
        return true;
    }
}
