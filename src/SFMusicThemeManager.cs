using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the music on one source routed to the Music group: the start scene's themes (its own
/// SFLevelMusic entry: 0 title, 1 map), a theme per level, the end-level and credits themes and
/// cut-scene clips. Fades and the second-theme delay run on unscaled time, as music goes on while
/// the game is paused.
/// </summary>
public class SFMusicThemeManager : SFSingleton<SFMusicThemeManager>
{
    // Music level while paused or in the controls menu, relative to full volume.
    private const float LoweredVolume = 0.3f;
    private const float FadeInTime = 1f;
    private const float WaterTransitionTime = 0.5f;

    private string[] _specialLevelNames;
    private SFLevelMusicThemes _levelMusicThemes;
    private SFLevelMusic[] _levelMusics;
    private AudioMixerSnapshot _normalSnapshot;
    private AudioMixerSnapshot _underWaterSnapshot;
    private AudioSource _audioSource;
    private bool _initialized;
    private int _pendingThemeIndex = -1;

    private SFMusicTheme _currentTheme;
    private SFLevelMusic _currentLevelMusic;
    private SFMusicTheme _nextTheme;
    private float _nextThemeDelay;
    private SFMusicTheme _themeAtDeath;
    private SFLevelMusic _levelMusicAtDeath;

    private float _level = 1f;
    private float _fadeFrom;
    private float _fadeTo;
    private float _fadeTime;
    private float _fadeElapsed;
    private UnityAction _onFadeDone;
    private bool _lowered;

    public float FadeOutToLoader { get; private set; }
    public float FadeOutToLevelComplete { get; private set; }

    /// <summary>
    /// Only the first call counts. A theme asked for by StartPlaying before this starts now.
    /// </summary>
    public void Initialize(string[] specialLevelNames, SFLevelMusicThemes levelMusicThemes, SFLevelMusic[] levelMusics,
        AudioMixerSnapshot normalSnapshot, AudioMixerSnapshot underWaterSnapshot, float fadeOutToLoader,
        float fadeOutToLevelComplete)
    {
        if (_initialized)
        {
            return;
        }

        _initialized = true;
        _specialLevelNames = specialLevelNames;
        _levelMusicThemes = levelMusicThemes;
        _levelMusics = levelMusics;
        _normalSnapshot = normalSnapshot;
        _underWaterSnapshot = underWaterSnapshot;
        FadeOutToLoader = fadeOutToLoader;
        FadeOutToLevelComplete = fadeOutToLevelComplete;

        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.outputAudioMixerGroup = SFSingleton<SFAudioMixerGroupManager>.Instance.GetMusicMixerGroup();
        _audioSource.playOnAwake = false;

        if (_pendingThemeIndex >= 0)
        {
            StartPlaying(_pendingThemeIndex);
        }
    }

    /// <summary>
    /// Plays theme themeIndex of the active scene's SFLevelMusic; a theme already playing goes on.
    /// </summary>
    public void StartPlaying(int themeIndex)
    {
        if (!_initialized)
        {
            _pendingThemeIndex = themeIndex;
            return;
        }

        _pendingThemeIndex = -1;
        var levelMusic = FindLevelMusic(SceneManager.GetActiveScene().name);
        if (levelMusic == null)
        {
            SFDebug.Log("no music themes for scene " + SceneManager.GetActiveScene().name);
            return;
        }

        var theme = levelMusic.GetMusicTheme(themeIndex);
        if (theme != null && theme == _currentTheme && _audioSource.isPlaying)
        {
            _nextTheme = null;
            FadeTo(1f, levelMusic.UseFadeEffects ? FadeInTime : 0f, null);
            return;
        }

        Play(theme, theme != null && theme.Loopable, levelMusic.UseFadeEffects);
    }

    /// <summary>
    /// A special level plays its own themes, a time trial the time-trial theme, any other level a
    /// random normal theme. A scene with its own entry that is not special (the start scene) is
    /// left to StartPlaying, and the editor plays its own music.
    /// </summary>
    public void NotifyLevelWasLoaded()
    {
        if (!_initialized || SFGooGlobals.GooEditor)
        {
            return;
        }

        var sceneName = SceneManager.GetActiveScene().name;
        var levelMusic = FindLevelMusic(sceneName);
        if (levelMusic != null)
        {
            if (_specialLevelNames != null && Array.IndexOf(_specialLevelNames, sceneName) >= 0)
            {
                PlayLevelMusic(levelMusic);
            }
            return;
        }

        if (_levelMusicThemes == null)
        {
            return;
        }

        var theme = SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial
            ? _levelMusicThemes.TimeTrialTheme
            : _levelMusicThemes.SelectRandomNormalTheme();
        Play(theme, theme != null && theme.Loopable, true);
    }

    public void StopPlaying(bool fade, float seconds)
    {
        if (!_initialized)
        {
            return;
        }

        _nextTheme = null;
        if (_currentTheme != null && _currentTheme.PlayUntilEnd)
        {
            // A theme marked PlayUntilEnd is not cut off: it plays on to the end of its clip.
            _audioSource.loop = false;
        }
        else if (fade && _audioSource.isPlaying)
        {
            FadeTo(0f, seconds, Stop);
        }
        else
        {
            Stop();
        }
    }

    /// <summary>
    /// The end-level theme starts once a running fade-out is over; after a boss it plays once.
    /// </summary>
    public void NotifyLevelEnd(bool isBoss)
    {
        if (!_initialized || _levelMusicThemes == null)
        {
            return;
        }

        var theme = _levelMusicThemes.EndLevelTheme;
        UnityAction play = () => Play(theme, theme != null && theme.Loopable && !isBoss, false);
        if (_fadeTime > 0f && _fadeTo == 0f)
        {
            _onFadeDone = play;
        }
        else
        {
            play();
        }
    }

