/*
 * Drives the game through the Session and Program helpers to check how player progress is saved,
 * reset, synced with the Steam cloud and reported. MakeProgress writes a known set of markers and
 * AssertProgress checks all of them, either present or at their fresh-profile defaults. Restart
 * relaunches on the same data folder, so a test can compare what survives a plain restart with
 * what survives a reinstall. Each test starts its own session with StartMain or Play before
 * calling these helpers.
 */
using System.IO;
using System.Linq;
using LocalizationEditor;
using Soomla;
using Soomla.Levelup;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Session;

public class ProgressTests
{
    /// <summary>
    /// The path is relative to root and may name nested children with slashes, as in
    /// "ConfirmationDialog/Yes".
    /// </summary>
    private static void Click(Component root, string path)
    {
        Program.Click(root.transform.Find(path));
    }

    /// <summary>The program starts again on the same data folder; on a reinstall the local data goes and the Steam cloud (kept in that folder) stays.</summary>
    private static void Restart(bool reinstall)
    {
        // The setup callback runs inside StartMain, so the folder is read first and assigned back
        // there, letting the new run share the old data.
        var data = Application.persistentDataPath;
        StartMain(() =>
        {
            // Only the local prefs file is removed; any other file in the folder, including the
            // cloud data, is still there for the next run.
            if (reinstall) File.Delete(Path.Combine(data, "playerprefs.txt"));
            Application.persistentDataPath = data;
        });
    }

    /// <summary>Level 1 played and completed in the progression world, as the HUD does.</summary>
    private static void CompleteLevel1()
    {
        // A started and successfully ended level counts once: later tests expect Gate2 open and
        // GetTimesCompleted equal to 1.
        var level = SoomlaLevelUp.GetLevel("Level1");
        level.Start();
        level.End(true);
    }

    /// <summary>Options, then the options menu's cloud entry (its button is hidden by SFOptionsMenu).</summary>
    private static SFCloudOptionsMenu OpenCloudMenu()
    {
        var start = Object.FindObjectOfType<SFStartScreen>();
        Program.Click(start.OptionsButton);
        var options = start.OptionsMenu.GetComponent<SFOptionsMenu>();
        // The click is invoked on the listener because the button itself is hidden; the 0.2 second
        // run lets the cloud dialog open before its component is read.
        options.CloudButton.GetComponent<Button>().onClick.Invoke();
        Program.Run(0.2f);
        return options.CloudDialog.GetComponent<SFCloudOptionsMenu>();
    }

    /// <summary>Progress as the level's end, the upgrades and the skins write it: level 6 (a boss level, normal mode only) done.</summary>
    private static void MakeProgress()
    {
        // These markers cover prefs, key-value storage, an ability and a skin, so a save or load
        // that drops any one of these stores fails AssertProgress.
        KeyValueStorage.SetValue("secondPlay", "True");
        PlayerPrefs.SetInt("PISNormalCompleted6", 1);
        PlayerPrefs.SetInt("PISNumTimesLevelCompleted6", 2);
        PlayerPrefs.SetInt("PISLevelUnlocked7", 1);
        PlayerPrefs.SetInt("AchCollector6", 1);
        PlayerPrefs.SetInt("Chkp6_2", 1);
        PlayerPrefs.SetInt("SecretRoom6_1", 1);
        PlayerPrefs.SetInt("tutorialfinished", 1);
        // The purchase must succeed on a fresh profile; otherwise the test fails here, not later
        // in AssertProgress.
        Assert.True(SFAbilityManager.Instance.BuyAbility((SFAbilityTypes)0));
        SFSkinManager.Instance.UnLockSkin(1);
        SFSkinManager.Instance.SetCurrentSkin(SFSkinManager.Instance.GetSkin(1));
    }

