/*
 * Runs a cut scene: on enable it stops the level music, prepares an optional skip button, and
 * starts the animator after 0.4 seconds. OnDecideEnding and OnDecideEndingClip choose the good or
 * bad branch from the crystal count and set the animator, hidden objects and music. Touch shows
 * the skip button for three seconds and then fades it. Skipping stops all audio and joins
 * OnIntroFinished, which saves a viewed flag and loads LevelNameToReturn, after a tutorial on the
 * bad ending. Touch tags its timers with the object's name so OnDisable can cancel them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Soomla;

public class SFCutScene : MonoBehaviour 
{
    public AudioClip GoodEndingClip;
    public AudioClip BadEndingClip;
    public GameObject[] DisableObjectsOnBadEnding;
	public string LevelNameToReturn;
    public float SkipDelay = 0;
    public bool CanSkipped = true;
    public bool WaitForGoo = false;

    private SFPlaySound _playSound;
    private SFTheButton _skipButton;
    private CanvasGroup _canvasGroup;
    private Text _text;
    private Animator _animator;
    private float _startTime;
    private bool _isBadEnding = false;

    private bool _viewed = true;

    public void Start()
    {
        _startTime = Time.time;
    }

    void OnEnable()
    {
        // The fade-out length comes from the music manager's own setting.
        SFSingleton<SFMusicThemeManager>.Instance.StopPlaying(true, SFSingleton<SFMusicThemeManager>.Instance.FadeOutToLevelComplete);
        _playSound = GetComponent<SFPlaySound>();

        _skipButton = GetComponentInChildren<SFTheButton>(true);
        if (_skipButton == null)
        {
            _skipButton = GameObject.FindObjectOfType<SFTheButton>();
        }
        _skipButton.gameObject.SetActive(false);

        // A one-shot global request also makes the scene skippable; it is cleared just below, so
        // it applies to one cut scene only.
        CanSkipped = CanSkipped || SFGooGlobals.SkipCutScene;

        if (CanSkipped)
        {
            if (_skipButton && _viewed)
            {
                _skipButton.OnClickAction = OnSkipButtonClicked;
            }
            _canvasGroup = _skipButton.GetComponent<CanvasGroup>();
        }
        else
        {
            _skipButton = null;
        }
        SFGooGlobals.SkipCutScene = false;

        //HIDE Touch For Start
        _animator = GetComponent<Animator>();
        // The animator is held off here and switched back on by a 0.4 second timer.
        _animator.enabled = false;

        Camera.main.backgroundColor = Color.black;

        SFTimerManager.GetInstance().AddTimer(0.4f, delegate
        {
            _animator.enabled = true;
        },
        true, string.Empty
        );
    }

    private void OnDecideEndingClip()
    {
        int isGoodEnding = 1;

        if (_animator != null)
        {
            // 18 or more crystals choose the good ending (1), fewer the bad one (0); without an
            // animator the good ending stays.
            isGoodEnding = SFMapScreen.GetCrystalCount() >= 18 ? 1 : 0;
        }
        
        if (SFPlatformAchievementsManager.GetInstance() != null)
        {
            SFPlatformAchievementsManager.GetInstance().IncrementAchievement("BadEnding");
            if (isGoodEnding == 1)
            {
                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("GoodEnding");
            }
        }

        SFSingleton<SFMusicThemeManager>.Instance.PlayClip(isGoodEnding == 1 ? GoodEndingClip : BadEndingClip, false);
    }

    private void OnDecideEnding()
    {
        int isGoodEnding = 1;

        if (_animator != null)
        {
            isGoodEnding = SFMapScreen.GetCrystalCount() >= 18 ? 1 : 0;
        }

        if (isGoodEnding == 0)
        {
            _isBadEnding = true;
        }   

        // The animator gets 1 for the good ending and 0 for the bad one through the Ending
        // integer.
        _animator.SetInteger("Ending", isGoodEnding);

        if (isGoodEnding == 0 && DisableObjectsOnBadEnding != null)
        {
            foreach (GameObject obj in DisableObjectsOnBadEnding)
            {
                obj.SetActive(false); 
            }
        }
    }

    private void OnSkipButtonClicked()
    {
        // Every audio source found in the scene is stopped before the finish path runs.
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach(AudioSource source in sources)
        {
            source.Stop();
        }

        OnIntroFinished();
    }

	private void OnIntroFinished()
	{
        if (_isBadEnding)
        {
            // On the bad ending, saving the flag and loading the level wait until the tutorial's
            // callback runs.
            SFTutorial.ShowTutorial("TutorialBadEnding", delegate
            {
                // The key is the object's name plus "_viewed", so cut scene objects with the same
                // name share one flag.
                Soomla.KeyValueStorage.SetValue(this.gameObject.name + "_viewed", "true");
                LoadNextLevel();
            },
            0f, true
            );
        }
        else
        {
            Soomla.KeyValueStorage.SetValue(gameObject.name + "_viewed", "true");
            LoadNextLevel();
        }
	}

    private void LoadNextLevel()
    {
        // The map screen is requested only when returning to main from a scene other than credits.
        SFGooGlobals.ShowMapScreen = (LevelNameToReturn == "main" && Application.loadedLevelName != "credits");

        // Falls back to a direct scene load when no level loader instance exists.
        if (SFGooLevelLoader.GetInstance() != null)
            SFGooLevelLoader.GetInstance().LoadLevel(LevelNameToReturn, null, WaitForGoo);
        else
            Application.LoadLevel(LevelNameToReturn);
    }

    public void Touch()
    {
        if (!CanSkipped)
        {
            return;
        }

        // Touches within SkipDelay seconds of Start are ignored, e.g. with SkipDelay 2 nothing
        // happens until two seconds have passed.
        if (Time.time - _startTime < SkipDelay)
        {
            return;
        }

        if (_skipButton && _viewed)
        {
            // While the button is showing, further touches do nothing, so the hide timers don't
            // stack.
            if (_skipButton.gameObject.active)
            {
                return;
            }

            _skipButton.gameObject.SetActive(true);

            // After 3 seconds the button fades from alpha 1 to 0 over 0.5 seconds, then is hidden
            // with alpha reset to 1 for its next showing.
            SFTimerManager.GetInstance().AddTimer(3.0f, delegate 
            {
                if (_canvasGroup != null)
                {
                    SFTimerManager.GetInstance().AddAnimator(1.0f, 0.0f, 0.5f, delegate(float value) 
                    {
                        // The fade callback can outlive this object; Unity's null check on this
                        // stops it then.
                        if (this == null)
                        {
                            return;
                        }

                        if (_canvasGroup != null)
                        {
                            _canvasGroup.alpha = value;
                        }

                        if (value == 0.0f)
                        {
                            if (_skipButton != null)
                            {
                                _skipButton.gameObject.SetActive(false);
                                _canvasGroup.alpha = 1.0f;
                            }
                        }
                    }
                    ,
                    false, 0, name 
                    );
                }
            },
            false, name
            );
        }
    }

	void OnDisable()
	{
        // With skipping off, Touch never starts its named timers, so there is nothing to cancel.
        if (!CanSkipped)
        {
            return;
        }

        if (SFTimerManager.GetInstance() != null)
        {
            SFTimerManager.GetInstance().RemoveTimer(name);
            SFTimerManager.GetInstance().StopAnimator(name);
        }
	}
}