    public void PlayCreditsTheme()
    {
        if (!_initialized || _levelMusicThemes == null)
        {
            return;
        }

        var theme = _levelMusicThemes.CreditsTheme;
        Play(theme, theme != null && theme.Loopable, false);
    }

    public void PlayClip(AudioClip clip, bool loop)
    {
        if (!_initialized)
        {
            return;
        }

        Play(new SFMusicTheme { Clip = clip, Loopable = loop }, loop, false);
    }

    public void LowerVolume()
    {
        _lowered = true;
        ApplyVolume();
    }

    public void RaiseVolume()
    {
        _lowered = false;
        ApplyVolume();
    }

    public void SetWaterState(bool underWater)
    {
        var snapshot = underWater ? _underWaterSnapshot : _normalSnapshot;
        if (snapshot != null)
        {
            snapshot.TransitionTo(WaterTransitionTime);
        }
    }

    /// <summary>
    /// A theme marked PlayUntilEnd carries on through the death reload; any other fades out and
    /// starts again from its beginning on respawn.
    /// </summary>
    public void NotifyGooDied()
    {
        if (!_initialized || _currentTheme == null)
        {
            return;
        }

        _themeAtDeath = _currentTheme;
        _levelMusicAtDeath = _currentLevelMusic;
        if (!_currentTheme.PlayUntilEnd)
        {
            StopPlaying(true, FadeOutToLoader);
        }
    }

    public void NotifyGooRespawned()
    {
        var theme = _themeAtDeath;
        var levelMusic = _levelMusicAtDeath;
        _themeAtDeath = null;
        _levelMusicAtDeath = null;
        if (!_initialized || theme == null || (theme == _currentTheme && _audioSource.isPlaying))
        {
            return;
        }

        if (levelMusic != null)
        {
            PlayLevelMusic(levelMusic);
        }
        else
        {
            Play(theme, theme.Loopable, true);
        }
    }

    /// <summary>
    /// A first theme that does not loop is followed by the second at SecondThemeStartSecond.
    /// </summary>
    private void PlayLevelMusic(SFLevelMusic levelMusic)
    {
        var first = levelMusic.GetMusicTheme(0);
        Play(first, first != null && first.Loopable, levelMusic.UseFadeEffects);
        _currentLevelMusic = levelMusic;
        if (first != null && !first.Loopable && levelMusic.MusicThemes.Length > 1)
        {
            _nextTheme = levelMusic.GetMusicTheme(1);
            _nextThemeDelay = levelMusic.SecondThemeStartSecond;
        }
    }

    private void Play(SFMusicTheme theme, bool loop, bool fadeIn)
    {
        _nextTheme = null;
        _fadeTime = 0f;
        _onFadeDone = null;
        _currentTheme = theme;
        _currentLevelMusic = null;
        if (theme == null || theme.Clip == null)
        {
            _audioSource.Stop();
            return;
        }

        _audioSource.clip = theme.Clip;
        _audioSource.loop = loop;
        _audioSource.Play();
        _level = fadeIn ? 0f : 1f;
        ApplyVolume();
        if (fadeIn)
        {
            FadeTo(1f, FadeInTime, null);
        }
    }

    private void Stop()
    {
        _fadeTime = 0f;
        _onFadeDone = null;
        _currentTheme = null;
        _currentLevelMusic = null;
        _audioSource.Stop();
    }

    private void FadeTo(float level, float seconds, UnityAction onDone)
    {
        _onFadeDone = onDone;
        if (seconds <= 0f)
        {
            _fadeTime = 0f;
            _level = level;
            ApplyVolume();
            _onFadeDone = null;
            if (onDone != null)
            {
                onDone();
            }
            return;
        }

        _fadeFrom = _level;
        _fadeTo = level;
        _fadeTime = seconds;
        _fadeElapsed = 0f;
    }

    private void ApplyVolume()
    {
        if (_audioSource != null)
        {
            _audioSource.volume = _level * (_lowered ? LoweredVolume : 1f);
        }
    }

    private SFLevelMusic FindLevelMusic(string sceneName)
    {
        if (_levelMusics == null)
        {
            return null;
        }

        foreach (var levelMusic in _levelMusics)
        {
            if (levelMusic != null && levelMusic.LevelName == sceneName)
            {
                return levelMusic;
            }
        }
        return null;
    }

    /// <summary>
    /// A new scene's music plays at full volume, also after leaving a paused level.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        RaiseVolume();
    }

    private void Update()
    {
        var deltaTime = Time.unscaledDeltaTime;
        if (_fadeTime > 0f)
        {
            _fadeElapsed += deltaTime;
            var t = Mathf.Clamp01(_fadeElapsed / _fadeTime);
            _level = Mathf.Lerp(_fadeFrom, _fadeTo, t);
            ApplyVolume();
            if (t >= 1f)
            {
                _fadeTime = 0f;
                var onDone = _onFadeDone;
                _onFadeDone = null;
                if (onDone != null)
                {
                    onDone();
                }
            }
        }

        if (_nextTheme != null)
        {
            _nextThemeDelay -= deltaTime;
            if (_nextThemeDelay <= 0f)
            {
                var levelMusic = _currentLevelMusic;
                var next = _nextTheme;
                Play(next, next.Loopable, levelMusic != null && levelMusic.UseFadeEffects);
                _currentLevelMusic = levelMusic;
            }
        }
    }
}
