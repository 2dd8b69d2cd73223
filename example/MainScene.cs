/*
 * Builds the main menu scene in code. Build adds a start-up manager and calls the other scene
 * builders. BuildMenu creates the camera, level loader and fader, then one canvas holding the
 * start screen, map, options and controls window, then the tutorials. Each screen is made by its
 * own method, which fills the component's fields and ends with Nav to give that screen a
 * navigation list and a cancel action. Panels start inactive through Hidden and are reached
 * through the references stored here. RegisterGameControls is shared with the level scene and
 * builds the controls resource only when it cannot yet be loaded.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Blocks;

/// <summary>
/// The "main" scene: the start-up manager and the main menu.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// The start-up manager comes first, with logging off and two filters. Then audio, the menu,
    /// progress, services and the editor's message box are built in that order.
    /// </summary>
    public static void Build()
    {
        var startUp = new GameObject("StartUpManager").AddComponent<SFStartUpManager>();
        startUp.LogMessages = false;
        startUp.Filters = new[] { "Level", "Server" };
        AudioScene.BuildMain();
        BuildMenu();
        ProgressScene.Build();
        ServicesScene.Build();
        EditorScene.MessageBox();
    }

    /// <summary>Levels per chapter of the map; the last level of a chapter is its boss.</summary>
    public const int ChapterLength = 6;

    /// <summary>Keys of the keyboard and buttons/axes of a gamepad, in SFControlGameAction order.</summary>
    public const string KeyboardControls = "LeftArrow,RightArrow,UpArrow,DownArrow,Space,LeftShift,P,Escape,U,E";
    /// <summary>
    /// Ten entries, one per action, in the same order as KeyboardControls. Each movement axis
    /// appears twice, once per direction, and Controller marks the vertical entries as inverted.
    /// </summary>
    public const string GamepadControls = "Joystick Axis 1,Joystick Axis 1,Joystick Axis 2,Joystick Axis 2,JoystickButton0,JoystickButton2,JoystickButton7,JoystickButton1,JoystickButton3,JoystickButton4";

    /// <summary>The "GameControls" resource SFInputManager loads: keyboard and generic gamepad defaults.</summary>
    public static void RegisterGameControls()
    {
        // If "GameControls" already loads, it is not built again.
        if (Resources.Load("GameControls") != null) return;
        // Inactive and kept across scene loads, so the configuration manager neither runs nor is
        // lost when scenes change.
        var prefab = new GameObject("GameControls");
        prefab.SetActive(false);
        Object.DontDestroyOnLoad(prefab);
        prefab.AddComponent<SFControllersConfigurationManager>().Controllers = new[]
        {
            Controller(SFControllerType.Keyboard, "Keyboard", KeyboardControls),
            Controller(SFControllerType.GenericController, "Generic Gamepad", GamepadControls),
        };
        Resources.Register("GameControls", prefab);
    }

    /// <summary>
    /// Splits the comma list into one item per entry, using the entry's index cast to
    /// SFControlGameAction as its action, so the string's order must follow that enum. An entry
    /// counts as an axis when its text starts with "Joystick Axis", and it is inverted only when it
    /// is also MoveUp or MoveDown. Nothing in the keyboard list is an axis, so nothing there is
    /// inverted.
    /// </summary>
    private static SFControllerConfiguration Controller(SFControllerType type, string name, string controls)
    {
        var buttons = controls.Split(',');
        var items = new SFControlConfigurationItem[buttons.Length];
        for (var i = 0; i < items.Length; i++)
        {
            var axis = buttons[i].StartsWith("Joystick Axis");
            var vertical = (SFControlGameAction)i == SFControlGameAction.MoveUp || (SFControlGameAction)i == SFControlGameAction.MoveDown;
            items[i] = new SFControlConfigurationItem { ControlActionType = (SFControlGameAction)i, ControlButtonText = buttons[i], IsAxis = axis, IsInverted = axis && vertical };
        }
        // The name serves as both OS name and display name, and both configurations are marked for
        // Windows and Mac.
        return new SFControllerConfiguration { ControllerType = type, OSName = name, DisplayName = name, ControlItems = items, PlatformCompatibility = new[] { SFRunningPlatform.Windows, SFRunningPlatform.Mac } };
    }

    /// <summary>
    /// The menu: navigation manager, camera, level loader, screen fader, then under one canvas the
    /// start screen, the map (hidden) with its upgrades and skins dialogs, the options with their
    /// panels (hidden), the controls window (hidden) and the tutorials.
    /// </summary>
    private static void BuildMenu()
    {
        // Registering here too means the menu does not depend on the level scene having run first.
        RegisterGameControls();
        new GameObject("NavigationManager").AddComponent<SFNavigationManager>();
        // The camera sits 40 units back on z, looking at the origin.
        var camera = new GameObject("MainCamera", typeof(Camera)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 0f, -40f);

        var loader = Ui("GooLevelLoader", null).AddComponent<SFGooLevelLoader>();
        loader.gameObject.AddComponent<Animator>();
        loader.FillImage = Ui("Fill", loader.transform).AddComponent<Image>();
        loader.LampImage = Ui("Lamp", loader.transform).AddComponent<Image>();
        loader.PatchImage = Ui("Patch", loader.transform).AddComponent<Image>();
        // The loader's random patches are two sprites that differ only in name.
        loader.RandomPatches = new[] { new Sprite { name = "Patch 1" }, new Sprite { name = "Patch 2" } };

        // The fader is inactive from the start, with a black image and a "Loading" label as a
        // child.
        var fader = Hidden("ScreenFader", null).AddComponent<SFScreenFader>();
        fader.gameObject.AddComponent<Image>().color = Color.black;
        fader.gameObject.AddComponent<CanvasGroup>();
        Ui("Loading", fader.transform).AddComponent<Text>().text = "Loading";

        // A single canvas hosts the start screen, map, options panels, controls window and
        // tutorials.
        var canvas = Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        var start = Ui("StartScreen", canvas.transform).AddComponent<SFStartScreen>();
        start.GooLevelLoader = loader;
        start.ScreenFader = fader;
        start.PlayButton = TheButton("PlayButton", start.transform);
        start.EditorButton = TheButton("EditorButton", start.transform);
        start.OptionsButton = TheButton("OptionsButton", start.transform);
        start.CreditsButton = TheButton("CreditsButton", start.transform);
        start.ExitButton = TheButton("ExitButton", start.transform);
        start.AchievementsButton = Ui("AchievementsButton", start.transform).AddComponent<Button>();
        start.LeaderboardsButton = Ui("LeaderboardsButton", start.transform).AddComponent<Button>();
        // Each language gets one options image and one credits image, named with its language id,
        // under those buttons.
        foreach (var language in Languages)
        {
            Ui("Options-" + language, start.OptionsButton.transform).AddComponent<Image>();
            Ui("Credits-" + language, start.CreditsButton.transform).AddComponent<Image>();
        }
        // The options and credits buttons run the start screen's handlers, as the scene wires them.
        start.OptionsButton.OnClickAction = start.OnOptionsMenuButtonClicked;
        start.CreditsButton.OnClickAction = start.OnCreditsMenuButtonClicked;
        // Vertical navigation over the five main buttons; the achievements and leaderboards
        // buttons are not in it. Because onCancel is null, this screen does not listen for the
        // back key.
        Nav(start.gameObject, SFNavigationOrientation.Vertical, null,
            start.PlayButton, start.EditorButton, start.OptionsButton, start.CreditsButton, start.ExitButton);

        // The controls window is built before the map and the options because both of them take a
        // reference to it.
        start.ControlsMenuWindow = BuildControlsWindow(canvas.transform);
        start.MapScreen = BuildMap(canvas.transform, start, camera.GetComponent<Camera>());
        start.OptionsMenu = BuildOptions(canvas.transform, start.ControlsMenuWindow.gameObject);
        // Each tutorial is made under the canvas. Only a name equal to the last entry is flagged
        // as the last tutorial, so a repeated last name would flag every copy.
        foreach (var name in Tutorials)
        {
            CutScenes.Tutorial(name, canvas.transform).IsLastTutorial = name == Tutorials[Tutorials.Length - 1];
        }
    }

    /// <summary>The language ids of the localisation table, also the names of the language items.</summary>
    public static readonly string[] Languages = { "en-US", "fr-FR", "ru-RU" };

    /// <summary>The tutorials the menu shows, in the order they come; the last one ends them all.</summary>
    public static readonly string[] Tutorials =
    {
        "TutorialMapScreenUpgrades", "TutorialWelcomeUpgrades", "TutorialRotateWheel", "TutorialSkinButton", "TutorialSkinInfo",
        "TutorialAbilityLevels", "TutorialUseCrystal", "TutorialHowToEarnCrystals", "TutorialLevelUpCongrats", "TutorialRemoveCrystal",
    };

    /// <summary>
    /// Builds the map hidden under parent, with one level button per level on a wide scrolling
    /// strip, a spline walker through those buttons, chapters of ChapterLength levels each, and
    /// then the upgrades dialog.
    /// </summary>
    private static SFMapScreen BuildMap(Transform parent, SFStartScreen start, Camera camera)
    {
        var mapObject = Hidden("MapScreen", parent);
        // Adding SFNavigationScreen here means Nav, called later on this object, reuses it rather
        // than adding a second one.
        mapObject.AddComponent<SFNavigationScreen>();
        var map = mapObject.AddComponent<SFMapScreen>();
        mapObject.AddComponent<Animator>();
        map.StartScreen = start;
        map.MainCamera = camera;
        map.ControlsMenuWindow = start.ControlsMenuWindow;
        map.MissionText = Ui("MissionText", map.transform).AddComponent<Text>();
        map.CrystalCountText = Ui("CrystalCount", map.transform).AddComponent<Text>();
        map.BackButton = TheButton("BackButton", map.transform);
        map.MapUpgradeButton = TheButton("UpgradeButton", map.transform);
        map.MapUpgradeButton.gameObject.AddComponent<Animator>();
        map.NextButton = Ui("NextButton", map.transform).AddComponent<Button>();
        map.PrevButton = Ui("PrevButton", map.transform).AddComponent<Button>();
        map.StaticObjectsCanvas = Ui("StaticObjects", map.transform).AddComponent<Canvas>();
        // The leg templates carry a Button and the gear does not; all five are inactive and sit at
        // the root.
        map.NormalButtonTemplate = Template("NormalLeg", true);
        map.SurvivalButtonTemplate = Template("SurvivalLeg", true);
        map.TimeTrialButtonTemplate = Template("TimeTrialLeg", true);
        map.ChallengeButtonTemplate = Template("ChallengeLeg", true);
        map.MissionGearTemplate = Template("MissionGear", false);

        map.ScrollRect = Ui("ScrollView", map.transform).AddComponent<ScrollRect>();
        ((RectTransform)map.ScrollRect.transform).sizeDelta = new Vector2(800f, 600f);
        var content = (RectTransform)Ui("Content", map.ScrollRect.transform).transform;
        // The content strip is 200 wide per level and 1200 tall.
        content.sizeDelta = new Vector2(200f * Scenes.LevelCount, 1200f);
        map.ScrollRect.content = content;
        Ui("Snapper", map.ScrollRect.transform).AddComponent<SFScrollRectSnapper>();
        map.Walker = Ui("Walker", content).AddComponent<SFSplineWalker>();
        map.Walker.PathPoints = new Transform[Scenes.LevelCount];
        map.LevelButtons = new SFLevelButton[Scenes.LevelCount];
        // Integer division: 30 levels give 5 chapters, and 32 levels would also give 5, leaving
        // the last two levels out of any chapter.
        map.Chapters = new SFMapScreen.SFChapter[Scenes.LevelCount / ChapterLength];
        var items = new Component[Scenes.LevelCount];
        for (var i = 0; i < Scenes.LevelCount; i++)
        {
            var level = i + 1;
            var button = Ui("Level" + level, content).AddComponent<SFLevelButton>();
            ((RectTransform)button.transform).anchoredPosition = new Vector2(200f * i + 100f - content.sizeDelta.x / 2f, 0f);
            button.gameObject.AddComponent<Button>();
            button.gameObject.AddComponent<Animator>();
            // LevelIndex and UniqueId both hold the 1-based level number.
            button.LevelIndex = button.UniqueId = level;
            button.LevelName = "Level " + level;
            button.LevelNameText = Ui("Name", button.transform).AddComponent<Text>();
            button.LegsParent = Ui("Legs", button.transform).transform;
            button.GearsParent = Ui("Gears", button.transform).transform;
            button.IsFirstLevel = level == 1;
            // Every sixth level is a boss level (6, 12 and so on), and boss levels get neither
            // survival nor time trial.
            button.IsBossLevel = level % ChapterLength == 0;
            button.HasSurvival = button.HasTimeTrial = !button.IsBossLevel;
            // The time trial limit grows by 5 seconds per level: level 1 gets 65 and level 5 gets
            // 85.
            button.TimeTrialSecs = 60f + 5f * level;
            map.LevelButtons[i] = button;
            // The walker's path points are the button transforms, in level order.
            map.Walker.PathPoints[i] = button.transform;
            items[i] = button;
        }
        for (var i = 0; i < map.Chapters.Length; i++)
        {
            map.Chapters[i] = new SFMapScreen.SFChapter { NumberOfLevels = ChapterLength };
        }
        // Horizontal navigation over all the level buttons; the back key calls the map's back
        // handler.
        Nav(mapObject, SFNavigationOrientation.Horizontal, map.OnMapBackButtonClicked, items);
        map.UpgradeDialog = BuildUpgrades(map);
        return map;
    }

    /// <summary>
    /// The upgrades dialog (hiding the map's back and upgrade buttons and its crystal counter): the wheel with the goo at its
    /// centre, the crystal that upgrades the wheel's ability, and the selected skin area, which opens the skins dialog.
    /// </summary>
    private static SFPowerUpsDialog BuildUpgrades(SFMapScreen map)
    {
        // The dialog is a hidden child of the map. Its hide list names the map's back and upgrade
        // buttons, and the map's crystal counter is given to it as its crystal transform.
        var dialog = Hidden("UpgradesDialog", map.transform).AddComponent<SFPowerUpsDialog>();
        dialog.ButtonsToHide = new[] { map.BackButton, map.MapUpgradeButton };
        dialog.CrystalTransform = (RectTransform)map.CrystalCountText.transform;
        dialog.CloseButton = TheButton("CloseButton", dialog.transform);
        var panel = Ui("PowerUps", dialog.transform).AddComponent<CanvasGroup>();
        // The wheel is built before the preview goo, because the goo goes into the wheel's centre
        // container.
        var wheel = Wheel(panel.transform);
        var goo = PreviewGoo("PowerUpsGoo", wheel.CenterGooContainer);
        var crystal = Ui("Crystal", panel.transform, 640f, 120f, 80f, 80f, typeof(Image), typeof(SFFocusableObject)).AddComponent<SFCrystal>();
        var area = Ui("SelectedSkin", panel.transform).AddComponent<SFSelectedSkinArea>();
        area.gameObject.AddComponent<SFFocusableObject>();
        area.Goo = PreviewGoo("SelectedGoo", area.transform);
        area.ClickAudioSource = area.gameObject.AddComponent<AudioSource>();
        area.PowerUpsCanvaGroup = panel;
        area.PowerUpsGoo = goo;
        area.PowerUpsCrystal = crystal.gameObject;
        // The wheel's slots first, as the wheel focuses the item of its selected slot's index.
        var items = new System.Collections.Generic.List<Component>(wheel.GetComponentsInChildren<SFAbilityGui>(true)) { crystal, area, dialog.CloseButton };
        // The slots are found with includeInactive set to true, because the dialog is already
        // inactive and would otherwise yield none. Nav then types the items as Ability, Crystal,
        // SelectedSkin and Default.
        area.NavigationScreen = Nav(dialog.gameObject, SFNavigationOrientation.Horizontal, dialog.OnCloseButtonClicked, items.ToArray());
        // This is set after Nav, because Nav resets the activation event to OnEnabled.
        area.NavigationScreen.ActivationEvent = SFNavigationScreenActivationEvent.OnAllEvents;

        // The skins dialog is a hidden child of the upgrades dialog and shares its panel, preview
        // goo and crystal with the skin area.
        var skins = Hidden("SkinsDialog", dialog.transform).AddComponent<SFSkinsDialog>();
        skins.CloseButton = TheButton("CloseButton", skins.transform);
        skins.SelectedSkinArea = area;
        skins.PowerUpsCanvaGroup = panel;
        skins.PowerUpsGoo = goo;
        skins.PowerUpsCrystal = area.PowerUpsCrystal;
        area.SkinsDialog = skins.gameObject;
        // The skins dialog navigates over its close button alone, and the back key closes it.
        Nav(skins.gameObject, SFNavigationOrientation.Horizontal, skins.OnCloseButtonClicked, skins.CloseButton);
        return dialog;
    }

    /// <summary>The wheel over the "Abilities", seen by its own camera: 8 slots, the centre and the selected ability's texts.</summary>
    private static SFAbilitiesWheelContainer Wheel(Transform parent)
    {
        // An orthographic size of 360 makes the view 720 units tall, centred at 640, 360: the
        // height of the 1280 by 720 layout.
        var uiCamera = Child("UICamera", parent, typeof(Camera)).GetComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = 360f;
        uiCamera.transform.position = new Vector3(640f, 360f, -10f);
        var wheel = Ui("Wheel", parent, 640f, 360f, 500f, 500f, typeof(Animator), typeof(AudioSource)).AddComponent<SFAbilitiesWheelContainer>();
        wheel.UICamera = uiCamera;
        wheel.CenterGooContainer = Ui("CenterGoo", parent, 640f, 360f, 200f, 200f).transform;
        wheel.AbilityNameText = Ui("AbilityName", parent).AddComponent<Text>();
        wheel.AbilityDescriptionText = Ui("AbilityDescription", parent).AddComponent<Text>();
        wheel.AbilityLevelText = Ui("AbilityLevel", parent).AddComponent<Text>();
        wheel.AbilityLevelUpCostText = Ui("Crystals", parent).AddComponent<Text>();
        wheel.Speculars = new Transform[0];
        wheel.WheelAnimator = wheel.GetComponent<Animator>();
        wheel.WheelAudioSource = wheel.GetComponent<AudioSource>();
        // Wheel and reset sounds come from the same AudioSource.
        wheel.ResetAudioSource = wheel.GetComponent<AudioSource>();
        wheel.SnapSound = new AudioClip { name = "Snap" };
        wheel.Glow = Ui("Glow", wheel.transform, 640f, 360f, 500f, 500f).AddComponent<Image>();
        wheel.Glow2 = Ui("Glow2", wheel.transform, 640f, 360f, 500f, 500f).AddComponent<Image>();
        for (var i = 0; i < 8; i++)
        {
            // Slot i sits at 90 + 45·i degrees on a circle of radius 200 around (640, 360). Slot 0
            // is straight above at (640, 560), and slot 2 is at 180 degrees, to the left at (440,
            // 360).
            var angle = (90f + 45f * i) * Mathf.Deg2Rad;
            var slot = Ui("Ability" + i, wheel.transform, 640f + 200f * Mathf.Cos(angle), 360f + 200f * Mathf.Sin(angle), 80f, 80f, typeof(SFFocusableObject));
            var gui = slot.AddComponent<SFAbilityGui>();
            // Slot i's ability type is i, the same index RegisterResources gives the ability with
            // that type.
            gui.Type = (SFAbilityTypes)i;
            gui.CircleFillImage = slot.AddComponent<Image>();
            gui.HandFillImage = Ui("Hand", slot.transform, 0f, 0f, 40f, 40f).AddComponent<Image>();
            gui.FocusImage = Ui("Focus", slot.transform, 0f, 0f, 90f, 90f).AddComponent<Image>();
        }
        return wheel;
    }

    /// <summary>A goo preview as the dialogs show it; it is not simulated, so its component stays off.</summary>
    private static SFGoo PreviewGoo(string name, Transform parent)
    {
        var goo = new GameObject(name).AddComponent<SFGoo>();
        // Passing false keeps the new object's zero local position, so the preview sits at its
        // parent's origin.
        goo.transform.SetParent(parent, false);
        goo.enabled = false;
        goo.StaticGoo = true;
        // The preview's centre is its own transform, and it has no eyeballs; its glow is a
        // MeshRenderer on a UI child.
        goo.CenterObject = goo.transform;
        goo.GooMaterial = new Material((Shader)null);
        goo.eyemats = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
        goo.Eyeballs = new GameObject[0];
        goo.BlobGlow = Ui("Glow", goo.transform).AddComponent<MeshRenderer>();
        goo.BlobGlow.sharedMaterial = new Material((Shader)null);
        return goo;
    }

    /// <summary>The options menu with its audio, language, tips and graphics panels; the controls button opens the controls window.</summary>
    private static GameObject BuildOptions(Transform parent, GameObject controlsWindow)
    {
        // The options menu starts hidden. The cloud button is created but is not among the six
        // objects navigation moves through.
        var options = Hidden("OptionsMenu", parent).AddComponent<SFOptionsMenu>();
        options.AudioButton = TheButton("AudioButton", options.transform);
        options.ControlsButton = TheButton("ControlsButton", options.transform);
        options.LanguageButton = TheButton("LanguageButton", options.transform);
        options.TipsButton = TheButton("TipsButton", options.transform);
        options.GraphicsButton = TheButton("GraphicsButton", options.transform);
        options.CloudButton = TheButton("CloudButton", options.transform);
        options.BackButton = TheButton("BackButton", options.transform);
        options.ControlsDialog = controlsWindow;
        Nav(options.gameObject, SFNavigationOrientation.Vertical, options.OnBackButtonClickAction, options.AudioButton,
            options.ControlsButton, options.LanguageButton, options.TipsButton, options.GraphicsButton, options.BackButton);

        var audio = Hidden("AudioMenu", parent).AddComponent<SFAudioMenu>();
        audio.OptionsMenu = options.gameObject;
        audio.MusicSlider = Focusable(Ui("MusicSlider", audio.transform)).AddComponent<Slider>();
        audio.SoundSlider = Focusable(Ui("SoundSlider", audio.transform)).AddComponent<Slider>();
        // Both sliders run from -80 to 0.
        audio.MusicSlider.minValue = audio.SoundSlider.minValue = -80f;
        audio.MusicSlider.maxValue = audio.SoundSlider.maxValue = 0f;
        audio.BackButton = TheButton("BackButton", audio.transform);
        Nav(audio.gameObject, SFNavigationOrientation.Vertical, audio.OnBackButtonClickAction, audio.MusicSlider, audio.SoundSlider, audio.BackButton);
        options.AudioDialog = audio.gameObject;

        var language = Hidden("LanguageMenu", parent).AddComponent<SFLanguageMenu>();
        language.OptionsMenu = options.gameObject;
        language.BackButton = TheButton("BackButton", language.transform);
        // One focusable item per language, in Languages order, each named with its language id.
        language.LanguageItems = new SFLanguageMenutItem[Languages.Length];
        for (var i = 0; i < Languages.Length; i++)
        {
            var item = Focusable(Ui(Languages[i], language.transform));
            item.AddComponent<Image>();
            language.LanguageItems[i] = item.AddComponent<SFLanguageMenutItem>();
        }
        // On a child after the items, so that the items are awake when it focuses the first one.
        Nav(Ui("Navigation", language.transform), SFNavigationOrientation.Vertical, language.OnBackButtonClickAction, language.LanguageItems);
        options.LanguageDialog = language.gameObject;

        var tips = Hidden("TipsWindow", parent).AddComponent<SFTipsWindow>();
        tips.OptionsMenu = options.gameObject;
        tips.TipText = Ui("Tip", tips.transform).AddComponent<Text>();
        tips.TipNumber = Ui("Number", tips.transform).AddComponent<Text>();
        tips.TipImage = Ui("Image", tips.transform).AddComponent<Image>();
        // One sprite per tip, named from "Tip 1" on; their number comes from the window's own
        // NumberOfTips.
        tips.TipsImages = new Sprite[tips.NumberOfTips];
        for (var i = 0; i < tips.TipsImages.Length; i++)
        {
            tips.TipsImages[i] = new Sprite { name = "Tip " + (i + 1) };
        }
        var previous = TheButton("PreviousButton", tips.transform);
        var next = TheButton("NextButton", tips.transform);
        // Previous and next call the tips window's handlers directly from their buttons.
        previous.GetComponent<Button>().onClick.AddListener(tips.OnPreviousButtonClicked);
        next.GetComponent<Button>().onClick.AddListener(tips.OnNextButtonClicked);
        tips.BackButton = TheButton("BackButton", tips.transform);
        Nav(tips.gameObject, SFNavigationOrientation.Horizontal, tips.OnBackButtonClickAction, previous, next, tips.BackButton);
        options.TipsDialog = tips.gameObject;

        // The graphics panel has no script of its own: its scene entries switch back to the options.
        var graphics = Hidden("GraphicsMenu", parent);
        // This single action hides the graphics panel and shows the options again; both the back
        // button and the back key use it.
        UnityAction back = () => { graphics.SetActive(false); options.gameObject.SetActive(true); };
        var resolution = Focusable(Ui("Resolution", graphics.transform)).AddComponent<Dropdown>();
        resolution.gameObject.AddComponent<EventTrigger>();
        // The resolution dropdown gets two fixed entries.
        resolution.options.Add(new Dropdown.OptionData("1280x720"));
        resolution.options.Add(new Dropdown.OptionData("1920x1080"));
        var fullScreen = Focusable(Ui("FullScreen", graphics.transform)).AddComponent<Toggle>();
        var graphicsBack = TheButton("BackButton", graphics.transform);
        graphicsBack.GetComponent<Button>().onClick.AddListener(back);
        Nav(graphics, SFNavigationOrientation.Vertical, back, resolution, fullScreen, graphicsBack);
        options.GraphicsDialog = graphics;
        return options.gameObject;
    }

    /// <summary>
    /// The controls window is hidden, with four texts and a menu of assign, default and close.
    /// Navigation sits on the menu child, and the back key does what the close button does.
    /// </summary>
    private static SFGameControlsWindow BuildControlsWindow(Transform parent)
    {
        var window = Hidden("ControlsWindow", parent).AddComponent<SFGameControlsWindow>();
        window.DeviceNameText = Ui("DeviceName", window.transform).AddComponent<Text>();
        window.ControlsText = Ui("Controls", window.transform).AddComponent<Text>();
        window.PromptText = Ui("Prompt", window.transform).AddComponent<Text>();
        window.ControllersText = Ui("Controllers", window.transform).AddComponent<Text>();
        var menu = Ui("Menu", window.transform);
        window.AssignButton = TheButton("AssignButton", menu.transform);
        window.DefaultButton = TheButton("DefaultButton", menu.transform);
        window.CloseButton = TheButton("CloseButton", menu.transform);
        Nav(menu, SFNavigationOrientation.Vertical, window.CloseButton.OnClicked, window.AssignButton, window.DefaultButton, window.CloseButton);
        return window;
    }

    /// <summary>A navigation screen over the items, each of the type its object is; it registers when enabled and onCancel answers the back key.</summary>
    private static SFNavigationScreen Nav(GameObject owner, SFNavigationOrientation orientation, UnityAction onCancel, params Component[] items)
    {
        // Reuses an existing navigation screen on owner or adds one. Every call resets the
        // orientation, sets activation to OnEnabled, selects the first item by default and
        // replaces OnCancel with a new event.
        var screen = owner.GetComponent<SFNavigationScreen>() ?? owner.AddComponent<SFNavigationScreen>();
        screen.NavigationOrientation = orientation;
        screen.ActivationEvent = SFNavigationScreenActivationEvent.OnEnabled;
        screen.DefaultSelectedObjectIndex = 0;
        screen.OnCancel = new UnityEvent();
        // The back key is listened for only when a cancel action is given.
        screen.ListenForCancelCode = onCancel != null;
        if (onCancel != null) screen.OnCancel.AddListener(onCancel);
        screen.SelectableObjects = new SFSelectableConfig[items.Length];
        for (var i = 0; i < items.Length; i++)
        {
            var go = items[i].gameObject;
            // The first match in this chain wins, so an object holding both a Slider and a Toggle
            // counts as a Slider. Objects with none of these components, such as plain SFTheButton
            // objects, are Default.
            var type = go.GetComponent<SFLevelButton>() != null ? SFSelectableObjectType.LevelButton
                : go.GetComponent<Slider>() != null ? SFSelectableObjectType.Slider
                : go.GetComponent<Dropdown>() != null ? SFSelectableObjectType.DropDown
                : go.GetComponent<Toggle>() != null ? SFSelectableObjectType.Toggle
                : go.GetComponent<SFLanguageMenutItem>() != null ? SFSelectableObjectType.Language
                : go.GetComponent<SFSelectedSkinArea>() != null ? SFSelectableObjectType.SelectedSkin
                : go.GetComponent<SFAbilityGui>() != null ? SFSelectableObjectType.Ability
                : go.GetComponent<SFCrystal>() != null ? SFSelectableObjectType.Crystal
                : SFSelectableObjectType.Default;
            screen.SelectableObjects[i] = new SFSelectableConfig { Name = go.name, Type = type, Object = go };
        }
        return screen;
    }

    /// <summary>A UI object made inactive at once, before its components are added.</summary>
    private static GameObject Hidden(string name, Transform parent)
    {
        // Being inactive, the object delays Awake and OnEnable of components added later until it
        // is first shown.
        var go = Ui(name, parent);
        go.SetActive(false);
        return go;
    }

    private static GameObject Focusable(GameObject go)
    {
        // The highlight is a hidden child, so it starts off.
        go.AddComponent<SFFocusableObject>().FocusHighlight = Hidden("Highlight", go.transform);
        return go;
    }

    /// <summary>
    /// Adds an Image, a Button and an SFTheButton to one UI object and returns only the
    /// SFTheButton; callers reach the Button through GetComponent.
    /// </summary>
    private static SFTheButton TheButton(string name, Transform parent)
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        return go.AddComponent<SFTheButton>();
    }

    /// <summary>A prefab template: inactive, at the root, cloned by the map for each level.</summary>
    private static GameObject Template(string name, bool button)
    {
        // Every template gets an Image, but only button templates get a Button.
        var go = Hidden(name, null);
        go.AddComponent<Image>();
        if (button) go.AddComponent<Button>();
        return go;
    }
}
