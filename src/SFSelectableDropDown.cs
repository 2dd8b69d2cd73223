/*
 * Navigation wrapper for a Unity Dropdown. When clicked, it opens the option list and fills the
 * list's own navigation screen with the option toggles. Both a navigation click and a mouse click
 * on the dropdown run InitializeNavigationScreen. That method finds the opened list's children by
 * name and then moves the owning screen's selection onto the dropdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFSelectableDropDown : SFSelectableFocusable
{
    Dropdown _dropdown;

    public SFSelectableDropDown(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen) : base(selectableConfig, navigationScreen)
    {
        _dropdown = selectableConfig.Object.GetComponent<Dropdown>();

        // Expects an EventTrigger on the dropdown's object; the PointerClick entry handles clicks
        // that do not come through navigation.
        EventTrigger trigger = _dropdown.gameObject.GetComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((data) => { InitializeNavigationScreen(); });
        trigger.triggers.Add(entry);

    }


    protected override bool OnClick(PointerEventData pointer)
    {
        ShowOptions();
        // The result tells the screen whether the opened list's child objects were found.
        return InitializeNavigationScreen();
    }

    void ShowOptions()
    {
        _dropdown.Show();
    }

    bool InitializeNavigationScreen()
    {

        // Nothing is set up when Show did not create the dropdown list child.
        Transform dropdownLayer = _dropdown.gameObject.transform.FindChild("Dropdown List");

        if (dropdownLayer == null)
        {
            return false;
        }


        Transform viewPort = dropdownLayer.FindChild("Viewport");

        if (viewPort == null)
        {
            return false;
        }

        Transform content = viewPort.FindChild("Content");

        if (content == null)
        {
            return false;
        }

        Toggle[] toggles = content.GetComponentsInChildren<Toggle>();

        if (toggles == null)
        {
            return false;
        }


        // The list content must carry its own SFNavigationScreen. Without one, no toggles are
        // added, but focus is still forced and true is returned.
        SFNavigationScreen navigationScreen = content.gameObject.GetComponent<SFNavigationScreen>();


        if (navigationScreen != null)
        {
            foreach (Toggle toggle in toggles)
            {
                // Only toggles that are active both on themselves and in the hierarchy become
                // items, each as an interactable Toggle wrapper.
                if (toggle.gameObject.active == false)
                {
                    continue;
                }

                if (toggle.gameObject.activeInHierarchy == false)
                {
                    continue;
                }

                if (toggle.gameObject.activeSelf == false)
                {
                    continue;
                }


                SFSelectableConfig selectableObject = new SFSelectableConfig();

                selectableObject.Object = toggle.gameObject;
                selectableObject.Name = toggle.name;
                selectableObject.Type = SFSelectableObjectType.Toggle;
                selectableObject.Interactable = true;

                navigationScreen.AddSelectableObject(selectableObject);
            }
        }

        ForceFocus();

        return true;
    }
}
