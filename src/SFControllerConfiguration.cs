using System;
using UnityEngine;

/// <summary>
/// Default configuration of one kind of controller, matched to a joystick by OSName.
/// </summary>
[Serializable]
public class SFControllerConfiguration
{
    public bool Enabled = true;
    public SFControllerType ControllerType;
    public SFRunningPlatform[] PlatformCompatibility = new SFRunningPlatform[0];
    public string OSName;
    public string DisplayName;
    public SFControlConfigurationItem[] ControlItems = new SFControlConfigurationItem[0];
    public SFControlProfileItem[] InputDeviceControlProfile = new SFControlProfileItem[0];

    /// <summary>
    /// The images shown for one button or axis direction of this controller.
    /// </summary>
    [Serializable]
    public class SFControlProfileItem
    {
        public string ControlButtonText;
        public Sprite ControlSprite;
        public Sprite InputSourceSprite;
        public bool NegativeInput;
    }
}
