/// <summary>
/// Action kinds, from pointer and click events to gamepad connection changes; OnPointerEnter is
/// zero.
/// </summary>
public enum SFSelectableObjectActions
{
    OnPointerEnter,
    OnPointerExited,
    Click,
    OnIncreaseValue,
    OnDecreaseValue,
    OnGamepadConnected,
    OnGamepadDisconnected,
}
