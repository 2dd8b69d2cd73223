using UnityEngine;

/// <summary>
/// Sits on the "GameControls" prefab that SFInputManager loads from Resources.
/// </summary>
public class SFControllersConfigurationManager : MonoBehaviour
{
    public SFControllerConfiguration[] Controllers = new SFControllerConfiguration[0];
}
