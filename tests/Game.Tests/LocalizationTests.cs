/*
 * Picks the second item in the options' language dialog, then loads the editor scene and checks
 * three things: the chosen table survives the scene load, the lobby's delete button shows its
 * French text, and an unknown key is returned unchanged.
 */
using LocalizationEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Program;

public class LocalizationTests
{
    [Fact]
    public void LanguageItemSwitchesTheTableLanguageOfShownTexts()
    {
        var start = Session.StartMain();
        Click(start.OptionsButton);
        var options = start.OptionsMenu.GetComponent<SFOptionsMenu>();
        Click(options.LanguageButton);
        Run(0.2f);

        options.LanguageDialog.GetComponent<SFLanguageMenu>().LanguageItems[1].OnPointerDown(new PointerEventData(EventSystem.current));
        Application.LoadLevel("editor");
        Engine.Step();

        Assert.Equal("fr-FR", LEManager.CurrentLocSet);
        Assert.Equal("Supprimer", Object.FindObjectOfType<SFEditorLobby>().DeleteButton.GetComponentInChildren<Text>(true).text);
        Assert.Equal("no_such_key", LEManager.GetLocString("no_such_key"));
    }
}
