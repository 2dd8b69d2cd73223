/*
 * Navigation wrapper for a crystal that counts as interactable only while SFAbilityManager reports
 * crystals remaining, so movement skips crystals once none are left.
 */
using UnityEngine;
using UnityEngine.EventSystems;

class SFSelectableCrystal : SFSelectableFocusable
{

    SFCrystal _crystal;

    public SFSelectableCrystal(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
    {

        _crystal = selectableConfig.Object.GetComponent<SFCrystal>();
    }

    protected override bool OnClick(PointerEventData pointer)
    {
        if (IsInteractable() == false)
        {
            return false;
        }

        if (_crystal == null)
        {
            return false;
        }

        _crystal.OnPointerDown(pointer);
        // After the press, the owning screen's selection moves to this crystal.
        ForceFocus();

        return true;
    }

    public override bool IsInteractable()
    {

        if (base.IsInteractable() == false)
        {
            return false;
        }


        return SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals() > 0;

    }

}
