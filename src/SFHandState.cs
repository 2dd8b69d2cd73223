/// <summary>
/// Hand animation of a tutorial; the value is the Animator's "handstate" integer.
/// </summary>
public enum SFHandState
{
    None,
    Tap,
}
