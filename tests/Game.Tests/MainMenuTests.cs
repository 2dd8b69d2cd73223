/*
 * Drives the start screen, world map, options dialogs, tutorials, level loader and screen fader
 * through clicks, key presses and simulated time, and checks what each one shows, stores and
 * plays. The private helpers build on Session. StartMain seeds PlayerPrefs as part of the start.
 * ShowMap sets the second-play flag so that Play goes to the map rather than the intro.
 * OpenOptions and Shown look up the options menu and a tutorial's canvas. Stored prefs such as
 * PISLevelUnlocked and PISNormalCompleted decide which levels the map opens and what it counts.
 */
using System.Linq;
using LocalizationEditor;
using Soomla;
using Soomla.Levelup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Session;

public class MainMenuTests
{
    /// <summary>A new start of the program, with the given int prefs stored, up to the start screen.</summary>
    private static SFStartScreen StartMain(params string[] prefs)
    {
        // The prefs are written inside the callback handed to Session.StartMain, so they are part
        // of the start itself rather than written after it.
        var start = Session.StartMain(() =>
        {
            foreach (var pref in prefs)
            {
                // Each pref is given as name=value: "PISLevelUnlocked2=1" stores 1 under
                // PISLevelUnlocked2. A string without '=' throws IndexOutOfRangeException, and a
                // non-integer value throws FormatException.
                PlayerPrefs.SetInt(pref.Split('=')[0], int.Parse(pref.Split('=')[1]));
            }
        });
        // One more frame passes before the start screen is returned to the caller.
        Engine.Step();
        return start;
    }

    /// <summary>Play after the first play: the start screen fades out to the map.</summary>
    private static SFMapScreen ShowMap(SFStartScreen start)
    {
        // Without this flag, Play loads the intro scene instead, as the intro test shows. The 0.5
        // s wait covers the fade from the start screen to the map.
        KeyValueStorage.SetValue("secondPlay", bool.TrueString);
        Click(start.PlayButton);
        Run(0.5f);
        return start.MapScreen;
    }

    private static SFOptionsMenu OpenOptions(SFStartScreen start)
    {
        Click(start.OptionsButton);
        return start.OptionsMenu.GetComponent<SFOptionsMenu>();
    }

    private static bool Shown(string tutorial)
    {
        // If GameObject.Find finds no active object with this name, the chained GetComponent call
        // throws instead of returning false.
        return GameObject.Find(tutorial).GetComponent<SFTutorial>().UiCanvas.gameObject.activeSelf;
    }

    [Fact]
    public void StartScreenSetsUpTheGameAndAnswersClicks()
    {
        var start = StartMain();

        // The start screen alone loads the current skin, registers one LevelUp level for each
        // scene up to Level{LevelCount}, stores that count in PIMNumLevels and unlocks level 1.
        Assert.NotNull(SFSingleton<SFSkinManager>.Instance.GetCurrentSkin());
        Assert.NotNull(SoomlaLevelUp.GetLevel("Level" + Scenes.LevelCount));
        Assert.Equal(Scenes.LevelCount, PlayerPrefs.GetInt("PIMNumLevels"));
        Assert.Equal(1, PlayerPrefs.GetInt("PISLevelUnlocked1"));
        // Start-up also sends a registeruser request to the game server, and the leaderboards
        // button stays hidden.
        Assert.Contains(GameServer.Requests, r => r.Key == "registeruser");
        Assert.False(start.LeaderboardsButton.gameObject.activeSelf);
        Click(start.OptionsButton);
        Assert.True(start.OptionsMenu.activeSelf);
    }

