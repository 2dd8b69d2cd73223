using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Tells OnToggleAction about a click on the Toggle of the same object, with its state after the
/// click (the Toggle comes before this component, so it has handled the click already). Setting
/// isOn from code does not call it, so handlers may set other toggles.
/// </summary>
public class SFToggleable : MonoBehaviour, IPointerClickHandler
{
    public int Index;
    public UnityAction<SFToggleable, bool> OnToggleAction;

    public void OnPointerClick(PointerEventData data)
    {
        Toggle toggle = GetComponent<Toggle>();
        if (toggle == null || !toggle.interactable || OnToggleAction == null)
        {
            return;
        }

        OnToggleAction(this, toggle.isOn);
    }
}
