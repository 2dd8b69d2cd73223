using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keyboard shortcut for the Button on this object: pressing Code, with exactly the Shift and Ctrl state
/// asked for, clicks the button. Dialogs switch all shortcuts off while they are open.
/// </summary>
public class SFButtonShortcut : MonoBehaviour
{
    public KeyCode Code = KeyCode.None;
    public bool Shift;
    public bool Ctrl;

    private static bool _disabled;

    public static void DisableShortcuts()
    {
        _disabled = true;
    }

    public static void EnableShortcuts()
    {
        _disabled = false;
    }

    private void Update()
    {
        if (_disabled || Code == KeyCode.None || !Input.GetKeyDown(Code)) return;
        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        if (shift != Shift || ctrl != Ctrl) return;

        Button button = GetComponent<Button>();
        if (button != null && button.IsInteractable()) button.onClick.Invoke();
    }
}