    [Fact]
    public void PlayShowsTheIntroFirstThenTheMapWithItsTheme()
    {
        var start = StartMain();
        // On the first Play, secondPlay is stored and the intro scene loads one frame later.
        Click(start.PlayButton);
        Engine.Step();
        Assert.Equal(bool.TrueString, KeyValueStorage.GetValue("secondPlay"));
        Assert.Equal("intro", Application.loadedLevelName);

        // Loading main again builds a new start screen, so it is looked up again. This time Play
        // finds secondPlay set and fades to the map, which plays theme 1 of the first level music.
        Application.LoadLevel("main");
        Run(0.1f);
        start = Object.FindObjectOfType<SFStartScreen>();
        Click(start.PlayButton);
        Run(0.5f);
        Assert.False(start.gameObject.activeSelf);
        Assert.True(start.MapScreen.gameObject.activeSelf);
        Assert.Same(AudioScene.LevelMusics[0].MusicThemes[1].Clip, Music().clip);
    }

    [Fact]
    public void LevelLoadsThroughTheLoaderAndItsClipEvents()
    {
        var map = ShowMap(StartMain("MigratedData=1", "PISLevelUnlocked2=1", "PISNormalCompleted2=1"));
        var level = map.LevelButtons[1];
        // Clicking a level shows its legs. Leg 1 of level 2 picks survival mode, and the loader
        // starts loading with IsVisible set on its animator.
        Click(level);
        Click(level.LegsParent.GetChild(1));
        Run(0.1f);
        Assert.Equal(SFGooPlayMode.Survival, SFGooGlobals.GooPlayMode);
        Assert.Equal(2, SFGooGlobals.LevelIndex);
        var loader = SFGooLevelLoader.GetInstance();
        var animator = loader.GetComponent<Animator>();
        Assert.True(loader.Loading && animator.GetBool("IsVisible"));

        var completed = 0;
        loader.AddLoadCompletedAction(() => completed++);
        // OnStartLoading is the message the loader's show animation sends. Two frames later, scene
        // 2 is loaded and IsVisible is cleared.
        loader.SendMessage("OnStartLoading");
        Engine.Step();
        Engine.Step();
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal("2", Application.loadedLevelName);
        Assert.False(animator.GetBool("IsVisible"));

        var ended = 0;
        SFEventDelegator.AddListener(SFEventTypes.LoaderDisabled, () => ended++);
        // OnLoadCompletedAnimationFinished runs each completed action once and ends loading.
        // Within 0.8 s the loader object is off, and LoaderDisabled has fired exactly once.
        loader.SendMessage("OnLoadCompletedAnimationFinished");
        Assert.Equal(1, completed);
        Assert.False(loader.Loading);
        Run(0.8f);
        Assert.False(loader.gameObject.activeSelf);
        Assert.Equal(1, ended);

        loader.LoadLevel("main", () => loader.LoadLevel("credits", () => completed++)); // a callback that loads on
        // PlayLoader takes the loader through one load. The first load's completed action starts
        // the credits load, so 0.8 s later the loader is still active and loading. A second pass
        // reaches credits and bumps the counter to 2.
        PlayLoader();
        Run(0.8f);
        Assert.True(loader.gameObject.activeSelf && loader.Loading);
        PlayLoader();
        Assert.Equal("credits", Application.loadedLevelName);
        Assert.Equal(2, completed);
    }