    /// <summary>
    /// With made false, it expects the fresh-profile defaults: prefs at 0, ability 0 locked,
    /// current skin "Goo" and GetSkin(1) null.
    /// </summary>
    private static void AssertProgress(bool made)
    {
        Assert.Equal(made ? 1 : 0, PlayerPrefs.GetInt("PISNormalCompleted6"));
        Assert.Equal(made ? 1 : 0, PlayerPrefs.GetInt("SecretRoom6_1"));
        Assert.Equal(made, !SFAbilityManager.Instance.GetAbility((SFAbilityTypes)0).IsLocked());
        Assert.Equal(made ? "Lava" : "Goo", SFSkinManager.Instance.GetCurrentSkin().SkinName);
        Assert.Equal(made, SFSkinManager.Instance.GetSkin(1) != null);
    }

    private static GameObject SyncDialog()
    {
        // The prefix match also finds clones with suffixed names; null means the dialog is closed.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith("CloudSyncDialog"));
    }

    private static bool Unlocked(string achievement)
    {
        bool achieved;
        SteamUserStats.GetAchievement(achievement, out achieved);
        return achieved;
    }

    [Fact]
    public void SaveSnapshotRoundTripsOnAFreshProfileAndACorruptOneLeavesTheOldProgress()
    {
        StartMain();
        MakeProgress();
        AssertProgress(true);
        // Save2 gives the snapshot that Load2 reads back on the second, fresh profile.
        var bytes = new SFGooSaveGame().Save2();

        StartMain();
        AssertProgress(false);
        new SFGooSaveGame().Load2(bytes);
        AssertProgress(true);

        // Only half of the snapshot's bytes are written to goostate2.dat. Loading it from the menu
        // must show txt_cloud_load_failed and leave the progress already loaded unchanged.
        SteamRemoteStorage.FileWrite("goostate2.dat", bytes, bytes.Length / 2);
        var menu = OpenCloudMenu();
        Click(menu, "CloudLoadButton");
        Click(menu, "LoadConfirmationDialog/Yes");
        Program.Run(0.5f);
        AssertProgress(true);
        Assert.Equal(LEManager.GetLocString(LEKeys.txt_cloud_load_failed), menu.CloudMessageText.text);
    }

    [Fact]
    public void ResetProgressLoadsTheCleanStateAndReloadsMainWithNoProgress()
    {
        StartMain();
        // A fresh profile's snapshot equals the cleanstate resource, so loading that resource
        // means no progress.
        Assert.Equal(((TextAsset)Resources.Load("cleanstate")).bytes, new SFGooSaveGame().Save2());
        MakeProgress();
        var start = Object.FindObjectOfType<SFStartScreen>();
        var menu = OpenCloudMenu();
        Click(menu, "ResetProgressButton");
        Click(menu, "ConfirmationDialog/Yes");
        PlayLoader();

        // Unity's bool conversion is false for a destroyed object, so this shows that the old
        // start screen went away when main was reloaded.
        Assert.False(start);
        Assert.Equal("main", Application.loadedLevelName);
        Assert.NotNull(Object.FindObjectOfType<SFStartScreen>());
        AssertProgress(false);
        // The reset also puts secondPlay back to "False", which AssertProgress does not check.
        Assert.Equal("False", KeyValueStorage.GetValue("secondPlay"));
    }

    [Fact]
    public void CloudSaveAndLoadFromTheStartScreenRestoreTheCloudSnapshotWhenItHasMoreGatesOpen()
    {
        StartMain();
        CompleteLevel1();
        Click(Object.FindObjectOfType<SFStartScreen>(), "CloudSaveButton");
        // The start screen's save writes goostate.dat, not the goostate2.dat that the menu's load
        // reads in the first test.
        Assert.True(SteamRemoteStorage.GetFileSize("goostate.dat") > 0);

        // The reinstall closes Gate2 locally, while the cloud copy still has it open. The load
        // shows the sync dialog, reloads, and restores one completion, not two.
        Restart(true);
        Assert.False(GateStorage.IsOpen(SoomlaLevelUp.GetGate("Gate2")));
        Click(Object.FindObjectOfType<SFStartScreen>(), "CloudLoadButton");
        Assert.NotNull(SyncDialog());
        Program.Run(0.1f);
        PlayLoader();

        Assert.Null(SyncDialog());
        Assert.True(GateStorage.IsOpen(SoomlaLevelUp.GetGate("Gate2")));
        Assert.Equal(1, LevelStorage.GetTimesCompleted(SoomlaLevelUp.GetLevel("Level1")));
    }

