/*
 * Wraps one menu's configured UI objects in selectable wrappers and drives them from input
 * actions. Awake, OnEnable and OnGainFocus build the wrapper list once. Depending on
 * ActivationEvent, OnEnable or OnGainFocus then registers the screen with SFNavigationManager,
 * which calls ProcessInput each frame while this screen is on top. ProcessInput maps cancel,
 * confirm, upgrade and directional actions to Trigger calls on the current selection. Moves wrap
 * around and skip inactive or non-interactable items. Every selection path updates _currentIndex
 * and _currentSelectedObject together, and SnapTo scrolls the content panel to the selection when
 * a scrollbar is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.EventSystems;

[System.Serializable]
public class SFNavigationScreen : MonoBehaviour
{

    /// <summary>
    /// Runtime wrappers built from SelectableObjects; _currentIndex points into this list.
    /// </summary>
    List<SFSelectableDefault> _selectableObjects = new List<SFSelectableDefault>();

    [Header("Navigation config")]
    [SerializeField]
    public SFNavigationScreensType Type;

    [SerializeField]
    public SFNavigationOrientation NavigationOrientation;

    [Header("Navigational components")]
    [SerializeField]
    public int   DefaultSelectedObjectIndex = -1;

    /// <summary>
    /// Chooses whether OnEnable, OnGainFocus or both register the screen with the manager.
    /// </summary>
    [SerializeField]
    public SFNavigationScreenActivationEvent ActivationEvent;

    [SerializeField]
    public SFNavigationScreenDeactivationEvent DeactivationEvent;

    [SerializeField]
    public SFSelectableConfig[] SelectableObjects;

    [SerializeField]
    public Scrollbar ScrollingBar;

    [Header("Events")]



    [SerializeField]
    public bool  ListenForCancelCode = true;

    [SerializeField]
    public UnityEvent OnCancel;

    SFSelectableDefault _currentSelectedObject = null;
    int _currentIndex = 0;
    /// <summary>
    /// Set by a move and cleared only when no direction on the screen's axis is pressed, so a held
    /// direction moves one step per press.
    /// </summary>
    bool _selectingObject = false;
    /// <summary>
    /// True between NotifyForActivation and NotifyForDeactivation; this guard stops the screen from
    /// registering with the manager twice.
    /// </summary>
    bool _active = false;
    bool _ignoreInput = false;
    /// <summary>
    /// While set, SelectNextObject and SelectPreviousObject do nothing; ForceFocus and
    /// SetDefaultSelectableObjectIndex still change the selection.
    /// </summary>
    bool _lockFocus = false;

    RectTransform _contentPanel;

    /// <summary>
    /// Set by the scrollbar's drag events; while it is set, SnapTo leaves the panel where the
    /// player dragged it.
    /// </summary>
    bool _dragging = false;
    float _currentScrollBarValue = 1;

    public void ProcessInput()
    {


        // A screen with no items ignores all input, including cancel.
        if (_selectableObjects.Count() == 0)
        {
            return;
        }

        // IgnoreInput blocks every action. After this check the actions are tested in a fixed
        // order, cancel, confirm, upgrade, then movement, and the first one that fires returns.
        if (_ignoreInput == true)
        {
            return;
        }

        // Exit options if (Start/Esc) pressed
        if (ListenForCancelCode == true &&
            SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.BackDeselect) != 0)
        {
            //Notify cancel code
            OnCancel.Invoke();
            return;
        }
        // JumpConfirm selected object
        if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.JumpConfirm) != 0)
        {
            ClickCurrentObject();
            return;
        }

        // Upgrade ability
        if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.UpgradeAbility) != 0)
        {
            // Upgrade sends the same OnIncreaseValue action as a rightward value change on a
            // vertical screen.
            UpgradeCurrentObject();
            return;
        }

        switch (NavigationOrientation)
        {
            // On horizontal screens left and right only move the selection; there is no value
            // axis.
            case SFNavigationOrientation.Horizontal:

                if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.MoveRight) > 0)
                {
                    if (_selectingObject == false)
                    {
                        _selectingObject = true;
                        SelectNextObject();
                        return;
                    }
                }
                else if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.MoveLeft) > 0)
                {
                    if (_selectingObject == false)
                    {
                        _selectingObject = true;
                        SelectPreviousObject();
                        return;
                    }
                }
                else
                {
                    _selectingObject = false;
                }
                break;

            case SFNavigationOrientation.Vertical:

                if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.MoveDown) > 0)
                {
                    if (_selectingObject == false)
                    {
                        _selectingObject = true;
                        SelectNextObject();
                        return;
                    }
                }
                else if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.MoveUp) > 0)
                {
                    if (_selectingObject == false)
                    {
                        _selectingObject = true;
                        SelectPreviousObject();
                        return;
                    }
                }
                else
                {
                    _selectingObject = false;
                }

                // Reached whenever no move happened this frame, for example while up or down is
                // still held after its step. Left and right then change the current item's value
                // and are not gated by _selectingObject.
                if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.MoveRight, true, NavigationOrientation) > 0)
                {
                    IncreaseValueCurrentObject();
                    return;
                }
                else if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.MoveLeft, true, NavigationOrientation) > 0)
                {
                    DecreaseValueCurrentObject();
                    return;
                }

                break;

        }

    }

    /// <summary>
    /// Walks from _currentIndex in the given direction with wraparound until it finds an item that
    /// is both active and interactable. If no item qualifies within one lap, the selection is kept.
    /// </summary>
    void GetActiveObject(bool getNextObject)
    {
        SFSelectableDefault activeObject = null;

        int index = _currentIndex;
        // Limits the walk to one lap, and the last step lands back on _currentIndex, so the
        // current item is picked again if it is the only valid one. Example: 4 items at index 3,
        // moving next visits 0, 1, 2, then 3.
        int remaining = _selectableObjects.Count();

        while (activeObject == null && remaining-- > 0)
        {
            index = getNextObject ? ++index : --index;

            if (getNextObject == true)
            {
                if (index >= _selectableObjects.Count())
                {
                    index = 0;
                }
            }
            else
            {
                if (index < 0)
                {
                    index = _selectableObjects.Count() - 1;
                }
            }

            activeObject = _selectableObjects[index];

            if (activeObject.IsGameObjectActive() == false || activeObject.IsInteractable() == false)
            {
                activeObject = null;
            }
        }

        if (activeObject == null)
        {
            return;
        }

        _currentSelectedObject = activeObject;
        _currentIndex = index;

    }

    void SelectNextObject()
    {
        if (_selectableObjects.Count() <= 1)
        {
            return;
        }

        if (_lockFocus == true)
        {
            return;
        }

        // The previous item and index are saved so they can be restored if the new item refuses
        // focus.
        SFSelectableDefault lastSelectedObject = _currentSelectedObject;

        int currentIndex = _currentIndex;

        GetActiveObject(true);

        // The new item gets OnPointerEnter before the old one gets OnPointerExited. A false result
        // rolls back the index and selection and leaves the old highlight alone. It comes back
        // false when no valid item was found, the item is not interactable, or the item reports
        // the enter as unhandled.
        bool select = _currentSelectedObject != null && _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerEnter);

        if (select == false)
        {
            _currentIndex = currentIndex;
            _currentSelectedObject = lastSelectedObject;
            return;
        }

        SnapTo(_currentSelectedObject.GetTransform());

        // When the lap came back to the same item, no exit is sent, so that item stays
        // highlighted.
        if (lastSelectedObject != null && lastSelectedObject != _currentSelectedObject)
        {
            lastSelectedObject.Trigger(SFSelectableObjectActions.OnPointerExited);
        }
    }

    void SelectPreviousObject()
    {
        if (_selectableObjects.Count() <= 1)
        {
            return;
        }

        if (_lockFocus == true)
        {
            return;
        }

        SFSelectableDefault lastSelectedObject = _currentSelectedObject;

        int currentIndex = _currentIndex;

        // Backward mirror of SelectNextObject, with the same rollback and enter-before-exit order.
        GetActiveObject(false);

        bool select = _currentSelectedObject != null && _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerEnter);

        if (select == false)
        {
            _currentIndex = currentIndex;
            _currentSelectedObject = lastSelectedObject;
            return;
        }

        SnapTo(_currentSelectedObject.GetTransform());

        if (lastSelectedObject != null && lastSelectedObject != _currentSelectedObject)
        {
            lastSelectedObject.Trigger(SFSelectableObjectActions.OnPointerExited);
        }
    }

    void ClickCurrentObject()
    {
        if (_currentSelectedObject == null)
        {
            return;
        }

        _currentSelectedObject.Trigger(SFSelectableObjectActions.Click);
    }

    void UpgradeCurrentObject()
    {
        if (_currentSelectedObject == null)
        {
            return;
        }

        _currentSelectedObject.Trigger(SFSelectableObjectActions.OnIncreaseValue);
    }

    void IncreaseValueCurrentObject()
    {
        if (_currentSelectedObject == null)
        {
            return;
        }

        _currentSelectedObject.Trigger(SFSelectableObjectActions.OnIncreaseValue);
    }

    void DecreaseValueCurrentObject()
    {
        if (_currentSelectedObject == null)
        {
            return;
        }

        _currentSelectedObject.Trigger(SFSelectableObjectActions.OnDecreaseValue);
    }

    public void AddSelectableObject(SFSelectableConfig selectableConfig)
    {
        // The config's Type picks the wrapper class, and a type with no case here adds nothing.
        // Each wrapper gets this screen so it can call ForceFocus back on it.
        switch (selectableConfig.Type)
        {
            case SFSelectableObjectType.LevelButton:

                _selectableObjects.Add(new SFSelectableLevelButton(selectableConfig, this));
                break;

            case SFSelectableObjectType.Slider:

                _selectableObjects.Add(new SFSelectableSlider(selectableConfig, this));
                break;

            case SFSelectableObjectType.Ability:

                _selectableObjects.Add(new SFSelectableAbility(selectableConfig, this));
                break;

            case SFSelectableObjectType.Default:

                _selectableObjects.Add(new SFSelectableDefault(selectableConfig, this));
                break;

            case SFSelectableObjectType.Skin:

                _selectableObjects.Add(new SFSelectableSkin(selectableConfig, this));
                break;

            case SFSelectableObjectType.Language:

                _selectableObjects.Add(new SFSelectableLanguage(selectableConfig, this));
                break;
            case SFSelectableObjectType.Tutorial:

                _selectableObjects.Add(new SFSelectableTutorial(selectableConfig, this));
                break;

            case SFSelectableObjectType.Focusable:

                _selectableObjects.Add(new SFSelectableFocusable(selectableConfig, this));
                break;
            case SFSelectableObjectType.SelectedSkin:

                _selectableObjects.Add(new SFSelectableSelectedSkin(selectableConfig, this));
                break;

            case SFSelectableObjectType.Crystal:

                _selectableObjects.Add(new SFSelectableCrystal(selectableConfig, this));
                break;

            case SFSelectableObjectType.Toggle:

                _selectableObjects.Add(new SFSelectableToggle(selectableConfig, this));
                break;

            case SFSelectableObjectType.DropDown:

                _selectableObjects.Add(new SFSelectableDropDown(selectableConfig, this));
                break;


        }
    }

    
    public void OnGainFocus()
    {
        SelectableObjectsInitialization();

        // Notify activation
        switch (ActivationEvent)
        {
            case SFNavigationScreenActivationEvent.OnGainFocus:
            case SFNavigationScreenActivationEvent.OnAllEvents:
                NotifyForActivation();
                break;
        }
    }

    public void OnLostFocus()
    {
        // Losing focus deregisters the screen from the manager without disabling its GameObject.
        OnDisable();
    }

    /// <summary>
    /// Moves the selection to the given item even while _lockFocus is set. Null targets,
    /// non-interactable targets and the item that is already current are ignored.
    /// </summary>
    public void ForceFocus(SFSelectableDefault selectable)
    {

        if (selectable == null)
        {
            return;
        }

        if (selectable.IsInteractable() == false)
        {
            return;
        }

        if (selectable == _currentSelectedObject)
        {
            return;
        }

        if (_currentSelectedObject != null)
        {
            _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerExited);
        }

        _currentSelectedObject = selectable;
        // FindIndex gives -1 when the item is not in this screen's list; from there
        // GetActiveObject still steps to index 0 or to the last item.
        _currentIndex = _selectableObjects.FindIndex(x => x == _currentSelectedObject);
        _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerEnter);
        SnapTo(_currentSelectedObject.GetTransform());
    }

    void NotifyForActivation()
    {
        if (_active == true)
        {
            return;
        }

        _active = true;
        // Every activation starts with focus unlocked.
        _lockFocus = false;

        // A screen with no items returns here before registering, so the manager never sends it
        // input, though _active is already set.
        if (_selectableObjects.Count() == 0)
        {
            return;
        }

        // Selecte default button
        if (_currentSelectedObject == null && DefaultSelectedObjectIndex >= 0 && DefaultSelectedObjectIndex < _selectableObjects.Count())
        {
            _currentIndex = DefaultSelectedObjectIndex;
            _currentSelectedObject = _selectableObjects[_currentIndex];
        }

        // A selection kept from an earlier activation is highlighted again, not replaced by the
        // default.
        if (_currentSelectedObject != null)
        {
            _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerEnter);
            SnapTo(_currentSelectedObject.GetTransform());
        }

        SFNavigationManager navigationManager = SFNavigationManager.Instance;
        if (navigationManager != null)
        {
            navigationManager.OnNavigationScreenEnabled(this);
        }
        else
        {
            SFDebug.LogError("NO MANAGER : " + name);
        }

    }

    public void OnGameControllerConnectionStateChanged(bool controllerConnected)
    {
        // Only focusable items other than language items hear about the controller. With no
        // selection, the type test fails and the method returns.
        if (_currentSelectedObject is SFSelectableFocusable == false || _currentSelectedObject is SFSelectableLanguage == true)
        {
            return;
        }

        _currentSelectedObject.Trigger(controllerConnected ? SFSelectableObjectActions.OnGamepadConnected : SFSelectableObjectActions.OnGamepadDisconnected);
    }

    void NotifyForDeactivation()
    {
        if (_active == false)
        {
            return;
        }
        // Clearing _active lets a later activation register again; the selection and index are
        // kept.
        _active = false;

        SFNavigationManager navigationManager = SFNavigationManager.Instance;

        if (navigationManager != null)
        {
            navigationManager.OnNavigationScreenDisabled(this);
        }
    }


    public void SetDefaultSelectableObjectIndex(int SelectableIndex)
    {
        if (_selectableObjects == null || SelectableIndex < 0 || SelectableIndex >= _selectableObjects.Count())
        {
            return;
        }

        // The old item gets an exit even when it is also the target, and the target then gets an
        // enter.
        if (_currentSelectedObject != null)
        {
            _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerExited);
        }


        // Also updates DefaultSelectedObjectIndex, which NotifyForActivation uses only when
        // nothing is selected.
        DefaultSelectedObjectIndex = SelectableIndex;
        _currentIndex = DefaultSelectedObjectIndex;
        _currentSelectedObject = _selectableObjects[_currentIndex];

        _currentSelectedObject.Trigger(SFSelectableObjectActions.OnPointerEnter);
        SnapTo(_currentSelectedObject.GetTransform());


    }

    public void IgnoreInput(bool ignore)
    {
        _ignoreInput = ignore;
    }

    public void LockFocus(int objectIndex)
    {
        // The lock is set first. The selection change below ignores it, and after that directional
        // moves stay blocked until ReleaseFocus or the next activation.
        _lockFocus = true;
        SetDefaultSelectableObjectIndex(objectIndex);
    }

    public void ReleaseFocus()
    {
        _lockFocus = false;
    }


    void SnapTo(RectTransform target)
    {
        // Menu does not use an scrolling bar
        if (ScrollingBar == null)
        {
            return;
        }

        if (_dragging == true)
        {
            return;
        }

        if (_contentPanel == null)
        {
            return;
        }

        // Applies pending layout changes before the panel is moved.
        Canvas.ForceUpdateCanvases();

        // Selecting the last item never moves the panel. Otherwise only y changes, to
        // (_currentIndex - 1) * 95; for example, index 3 gives 190 and index 0 gives -95.
        if (_currentIndex < _selectableObjects.Count() - 1)
        {
            _contentPanel.anchoredPosition = new Vector2(_contentPanel.anchoredPosition.x, ((_currentIndex - 1)*95));
        }
    }

    void OnDrag(PointerEventData pointerData)
    {


        // Maps the scrollbar value to an index as (1 - value) * item count, truncated. Example:
        // with 10 items, a value of 0.75 gives 2.5, which truncates to 2 and is raised to 3 below.
        int currentIndexSelected = (int) Math.Abs((ScrollingBar.value - 1) / (1f / (_selectableObjects.Count())));

        // Results up to 7 are shifted up by one and larger ones are used as they are. An
        // out-of-range result, such as 10 for value 0 with 10 items, is rejected by
        // SetDefaultSelectableObjectIndex's range check.
        if (currentIndexSelected <= 7)
        {
            currentIndexSelected++;
        }

        SFDebug.Log("Selected item : " +currentIndexSelected);
        // While the player drags, _dragging is set, so the SnapTo inside this call leaves the
        // panel where the player put it.
        SetDefaultSelectableObjectIndex(currentIndexSelected);
        ForceFocus(_currentSelectedObject);
    }

    void OnBeginDrag(PointerEventData pointerData)
    {
        _dragging = true;
    }

    void OnEndDrag(PointerEventData pointerData)
    {
        _dragging = false;
    }

    void Awake()
    {
        // The screen's own RectTransform is the panel that SnapTo moves.
        _contentPanel = this.GetComponent<RectTransform>();
        SelectableObjectsInitialization();

        if (ScrollingBar != null)
        {
            // Expects an EventTrigger component on the scrollbar; the three entries send its drag
            // events to this screen.
            EventTrigger eventTrigger = ScrollingBar.GetComponent<EventTrigger>();

            EventTrigger.Entry dragEntry = new EventTrigger.Entry();
            dragEntry.eventID = EventTriggerType.Drag;
            dragEntry.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
            eventTrigger.triggers.Add(dragEntry);

            EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
            beginDragEntry.eventID = EventTriggerType.BeginDrag;
            beginDragEntry.callback.AddListener((data) => { OnBeginDrag((PointerEventData)data); });
            eventTrigger.triggers.Add(beginDragEntry);

            EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
            endDragEntry.eventID = EventTriggerType.EndDrag;
            endDragEntry.callback.AddListener((data) => { OnEndDrag((PointerEventData)data); });
            eventTrigger.triggers.Add(endDragEntry);
        }
    }

    void OnEnable()
    {
        SelectableObjectsInitialization();

        // Notify activation
        switch (ActivationEvent)
        {
            case SFNavigationScreenActivationEvent.OnEnabled:
            case SFNavigationScreenActivationEvent.OnAllEvents:
                NotifyForActivation();
                break;
        }
    }

    void OnDisable()
    {
        NotifyForDeactivation();
    }

    void SelectableObjectsInitialization()
    {
        // Builds wrappers only while the runtime list is empty, so repeated calls from Awake,
        // OnEnable and OnGainFocus do not add the same items twice.
        if (SelectableObjects != null &&
            _selectableObjects.Any() == false)
        {
            foreach (SFSelectableConfig selectableObject in SelectableObjects)
            {
                AddSelectableObject(selectableObject);
            }
        }
    }
}
