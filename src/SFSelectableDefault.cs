/*
 * Base navigation wrapper that holds one configured UI object and its owning screen, and turns
 * input actions into Unity pointer events on that object. Trigger builds fresh pointer data for
 * the current EventSystem and passes each action to a virtual handler. Subclasses override those
 * handlers. The bool returned tells the screen whether the action took effect, and a false enter
 * makes the screen keep its previous selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class SFSelectableDefault
{
    string _name;
    SFSelectableObjectType _type;
    GameObject _selectableObject;
    /// <summary>
    /// Starts from the config and can be changed at runtime by SetInteractableState; subclasses can
    /// add conditions through IsInteractable.
    /// </summary>
    bool _interactable;
    SFNavigationScreen _navigationScreen;

    public SFSelectableDefault(SFSelectableConfig selectableConfig, SFNavigationScreen navigationScreen)
    {
        _name = selectableConfig.Name;
        _type = selectableConfig.Type;
        _selectableObject = selectableConfig.Object;
        _interactable = selectableConfig.Interactable;
        _navigationScreen = navigationScreen;
    }

    public bool Trigger(SFSelectableObjectActions action)
    {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        bool executeEvent = false;

        // Actions without a case here return false.
        switch (action)
        {
            case SFSelectableObjectActions.OnPointerEnter:
                executeEvent = OnPointerEnter(pointerEventData);
                break;
            case SFSelectableObjectActions.OnPointerExited:
                executeEvent = OnPointerExited(pointerEventData);
                break;
            case SFSelectableObjectActions.Click:
                executeEvent = OnClick(pointerEventData);
                break;
            case SFSelectableObjectActions.OnIncreaseValue:
                executeEvent = OnIncreaseValue();
                break;
            case SFSelectableObjectActions.OnDecreaseValue:
                executeEvent = OnDecreaseValue();
                break;
        }

        return executeEvent;
    }

    protected virtual bool OnPointerEnter(PointerEventData pointer)
    {
        if (_interactable == false)
        {
            return false;
        }

        // ExecuteEvents.Execute returns false when no pointer-enter handler on the object ran, and
        // the screen then keeps its old selection.
        return ExecuteEvents.Execute(_selectableObject, pointer, ExecuteEvents.pointerEnterHandler);
    }

    protected virtual bool OnPointerExited(PointerEventData pointer)
    {
        if (_interactable == false)
        {
            return false;
        }

        return ExecuteEvents.Execute(_selectableObject, pointer, ExecuteEvents.pointerExitHandler);
    }

    protected virtual bool OnClick(PointerEventData pointer)
    {
        if (_interactable == false)
        {
            return false;
        }

        return ExecuteEvents.Execute(_selectableObject, pointer, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// Returns false unless a subclass overrides it, so value input does nothing on plain items.
    /// </summary>
    protected virtual bool OnIncreaseValue()
    {
        return false;
    }

    protected virtual bool OnDecreaseValue()
    {
        return false;
    }

    public virtual bool IsInteractable()
    {
        return _interactable;
    }

    public void SetInteractableState(bool state)
    {
        _interactable = state;
    }

    public bool IsGameObjectActive()
    {
        return _selectableObject.active;
    }

    public void ForceFocus()
    {
        _navigationScreen.ForceFocus(this);
    }

    public RectTransform GetTransform()
    {
        // Null when the object's transform is not a RectTransform.
        return _selectableObject.transform as RectTransform;
    }
}
