/// <summary>
/// A Tutorial screen takes all menu input while it is open.
/// </summary>
public enum SFNavigationScreensType
{
    Default,
    Tutorial,
}
