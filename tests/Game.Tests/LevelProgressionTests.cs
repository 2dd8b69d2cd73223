using Soomla;
using Soomla.Levelup;
using UnityEngine;
using Xunit;
using static Program;
using static Session;

public class LevelProgressionTests
{
    /// <summary>Level 1's times started, played and completed, its collectible record and mission, and the gates of levels 2 and 3.</summary>
    private static object[] Progress()
    {
        var level = SoomlaLevelUp.GetLevel("Level1");
        return new object[] { LevelStorage.GetTimesStarted(level), LevelStorage.GetTimesPlayed(level), LevelStorage.GetTimesCompleted(level),
            ScoreStorage.GetRecordScore(SoomlaLevelUp.GetScore("CollectibleScore1")), SoomlaLevelUp.GetMission("CollectibleMission1").IsCompleted(),
            SoomlaLevelUp.GetGate("Gate2").IsOpen(), SoomlaLevelUp.GetGate("Gate3").IsOpen() };
    }

    [Fact]
    public void LevelProgressionWorldKeepsWhatThePlaysWroteAndTheSaveCarriesIt()
    {
        StartMain();
        KeyValueStorage.SetValue("secondPlay", bool.TrueString);
        var start = Object.FindObjectOfType<SFStartScreen>();
        Click(start.PlayButton);
        Run(0.5f);
        var button = start.MapScreen.LevelButtons[0];
        Click(button);
        Click(button.LegsParent.GetChild(0));
        Run(0.5f);
        Object.FindObjectOfType<SFCutScene>().SendMessage("OnIntroFinished");
        SFGooLevelLoader.GetInstance().SendMessage("OnStartLoading");
        Run(0.1f);
        Assert.Equal("1", Application.loadedLevelName);

        GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", Ball());
        Run(3.5f);
        GameObject.Find("LevelEnd").SendMessage("OnTriggerEnter2D", Ball());
        // The death ended a play uncompleted; the first level's collectible target always counts as reached (record 100), so its mission and level 2's gate open.
        var expected = new object[] { 2, 2, 1, 100.0, true, true, false };
        Assert.Equal(expected, Progress());
        var bytes = new SFGooSaveGame().Save();

        StartMain();
        Assert.Equal(new object[] { 0, 0, 0, -1.0, false, false, false }, Progress());
        new SFGooSaveGame().Load(bytes);
        Assert.Equal(expected, Progress());
    }
}
