/// <summary>
/// A choice among deactivation triggers; OnDisabled is zero and so the default.
/// </summary>
public enum SFNavigationScreenDeactivationEvent
{
    OnDisabled,
    OnLostFocus,
    OnAllEvents,
}
