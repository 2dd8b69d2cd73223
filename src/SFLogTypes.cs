/// <summary>
/// Kinds of SFDebug output; the name is printed in each line.
/// </summary>
public enum SFLogTypes
{
    VERBOSE,
    INFO,
    WARNING,
    ERROR
}
