/// <summary>
/// None is the placeholder used while no controller is attached.
/// </summary>
public enum SFControllerType
{
    None,
    Keyboard,
    GenericController,
    MFIGameControllerIos,
    XBOX360WirelessReceiverAndroid,
}
