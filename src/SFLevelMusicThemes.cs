/*
 * Inspector data holding the shared music themes, and a random pick among the normal ones.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class SFLevelMusicThemes
{
    [UsedImplicitly]
    public SFMusicTheme[] CommonNormalThemes;
    [UsedImplicitly]
    public SFMusicTheme TimeTrialTheme;
    [UsedImplicitly]
    public SFMusicTheme EndLevelTheme;
    [UsedImplicitly]
    public SFMusicTheme CreditsTheme;

    public SFMusicTheme SelectRandomNormalTheme()
    {
        if (CommonNormalThemes == null || CommonNormalThemes.Length == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
        // Length - 1.
        return CommonNormalThemes[UnityEngine.Random.Range(0, CommonNormalThemes.Length)];
    }
}