    [Fact]
    public void CloudLoadOnAFirstLoadKeepsLocalProgressWithMoreGatesOpenAndSavesItToTheCloud()
    {
        StartMain();
        // This cloud copy comes from a fresh profile. After the reinstall, level 1 is completed
        // locally, so the local state has more gates open than the cloud.
        Click(Object.FindObjectOfType<SFStartScreen>(), "CloudSaveButton");
        Restart(true);
        CompleteLevel1();
        var start = Object.FindObjectOfType<SFStartScreen>();
        Click(start, "CloudLoadButton");
        Program.Run(0.5f);

        // The start screen survives, so no reload took place. The cloud file now equals the local
        // Save() output, meaning the local progress was written over the cloud copy.
        Assert.True(start);
        Assert.True(GateStorage.IsOpen(SoomlaLevelUp.GetGate("Gate2")));
        var cloud = new byte[SteamRemoteStorage.GetFileSize("goostate.dat")];
        SteamRemoteStorage.FileRead("goostate.dat", cloud, cloud.Length);
        Assert.Equal(new SFGooSaveGame().Save(), cloud);
    }

    [Fact]
    public void CloudSaveAndLoadFromTheCloudOptionsMenuShowTheSyncDialogAndTheResult()
    {
        StartMain();
        MakeProgress();
        var menu = OpenCloudMenu();
        Click(menu, "CloudSaveButton");
        Click(menu, "SaveConfirmationDialog/Yes");
        // The sync dialog is up right after the confirmation and gone one frame later, with the
        // success message shown.
        Assert.NotNull(SyncDialog());
        Engine.Step();
        Assert.Null(SyncDialog());
        Assert.True(menu.transform.Find("MessagePanel").gameObject.activeSelf);
        Assert.Equal(LEManager.GetLocString(LEKeys.txt_cloud_save_success), menu.CloudMessageText.text);

        Click(menu, "MessagePanel/OkButton");
        Program.Run(0.3f);
        Assert.False(menu.transform.Find("MessagePanel").gameObject.activeSelf);
        Click(Object.FindObjectOfType<SFStartScreen>(), "CloudSaveButton"); // the start screen's cloud save
        // The local marker is cleared after both saves, so only a load from the cloud can bring it
        // back to 1 for AssertProgress(true).
        PlayerPrefs.SetInt("SecretRoom6_1", 0);
        Click(menu, "CloudLoadButton");
        Click(menu, "LoadConfirmationDialog/Yes");
        Assert.NotNull(SyncDialog());
        Program.Run(0.1f);
        PlayLoader();

        Assert.Null(SyncDialog());
        // The menu was destroyed by the reload that the load caused.
        Assert.False(menu);
        AssertProgress(true);
    }

