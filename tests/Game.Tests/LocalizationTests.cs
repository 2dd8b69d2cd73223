using LocalizationEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests
{
    [Fact]
    public void LanguageItemSwitchesTheTableLanguageOfShownTexts()
    {
        Session.Fresh();
        Scenes.Register();
        Application.LoadLevel("main");
        Engine.Step();
        var title = new GameObject("Title");
        title.SetActive(false);
        var text = title.AddComponent<Text>();
        title.AddComponent<LELocalize>().Key = LEKeys.lvl_1_name;
        title.SetActive(true);
        var french = new GameObject("fr-FR");
        french.AddComponent<Image>();
        french.AddComponent<SFFocusableObject>();
        var item = french.AddComponent<SFLanguageMenutItem>();
        Assert.Equal("Level 1", text.text);

        item.OnPointerDown(new PointerEventData(EventSystem.current));

        Assert.Equal("fr-FR", LEManager.CurrentLocSet);
        Assert.Equal("Niveau 1", text.text);
        Assert.Equal("no_such_key", LEManager.GetLocString("no_such_key"));
    }
}
