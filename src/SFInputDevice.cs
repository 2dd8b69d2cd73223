/*
 * Wraps one input device profile and turns its action mappings into values for game actions. The
 * properties pass through to the profile, so flag changes and mapping edits made through
 * UpdateMappings land on the shared profile object. ExecuteAction reads Unity's Input on every
 * call. For axis mappings it returns 1 or 0 from the axis sign for movement, or the raw axis value
 * for other actions. For key mappings it returns 1 or 0 from GetKeyDown on navigation screens and
 * from GetKey otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public enum SFNavigationOrientation : int
{
    Horizontal = 0,
    Vertical = 1,
    None = 2,
}

public class SFInputDevice
{
    private SFInputDeviceProfile _inputDeviceProfile;

    public SFInputDevice(SFInputDeviceProfile inputDeviceProfile)
    {
        _inputDeviceProfile = inputDeviceProfile;
    }

    public SFControllerType ControllerType
    {
        get { return _inputDeviceProfile.ControllerType; }
    }

    #region FOR PRESENTING CONTROLS
    public bool PendingConfiguration
    {
        get { return _inputDeviceProfile.PendingConfiguration; }
        set { _inputDeviceProfile.PendingConfiguration = value; }
    }

    public bool ConfiguredForSession
    {
        get { return _inputDeviceProfile.ConfiguredForSession; }
        set { _inputDeviceProfile.ConfiguredForSession = value; }
    }
    #endregion

    public string OSJoystickName
    {
        get { return _inputDeviceProfile.OSJoystickName; }
    }

    public string DisplayName
    {
        get { return _inputDeviceProfile.DisplayName; }
    }

    public Dictionary<SFControlGameAction, SFControlMapping> GameActionMappings
    {
        get{ return _inputDeviceProfile.GameActionMappings; }
    }

    /// <summary>
    /// Applies entries in order and stops at the first failure, leaving earlier entries already
    /// applied. An empty dictionary returns true.
    /// </summary>
    public bool UpdateMappings(Dictionary<SFControlGameAction, SFControlMapping> pendingUpdates)
    {
        foreach (var pair in pendingUpdates)
        {
            bool updateOk = UpdateMapping(pair.Key, pair.Value.KeyCodeButton, pair.Value.KeyCodeAxis, pair.Value.IsAxis, pair.Value.IsInverted, pair.Value.NegativeAxis);
            if (!updateOk)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Overwrites the fields of the existing mapping object in place. The action must already have
    /// an entry, otherwise the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    private bool UpdateMapping(SFControlGameAction action, KeyCode keyCode, string keyCodeAxis, bool isAxis, bool isInverted, bool isNegativeAxis)
    {
        if (_inputDeviceProfile.GameActionMappings == null)
        {
            return false;
        }

        SFControlMapping mapping = _inputDeviceProfile.GameActionMappings[action];

        mapping.ControlActionType   = action;
        mapping.IsAxis              = isAxis;
        mapping.KeyCodeButton       = keyCode;
        mapping.KeyCodeAxis         = keyCodeAxis;
        mapping.IsInverted          = isInverted;
        mapping.NegativeAxis        = isNegativeAxis;

        return true;
    }

    /// <summary>
    /// Returns 0.0 when there are no mappings, when the action is unmapped, or when the action
    /// matches no switch case.
    /// </summary>
    public float ExecuteAction(SFControlGameAction action, bool navigationScreen = true, SFNavigationOrientation orientation = SFNavigationOrientation.Horizontal)
    {
        SFControlMapping mapping = null;
        if (_inputDeviceProfile.GameActionMappings == null)
        {
            return 0.0f;
        }

        _inputDeviceProfile.GameActionMappings.TryGetValue(action, out mapping);
        if (mapping == null)
        {
            return 0.0f;
        }

        float val = 0.0f;

        KeyCode keyCode     = mapping.KeyCodeButton;
        bool isAxis         = mapping.IsAxis;
        bool isInverted     = mapping.IsInverted;

        if (isAxis)
        {
            switch (action)
            {
                case SFControlGameAction.MoveRight:
                    // Right and left share one axis, split by sign. A reading of 0.4 gives
                    // MoveRight 1 and MoveLeft 0, and -0.4 gives the reverse. A reading of exactly
                    // 0 gives 0 for both.
                    val = Input.GetAxis(mapping.KeyCodeAxis) > 0.0f ? 1.0f : 0.0f;
                    break;
                case SFControlGameAction.MoveLeft:
                    val = Input.GetAxis(mapping.KeyCodeAxis) < 0.0f ? 1.0f : 0.0f;
                    break;
                case SFControlGameAction.MoveUp:
                    // IsInverted swaps the sign test for vertical movement only; with it set, an
                    // axis reading of -1 counts as MoveUp.
                    if (!isInverted)
                    {
                        val = Input.GetAxis(mapping.KeyCodeAxis) > 0.0f ? 1.0f : 0.0f;
                    }
                    else
                    {
                        val = Input.GetAxis(mapping.KeyCodeAxis) < 0.0f ? 1.0f : 0.0f;
                    }
                    break;
                case SFControlGameAction.MoveDown:
                    if (!isInverted)
                    {
                        val = Input.GetAxis(mapping.KeyCodeAxis) < 0.0f ? 1.0f : 0.0f;
                    }
                    else
                    {
                        val = Input.GetAxis(mapping.KeyCodeAxis) > 0.0f ? 1.0f : 0.0f;
                    }
                    break;
                case SFControlGameAction.JumpConfirm:
                case SFControlGameAction.Smash:
                case SFControlGameAction.ChangeGameState:
                case SFControlGameAction.BackDeselect:
                case SFControlGameAction.ShowUpgradesAndSkinsWindow:
                case SFControlGameAction.UpgradeAbility:                
                    // Button-like actions mapped to an axis return the raw GetAxis value, so the
                    // result can be fractional or negative rather than 1 or 0.
                    val = Input.GetAxis(mapping.KeyCodeAxis);
                    break;
            }
        }
        else
        {
            switch (action)
            {
                case SFControlGameAction.MoveLeft:
                case SFControlGameAction.MoveRight:
                    // Horizontal movement uses GetKeyDown only on a navigation screen with
                    // horizontal orientation, giving 1 once per key press. With vertical
                    // orientation, or outside navigation screens, it uses GetKey, giving 1 on
                    // every frame the key is held.
                    val = navigationScreen && orientation == SFNavigationOrientation.Horizontal ? (Input.GetKeyDown(keyCode) ? 1.0f : 0.0f) : (Input.GetKey(keyCode) ? 1.0f : 0.0f);
                    break;
                case SFControlGameAction.MoveUp:
                case SFControlGameAction.MoveDown:
                case SFControlGameAction.JumpConfirm:
                case SFControlGameAction.Smash:
                case SFControlGameAction.ChangeGameState:
                case SFControlGameAction.BackDeselect:
                case SFControlGameAction.ShowUpgradesAndSkinsWindow:
                case SFControlGameAction.UpgradeAbility:                
                    // These actions ignore orientation: they fire once per press on navigation
                    // screens and on every held frame otherwise.
                    val = navigationScreen ? (Input.GetKeyDown(keyCode) ? 1.0f : 0.0f) : (Input.GetKey(keyCode) ? 1.0f : 0.0f);
                    break;
            }
        }

        return val;
    }

    /// <summary>
    /// Hacky patch to overcome some controller system differences
    /// </summary>
    public bool IsAxisInputValid(string axisId, int axisIndex, float value)
    {
        // For this controller type, axis indices 13 and 14 accept only positive values. For
        // example, -0.5 on axis 13 returns false and 0.5 returns true. Every other combination is
        // accepted.
        if (_inputDeviceProfile.ControllerType == SFControllerType.XBOX360WirelessReceiverAndroid)
        {
            if (axisIndex == 14 || axisIndex == 13)
            {
                return value > 0.0f;
            }
        }

        return true;
    }
}