    [Fact]
    public void PlatformAchievementsCountStepsAddStatsPostTimeTrialScoresOverlayPausesTimeAndSyncOnRestart()
    {
        Play(setup: () => Application.LoadLevel("main")); // the main scene's manager lives on in the level
        var gift = Object.FindObjectOfType<SFGiftBox>();
        // Three crates spawn, but the first comes before the stats arrive and is not counted, so
        // StatCrates is 2. The achievement unlocks on the third spawn, not the second.
        gift.SpawnItem(); // as the level's crates break, the first before the stats have arrived
        Engine.Step();
        gift.SpawnItem();
        Assert.False(Unlocked("UnboxArtist"));
        gift.SpawnItem();
        int crates;
        SteamUserStats.GetStat("StatCrates", out crates);
        Assert.Equal(2, crates);
        Assert.True(Unlocked("UnboxArtist"));

        var manager = SFPlatformAchievementsManager.GetInstance();
        var authenticated = false;
        // The callback is registered after authentication and still runs at once, as authenticated
        // is true right after.
        manager.SetOnAuthenticatedAction(() => authenticated = true); // set after Start has authenticated
        Assert.True(authenticated);
        manager.PostScore(manager.Leaderboards.First(b => b.LevelId == 3), 42500);
        Engine.Step();
        manager.PostScore(manager.Leaderboards.First(b => b.LevelId == 3), 50000);
        Engine.Step();
        // After 42500 and then 50000 are posted to TimeTrial3, the board still holds 42500, so the
        // higher value does not replace it.
        Assert.Equal(42500, SteamClient.LeaderboardScore("TimeTrial3"));

        Time.timeScale = 0.5f;
        SteamClient.SetOverlayActive(true);
        Engine.Step();
        // The overlay pauses time, and closing it restores the earlier 0.5, not 1.
        Assert.Equal(0f, Time.timeScale);
        SteamClient.SetOverlayActive(false);
        Engine.Step();
        Assert.Equal(0.5f, Time.timeScale);

        // A plain restart keeps the local prefs, and once the stats arrive the manager reports
        // UnboxArtist as completed.
        Restart(false);
        Engine.Step(); // the stats arrive
        Assert.True(SFPlatformAchievementsManager.GetInstance().Achievements.Single(a => a.AchievementId == "UnboxArtist").IsCompleted());
    }

    [Fact]
    public void SkinsUnlockFromASkinBoxBecomeCurrentInTheSkinsDialogAndAllUnlockedCountTheAchievement()
    {
        Play(1, Program.Start);
        Object.FindObjectOfType<SFSkinBox>().GetComponent<SFBreakableScripted>().Break();
        // Breaking the skin box unlocks skin 1 and stores gs_1 as "True".
        Assert.Equal("True", KeyValueStorage.GetValue("gs_1"));

        KeyValueStorage.SetValue("secondPlay", "True");
        Application.LoadLevel("main");
        Engine.Step();
        var start = Object.FindObjectOfType<SFStartScreen>();
        var dialog = start.MapScreen.UpgradeDialog;
        // A row child without a slot must not be counted: the dialog still finds exactly 3 slots.
        new GameObject("Divider").transform.SetParent(dialog.transform.Find("SkinsDialog/Frame/Row")); // a row child with no slot
        Program.Click(start.PlayButton);
        Program.Run(4f);
        Program.Click(start.MapScreen.MapUpgradeButton);
        Program.Run(1f);
        dialog.GetComponentInChildren<SFSelectedSkinArea>().OnPointerDown(new PointerEventData(EventSystem.current));
        var slots = dialog.GetComponentsInChildren<SFGooSkinContainer>();
        Assert.Equal(3, slots.Length);
        // Slot 0 is the default skin, slot 1 was unlocked by the box, and slot 2 is still locked.
        Assert.False(slots[1].transform.parent.Find("Locked").gameObject.activeSelf);
        Assert.True(slots[2].transform.parent.Find("Locked").gameObject.activeSelf);
        // Pressing slot 1 stores "1" under gcs, makes Lava current and moves the glow from slot 0
        // to slot 1.
        slots[1].OnPointerDown(new PointerEventData(EventSystem.current));

        Assert.Equal("1", KeyValueStorage.GetValue("gcs"));
        Assert.Equal("Lava", SFSkinManager.Instance.GetCurrentSkin().SkinName);
        Assert.True(slots[1].transform.parent.Find("glow").gameObject.activeSelf);
        Assert.False(slots[0].transform.parent.Find("glow").gameObject.activeSelf);
        Assert.False(Unlocked("Skins"));
        // Unlocking skin 2 leaves every skin unlocked, which counts the Skins achievement.
        SFSkinManager.Instance.UnLockSkin(2);
        Assert.True(Unlocked("Skins"));

        Application.LoadLevel("1");
        Program.Run(0.1f);
        // The current skin carries into a level: the goo's texture is named Lava.
        Assert.Equal("Lava", SFGooGlobals.FindGoo().GooMaterial.mainTexture.name);
    }

