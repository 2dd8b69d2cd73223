/*
 * Drives the level-select map: it builds each level's buttons, lock state and mode gears from
 * PlayerPrefs, moves the scroll view and camera to a chosen level, and starts the chosen mode.
 * Start calls SetupSoomlaWorld, which writes level metadata ("PIM" keys) to PlayerPrefs and builds
 * the Soomla world once. MigrateData then copies Soomla progress into the "PIS" keys that the rest
 * of the class reads. Selecting, unlocking and leaving a level share _selectedLevelButton, plus
 * the _pendingAnimation and _pendingFadeout flags that UpdateBackButtonState turns into
 * back-button and navigation locking. After a level is completed, OnLoaderDisabled focuses the
 * next level and plays its unlock.
 */
using System;
using System.Linq;
using LocalizationEditor;
using Soomla.Levelup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFMapScreen : MonoBehaviour
{
    public SFStartScreen StartScreen;
    public Camera MainCamera;
    public Text MissionText;
    public GameObject NormalButtonTemplate;
    public GameObject TimeTrialButtonTemplate;
    public GameObject SurvivalButtonTemplate;
    public GameObject ChallengeButtonTemplate;
    public GameObject MissionGearTemplate;

    public SFTheButton BackButton;

    public Button NextButton;
    public Button PrevButton;

    public Text CrystalCountText;

    public SFSplineWalker Walker;

    public SFTheButton MapUpgradeButton;
    public SFPowerUpsDialog UpgradeDialog;
    public ScrollRect ScrollRect;

    [Header("Level Texts")]
    [Tooltip("Information text for boss level buttons")]
    public string BossText = "Defeat the level boss to unlock the energy crystal";
    [Tooltip("Information text when all the modes are completed and player has acquired the crystal")]
    public string AllCompletedText = "You have unlocked the energy crystal for this level";
    [Tooltip("If Normal Mode is not completed and level has also a survival mode")]
    public string NormalModeNotToSurvivalText = "Collect 80% of all blobs to unlock survival mode";
    [Tooltip("If Normal Mode is not completed and level has only this mode")]
    public string NormalModeOnlyText = "Collect 80% of all blobs to unlock the energy crystal";
    [Tooltip("If Normal Mode is completed and level has a survival mode which is not completed")]
    public string NormalModeCompletedToSurvivalText = "Complete survival mode to unlock time trial mode";
    [Tooltip("If Normal Mode is completed and level has a survival mode which is also completed and there is also an uncompleted time trial mode")]
    public string NormalModeCompletedToTimeTrialText = "Complete time trial model to unlock the energy crystal";

    /// <summary>
    /// Set once FocusCamera's animation reaches its end. While true, Update stops adjusting the
    /// camera zoom from scroll speed; the back button clears it when a selection is dropped.
    /// </summary>
    [HideInInspector] public bool CameraFocus;
    /// <summary>
    /// Read by Update to derive the camera's Z zoom from how fast the map is being scrolled.
    /// </summary>
    public Vector2 scroll_velocity;

    [SerializeField] public SFChapter[] Chapters;
    [Serializable]
    public class SFChapter
    {
        [SerializeField] public int NumberOfLevels;
    }

    public Canvas StaticObjectsCanvas;

    public SFGameControlsWindow ControlsMenuWindow;

    /// <summary>
    /// Index lookups across this class assume LevelButtons[i] has LevelIndex i + 1. LevelIndex is
    /// 1-based and equals the walker path index plus one, so LevelIndex - 2 addresses the previous
    /// level.
    /// </summary>
    private Vector3 _oldCameraPos = new Vector3();
    private float _oldZpos;
    private SFLevelButton _selectedLevelButton;
    private SFScrollRectSnapper _scrollRectSnapper;
    public SFLevelButton[] LevelButtons;
    float _camZoom;

    private SFNavigationScreen _navigationScreen;

    /// <summary>
    /// True while a selection or unlock animation runs. It is set on select, unselect and
    /// first-time unlock, and cleared by OnLegAnimationFinishedAction or OnLevelButtonUnLocked.
    /// </summary>
    private bool _pendingAnimation;
    private bool _pendingFadeout;
    /// <summary>
    /// Set while the fade back to the start screen runs, so OnLevelButtonClicked ignores clicks
    /// during the transition.
    /// </summary>
    private bool _buttonsLocked;

    void Awake()
    {
        _scrollRectSnapper = GetComponentInChildren<SFScrollRectSnapper>();
        _navigationScreen = GetComponent<SFNavigationScreen>();

        _pendingFadeout = false;
        _pendingAnimation = false;

        // The start screen's fade events toggle _pendingFadeout, so the back button and map
        // navigation stay blocked for the whole fade.
        StartScreen.OnFadeOutStarted = () =>
        {
            _pendingFadeout = true;
            UpdateBackButtonState();
        };
        StartScreen.OnFadeOutEnded = () =>
        {
            _pendingFadeout = false;
            UpdateBackButtonState();
        };
    }

    private void UpdateBackButtonState()
    {
        // Input is blocked while either flag is set. The back button is re-enabled only when both
        // the animation and the fade have finished.
        bool pendingOperation = _pendingAnimation || _pendingFadeout;
        BackButton.GetComponent<Button>().interactable = !pendingOperation;

        _navigationScreen.IgnoreInput(pendingOperation);
    }

    public void Start()
    {
        // Restores normal time, since the map can be entered with the game clock paused or scaled.
        Time.timeScale = 1;

        SFDebug.Log("Start called setting listener for loaderdisabled");
        // OnLoaderDisabled uses this listener to play the unlock of the next level once the loader
        // is gone after a completed level.
        SFEventDelegator.AddListener(SFEventTypes.LoaderDisabled, OnLoaderDisabled);

        BackButton.OnClickAction = OnMapBackButtonClicked;

        MapUpgradeButton.OnClickAction = OnUpgradeButtonClicked;

        _oldZpos = MainCamera.transform.position.z;

        // This must run before the loop below, because MigrateData fills the PIS keys that the
        // loop reads on first launch.
        SetupSoomlaWorld();

        int crystalCount = 0;

        //you just completed a level so keep around which level you just completed so
        //camera can focus on the new level

        int recentlyUnlockedLvl = -1;
        if (SFGooGlobals.LevelCompleted)
        {
            // The walker still stands on the level just played. Example: at path index 2 (level
            // 3), lvlToCheck is 3 and the button with LevelIndex 4 becomes recentlyUnlockedLvl.
            int lvlToCheck = Walker.GetCurrentPathIndex() + 1;
            SFLevelButton selectedLevel = LevelButtons.FirstOrDefault(b => b.LevelIndex == lvlToCheck + 1);
            if (selectedLevel != null)
            {
                recentlyUnlockedLvl = selectedLevel.LevelIndex;
            }
        }

        foreach (SFLevelButton levelButton in this.LevelButtons)
        {
            levelButton.OnSelected = OnLevelButtonClicked;
            levelButton.OnLegClickedAction = OnLegClicked;
            levelButton.OnUnLocked = OnLevelButtonUnLocked;
            levelButton.OnUnLockedFinished = OnLevelButtonUnLockedFinished;
            levelButton.OnFocus = OnLevelButtonFocus;
            levelButton.OnLegAnimationFinishedAction = OnLegAnimationFinishedAction;

            bool isLevelLocked = false;

            if (levelButton.IsFirstLevel)
            {
                isLevelLocked = false;
                levelButton.SetLocked(false);
            }
            else
            {
                // A level counts as unlocked only if its PISLevelUnlocked flag is nonzero; a
                // missing key reads 0, which means locked.
                isLevelLocked = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked", levelButton.UniqueId), 0) == 0;

                var previousLevel = LevelButtons[levelButton.LevelIndex - 2];

                //do not unlock if previous level is not finished
                levelButton.SetLocked(isLevelLocked || (levelButton.LevelIndex == recentlyUnlockedLvl && GetLevelCompletedTimes(previousLevel.UniqueId) == 1));
            }

            if (levelButton.IsBossLevel == false)
            {
                // Slot 0 is the main mode. Boss levels use the challenge template in that slot.
                // Slots 0, 1 and 2 match the leg indices that OnLegClicked maps to Normal,
                // Survival and TimeTrial.
                levelButton.AttachButton(NormalButtonTemplate, 0, !isLevelLocked);
            }
            else
            {
                levelButton.AttachButton(ChallengeButtonTemplate, 0, !isLevelLocked);
            }

            bool completed = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", levelButton.UniqueId), 0) == 1);
            levelButton.AttachGear(MissionGearTemplate, 0, completed);
            levelButton.NormalModeCompleted = completed;
            if (levelButton.HasSurvival)
            { 
                // Each later mode's button becomes usable only when the mode before it is
                // complete: survival needs normal, and time trial needs whichever mode was checked
                // last.
                levelButton.AttachButton(SurvivalButtonTemplate, 1, completed);
                completed = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", levelButton.UniqueId), 0) == 1);
                levelButton.AttachGear(MissionGearTemplate, 1, completed);
                levelButton.SurvivalModeCompleted = completed;
            }
            if (levelButton.HasTimeTrial)
            {
                levelButton.AttachButton(TimeTrialButtonTemplate, 2, completed);
                completed = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", levelButton.UniqueId), 0) == 1);
                levelButton.AttachGear(MissionGearTemplate, 2, completed);
                levelButton.TimetrialModeCompleted = completed;
            }

            // At this point completed holds the result for the last mode attached: time trial if
            // present, else survival, else normal. One crystal is counted per level where that
            // holds.
            if (completed)
            {
                crystalCount++;
            }
        }

        CrystalCountText.text = " x " + crystalCount;

        //after map screen has loaded show upgrades tutorial if necessary
        //we need to wait 0.1 seconds so soomla can execute the post awake events
        //so all the crystal arrangements are done in soomla game state
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {   
			SFTutorial.ShowTutorial("TutorialMapScreenUpgrades", null, 0.1f, false);
		});
    }

    public void OnEnable()
    {
        //Done to ensure that Recalculate is called on the CanvasGroup just after its becomes active
        StaticObjectsCanvas.gameObject.SetActive(false);
        StaticObjectsCanvas.gameObject.SetActive(true);

        Walker.OnMapScreenEnabled();

        // After a level is completed, the walker has not yet moved, so the next path index is the
        // level to show. Example: path index 4 after a completion gives nextSelLvl 5, which is the
        // button with LevelIndex 6.
        var nextSelLvl = SFGooGlobals.LevelCompleted ? Walker.GetCurrentPathIndex() + 1 : Walker.GetCurrentPathIndex();
        var selectedLevel = LevelButtons.FirstOrDefault(b => b.LevelIndex == nextSelLvl + 1);
        if (selectedLevel == null)
        {
            return;
        }

        float horzPos,vertPos;
        GetButtonNormalizedScrollPosition(selectedLevel,out horzPos, out vertPos);
        ScrollRect.horizontalNormalizedPosition = horzPos;
        ScrollRect.verticalNormalizedPosition = vertPos;

        //virtual arrows need default selectables
        if (_navigationScreen!=null)
        {
            // The navigation default index uses the 0-based path index, not the 1-based
            // LevelIndex.
            _navigationScreen.SetDefaultSelectableObjectIndex(nextSelLvl);
        }


        if (SFGooGlobals.GainedCrystal)
        {
            // The flag is cleared first so the glow plays only once per crystal gained.
            SFGooGlobals.GainedCrystal = false;
            MapUpgradeButton.PlayGlowEffect();
        }


        // Called once directly so the current controller state is shown at once. The listener
        // added next is removed in OnDisable, so each enable and disable pair stays balanced.
        OnGameControllerStateUpdated();
        SFEventDelegator.AddListener(SFEventTypes.GameControllerConnectionStateChanged, OnGameControllerStateUpdated);
	}

    private void OnDisable()
    {
        SFEventDelegator.RemoveListener(SFEventTypes.GameControllerConnectionStateChanged, OnGameControllerStateUpdated);
    }

    private void OnGameControllerStateUpdated()
    {
        var inputManager = SFInputManager.Instance;
        if (inputManager == null)
        {
            return;
        }

        // The dialog shows only when the input manager asks for controls configuration. The lines
        // added below are diagnostic state, and the result of StartAutoAssignment is passed to
        // Activate.
        if (!inputManager.ShowControlsConfigurationDialog())
        {
            return;
        }

        if (ControlsMenuWindow == null)
        {
            return;
        }

        ControlsMenuWindow.AddController("IS ANDROID TV          : " + inputManager.isAndroidTv());
        ControlsMenuWindow.AddController("PENDING CONFIGURATION  : " + inputManager.GetInputDevice().PendingConfiguration);
        ControlsMenuWindow.AddController("CONFIGURED FOR SESSION : " + inputManager.GetInputDevice().ConfiguredForSession);

        ControlsMenuWindow.Activate(inputManager.StartAutoAssignment());
    }

    //Check input here
    public void Update()
    {
        //Open up powerups dialog if shortcut key is pressed
        if (SFInputManager.Instance.ExecuteAction(SFControlGameAction.ShowUpgradesAndSkinsWindow) != 0)
        {
            // The shortcut reuses the upgrade button's click path, so it behaves the same as
            // tapping the button.
            MapUpgradeButton.OnClicked();
        }

        if (!CameraFocus)
        {
            //Interpolate camera on Z axis depending on how fast the user scrolls around
            _camZoom = Mathf.Clamp(-20 - scroll_velocity.magnitude / 5, -45, -38);
            // Time.deltaTime is used as the lerp fraction, so the camera closes that share of the
            // gap each frame instead of jumping.
            float newZPos = Mathf.Lerp(MainCamera.transform.position.z, _camZoom, Time.deltaTime);
            MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, newZPos);
        }
    }

    public void SetupSoomlaWorld()
    {
        //Populate temp prefs with UniqueId's of the buttons
        PlayerPrefs.SetInt("PIMNumLevels", LevelButtons.Length);

        for (int i = 0; i < LevelButtons.Length ; i++)
        {
            SFLevelButton button = LevelButtons[i];

            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMLevelUniqueId",i), button.UniqueId);
            PlayerPrefs.SetFloat(SFGooGlobals.GetPrefId("PIMTimeTrialSecs",button.UniqueId), button.TimeTrialSecs);
            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMHasSurvival",button.UniqueId), button.HasSurvival?1:0);
            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial",button.UniqueId), button.HasTimeTrial ? 1 : 0);

            // Under the LevelIndex = i + 1 rule, LevelButtons[LevelIndex] is the following level.
            // The last level (LevelIndex == Length) gets no PIMNextLevel key.
            int nextLevelIndex = button.LevelIndex;
            if (nextLevelIndex < LevelButtons.Length)
            {
                SFLevelButton nextLevelButton = LevelButtons[nextLevelIndex];
                PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PIMNextLevel", button.UniqueId), nextLevelButton.UniqueId);
            }
        }


        //Create world levels
        if (SoomlaLevelUp.InitialWorld == null)
        {
            World rootWorld = new World("world1");
            foreach (SFLevelButton button in LevelButtons)
            {
                //add level with name and uniqueId as ID
                Level level = new Level("Level" + button.UniqueId);
                level.Name = button.LevelName;
                rootWorld.AddInnerWorld(level);

                //connect levels if it is not the first level
                if (!button.IsFirstLevel && !button.IsBonusLevel)
                {
                    SFLevelButton previousLevel = LevelButtons[button.LevelIndex - 2];

                    //the gate can be open if previous levels normal mode is completed
                    level.Gate = new WorldCompletionGate("Gate" + button.UniqueId, "Level" + previousLevel.UniqueId);
                }

                //add score for all collectibles mission
                Score collectibleScore = new Score("CollectibleScore" + button.UniqueId, button.LevelName + " Collectible Percentage", true);
                level.AddScore(collectibleScore);
                Mission collectibleMission = new RecordMission("CollectibleMission" + button.UniqueId, button.LevelName + " All Collectibles", collectibleScore.ID, 100);
                level.AddMission(collectibleMission);

                if (button.HasSurvival)
                {
                    Score survivalScore = new Score("SurvivalScore" + button.UniqueId, button.LevelName + " Death Count", false);
                    // The death count is scored lower-is-better from 100, and the mission needs a
                    // record of 0.
                    survivalScore.StartValue = 100;
                    level.AddScore(survivalScore);
                    Mission survivalMission = new RecordMission("SurvivalMission" + button.UniqueId, button.LevelName + " No Lives Lost", survivalScore.ID, 0);
                    level.AddMission(survivalMission);
                }

                if(button.HasTimeTrial)
                {
                    Score timeTrialScore = new Score("TimeTrialScore" + button.UniqueId, button.LevelName + " Best Time", false);
                    // The best time starts at 100000 so that any real run improves on it. The
                    // mission's gate is then pointed at this score with TimeTrialSecs as the
                    // required record.
                    timeTrialScore.StartValue = 100000;
                    level.AddScore(timeTrialScore);
                    Mission timeTrialMission = new RecordMission("TimeTrialMission" + button.UniqueId, button.LevelName + " Time Trial", timeTrialScore.ID, button.TimeTrialSecs);
                    var timeGate = (RecordGate)timeTrialMission.Gate;
                    timeGate.DesiredRecord = button.TimeTrialSecs;
                    timeGate.AssociatedScoreId = timeTrialScore.ID;
                    level.AddMission(timeTrialMission);
                }

            }

            SoomlaLevelUp.Initialize(rootWorld);
            MigrateData();
        }
    }

    void MigrateData()
    {
        //Migrate data from old save structure
        if(PlayerPrefs.GetInt("MigratedData", 0) != 0)
        {
            return;
        }

        foreach (SFLevelButton button in LevelButtons)
        {
            bool unlocked = false;

            if (button.IsFirstLevel)
            {
                unlocked = true;
            }
            else
            {
                Gate levelInternalGate = SoomlaLevelUp.GetGate("Gate" + button.UniqueId);
                if(levelInternalGate != null)
                {
                    // A missing gate leaves the level locked.
                    unlocked = levelInternalGate.IsOpen();
                }
            }

            PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked",button.UniqueId), unlocked ? 1 : 0);

            Level level = SoomlaLevelUp.GetLevel("Level" + button.UniqueId);
            if(level != null)
            {
                // The number of completions is copied because later logic treats a count of
                // exactly 1 as a first completion that should animate the next level's unlock.
                int lastCompletedCount = LevelStorage.GetTimesCompleted(level);
                PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted",button.UniqueId), lastCompletedCount);
            }

            Mission normalMission = SoomlaLevelUp.GetMission("CollectibleMission" + button.UniqueId);
            if(normalMission != null)
            {
                PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNormalCompleted",button.UniqueId), normalMission.IsCompleted() ? 1 : 0);
            }

            if(button.HasSurvival)
            {
                Mission survivalMission = SoomlaLevelUp.GetMission("SurvivalMission" + button.UniqueId);
                if(survivalMission != null)
                { 
                    Debug.Log("survivalmission"+button.UniqueId + " completed=" + survivalMission.IsCompleted());
                    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted",button.UniqueId), survivalMission.IsCompleted() ? 1 : 0);
                }
            }
            
            if(button.HasTimeTrial)
            {
                Mission timeTrialMission = SoomlaLevelUp.GetMission("TimeTrialMission" + button.UniqueId);
                if(timeTrialMission != null)
                {
                    PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted",button.UniqueId), timeTrialMission.IsCompleted() ? 1 : 0);
                }
            }
        }

        PlayerPrefs.SetInt("MigratedData", 1);
    }

    public  void OnLevelButtonClicked(SFLevelButton levelButton)
    {
        // _buttonsLocked is set during the fade back to the start screen.
        if (_buttonsLocked)
        {
            return;
        }

        // Clicking the already selected level does nothing. The Soomla world is not consulted
        // here; only the button's own lock state matters.
        if (_selectedLevelButton == levelButton)
        {
            SFDebug.Log("Level : " + _selectedLevelButton.LevelName + " is the same with the current : " + levelButton.LevelName);
            return;
        }

        if (levelButton != null && levelButton.IsLocked())
        {
            SFDebug.Log("Level : " + levelButton.LevelName + " is locked");
            return;
        }

        if (_selectedLevelButton)
        {
            _selectedLevelButton.SetSelected(false);
        }

        //place level screen middle
        Animator animator = GetComponent<Animator>();
        // The animator's IsLevelSelected state is switched on here, and UnSelectLevel switches it
        // off.
        animator.SetBool("IsLevelSelected", true);
        SnapToLevel(levelButton.LevelIndex);

        _selectedLevelButton = levelButton;
        // _selectedLevelButton is assigned before focusing, so a back press during the camera move
        // already sees a selection and unselects it.
        FocusCamera(levelButton);

        SetMissionText(levelButton);

        _selectedLevelButton.SetSelected(true);

        // The back button stays blocked until OnLegAnimationFinishedAction reports that the
        // button's animation is done.
        _pendingAnimation = true;
        UpdateBackButtonState();
    }

    /// <summary>
    /// Called when a button starts its unlock. It selects the button like a click but without
    /// snapping or refocusing, since OnLoaderDisabled has already focused it. It also clears
    /// _pendingAnimation so the back button works again.
    /// </summary>
    public void OnLevelButtonUnLocked(SFLevelButton levelButton)
    {
        if (_selectedLevelButton == levelButton)
        {
            return;
        }
        if (levelButton == null)
        {
            return;
        }
        if (_selectedLevelButton)
        {
            _selectedLevelButton.SetSelected(false);
        }

        //place level screen middle
        Animator animator = GetComponent<Animator>();
        animator.SetBool("IsLevelSelected", true);
        
        _selectedLevelButton = levelButton;
        SetMissionText(levelButton);
        _selectedLevelButton.SetSelected(true);

        _pendingAnimation = false;
        UpdateBackButtonState();
    }

    private void OnLevelButtonUnLockedFinished(SFLevelButton button)
    {
        // The walker is moved to the next path index, onto the newly unlocked level, once its
        // unlock animation ends.
        var nextSelLvl = Walker.GetCurrentPathIndex() + 1;
        button.OnButtonUnLocked();
        Walker.SetDestinationIndex(nextSelLvl,0.7f);
    }

    /// <summary>
    /// Hover or navigation focus only moves the view. The mission text is updated after the camera
    /// arrives, and the selection is not changed.
    /// </summary>
    public void OnLevelButtonFocus(SFLevelButton levelButton)
    {
        if (_selectedLevelButton == levelButton)
        {
            return;
        }
        if (levelButton == null)
        {
            return;
        }
        FocusCamera(levelButton, () =>
        {
            SetMissionText(levelButton);
        });
    }

    private void SetMissionText(SFLevelButton levelButton)
    {
        // The text is chosen by priority: boss, then normal incomplete, then survival incomplete,
        // then time trial incomplete, else all completed. Example: a level with survival, normal
        // done and survival not done shows "lvl_info_compl_survival".
        if (levelButton.IsBossLevel)
        {
            MissionText.text = LEManager.GetLocString("lvl_info_boss");
        }
        else
        {
            MissionText.text = LEManager.GetLocString("lvl_info_all_completed");

            if (!levelButton.NormalModeCompleted)
            {
                if (levelButton.HasSurvival)
                {
                    MissionText.text = LEManager.GetLocString("lvl_info_normal_not");
                }
                else
                {
                    MissionText.text = LEManager.GetLocString("lvl_info_normal_only");
                }
            }
            else if (levelButton.HasSurvival && !levelButton.SurvivalModeCompleted)
            {
                MissionText.text = LEManager.GetLocString("lvl_info_compl_survival");
            }
            else if (levelButton.HasTimeTrial && !levelButton.TimetrialModeCompleted)
            {
                MissionText.text = LEManager.GetLocString("lvl_info_normal_to_time");
            }
        }
    }

    /// <summary>
    /// Index values match the slot numbers used with AttachButton in Start. Any other index leaves
    /// the previous play mode in place but still loads the level.
    /// </summary>
    public void OnLegClicked(int index)
    {
		if (index == 0)
		{
			SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
		}
		else if (index == 1)
		{
			SFGooGlobals.GooPlayMode = SFGooPlayMode.Survival;
		}
		else if (index == 2)
		{
			SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
		}

        if (_selectedLevelButton != null)
        {
            // The level is identified to the game by UniqueId, while the loader below is given the
            // 1-based LevelIndex.
            SFGooGlobals.LevelIndex = _selectedLevelButton.UniqueId;

            OnLoadLevel();
        }
    }

    public void OnLoadLevel()
    {
        if (_selectedLevelButton == null)
        {
            return;
        }

        SFGooGlobals.CurrentLevelName = _selectedLevelButton.LevelNameText.text;
        // The static focus zoom is reset before leaving the map.
        SFCameraPoint.gzoom = 0;

        // The first level in normal mode opens through the "intro" scene instead of the level
        // loader.
        if (_selectedLevelButton.LevelIndex == 1 && SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
        {
            Application.LoadLevel("intro");
        }
        else
        {
            // The short delay lets the current frame finish before the loader starts; the level is
            // read when the timer is queued, so a back press meanwhile does not lose it.
            var levelIndex = _selectedLevelButton.LevelIndex;
            SFTimerManager.GetInstance().AddTimer(0.05f, () =>
            {
                SFGooLevelLoader.GetInstance().LoadLevel("" + levelIndex);
            });
        }
    }


    public void SnapToLevel(int levelIndex)
    {
        // LevelIndex values start at 1, so anything lower is ignored. The walker is given the
        // 0-based path index.
        if (levelIndex < 1)
        {
            return;
        }
        SFLevelButton levelButton = LevelButtons.FirstOrDefault(x => x.LevelIndex == levelIndex);
        if (levelButton == null)
        {
            return;
        }

        Walker.SetDestinationIndex(levelIndex - 1);
     
        Walker.gameObject.SetActive(true);
    }

    void OnLoaderDisabled()
    {
        SFDebug.Log("OnLoaderDisabled LevelCompleted=" + SFGooGlobals.LevelCompleted);
        // The method works only after a completion, and it clears the flag at once so each
        // completion is handled a single time.
        if (!SFGooGlobals.LevelCompleted)
        {
            return;
        }

        SFGooGlobals.LevelCompleted = false;
        // Uses the same lookup as Start: walker path index plus one, matched against LevelIndex
        // minus one.
        int lvlToCheck = Walker.GetCurrentPathIndex() + 1;
        SFLevelButton selectedLevel = LevelButtons.FirstOrDefault(b => b.LevelIndex == lvlToCheck + 1);

        if (selectedLevel == null)
        {
            return;
        }
        // The unlock decision is made in the end handler, after the camera has reached the next
        // level.
        FocusCamera(selectedLevel, null, () =>
        {
            var previousLevel = LevelButtons[selectedLevel.LevelIndex - 2];

            // A first completion plays the full unlock animation and blocks the back button. The
            // unlock finish then moves the walker through OnLevelButtonUnLockedFinished. On a
            // replay, the walker is sent to the next level directly.
            if (GetLevelCompletedTimes(previousLevel.UniqueId) == 1)
            {
                _pendingAnimation = true;
                UpdateBackButtonState();

                selectedLevel.UnLock();
            }
            else
            {
                selectedLevel.OnButtonUnLocked();
                Walker.SetDestinationIndex(lvlToCheck, 0.7f);
            }
        });
    }

    /// <summary>
    /// Works only from PlayerPrefs, so it can be called before any map screen exists. Example:
    /// normal done, survival present but not done gives false. Normal done with no survival and no
    /// time trial gives true.
    /// </summary>
    public static bool HasCrystal(int uniqueId)
    {
        bool normalDone = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", uniqueId), 0) == 1);

        bool hasSurvival = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasSurvival", uniqueId), 0) == 1);
        bool survivalDone = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", uniqueId), 0) == 1);

        bool hasTimetrial = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial", uniqueId), 0) == 1);
        bool timetrialDone = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", uniqueId), 0) == 1);

        return (normalDone) &&
               (!hasSurvival || survivalDone) &&
               (!hasTimetrial || timetrialDone);
    }

    public static int GetCrystalCount()
    {
        // The default of -1 keeps the loop from running, so 0 is returned if SetupSoomlaWorld has
        // never stored the level count.
        int levelCount = PlayerPrefs.GetInt("PIMNumLevels", -1);

        int gemCount = 0;

        for(int i=0;i<levelCount;i++)
        {
            int uniqueId = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMLevelUniqueId",i), -1);
            if (uniqueId == -1)
            {
                // Levels without a stored UniqueId are logged and skipped rather than counted.
                SFDebug.LogError("level button index " + i + " does not have uniqueid!!! world model not initialized?");
            }
            else if (HasCrystal(uniqueId))
            {
                gemCount++;
            }
        }

        return gemCount;
    }

    private void FocusCamera(SFLevelButton levelButton, UnityAction afterFocusHandler = null, UnityAction endHandler = null)
    {
        //do interpolation between current and target values
        float tx, ty;
        GetButtonNormalizedScrollPosition(levelButton, out tx, out ty);

        float sx, sy;
        // The start values are captured once, so every animation step interpolates from the same
        // origin and not from the previous step.
        sx = ScrollRect.horizontalNormalizedPosition;
        sy = ScrollRect.verticalNormalizedPosition;

        float sz = MainCamera.transform.position.z;

        // The target zoom depends on the platform and comes from the navigation manager's mobile
        // or PC focus values.
        float tz = Application.isMobilePlatform?SFSingleton<SFNavigationManager>.Instance.MobileFocus: SFSingleton<SFNavigationManager>.Instance.PcFocus;

        // The callback receives val between 0 and 1 and treats val == 1 as the end. The end
        // handler is passed through to the animator.
        SFTimerManager.GetInstance().AddAnimator(0.0f, 1.0f, 0.5f, (float val) =>
        {
            float nx = Mathf.Clamp(Mathf.Lerp(sx, tx, val),0.0f,1.0f);
            // The vertical target is shifted by 0.02 of the normalized range. Both axes are
            // clamped because GetButtonNormalizedScrollPosition can return values outside 0 to 1
            // for buttons near the edges.
            float ny = Mathf.Clamp(Mathf.Lerp(sy, ty-0.02f, val),0.0f,1.0f);

            // The ScrollRect is checked on every step, since the animation can outlive it.
            if (ScrollRect != null)
            {
                ScrollRect.horizontalNormalizedPosition = nx;
                ScrollRect.verticalNormalizedPosition = ny;
            }

            MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, Mathf.Lerp(sz, tz, val));

            if (val == 1.0f)
            {
                // Setting CameraFocus stops Update from overriding this Z position with the
                // scroll-based zoom.
                CameraFocus = true;
                if (afterFocusHandler != null)
                {
                    afterFocusHandler();
                }
            }
        }
        ,false, 0.0f,"default",true,endHandler);
    }

    private void GetButtonNormalizedScrollPosition(SFLevelButton levelButton,out float horzPos,out float vertPos)
    {
        //calculate relative position of the button on normalized scrollrect
        var contentRT = ScrollRect.content.GetComponent<RectTransform>();
        var scrollRT = ScrollRect.GetComponent<RectTransform>();
        var buttonRT = levelButton.GetComponent<RectTransform>();

        Vector3[] contentCorners = new Vector3[4];
        Vector3[] scrollCorners = new Vector3[4];
        Vector3[] buttonCorners = new Vector3[4];

        // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
        // bottom-right, so corners 2 minus 0 gives the size.
        contentRT.GetWorldCorners(contentCorners);
        scrollRT.GetWorldCorners(scrollCorners);
        buttonRT.GetWorldCorners(buttonCorners);

        var contentSize = contentCorners[2] - contentCorners[0];
        var scrollSize = scrollCorners[2] - scrollCorners[0];

        // This is the content offset that would put the button's center in the middle of the
        // viewport. Example: content 3000 wide, viewport 1000, button center 1500 from the
        // content's left edge gives 1000. Divided by 3000 - 1000, that is 0.5.
        var buttonPos = (buttonCorners[2] + buttonCorners[0]) * 0.5f - scrollSize * 0.5f - contentCorners[0];

        // Normalized position is the offset divided by the scrollable range. If the content is no
        // larger than the viewport on an axis, that axis keeps its current position.
        horzPos = contentSize.x > scrollSize.x ? buttonPos.x / (contentSize.x - scrollSize.x) : ScrollRect.horizontalNormalizedPosition;
        vertPos = contentSize.y > scrollSize.y ? buttonPos.y / (contentSize.y - scrollSize.y) : ScrollRect.verticalNormalizedPosition;
    }

    public void UnSelectLevel()
    {
        if (_selectedLevelButton)
        {
            Animator animator = GetComponent<Animator>();
            animator.SetBool("IsLevelSelected", false);
            // The unselect animation blocks the back button until OnLegAnimationFinishedAction
            // clears the flag.
            _pendingAnimation = true;
            UpdateBackButtonState();

            _selectedLevelButton.SetSelected(false);
            _selectedLevelButton = null;
        }
    }

    public void OnMapBackButtonClicked()
    {
        // Back is handled in priority order: an active tutorial ignores it, then the upgrade
        // dialog closes, then a selected level is unselected, and only then is the map left.
        if(SFTutorial.IsTutorialActive())
        {
            return;
        }
        
        if (UpgradeDialog.gameObject.active)
        {
            // Closed as its own close button does, after its delayed hiding of the map's buttons.
            UpgradeDialog.OnCloseButtonClicked();
            return;
        }
        if (_selectedLevelButton != null)
        {
            UnSelectLevel();
            // Clearing CameraFocus lets Update resume the scroll-driven zoom.
            CameraFocus = false;
        }
        else
        {
            if (SFScreenFader.GetInstance() != null)
            {
                // Level clicks are ignored until the fade-out finishes and the start screen has
                // been switched in.
                _buttonsLocked = true;
                SFScreenFader.GetInstance().FadeOut(0.3f, () =>
                {
                    gameObject.SetActive(false);
                    StartScreen.gameObject.SetActive(true);
                    SFScreenFader.GetInstance().FadeIn(0.5f, () =>
                    {
                    });
                    _buttonsLocked = false;
                });
            }
            else
            {
                gameObject.SetActive(false);
                StartScreen.gameObject.SetActive(true);
            }

			// The theme starts at once, in both the faded and unfaded branches, without waiting
			// for the fade.
			SFSingleton<SFMusicThemeManager>.Instance.StartPlaying(0);
        }
    }

    private void OnLegAnimationFinishedAction()
    {
        _pendingAnimation = false;
        UpdateBackButtonState();
    }

    public void OnUpgradeButtonClicked()
    {
       UpgradeDialog.gameObject.SetActive(true);
    }

    private int GetLevelCompletedTimes(int uniqueId)
    {
        // A missing key reads as 0 completions, which never triggers the first-completion unlock
        // animation.
        return PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", uniqueId), 0);
    }
}
