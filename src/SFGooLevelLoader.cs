/*
 * Shows a persistent loading screen and drives level loads through SFLevelLoader. LoadLevel
 * activates the screen, stores the target level and queued callbacks and sets the animator's
 * IsVisible flag. OnStartLoading then resets SFLevelLoader and runs its asynchronous load as a
 * coroutine. IsVisible is cleared by OnLevelLoaded, or by GooFinishedLoading when waitForGoo is
 * set. OnLoadCompletedAnimationFinished runs the callbacks, records the level start time and
 * schedules deactivation, while enabling and disabling broadcast loader events.
 */
using Assets.Common.Source;
using Common.Scripts.Loggging;
using UnityEngine;
using UnityEngine.UI;
using System;
using Holoville.HOTween.Core;
using UnityEngine.Events;

public class SFGooLevelLoader : MonoBehaviour {
 
    public Image FillImage;
    public Image LampImage;
    public Sprite[] RandomPatches;
    public Image PatchImage;

    private string _levelToLoad = string.Empty;
    private Animator _animator;

    private static SFGooLevelLoader _instance;

    public static SFGooLevelLoader GetInstance()
    {
        return _instance;
    }

    private UnityAction _onLoadCompletedAction;
    public bool Loading = false;

    private SFPlaySound _playSound;
    private bool _waitForGoo;

    void Start()
    {
        // OnEnable runs before Start, so the first instance has already broadcast LoaderEnabled
        // when it claims the singleton here.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);

        _animator = GetComponent<Animator>();
    }

    void Awake()
    {
    }

    /// <summary>
    /// The callback joins any already queued instead of replacing them. waitForGoo decides whether
    /// the finished level load alone may hide the screen.
    /// </summary>
    public void LoadLevel(string levelName, UnityAction onLoadCompletedAction = null, bool waitForGoo = false)
    {
        _waitForGoo = waitForGoo;
        gameObject.SetActive(true);
        Loading = true;
        if (onLoadCompletedAction != null)
        {
            AddLoadCompletedAction(onLoadCompletedAction);
        }
        FillImage.fillAmount = 0;
        LampImage.color = new Color(1, 1, 1, 0);
        _levelToLoad = levelName;
        _animator.SetBool("IsVisible", true);
    }

    public void AddLoadCompletedAction(UnityAction onLoadCompletedAction)
    {
        // Callbacks accumulate and run in the order they were added.
        if (_onLoadCompletedAction == null)
        {
            _onLoadCompletedAction = onLoadCompletedAction;
        }
        else
        {
            _onLoadCompletedAction += onLoadCompletedAction;
        }
    }

    public void OnStartLoading()
    {
        SFLevelLoader.Instance.ResetState();
        // With waitForGoo no completion callback is passed, so the screen stays up until
        // GooFinishedLoading.
        if (_waitForGoo)
        {
            StartCoroutine(SFLevelLoader.Instance.LoadLevelAsync(_levelToLoad, true, null, OnLevelProgress, false));
        }
        else
        {
            StartCoroutine(SFLevelLoader.Instance.LoadLevelAsync(_levelToLoad, true, OnLevelLoaded, OnLevelProgress, false));
        }
    }

    private void OnLevelProgress(float progress)
    {
    }

    private void OnLevelLoaded()
    {
        _animator.SetBool("IsVisible", false);
    }

    public void OnLoadCompletedAnimationFinished()
    {
        Loading = false;

        // Callbacks are cleared before they run once, so a load they start keeps its own callback.
        var onLoadCompletedAction = _onLoadCompletedAction;
        _onLoadCompletedAction = null;
        if (onLoadCompletedAction != null)
        {
            onLoadCompletedAction();
        }

        // Recorded after the callbacks run, so time spent in them is not counted.
        SFGooGlobals.LevelStartTime = Time.time;

        // Deactivation is delayed 0.7 seconds, which lets the hide animation finish before
        // OnDisable broadcasts LevelLoadingEnd. A load started meanwhile keeps the loader active.
        SFTimerManager.GetInstance().AddTimer(0.7f, () => gameObject.SetActive(Loading), true, string.Empty);
        PatchImage.gameObject.SetActive(false);

        SFMusicThemeManager.Instance.NotifyLevelWasLoaded();
    }

    void OnEnable()
    {
        // A later copy, which Start destroys, announces nothing.
        if (_instance != null && _instance != this)
        {
            return;
        }

        SFEventDelegator.Broadcast(SFEventTypes.LoaderEnabled);
        PatchImage.gameObject.SetActive(true);
        // The integer overload excludes its upper bound, so every patch can be chosen; the array
        // needs at least one sprite.
        PatchImage.sprite = RandomPatches[UnityEngine.Random.Range(0, RandomPatches.Length)];
        SFMusicThemeManager.Instance.StopPlaying(true, SFMusicThemeManager.Instance.FadeOutToLevelComplete);
    }

    void OnDisable()
    {
        if (_instance != null && _instance != this)
        {
            return;
        }

        SFEventDelegator.Broadcast(SFEventTypes.LoaderDisabled);
    }

    public void GooFinishedLoading()
    {
        // When waitForGoo is off, calls are ignored, because OnLevelLoaded was passed to the load
        // itself.
        if (_waitForGoo)
        {
            OnLevelLoaded();
        }
    }
}