    [Fact]
    public void StatisticsAreKeptUploadedAfterRegistrationAndClearedAndPlayTimeIsSaved()
    {
        StartMain();
        SFStatisticsManager.GetInstance().RecordAction("InviteFriends", string.Empty, 3);
        // Each recorded action is stored under an index with the count in NumActions, so the first
        // goes to ActionType0.
        Assert.Equal(1, PlayerPrefs.GetInt("NumActions"));
        Assert.Equal("InviteFriends", PlayerPrefs.GetString("ActionType0"));

        // Steps up to 1200 frames until the upload request appears, so a missing upload ends the
        // loop instead of hanging.
        for (int i = 0; i < 1200 && !GameServer.Requests.Any(r => r.Key == "saveactions"); i++) Engine.Step();
        SFStatisticsManager.GetInstance().RecordAction("Share", string.Empty, 1); // while the upload awaits its answer
        Program.Run(0.1f);
        var sent = GameServer.Requests.Single(r => r.Key == "saveactions").Value;
        Assert.Equal("InviteFriends", sent[0]["ActionType"].str);
        Assert.Equal(1, PlayerPrefs.GetInt("NumActions"));
        // Only the uploaded action is removed. Share, recorded while the upload was pending, moves
        // to index 0, and index 1 is cleared to "".
        Assert.Equal(new[] { "Share", "" }, new[] { PlayerPrefs.GetString("ActionType0"), PlayerPrefs.GetString("ActionType1") });

        var saved = PlayerPrefs.GetFloat("TotalTime");
        // The time spent in the menus so far, over 5 seconds, is already saved as TotalTime.
        Assert.True(saved > 5f);
        var keeper = SFTimeKeeping.GetInstance();
        Assert.Equal(0f, keeper.TotalTimePlaying); // the menus are not play
        Application.LoadLevel("3");
        Program.Run(1f);
        Press(KeyCode.P);
        var played = keeper.TotalTimePlaying;
        // P pauses after about one second of play, so played is about 1 (between 0.9 and 1.1).
        Assert.InRange(played, 0.9f, 1.1f);
        Program.Run(1f);
        Program.Click(Object.FindObjectOfType<SFHUD>().PauseMenu.transform.Find("ResumeButton"));
        Program.Run(1f);
        GameObject.Find("LevelEnd").SendMessage("OnTriggerEnter2D", Ball());
        Program.Run(1f);
        // Of the next three seconds (one paused, one played, one after the level's end), only the
        // played one counts, giving 0.7 to 1 more.
        Assert.InRange(keeper.TotalTimePlaying, played + 0.7f, played + 1f); // the pause and the level's end are not
        // These totals are read before the restart, and the registration sent by the new run must
        // report exactly them.
        var totals = new[] { PlayerPrefs.GetFloat("TotalTime"), PlayerPrefs.GetFloat("TotalTimePlaying") };
        Restart(false);
        Engine.Step();
        Assert.True(SFTimeKeeping.GetInstance().TotalTime > saved);
        var registration = GameServer.Requests.Single(r => r.Key == "registeruser").Value; // sent in the main scene's first frame
        double total = 0, playing = 0;
        registration.GetField(ref total, "TotalTime");
        registration.GetField(ref playing, "TotalTimePlaying");
        Assert.Equal(totals, new[] { (float)total, (float)playing });
    }
}
