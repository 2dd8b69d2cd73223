/*
 * Focusable wrapper that also tells the language menu item when focus changes and passes clicks to
 * it as a pointer press.
 */
using UnityEngine.EventSystems;

class SFSelectableLanguage : SFSelectableFocusable
{

    SFLanguageMenutItem _languageMenuItem;

    public SFSelectableLanguage(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
    {

        _languageMenuItem = selectableConfig.Object.GetComponent<SFLanguageMenutItem>();
    }

    protected override bool OnPointerEnter(PointerEventData pointer)
    {
        bool triggerResult = base.OnPointerEnter(pointer);

        // The menu item is updated only when the base focus change succeeded.
        if (triggerResult == true)
        {
            _languageMenuItem.FocusGain();
        }

        return triggerResult;
    }

    protected override bool OnPointerExited(PointerEventData pointer)
    {
        bool triggerResult = base.OnPointerExited(pointer);

        if (triggerResult == true)
        {
            _languageMenuItem.FocusLost();
        }

        return triggerResult;
    }

    protected override bool OnClick(PointerEventData pointer)
    {
        // There is no interactable check here, and the click always reports success.
        _languageMenuItem.OnPointerDown(pointer);

        return true;
    }
}
