/*
 * Plain data for one input device: OS joystick name, display name, controller type, compatible
 * platforms, and the action-to-mapping dictionary that SFInputDevice reads and edits.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFInputDeviceProfile
{
    [HideInInspector]
    public bool PendingConfiguration = false;
    [HideInInspector]
    public bool ConfiguredForSession = false;

    public string OSJoystickName;
    public string DisplayName;
    public SFControllerType ControllerType;
    public SFRunningPlatform[] PlatformCompatibility;
    public Dictionary<SFControlGameAction, SFControlMapping> GameActionMappings;
}