    [Fact]
    public void WorldMapShowsProgressSelectsUnlockedLevelsAndGoesBack()
    {
        // Levels 1 and 2 are open: level 1 by default, and level 2 through its unlock pref. Level
        // 3 stays locked. Level 1 is completed in three modes, so three of its gears are lit.
        var start = StartMain("MigratedData=1", "PISLevelUnlocked2=1", "PISNormalCompleted1=1", "PISSurvivalCompleted1=1",
            "PISTimeTrialCompleted1=1", "PISNormalCompleted2=1");
        var map = ShowMap(start);
        var levels = map.LevelButtons;
        var selected = map.GetComponent<Animator>();
        Assert.Equal(new[] { false, false, true }, levels.Take(3).Select(l => l.IsLocked()));
        Assert.Equal(" x 1", map.CrystalCountText.text);
        Assert.Equal(3, levels[0].GearsParent.Cast<Transform>().Count(gear => gear.gameObject.activeSelf));

        // A click on locked level 3 selects nothing. Clicking level 2 selects it after 0.6 s,
        // shows the survival mission text and turns on its survival leg.
        Click(levels[2]);
        Assert.False(selected.GetBool("IsLevelSelected"));
        Click(levels[1]);
        Run(0.6f);
        Assert.True(selected.GetBool("IsLevelSelected"));
        Assert.Equal(LEManager.GetLocString("lvl_info_compl_survival"), map.MissionText.text);
        Assert.True(levels[1].LegsParent.GetChild(1).gameObject.activeSelf);

        // Each Back press acts only after an OnLegAnimationFinished message. The first press
        // leaves the level selected, the second deselects it, and the third fades back to the
        // start screen with theme 0.
        Click(map.BackButton);
        Assert.True(selected.GetBool("IsLevelSelected"));
        levels[1].SendMessage("OnLegAnimationFinished");
        Click(map.BackButton);
        Assert.False(selected.GetBool("IsLevelSelected"));
        levels[1].SendMessage("OnLegAnimationFinished");
        Click(map.BackButton);
        Run(0.5f);
        Assert.True(start.gameObject.activeSelf);
        Assert.False(map.gameObject.activeSelf);
        Assert.Same(AudioScene.LevelMusics[0].MusicThemes[0].Clip, Music().clip);
    }

