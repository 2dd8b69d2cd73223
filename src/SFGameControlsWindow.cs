using System;
using System.Collections.Generic;
using System.Linq;
using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The controls window: lists the bindings of the current input device and reassigns them. During
/// an assignment SFInputManager passes each key, button or axis pressed to ConsumeInput, which binds
/// it to the next action; after the last action the new bindings are applied and saved, and the
/// window closes. SFInputManager finds the window through an SFNavigationScreen under it.
/// </summary>
public class SFGameControlsWindow : MonoBehaviour
{
    public Text DeviceNameText;
    public Text ControlsText;
    public Text PromptText;
    public Text ControllersText;
    public SFTheButton AssignButton;
    public SFTheButton DefaultButton;
    public SFTheButton CloseButton;

    /// <summary>
    /// Seconds after an input during which the next one is ignored.
    /// </summary>
    public float InputDelay = 0.3f;

    private readonly Dictionary<SFControlGameAction, SFControlMapping> _pending = new Dictionary<SFControlGameAction, SFControlMapping>();
    private List<SFControlGameAction> _actions = new List<SFControlGameAction>();
    private int _assignIndex = -1;
    private bool _consuming;
    private UnityAction _onClosed;

    void Start()
    {
        if (AssignButton != null) AssignButton.OnClickAction = StartAssignment;
        if (DefaultButton != null) DefaultButton.OnClickAction = OnDefaultButtonClicked;
        if (CloseButton != null) CloseButton.OnClickAction = Close;
    }

    /// <summary>
    /// The texts are shown in the current language on opening and again when it changes.
    /// </summary>
    void OnEnable()
    {
        Refresh();
        LEManager.OnLanguageChanged += Refresh;
    }

    void OnDisable()
    {
        LEManager.OnLanguageChanged -= Refresh;
    }

    /// <summary>
    /// Opens the window; autoAssign starts assigning every action at once. onClosed runs when the
    /// window closes.
    /// </summary>
    public void Activate(bool autoAssign, UnityAction onClosed = null)
    {
        _onClosed = onClosed;
        gameObject.SetActive(true);
        SetDefaults();
        if (autoAssign)
        {
            StartAssignment();
        }
    }

    public bool IsWindowVisible()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Drops any assignment in progress and shows the current device's bindings.
    /// </summary>
    public void SetDefaults()
    {
        _pending.Clear();
        _assignIndex = -1;
        _consuming = false;
        Refresh();
    }

    public bool ControlAssignementActive()
    {
        return _assignIndex >= 0 && IsWindowVisible();
    }

    public bool ConsumingInput()
    {
        return _consuming;
    }

    /// <summary>
    /// Binds the input to the action being assigned. An axis value's sign gives the direction, so
    /// pushing a stick's "up" to negative values binds MoveUp inverted.
    /// </summary>
    public void ConsumeInput(KeyCode keyCode, string axis, bool isAxis, float value)
    {
        if (!ControlAssignementActive() || _consuming)
        {
            return;
        }

        SFControlGameAction action = _actions[_assignIndex];
        _pending[action] = new SFControlMapping
        {
            ControlActionType = action,
            IsAxis = isAxis,
            KeyCodeButton = isAxis ? KeyCode.None : keyCode,
            KeyCodeAxis = isAxis ? axis : string.Empty,
            IsInverted = isAxis && ((action == SFControlGameAction.MoveUp && value < 0f) || (action == SFControlGameAction.MoveDown && value > 0f)),
            NegativeAxis = isAxis && value < 0f
        };

        SFTimerManager timers = SFTimerManager.GetInstance();
        if (timers != null)
        {
            _consuming = true;
            timers.AddTimer(InputDelay, () => _consuming = false, true);
        }

        _assignIndex++;
        if (_assignIndex < _actions.Count)
        {
            Refresh();
            return;
        }

        _assignIndex = -1;
        SFInputManager.Instance.UpdateMappings(new Dictionary<SFControlGameAction, SFControlMapping>(_pending));
        Close();
    }

    /// <summary>
    /// Adds a line to the controllers text (attached controllers and input diagnostics).
    /// </summary>
    public void AddController(string line)
    {
        if (ControllersText != null)
        {
            ControllersText.text = string.IsNullOrEmpty(ControllersText.text) ? line : ControllersText.text + "\n" + line;
        }
    }

    private void StartAssignment()
    {
        SFInputDevice device = SFInputManager.Instance.GetInputDevice();
        if (device == null || device.GameActionMappings == null)
        {
            return;
        }

        SetDefaults();
        _actions = Enum.GetValues(typeof(SFControlGameAction)).Cast<SFControlGameAction>().Where(device.GameActionMappings.ContainsKey).ToList();
        _assignIndex = _actions.Count > 0 ? 0 : -1;
        Refresh();
    }

    private void OnDefaultButtonClicked()
    {
        SFInputManager.Instance.RestoreDefaults();
        SetDefaults();
    }

    private void Close()
    {
        SetDefaults();
        gameObject.SetActive(false);

        UnityAction onClosed = _onClosed;
        _onClosed = null;
        if (onClosed != null)
        {
            onClosed();
        }
    }

    private void Refresh()
    {
        // The window's own menu must not react to the keys being assigned.
        SFNavigationScreen screen = GetComponentInChildren<SFNavigationScreen>();
        if (screen != null)
        {
            screen.IgnoreInput(_assignIndex >= 0);
        }

        SFInputManager inputManager = SFInputManager.Instance;
        SFInputDevice device = inputManager != null ? inputManager.GetInputDevice() : null;
        if (DeviceNameText != null)
        {
            DeviceNameText.text = device != null ? LEManager.GetLocString(device.ControllerType.ToString().ToLower()) : string.Empty;
        }

        if (PromptText != null)
        {
            PromptText.text = _assignIndex >= 0 ? LEManager.GetLocString(_actions[_assignIndex].ToString().ToLower()) + " ?" : string.Empty;
        }

        if (ControlsText == null || device == null || device.GameActionMappings == null)
        {
            return;
        }

        var lines = new List<string>();
        foreach (SFControlGameAction action in Enum.GetValues(typeof(SFControlGameAction)))
        {
            SFControlMapping mapping;
            if (!_pending.TryGetValue(action, out mapping) && !device.GameActionMappings.TryGetValue(action, out mapping))
            {
                continue;
            }
            string binding = mapping.IsAxis ? mapping.KeyCodeAxis + (mapping.NegativeAxis ? " -" : " +") : mapping.KeyCodeButton.ToString();
            lines.Add(LEManager.GetLocString(action.ToString().ToLower()) + ": " + binding);
        }
        ControlsText.text = string.Join("\n", lines.ToArray());
    }
}
