/*
 * Shows a modal message with OK/Cancel buttons that report a bool, or Yes/No/Cancel buttons that
 * report an int, depending on whether yesNoCancelAction is given. Button shortcuts stay disabled
 * while it shows and are enabled again when a button closes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFEditorMessageBox : MonoBehaviour {

    public Text MessageText;
    public Canvas MessageBoxCanvas;

    private UnityAction<bool> _action;
    private UnityAction<int> _yesNoCancelAction;

    public Button OkButton;
    public Button CancelButton;
    public RectTransform OkCancelButtons;
    public RectTransform YesNoCancelButtons;

    /// <summary>
    /// Replaces any earlier callbacks, so only the latest caller receives the answer.
    /// </summary>
    public void ShowMessage(string message, UnityAction<bool> action = null, bool showCancelButton = false, UnityAction<int> yesNoCancelAction = null) {
        SFButtonShortcut.DisableShortcuts();
        _yesNoCancelAction = yesNoCancelAction;

        OkCancelButtons.gameObject.SetActive(yesNoCancelAction == null);
        YesNoCancelButtons.gameObject.SetActive(yesNoCancelAction != null);

        MessageText.text = message;
        MessageBoxCanvas.gameObject.SetActive(true);  
        _action = action;

        CancelButton.gameObject.SetActive(showCancelButton);
    }

    public void OnOkButtonClicked(bool ok) {
        SFButtonShortcut.EnableShortcuts();
        // The box is hidden before the callback, so a callback can show a new message in this
        // same box.
        MessageBoxCanvas.gameObject.SetActive(false);
        if(_action != null) {
            _action(ok);
        }
    }
    /// <summary>
    /// Passes the int chosen by the clicked button to the yes/no/cancel callback.
    /// </summary>
    public void OnYesButtonClicked(int res) {
        SFButtonShortcut.EnableShortcuts();
        MessageBoxCanvas.gameObject.SetActive(false);
        if(_yesNoCancelAction != null) {
            _yesNoCancelAction(res);
        }
    }
}
