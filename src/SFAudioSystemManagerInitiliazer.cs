/*
 * A scene component whose inspector fields carry the audio assets and settings. In Start it hands
 * them to the mixer-group, music-theme and evil-laugh singletons, in that order.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class SFAudioSystemManagerInitiliazer : MonoBehaviour
{
    [UsedImplicitly]
    public AudioMixerSnapshot NormalAudioSnapShot;
    [UsedImplicitly]
    public AudioMixerSnapshot UnderWaterAudioSnapShot;

    [UsedImplicitly]
    public AudioMixer MasterAudioMixer;
    [UsedImplicitly]
    public AudioMixerGroup MusicMixerGroup;
    [UsedImplicitly]
    public AudioMixerGroup UiMixerGroup;
    [UsedImplicitly]
    public AudioMixerGroup SfxMixerGroup;

    [UsedImplicitly]
    public string[] SpecialLevelNames;
    [SerializeField]
    [UsedImplicitly]
    public SFLevelMusicThemes LevelMusicThemes;

    [SerializeField]
    [UsedImplicitly]
    public SFLevelMusic[] MusicThemes;

    [SerializeField]
    [UsedImplicitly]
    [Header("Evil Laughs")]
    public SFEvilLaughManager.SFLaughClip[] EvilLaughClips;

    [SerializeField]
    [UsedImplicitly] public string[] LevelNames;

    /// <summary>
    /// Fade-out durations passed to the music theme manager, both 0.8 by default.
    /// </summary>
    [SerializeField]
    [UsedImplicitly]
    public float FadeOutToLoader = 0.8f;

    [SerializeField]
    [UsedImplicitly] public float FadeOutToLevelComplete = 0.8f;

    private void Start()
    {
        // The mixer manager ignores this call if it has already been initialized, so a second
        // instance of this component does not replace its groups.
        SFSingleton<SFAudioMixerGroupManager>.Instance.Initialize(MasterAudioMixer, MusicMixerGroup, UiMixerGroup, SfxMixerGroup);

        SFSingleton<SFMusicThemeManager>.Instance.Initialize(SpecialLevelNames, LevelMusicThemes, MusicThemes,
            NormalAudioSnapShot, UnderWaterAudioSnapShot, FadeOutToLoader, FadeOutToLevelComplete);

        SFSingleton<SFEvilLaughManager>.Instance.Initialize(EvilLaughClips, LevelNames);
    }
}
