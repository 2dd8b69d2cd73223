/// <summary>
/// Selects one of three play modes; Normal is zero and so the default.
/// </summary>
public enum SFGooPlayMode
{
    Normal,
    Survival,
    TimeTrial,
}
