using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lets the user type an exact value for a slider row. OK reports a parsed number through
/// OnValueChangedAction; text that is not a number is ignored.
/// </summary>
public class SFNumberDialog : MonoBehaviour
{
    public InputField ValueField;
    public UnityAction<float> OnValueChangedAction;

    public void Show(float value)
    {
        ValueField.text = value.ToString("0.##", CultureInfo.InvariantCulture);
        // Typing must not trigger the editor's key shortcuts.
        SFButtonShortcut.DisableShortcuts();
        gameObject.SetActive(true);
    }

    public void OnOkButtonClicked(bool ok)
    {
        SFButtonShortcut.EnableShortcuts();
        gameObject.SetActive(false);

        float value;
        if (ok && OnValueChangedAction != null &&
            float.TryParse(ValueField.text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            OnValueChangedAction(value);
        }
    }
}
