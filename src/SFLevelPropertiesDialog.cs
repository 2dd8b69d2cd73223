using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits the open level's name, description and music track (the toggle that is on, or -1 for none).
/// </summary>
public class SFLevelPropertiesDialog : MonoBehaviour
{
    public InputField NameField;
    public InputField DescriptionField;
    public Toggle[] MusicToggles;

    private SFEditorLevelInfo _info;

    public void Show(SFEditorLevelInfo info)
    {
        _info = info;
        NameField.text = info.Name;
        DescriptionField.text = info.Description;
        for (int i = 0; i < MusicToggles.Length; i++)
        {
            MusicToggles[i].isOn = i == info.Music;
        }
        SFButtonShortcut.DisableShortcuts();
        gameObject.SetActive(true);
    }

    public void OnOkButtonClicked(bool ok)
    {
        SFButtonShortcut.EnableShortcuts();
        gameObject.SetActive(false);
        if (!ok) return;

        // An empty name keeps the old one.
        if (!string.IsNullOrEmpty(NameField.text)) _info.Name = NameField.text;
        _info.Description = DescriptionField.text;
        _info.Music = System.Array.FindIndex(MusicToggles, t => t.isOn);
        SFGooGlobals.Modified = true;
    }
}
