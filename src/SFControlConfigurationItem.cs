using System;

/// <summary>
/// Default binding of one action in the "GameControls" prefab: ControlButtonText is a KeyCode name,
/// or an axis name when IsAxis is set.
/// </summary>
[Serializable]
public class SFControlConfigurationItem
{
    public SFControlGameAction ControlActionType;
    public string ControlButtonText = string.Empty;
    public bool IsAxis;
    public bool IsInverted;
    public bool IsNegativeAxis;
}
