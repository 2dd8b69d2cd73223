/// <summary>
/// Which events register a navigation screen with the manager.
/// </summary>
public enum SFNavigationScreenActivationEvent
{
    OnEnabled,
    OnGainFocus,
    OnAllEvents,
}
