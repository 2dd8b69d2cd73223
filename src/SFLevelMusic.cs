/*
 * Inspector data describing one level's music themes and how they are played.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

// represents all themes that can be entered into a level

[Serializable]
public class SFLevelMusic
{
    [UsedImplicitly]
    public string LevelName;
    [UsedImplicitly]
    public SFMusicTheme[] MusicThemes;

    [UsedImplicitly]
    [Header("Scenes with 2 music themes")]

    [Tooltip("Only if the music theme is non loopable and there is a second music theme to follow.")]
    public float SecondThemeStartSecond;

    [UsedImplicitly]
    public bool UseFadeEffects = true;

    private int _currentClipIndex;

    /// <summary>
    /// Any index outside the array maps to the first theme, so with 2 themes both 5 and -1 give
    /// theme 0; a null or empty array gives null.
    /// </summary>
    public SFMusicTheme GetMusicTheme(int themeIndex)
    {
        if (MusicThemes == null || MusicThemes.Length == 0)
        {
            return null;
        }

        if (themeIndex == -1)
        {
            themeIndex = 0;
        }

        if (themeIndex >= MusicThemes.Length || themeIndex < 0)
        {
            themeIndex = 0;
        }

        return MusicThemes[themeIndex];
    }
}
