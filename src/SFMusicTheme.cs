/*
 * Inspector data for one music clip and how it should play.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class SFMusicTheme
{
    [UsedImplicitly]
    public AudioClip Clip;
    [UsedImplicitly]
    public bool Loopable;
    [UsedImplicitly]
    public bool PlayUntilEnd;
}