    [Fact]
    public void KeysMoveTheFocusConfirmGoBackAndChangeValues()
    {
        var start = StartMain();
        // Up, then three Downs, moves the start screen's focus to the options button, and Space
        // opens the options menu.
        Press(KeyCode.UpArrow);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        var options = start.OptionsMenu.GetComponent<SFOptionsMenu>();
        Assert.True(options.gameObject.activeSelf);

        // Space opens the audio dialog. Left then lowers the music slider by one step, from 0 to
        // −0.1, and Escape returns to the options menu.
        Press(KeyCode.Space);
        Run(0.2f);
        var music = options.AudioDialog.GetComponent<SFAudioMenu>().MusicSlider;
        Press(KeyCode.LeftArrow);
        Assert.Equal(-0.1f, music.value, 3);
        Press(KeyCode.Escape);
        Run(0.2f);
        Assert.True(options.gameObject.activeSelf);

        // Four Downs move the focus to the item that opens the graphics dialog.
        for (var i = 0; i < 4; i++)
        {
            Press(KeyCode.DownArrow);
        }
        Press(KeyCode.Space);
        Run(0.2f);
        Assert.True(options.GraphicsDialog.activeSelf);
        var resolution = options.GraphicsDialog.transform.Find("Resolution");
        resolution.GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current)); // a click before the list is shown
        Assert.Null(resolution.Find("Dropdown List"));
        // The first Space builds the resolution dropdown's list. Down and Space then act on the
        // next control, which leaves the dialog's first toggle on.
        Press(KeyCode.Space);
        Assert.True(options.GraphicsDialog.transform.Find("Resolution/Dropdown List").gameObject.activeSelf);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Space);
        Assert.True(options.GraphicsDialog.GetComponentInChildren<Toggle>().isOn);

        // Escape from the graphics dialog returns to the options menu and closes the dialog.
        Press(KeyCode.UpArrow);
        Press(KeyCode.UpArrow);
        Press(KeyCode.UpArrow);
        Press(KeyCode.Escape);
        Assert.True(options.gameObject.activeSelf);
        Assert.False(options.GraphicsDialog.activeSelf);

        // With every button in the menu hidden, a Down press finds no target and must leave the
        // menu as it is.
        foreach (var button in options.GetComponentsInChildren<SFTheButton>())
        {
            button.gameObject.SetActive(false);
        }
        Press(KeyCode.DownArrow); // no item to move to
        Assert.True(options.gameObject.activeSelf);
    }

    [Fact]
    public void PluggingAGamepadInAsksForItsControlsAndUnpluggingGoesBackToKeys()
    {
        var start = StartMain();
        var window = start.ControlsMenuWindow;
        // Plugging in an unrecognised pad switches the input device to a generic controller within
        // 0.6 s. It also opens the controls window in assignment mode, and the window text reports
        // the configuration as pending.
        Input.JoystickNames = new[] { "Wireless Gamepad" };
        Run(0.6f);
        Assert.Equal(SFControllerType.GenericController, SFInputManager.Instance.GetInputDevice().ControllerType);
        Assert.True(window.IsWindowVisible());
        Assert.True(window.ControlAssignementActive());
        Assert.Contains("PENDING CONFIGURATION  : True", window.ControllersText.text);

        // Unplugging the pad returns the device to the keyboard and ends the assignment.
        Input.JoystickNames = new string[0];
        Run(0.6f);
        Assert.Equal(SFControllerType.Keyboard, SFInputManager.Instance.GetInputDevice().ControllerType);
        Assert.False(window.ControlAssignementActive());
    }

    [Fact]
    public void OptionsButtonsOpenTheirPanelsAndBackReturns()
    {
        var start = StartMain();
        var options = OpenOptions(start);
        // Controls opens a separate window with its own close button. The options menu therefore
        // has to be opened again afterwards.
        Click(options.ControlsButton);
        Run(0.2f);
        Assert.True(start.ControlsMenuWindow.IsWindowVisible());
        Click(start.ControlsMenuWindow.CloseButton);
        Assert.False(start.ControlsMenuWindow.IsWindowVisible());

        OpenOptions(start);
        // Each of these four buttons swaps the options menu for its panel, and the panel's
        // BackButton swaps it back, with 0.2 s allowed for each transition.
        var buttons = new[] { options.AudioButton, options.LanguageButton, options.TipsButton, options.GraphicsButton };
        var panels = new[] { options.AudioDialog, options.LanguageDialog, options.TipsDialog, options.GraphicsDialog };
        for (var i = 0; i < buttons.Length; i++)
        {
            Click(buttons[i]);
            Run(0.2f);
            Assert.True(panels[i].activeSelf && !options.gameObject.activeSelf);
            Click(panels[i].transform.Find("BackButton"));
            Run(0.2f);
            Assert.True(!panels[i].activeSelf && options.gameObject.activeSelf);
        }
        // The options menu's own Back button returns to the start screen.
        Click(options.BackButton);
        Run(0.2f);
        Assert.False(options.gameObject.activeSelf);
        Assert.True(start.gameObject.activeSelf);
    }

    [Fact]
    public void VolumeSlidersSetTheMixerAndANewStartReadsThemBack()
    {
        var options = OpenOptions(StartMain());
        Click(options.AudioButton);
        Run(0.2f);
        var audio = options.AudioDialog.GetComponent<SFAudioMenu>();
        // Slider values reach the mixer at once; the sound slider drives SFXSoundVolume.
        audio.MusicSlider.value = -20f;
        audio.SoundSlider.value = -30f;
        float volume;
        Assert.True(AudioScene.Mixer.GetFloat("SFXSoundVolume", out volume) && volume == -30f);
        Click(audio.BackButton);
        Run(0.2f);

        // Session.Fresh starts over with only the old persistentDataPath kept. Scenes.Register and
        // Start then boot again, so MusicVolume and SoundVolume can only match the sliders if they
        // were read back from saved data.
        var data = Application.persistentDataPath;
        Session.Fresh();
        Application.persistentDataPath = data;
        Scenes.Register();
        Start();
        Assert.True(AudioScene.Mixer.GetFloat("MusicVolume", out volume) && volume == -20f);
        Assert.True(AudioScene.Mixer.GetFloat("SoundVolume", out volume) && volume == -30f);
    }

    [Fact]
    public void LanguageItemSwitchesTextsAndImages()
    {
        var start = StartMain();
        var options = OpenOptions(start);
        Click(options.LanguageButton);
        Run(0.2f);
        // Each localised image under the options button is named after its language set. Choosing
        // item 1 switches to fr-FR, which shows the French image and hides the English one.
        var image = start.OptionsButton.transform.Find("Options-fr-FR").gameObject;
        Assert.False(image.activeSelf);

        options.LanguageDialog.GetComponent<SFLanguageMenu>().LanguageItems[1].OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.Equal("fr-FR", LEManager.CurrentLocSet);
        Assert.True(image.activeSelf);
        Assert.False(start.OptionsButton.transform.Find("Options-en-US").gameObject.activeSelf);
        // Texts built after the switch come from the French table, such as the tip counter and the
        // controls list.
        Click(options.LanguageDialog.transform.Find("BackButton"));
        Run(0.2f);
        Click(options.TipsButton);
        Run(0.2f);
        Assert.Equal("Astuce 1", options.TipsDialog.GetComponent<SFTipsWindow>().TipNumber.text);
        Click(OpenOptions(start).ControlsButton);
        Run(0.2f);
        var controls = start.ControlsMenuWindow.ControlsText;
        Assert.Contains("Aller à gauche", controls.text);
        // Item 0 switches back to en-US while the controls window is still shown.
        options.LanguageDialog.GetComponent<SFLanguageMenu>().LanguageItems[0].OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.Contains("Move left", controls.text); // changed while open
    }

    [Fact]
    public void ControlsWindowAssignsKeysSavesThemAndRestoresDefaults()
    {
        var start = StartMain();
        var options = OpenOptions(start);
        Click(options.ControlsButton);
        Run(0.2f);
        var window = start.ControlsMenuWindow;
        // Assign steps through each action in turn. Every key press is followed by 0.35 s so the
        // window can move on, and after the tenth key the window closes.
        Click(window.AssignButton);
        var keys = new[] { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.K, KeyCode.L, KeyCode.Return, KeyCode.Backspace, KeyCode.I, KeyCode.O };
        foreach (var key in keys)
        {
            Press(key);
            Run(0.35f);
        }
        Assert.False(window.IsWindowVisible());
        // The binding is stored under Keyboard:MoveLeft and takes effect at once: holding A gives
        // MoveLeft a value of 1.
        Assert.Equal("A::False:False:False", KeyValueStorage.GetValue("Keyboard:MoveLeft"));
        Input.SetKey(KeyCode.A, true);
        Engine.Step();
        Assert.Equal(1f, SFInputManager.Instance.ExecuteAction(SFControlGameAction.MoveLeft, false));
        Input.SetKey(KeyCode.A, false);

        OpenOptions(start);
        Click(options.ControlsButton);
        Run(0.2f);
        // Default puts LeftArrow back in both storage and the input manager. Plugging a pad in and
        // then out afterwards does not restore A.
        Click(window.DefaultButton);
        Assert.Equal("LeftArrow::False:False:False", KeyValueStorage.GetValue("Keyboard:MoveLeft"));
        Assert.Equal("LeftArrow", SFInputManager.Instance.GetKeyCode(SFControlGameAction.MoveLeft));
        Input.JoystickNames = new[] { "Generic Gamepad" };
        Run(0.6f);
        Input.JoystickNames = new string[0];
        Run(0.6f);
        Assert.Equal("LeftArrow", SFInputManager.Instance.GetKeyCode(SFControlGameAction.MoveLeft));
    }

    [Fact]
    public void TutorialShowsAfterItsDelayHidesOnALateTapAndTipsCycle()
    {
        var options = OpenOptions(StartMain());
        // Tutorials show only while ActivateTutorial is on. With a 0.5 s delay, this one is still
        // hidden at 0.4 s and shown by 1.1 s, when its pref is set to 1.
        SFGooGlobals.ActivateTutorial = true;
        var finished = new bool[1];
        SFTutorial.ShowTutorial("TutorialRemoveCrystal", done => finished[0] = done, 0.5f);
        Run(0.4f);
        Assert.False(Shown("TutorialRemoveCrystal"));
        Run(0.7f);
        Assert.True(Shown("TutorialRemoveCrystal"));
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialRemoveCrystal"));
        // A tap right after the tutorial appears is ignored. After 2 s more, a tap hides it within
        // 0.6 s and the callback receives true.
        Press(KeyCode.Mouse0);
        Assert.True(Shown("TutorialRemoveCrystal"));
        Run(2f);
        Press(KeyCode.Mouse0);
        Run(0.6f);
        Assert.False(Shown("TutorialRemoveCrystal"));
        Assert.True(finished[0]);
        // Shown without a delay or callback, TutorialSkinInfo is still hidden one second later.
        SFTutorial.ShowTutorial("TutorialSkinInfo");
        Run(1f);
        Assert.False(Shown("TutorialSkinInfo"));

        Click(options.TipsButton);
        Run(0.2f);
        var tips = options.TipsDialog.GetComponent<SFTipsWindow>();
        // The tips start at Tip 1 with the text of tip_5, and Next shows tip_3. Two Previous
        // presses go from the second tip back past the first to the last one, numbered
        // NumberOfTips.
        Assert.Equal("Tip 1", tips.TipNumber.text);
        Assert.Equal(LEManager.GetLocString("tip_5"), tips.TipText.text);
        Click(tips.transform.Find("NextButton"));
        Assert.Equal(LEManager.GetLocString("tip_3"), tips.TipText.text);
        Click(tips.transform.Find("PreviousButton"));
        Click(tips.transform.Find("PreviousButton"));
        Assert.Equal("Tip " + tips.NumberOfTips, tips.TipNumber.text);
    }

    [Fact]
    public void ScreenFaderCallsBackAfterItsFadesAndOutlivesASceneLoad()
    {
        ShowMap(StartMain());
        // Three seconds after the map fade, the fader object is off.
        Run(3f);
        var fader = SFScreenFader.GetInstance();
        Assert.False(fader.gameObject.activeSelf);
        var calls = 0;
        // A 0.5 s fade-out started just before a scene load calls back once, between 0.4 and 0.6
        // s. The same fader instance outlives the load and is left fully opaque.
        fader.FadeOut(0.5f, () => calls++);
        Application.LoadLevel("credits");
        Run(0.4f);
        Assert.Equal(0, calls);
        Run(0.2f);
        Assert.Equal(1, calls);
        Assert.Same(fader, SFScreenFader.GetInstance());
        Assert.Equal(1f, fader.GetComponent<CanvasGroup>().alpha);
        // The fade-in calls back as well and then turns the fader object off.
        fader.FadeIn(0.5f, () => calls++);
        Run(0.6f);
        Assert.Equal(2, calls);
        Assert.False(fader.gameObject.activeSelf);
    }

    [Fact]
    public void UpgradesAndSkinsDialogsOpenAndCloseFromTheMapWithTheirTutorials()
    {
        var map = ShowMap(StartMain("MigratedData=1"));
        map.BackButton.gameObject.SetActive(false); // hidden before the dialog opens
        SFGooGlobals.ActivateTutorial = true;
        // Opening the upgrade dialog hides Back and disables the level buttons. With tutorials on,
        // it also shows TutorialWelcomeUpgrades.
        Click(map.MapUpgradeButton);
        var dialog = map.UpgradeDialog;
        Run(1.1f);
        Assert.True(dialog.gameObject.activeSelf);
        Assert.False(map.BackButton.gameObject.activeSelf || map.LevelButtons[0].enabled);
        Assert.True(Shown("TutorialWelcomeUpgrades"));
        // Close leaves the dialog open while a tutorial is shown.
        Click(dialog.CloseButton);
        Run(0.2f);
        Assert.True(dialog.gameObject.activeSelf);
        // Taps after 1.5 s dismiss the tutorials in turn: first the welcome one, then
        // TutorialRotateWheel.
        Run(1.5f);
        Press(KeyCode.Mouse0);
        Run(1.5f);
        Assert.False(Shown("TutorialWelcomeUpgrades"));
        Assert.True(Shown("TutorialRotateWheel"));
        Run(1.5f);
        Press(KeyCode.Mouse0);
        Run(0.6f);

        // With SkinTutorial at 1, opening the skins dialog shows TutorialSkinInfo and raises the
        // pref to 2. The power-ups group is at zero alpha while the dialog is open and back at
        // full alpha once it closes.
        PlayerPrefs.SetInt("SkinTutorial", 1);
        var area = dialog.GetComponentInChildren<SFSelectedSkinArea>();
        area.OnPointerDown(new PointerEventData(EventSystem.current));
        var skins = area.SkinsDialog.GetComponent<SFSkinsDialog>();
        Assert.True(skins.gameObject.activeSelf);
        Assert.Equal(0f, skins.PowerUpsCanvaGroup.alpha);
        Run(1f);
        Assert.True(Shown("TutorialSkinInfo"));
        Assert.Equal(2, PlayerPrefs.GetInt("SkinTutorial"));
        Run(1.5f);
        Press(KeyCode.Mouse0);
        Run(0.6f);
        Click(skins.CloseButton);
        Run(0.2f);
        Assert.False(skins.gameObject.activeSelf);
        Assert.Equal(1f, skins.PowerUpsCanvaGroup.alpha);

        // Closing the dialog enables the map again, but Back stays hidden because it was hidden
        // before the dialog opened.
        Click(dialog.CloseButton);
        Run(0.2f);
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(map.MapUpgradeButton.gameObject.activeSelf && map.LevelButtons[0].enabled);
        Assert.False(map.BackButton.gameObject.activeSelf);

        // With FadeOut off and a new end action, the welcome tutorial shown on reopening ends on a
        // touch that begins and is then held, and the action fires exactly once.
        var welcome = GameObject.Find("TutorialWelcomeUpgrades").GetComponent<SFTutorial>();
        welcome.FadeOut = false;
        welcome.TutorialEndAction = new UnityEngine.Events.UnityEvent();
        var ended = 0;
        welcome.TutorialEndAction.AddListener(() => ended++);
        Click(map.MapUpgradeButton);
        Run(3f);
        Input.SetTouches(new Touch { phase = TouchPhase.Began });
        Engine.Step();
        Input.SetTouches(new Touch { phase = TouchPhase.Stationary }); // held
        Run(1f);
        Input.SetTouches();
        Assert.Equal(1, ended);
    }

    [Fact]
    public void EditorAndCreditsLoadTheirScenesAndExitQuits()
    {
        // Each part starts over: credits loads its scene directly, with the credits theme. The
        // editor goes through the level loader, one OnStartLoading message and two frames. Exit
        // calls Application.Quit.
        var start = StartMain();
        Click(start.CreditsButton);
        Engine.Step();
        Assert.Equal("credits", Application.loadedLevelName);
        Assert.Same(AudioScene.Themes.CreditsTheme.Clip, Music().clip);

        start = StartMain();
        Click(start.EditorButton);
        Run(0.1f);
        var loader = SFGooLevelLoader.GetInstance();
        Assert.True(loader.Loading);
        loader.SendMessage("OnStartLoading");
        Engine.Step();
        Engine.Step();
        Assert.Equal("editor", Application.loadedLevelName);

        start = StartMain();
        Click(start.ExitButton);
        Assert.True(Application.QuitCalled);
    }
}
