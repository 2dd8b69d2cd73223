/*
 * Holds game-wide constants and mutable static state shared across scenes: string ids,
 * preference-key prefixes, play mode, timing and level flags, and the current collectible and
 * enemy lists. GetPrefId builds preference keys by appending a level index to a prefix. The
 * Modified property keeps an optional save-button label in step with an unsaved-changes flag. The
 * other helpers format times, find the first non-static goo and apply a screen resolution.
 */
using System;
using System.Collections.Generic;
using Common.Scripts.Loggging;
using UnityEngine.UI;
using LocalizationEditor;
using UnityEngine;

public class SFGooGlobals
{
    #region Definitions

    public const string IdLevel = "Level";
    public const string IdGate = "Gate";
    public const string IdCollectibleScore = "CollectibleScore";
    public const string IdSurvivalScore = "SurvivalScore";
    public const string IdTimeTrialScore = "TimeTrialScore";
    public const string IdCollectibleMission = "CollectibleMission";
    public const string IdSurvivalMission = "SurvivalMission";
    public const string IdTimeTrialMission = "TimeTrialMission";

    public const string PrefIdNumLevels = "PIMNumLevels";
    public const string PrefIdLevelUniqueId = "PIMLevelUniqueId";
    public const string PrefIdTimeTrialSecs = "PIMTimeTrialSecs";
    public const string PrefIdHasSurvival = "PIMHasSurvival";
    public const string PrefIdHasTimeTrial = "PIMHasTimeTrial";
    public const string PrefIdNextLevel = "PIMNextLevel";

    public const string PrefIdNumTimesLevelCompleted = "PISNumTimesLevelCompleted";
    public const string PrefIdLevelUnlocked = "PISLevelUnlocked";
    public const string PrefIdNormalCompleted = "PISNormalCompleted";
    public const string PrefIdSurvivalCompleted = "PISSurvivalCompleted";
    public const string PrefIdTimeTrialCompleted = "PISTimeTrialCompleted";

    public static bool DemoVersion = false;
    /// <summary>
    /// Evaluated once during static initialization, after DemoVersion above, so assigning
    /// DemoVersion later does not change this name.
    /// </summary>
    public static string MainSceneName = DemoVersion ? "main_pc_demo" : "main";
    public static int NumberOfDemoLevels = 6;

    public static SFGooPlayMode GooPlayMode = SFGooPlayMode.Normal;

    public static int DeathCount = 0;
    public static float LevelStartTime = 0.0f;
    public static float TimeTrialTime = 2.0f * 60.0f;
    public static int LevelIndex = 1;

    public static bool GooEditor = false;

    public static bool ShowMapScreen = false;

    public static bool LevelCompleted = false;

    public static float LastDeathTime = 0;

    public static string CurrentLevelName = "Incubator";

    public static bool IsBossLevel = false;

    public static bool SkipCutScene = false;

    #endregion

    #region Gets and Sets

    public static List<SFCollectible> Collectibles;
    public static List<SFEnemy> Enemies;

    /// <summary>
    /// Backing field for Modified; write through the property so the save label is refreshed.
    /// </summary>
    private static bool _modified = false;

    public static bool GainedCrystal = false;

    public static bool ActivateTutorial = false;

    public static Text SaveText;

    public static bool Modified
    {
        get { return _modified; }
        // Each set rebuilds the label from the localized save text and appends an asterisk only
        // while modified, so clearing the flag removes the marker; with no SaveText only the flag
        // is stored.
        set
        {
            _modified = value;
            if (SaveText != null)
            {
                SaveText.text = LEManager.GetLocString(LEKeys.editor_btn_save);
                if (_modified)
                {
                    SaveText.text += "*";
                }
            }
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Joins the play mode's enum name with the loaded scene's build index, so Normal with index 3
    /// gives "Normal3".
    /// </summary>
    public static string GetCurrentLevelId()
    {
        return GooPlayMode + "" + Application.loadedLevel;
    }

    /// <summary>
    /// For example GetPrefId(IdLevel, 4) gives "Level4".
    /// </summary>
    public static string GetPrefId(string id, int levelIndex)
    {
        return id + levelIndex;
    }

    public static string FormatTime(float secs)
    {
        // The seconds become ticks past DateTime's minimum so the standard formats can be used:
        // 125 gives "02:05" and 3725 gives "01:02:05". A negative value makes the DateTime
        // constructor throw.
        var t = TimeSpan.FromSeconds(secs);
        var answer = new DateTime(t.Ticks);
        if (secs >= 3600f)
        {
            return answer.ToString("HH:mm:ss");
        }
        return answer.ToString("mm:ss");
    }

    public static SFGoo FindGoo()
    {
        // Returns the first SFGoo whose StaticGoo is false, in the order FindObjectsOfType yields
        // them, or null when there is none.
        foreach (var goo in UnityEngine.Object.FindObjectsOfType<SFGoo>())
        {
            if (!goo.StaticGoo)
                return goo;
        }

        return null;
    }

    public static void SetScreenResolution(int resolutionIndex, bool fullScreen)
    {
        // An index outside Screen.resolutions keeps the current resolution, so passing -1 changes
        // only the full-screen mode.
        var newResolution = resolutionIndex >= 0 && resolutionIndex < Screen.resolutions.Length ? (Screen.resolutions[resolutionIndex]) : Screen.currentResolution;
        // SetResolution is called only when the size or the full-screen mode actually differs.
        if (!Screen.currentResolution.Equals(newResolution) || Screen.fullScreen != fullScreen)
        {
            Screen.SetResolution(newResolution.width, newResolution.height, fullScreen);
        }
    }

    #endregion
}
