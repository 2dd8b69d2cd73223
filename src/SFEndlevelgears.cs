/*
 * Drives an end-of-level results screen of up to three gears, one per game mode. Initialize builds
 * a gear for each mode and caps the slots already decided. It tells the animator which gear kind
 * is being awarded and marks time-up or boss results. SetCount starts LateUpdate's counting, which
 * fills a bar or turns a clock hand toward the result and sets the animator's success and counted
 * flags. LateUpdate also moves the flying cap and spins the finished gears. EmbedCap fixes the cap
 * on its gear and leads to ShowButtons, which either runs ShowButtonsAction or sets the global
 * level results and chooses which buttons appear.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Levelup;
using Soomla;
using UnityEngine.Events;

public class SFEndlevelgears : MonoBehaviour {

    private bool _playSound = true;
    private bool _stopSound = true;

    public AudioClip timeUpSound;

    public bool normal_mode = true;
    public bool hard_mode = true;
    public bool time_trial = true;

    public float time_elapsed = 3.5f;
    public float time_limit = 5f;

    public int max_collectibles = 200;
    public int collected_collectibles = 150;
    public int current_gear = 0;

    public AudioClip[] counting_clips;
    public Transform[] pref_cap;
    public Transform[] pref_cap_complete;
    public Transform pref_gear;

    /// <summary>
    /// Starts at 1 and is adjusted by Initialize per mode flag. All three flags give 3, and hard
    /// plus time trial without normal give 1+1+1-1 = 2.
    /// </summary>
    private int gears_total = 1;

    public Transform[] gear_dummies;

    public Image[] count_bars;
    public Text[] count_text;

    public Sprite time_is_up;
    public Sprite boss_defeated;

    public Image[] level_complete;

    /// <summary>
    /// Per gear slot, whether LateUpdate keeps that gear turning. It is set for gears shown as
    /// complete and, in EmbedCap, for the gear just earned.
    /// </summary>
    private bool[] gear_spin;

    public bool JumpToEnd;

    public Animator anim;

    public float transition;

    public Transform[] animcaps;
    public Image tlimit;

    private Transform[] caps;
    /// <summary>
    /// Maps a gear slot to its kind, which indexes count_bars, counting_clips and animcaps. Kinds 0
    /// and 1 use fill bars; kind 2 uses the time clock.
    /// </summary>
    private int[] geartype;
    private Transform[] gears;

    public Canvas jewel_canvas;
    
    private bool _counting = false;
    /// <summary>
    /// Starting point of the flying cap, which LateUpdate lerps from here to the current gear by
    /// transition.
    /// </summary>
    private Vector3 basepos;

    private bool success = false;

    public SFTheButton NextButton;
    public SFTheButton NextModeButton;
    public SFTheButton RetryButton;

    public UnityAction ShowButtonsAction;

    public void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        // With an SFGoo in the scene Initialize is not called here, and LateUpdate does nothing
        // until _initialized is set.
        if(!FindObjectOfType<SFGoo>())
        {
            Initialize();
        }

        basepos = gear_dummies[0].position;
    }

    private bool _initialized;
    private AudioSource _audioSource;
    private float angl;

    public void Initialize()
    {
        _playSound = true;
        _stopSound = true;
        _initialized = true;

        if (time_trial) gears_total = gears_total+1;
        if (hard_mode) gears_total = gears_total+1;
        if (!normal_mode) gears_total = gears_total-1;

        gears = new Transform[gears_total];
        caps = new Transform[gears_total];
        gear_spin = new bool[gears_total];

        // geartype always has three entries even when there are fewer gears, so an entry that is
        // never set reads as 0.
        geartype = new int[3];

        // Slot 0 is the normal gear when normal mode is on, otherwise the hard gear. Slot 1 is the
        // hard gear only when both normal and hard exist; otherwise it is the time gear.
        if (normal_mode) geartype[0] = 0; else geartype[0] = 1;
        if (normal_mode && hard_mode) geartype[1] = 1; else geartype[1] = 2;
        if (gears_total == 3) geartype[2] = 2;

        float scale = 167f;
        // Centres the row. With 3 gears, start = -3*167/2 + 167/2 = -167, giving offsets -167, 0
        // and 167; a single gear sits at 0.
        float start = -gears_total * scale / 2 + scale / 2;

        // The dial has 12 units per full turn, matching the 30 degrees per unit in LateUpdate. A
        // limit of 5 gives a fill of (12-5)/12 ≈ 0.58.
        tlimit.fillAmount = (12-time_limit)/12;

        for (int i = 0; i < gears_total; i++)
        {
            gears[i] = Instantiate(pref_gear, Vector3.zero, pref_gear.rotation);
            gears[i].SetParent(gear_dummies[i]);
            gears[i].localPosition = new Vector3(start + scale * i, 0, 0);
            gears[i].localScale = new Vector3(0.625f, 0.625f, 0.625f);

            // Odd slots start 22.5 degrees further round, the same offset LateUpdate uses when
            // slot 1 follows slot 0.
            if (i == 1 || i == 3)
            {
                gears[i].eulerAngles = gears[i].eulerAngles + new Vector3(0, 0, 22.5f);
            }

            // Only slots other than the one being awarded get a fixed cap here; the current slot's
            // cap arrives through animcaps and EmbedCap.
            if(current_gear != i)
            {
                // A slot 0 that is not current is shown complete: cap prefab 0 when it is the
                // normal gear, 1 when it is the hard gear. It is coloured white and spins.
                if (i == 0)
                {
                    int capnum = 0;
                    if (!normal_mode)
                    {
                        capnum = 1;
                    }
                    caps[0] = Instantiate(pref_cap_complete[capnum], gears[i].position, Quaternion.identity);
                    caps[0].SetParent(gears[i]);
                    caps[0].localScale = new Vector3(1.805359f, 1.805359f, 1.805359f);

                    gears[0].GetComponent<Image>().color = Color.white;
                    gear_spin[0] = true;

                }
                if (i == 1)
                {
                    if (hard_mode)
                    {
                        // The hard gear counts as done only when the awarded slot lies past it
                        // (current_gear 2); with current_gear 0 it gets the plain cap.
                        if (current_gear < 2)
                        {
                            caps[1] = Instantiate(pref_cap[1], gears[i].position, Quaternion.identity);
                            caps[1].SetParent(gears[i]);
                            caps[1].localScale = new Vector3(1.805359f, 1.805359f, 1.805359f);
                        }
                        else
                        {
                            caps[1] = Instantiate(pref_cap_complete[1], gears[i].position, Quaternion.identity);
                            caps[1].SetParent(gears[i]);
                            caps[1].localScale = new Vector3(1.805359f, 1.805359f, 1.805359f);

                            gears[1].GetComponent<Image>().color = Color.white;

                            gear_spin[1] = true;
                        }
                    }
                    else
                    {
                        // Without hard mode slot 1 is the time gear, and here it always gets the
                        // plain cap.
                        caps[1] = Instantiate(pref_cap[2], gears[i].position, Quaternion.identity);
                        caps[1].SetParent(gears[i]);
                        caps[1].localScale = new Vector3(1.805359f, 1.805359f, 1.805359f);
                    }
                }


                // Reached only when current_gear is 0 or 1, so slot 2 is still to be played and
                // shows the plain time cap.
                if (i == 2)
                {
                    caps[2] = Instantiate(pref_cap[2], gears[i].position, Quaternion.identity);
                    caps[2].SetParent(gears[i]);
                    caps[2].localScale = new Vector3(1.805359f, 1.805359f, 1.805359f);
                }
            }
        }

        // Running out of time swaps both result banners and plays the time-up clip, but counting
        // still runs as normal.
        if (time_trial && time_elapsed >= time_limit)
        {
            Debug.Log("Time is up!");
            level_complete[0].sprite = time_is_up;
            level_complete[1].sprite = time_is_up;

            _audioSource.PlayOneShot(timeUpSound);
        }
        
        if(SFGooGlobals.IsBossLevel)
        {
            // The boss flag is cleared here, so it affects only one results screen.
            SFGooGlobals.IsBossLevel = false;
            level_complete[0].sprite = boss_defeated;
            level_complete[1].sprite = boss_defeated;
        }

        // The animator receives the gear kind, not the slot. With hard plus time trial and no
        // normal mode, current_gear 0 sends 1.
        anim.SetInteger("gear", geartype[current_gear]);

        if (current_gear == 2)
        {
            // When slot 2 is being awarded, the connected count starts at 1, and Connectgears
            // raises it.
            anim.SetInteger("connected", 1);
        }

        if (JumpToEnd)
        {
            anim.SetBool("AlreadyUnlocked", true);
        }
    }

	void LateUpdate()
	{
        if(!_initialized)
        {
            return;
        }

        if (_counting)
        {
            // The clip for the gear kind starts once per Initialize, because _playSound is reset
            // only there.
            if(_playSound)
            {
                _audioSource.clip = counting_clips[geartype[current_gear]];
                _playSound = false;
                _audioSource.Play();
                SFDebug.Log("Start playing.");
            }

            // Kinds 0 and 1 fill a bar; kind 2 turns the clock hand instead.
            if(geartype[current_gear] != 2)
            {
                // Target fill is the collected share, clamped to 0..1. For example, 150/200 gives
                // 0.75. A target of 0 collectibles is already reached, so it gives 1.
                float targetFill = max_collectibles > 0 ? Mathf.Clamp(1f * collected_collectibles / max_collectibles, 0, 1) : 1;
                // The bar grows by half its length per real second, unaffected by time scale, so a
                // full bar takes 2 s.
                count_bars[geartype[current_gear]].fillAmount = count_bars[geartype[current_gear]].fillAmount + Time.unscaledDeltaTime/2;
                
                if (geartype[current_gear] == 0)
                {
                    // Pitch rises with the fill: from 0.9 to 1.4 for kind 0 and from 0.9 to 1.9
                    // for kind 1.
                    _audioSource.pitch = 0.9f + count_bars[geartype[current_gear]].fillAmount / 2;
                }
                if (geartype[current_gear] == 1)
                {
                    _audioSource.pitch = 0.9f + count_bars[geartype[current_gear]].fillAmount;
                }
                
                // Reaching the target clamps the bar, fades the sound and ends counting, so this
                // branch normally runs once per count.
                if (count_bars[geartype[current_gear]].fillAmount >= targetFill)
                {
                    count_bars[geartype[current_gear]].fillAmount = targetFill;

                    if (_stopSound)
                    {
                        _stopSound = false;
                        SFDebug.Log("Stop playing.");
                        StopPlaying();
                        _counting = false;
                    }

                    // Success needs an exactly full bar, meaning collected at least max, or a max
                    // of 0. With 150/200 the bar stops at 0.75 and success stays unset.
                    if (targetFill == 1)
                    {
                        anim.SetBool("success", true);
                        success = true;
                    }
                    anim.SetTrigger("counted");
                }

                if(geartype[current_gear] == 0)
                {
                    // The displayed count scales with the bar's progress toward the target, so the
                    // number reaches exactly collected_collectibles at the end. An empty target
                    // (nothing collected) shows the count at once.
                    float percentage = targetFill > 0 ? count_bars[geartype[current_gear]].fillAmount / targetFill : 1;
                    // With 150 collected and the bar at 0.375 of a 0.75 target, the percentage is
                    // 0.5 and the text shows 75/200.
                    float collected = Mathf.Round(collected_collectibles * percentage);
                    count_text[0].text = string.Empty + collected + "/" + max_collectibles;
                }
            }
            else
            {
                // The hand turns 30 degrees per time unit up to the elapsed time and always takes
                // 3 real seconds. An elapsed time of 3.5 ends at 105 degrees.
                float endangle = 30 * time_elapsed;
                angl = angl + Time.unscaledDeltaTime * endangle / 3;

                if (angl >= endangle)
                {
                    angl = endangle;

                    if (_stopSound)
                    {
                        _stopSound = false;
                        Debug.Log("Stop playing.");
                        StopPlaying();
                        _counting = false;
                    }

                    // Time-trial success needs the elapsed time strictly below the limit.
                    if (time_elapsed < time_limit)
                    {
                        anim.SetBool("success", true);
                        success = true;
                    }
                    anim.SetTrigger("counted");
                }
                // The hand starts at 90 degrees and turns clockwise as angl grows.
                count_bars[2].transform.eulerAngles = new Vector3(0, 0, 90 - angl);


                // Whole units show as minutes and the fraction as seconds. angl 105 is 3.5 units,
                // shown as 3:30, and a limit of 5 shows as 5:00.
                string seconds = string.Empty + (Mathf.Round((angl / 30 - Mathf.Floor(angl / 30)) * 60));
                if (seconds.Length == 1)
                {
                    seconds = "0" + seconds;
                }
                string totalsecs = string.Empty + (Mathf.Round((time_limit - Mathf.Floor(time_limit)) * 60));
                if (totalsecs.Length == 1)
                {
                    totalsecs = "0" + totalsecs;
                }
                count_text[2].text = "Time: " + Mathf.Floor(angl / 30) + ":" + seconds + " - " + Mathf.Floor(time_limit) + ":" + totalsecs;
            }
        }

        // The test is false when this kind has no animated cap. As transition goes from 0 to 1,
        // the cap flies from basepos to the gear; on success the gear also eases into the meshed
        // angle the spin loop below keeps.
        if (animcaps[geartype[current_gear]])
        {
            animcaps[geartype[current_gear]].position = Vector3.Lerp(basepos, gears[current_gear].position, transition);
            if (current_gear == 1 && success)
            {
                gears[current_gear].localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0, -gears[current_gear - 1].localEulerAngles.z + 22.5f, transition));
            }
            if (current_gear == 2 && success)
            {
                gears[current_gear].localEulerAngles = new Vector3(0, 0, Mathf.Lerp(0, 180-gears[current_gear-1].localEulerAngles.z + 22.5f, transition));
            }
        }

        // Slot 0 turns clockwise at 30 degrees per real second. Slot 1's angle is derived from
        // slot 0's with a 22.5-degree offset, and slot 2's from slot 1's turned 180 degrees, so
        // the followers are recomputed each frame instead of accumulating their own rotation.
        for (int i = 0; i < gears_total; i++)
        {
            if (gear_spin[i] == true)
            {
                if (i == 0)
                {
                    gears[i].localEulerAngles = gears[i].localEulerAngles + new Vector3(0, 0, -Time.unscaledDeltaTime * 30);
                }
                if (i == 1)
                {
                    gears[i].localEulerAngles = new Vector3(0, 0, -gears[i - 1].localEulerAngles.z + 22.5f);
                }
                if (i == 2)
                {
                    gears[i].localEulerAngles = new Vector3(0, 0, 180 - gears[i-1].localEulerAngles.z + 22.5f);
                }
            }
        }
	}

    public void StopPlaying()
    {
        // Fades the volume to 0 over 0.1 s, then stops the source.
        SFTimerManager.GetInstance().AddAnimator(_audioSource.volume, 0, 0.1f, (float val) => {

            // The fade callback can run after this object is destroyed; Unity's == null check
            // returns early in that case.
            if(this == null)
            {
                return;
            }

            _audioSource.volume = val;
            if (val == 0f)
            {
                _audioSource.Stop();
            }
        }, false, 0f, string.Empty, true, null);
    }

    /// <summary>
    /// Has no caller in this class; calling it starts the counting in LateUpdate.
    /// </summary>
    void SetCount()
    {
        _counting = true;
    }

    void WhiteGear()
    {
        gears[current_gear].GetComponent<Image>().color = Color.white;
    }

    void Connectgears()
    {
        // Each call raises the animator's connected count by one, on top of the 1 that Initialize
        // sets when slot 2 is current.
        anim.SetInteger("connected", anim.GetInteger("connected") + 1);
    }

    void EndSorting()
    {
        // The jewel canvas then sorts at order 5 on its own rather than with its parent canvas.
        jewel_canvas.overrideSorting = true;
        jewel_canvas.sortingOrder = 5;
    }

    /// <summary>
    /// Parents the flying cap to the gear, leaves a copy there as the lasting cap and hides the
    /// flying one. Each path ends in ShowButtons, directly or through a timer.
    /// </summary>
    void EmbedCap()
    {
        animcaps[geartype[current_gear]].SetParent(gears[current_gear]);
        caps[current_gear] = Instantiate(animcaps[geartype[current_gear]], gears[current_gear].position, animcaps[geartype[current_gear]].rotation);
        caps[current_gear].SetParent(gears[current_gear]);
        caps[current_gear].localScale = new Vector3(1.805359f, 1.805359f, 1.805359f);

        animcaps[geartype[current_gear]].gameObject.SetActive(false);

        // The gear spins when the bar at this slot's index is full or success is set. Finishing
        // the last gear without JumpToEnd plays the unlock, grants the crystal and shows buttons
        // after 5.5 s.
        if (count_bars[current_gear].fillAmount == 1 || success == true)
        {
            gear_spin[current_gear] = true;

            if (current_gear == gears_total - 1 && !JumpToEnd)
            {
                anim.SetTrigger("unlock");
                SFGooGlobals.GainedCrystal = true;
                SFTimerManager.GetInstance().AddTimer(5.5f, ShowButtons, true, string.Empty);
            }
            else
            {
                ShowButtons();
            }
        }
        else
        {
            ShowButtons();
        }
    }
    
    void ShowButtons()
    {
        // An assigned ShowButtonsAction replaces all of the default handling below.
        if(ShowButtonsAction != null)
        {
            ShowButtonsAction();
        }
        else
        {
            // Results count only on success and outside the editor.
            SFGooGlobals.ShowMapScreen = success && !SFGooGlobals.GooEditor;
            SFGooGlobals.LevelCompleted = success && !SFGooGlobals.GooEditor;

            // The next-mode button appears on success only if the next mode has a mission for this
            // level: normal leads to survival and survival to time trial. Any other mode hides it.
            switch(SFGooGlobals.GooPlayMode)
            {
                case SFGooPlayMode.Normal:
                    {
                        var mission = SoomlaLevelUp.GetMission("SurvivalMission"+SFGooGlobals.LevelIndex);
                        NextModeButton.gameObject.SetActive(success && mission != null && !SFGooGlobals.GooEditor);
                    }
                    break;
                case SFGooPlayMode.Survival:
                    {
                        var mission = SoomlaLevelUp.GetMission("TimeTrialMission" + SFGooGlobals.LevelIndex);
                        NextModeButton.gameObject.SetActive(success && mission != null && !SFGooGlobals.GooEditor);
                    }
                    break;
                default:
                    NextModeButton.gameObject.SetActive(false);
                    break;

            }
            
            anim.SetTrigger("showbuttons");

            //Tutorial
            if(Application.loadedLevel == 1 && PlayerPrefs.GetInt("tutorialfinished", 0) == 0)
            {
                // On the first scene, until the tutorialfinished pref is set, this starts the
                // first-crystal tutorial and hides the retry button.
                SFGooGlobals.ActivateTutorial = true;
                SFTutorial.ShowTutorial("TutorialFirstCrystal");

                RetryButton.gameObject.SetActive(false);
            }
        }
    }
}
