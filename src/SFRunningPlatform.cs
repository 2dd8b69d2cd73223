/// <summary>
/// Platform kinds as plain values; Windows is zero and so the default.
/// </summary>
public enum SFRunningPlatform
{
    Windows,
    Mac,
    Android,
    AndroidTV,
    iOS,
}
