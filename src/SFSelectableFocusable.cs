/*
 * Wrapper for objects that carry an SFFocusableObject. It links that component back to itself and
 * uses it for focus gain and loss instead of pointer events.
 */
using UnityEngine.EventSystems;

public class SFSelectableFocusable : SFSelectableDefault
{
    SFFocusableObject _focusObject;

    public SFSelectableFocusable(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
    {
        _focusObject = selectableConfig.Object.GetComponent<SFFocusableObject>();

        if (_focusObject != null)
        {
            _focusObject.Init(this);
        }
    }

    protected override bool OnPointerEnter(PointerEventData pointer)
    {
        // Uses the virtual IsInteractable so subclass conditions apply. Exit has no such check, so
        // focus can still be taken from an item that is no longer interactable.
        if (IsInteractable() == false)
        {
            return false;
        }

        return _focusObject != null ? _focusObject.FocusGain() : false;
    }

    protected override bool OnPointerExited(PointerEventData pointer)
    {
        return _focusObject != null ? _focusObject.FocusLost() : false;
    }
}
