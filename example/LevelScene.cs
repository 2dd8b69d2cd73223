/*
 * Builds a playable level scene in code. Build sets up the level's audio and the registered
 * resources, makes sure an input manager exists, adds a transparent screen fader, then calls Game
 * to create the HUD, menus, camera and goo, and finally hands off to LevelObjects for the level's
 * layout. Game and its private helpers Hud, Goo and Collectible fill each component's fields
 * directly, so the returned SFGoo already points at its HUD, its camera and its template prefabs.
 * On PlayerLevel an extra row of objects is placed along the x axis, and the gift box among them
 * reuses the goo's collectible template.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Blocks;
using Object = UnityEngine.Object;

/// <summary>
/// A level scene: the goo with its camera, HUD and input, then the level's objects. Level
/// <see cref="PlayerLevel"/> also holds what the player's own jobs touch: a collectible, an
/// enemy, a gift box, a checkpoint, water, a mount, a mass changer and a camera point. The "Abilities" resource belongs to the project and is made once.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// Only a level whose number equals this gets the extra objects from PlayerObjects; any other
    /// value skips them in Build.
    /// </summary>
    public const int PlayerLevel = 2;

    /// <summary>
    /// Goo places the goo's root object here. The player objects sit to its right along x, from 6
    /// to 50, at similar heights; only the water lies to its left.
    /// </summary>
    public static readonly Vector3 GooStart = new Vector3(0f, 2f, 0f);

    /// <summary>
    /// The order of steps matters: audio, then resources, then the input manager, fader and game,
    /// and LevelObjects last, so the level's own objects are made after the goo exists.
    /// </summary>
    public static void Build(int level)
    {
        AudioScene.BuildLevel(level);
        RegisterResources();
        // An input manager is created only when none is found among the loaded objects, so
        // building a level over a scene that already has one adds no second SFInputManager.
        if (!Object.FindObjectOfType<SFInputManager>()) new GameObject("InputManager").AddComponent<SFInputManager>();
        // The fader spans the whole 1280 by 720 layout, centred at 640, 360. It starts fully
        // transparent in both its image colour and its canvas group alpha, so it covers nothing
        // until something changes them.
        var fader = Ui("ScreenFader", null, 640f, 360f, 1280f, 720f, typeof(Image), typeof(CanvasGroup));
        fader.GetComponent<Image>().color = Color.clear;
        fader.GetComponent<CanvasGroup>().alpha = 0f;
        fader.AddComponent<SFScreenFader>();
        // A null parent puts the prefabs holder, HUD, camera and goo at the scene root.
        var goo = Game(null);
        // The ball template's parent is the inactive "Prefabs" object made in Game, so the collect
        // effect built in PlayerObjects also ends up under that holder.
        if (level == PlayerLevel) PlayerObjects(goo, goo.BallTemplate.transform.parent);
        LevelObjects.Build(level);
    }

    /// <summary>
    /// What a play runs, under parent (the level's root, or the editor's game prefab): the inactive "Prefabs",
    /// the HUD and, beside it (the HUD is made non-interactable while they show), its pause menu and controls window, the goo and the camera that follows it.
    /// </summary>
    public static SFGoo Game(Transform parent)
    {
        // Prefabs is deactivated before anything is added under it, so the ball, effects, title
        // and collectible templates made later all stay inactive.
        var prefabs = Child("Prefabs", parent);
        prefabs.SetActive(false);
        // Hud runs first because Goo stores the finished HUD in its HUD field.
        var goo = Goo(Hud(parent), parent, prefabs.transform);
        // The camera must come after the goo, because it follows goo.CenterObject, which Goo
        // creates; the goo in turn gets the Camera component back.
        var cam = Child("Main Camera", parent, typeof(Camera), typeof(SFShaker), typeof(SFPostProccessing));
        // This tag is what lets Camera.main find this camera.
        cam.tag = "MainCamera";
        var follow = cam.AddComponent<SFCamera>();
        follow.target = goo.CenterObject;
        // The listener is a child of the camera, so it moves with it.
        follow.listener = Child("Listener", cam.transform).transform;
        follow.env_parts = Child("Environment", parent).transform;
        goo.MainCamera = cam.GetComponent<Camera>();
        return goo;
    }

    /// <summary>The host's part of a touch: OnCollisionEnter2D on each ball of the goo, one contact with other.</summary>
    public static void Contact(SFGoo goo, Collider2D other, Vector2 normal)
    {
        // For each ball, a fresh contact is made at that ball's own position with the given
        // normal. OnCollisionEnter2D is then sent to the ball by message, so every component on it
        // with that method gets the collision. If the goo has no balls, nothing is sent.
        foreach (var ball in goo.Balls)
        {
            var contact = new ContactPoint2D { collider = other, normal = normal, point = ball.transform.position };
            ball.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject, contacts = new[] { contact } });
        }
    }

    /// <summary>The "GameControls" prefab (the main scene's) and the "Abilities" prefab: 8 abilities of 3 levels costing 1, 2 and 3 crystals.</summary>
    public static void RegisterResources()
    {
        // Game controls are registered on every call, before the abilities check, so they do not
        // depend on whether the abilities already exist.
        MainScene.RegisterGameControls();
        // If "Abilities" already loads, an earlier call built it, so the rest of this method runs
        // only while it is missing.
        if (Resources.Load("Abilities") != null) return;
        // The holder is inactive and kept across scene loads, so the ability objects under it are
        // neither run nor destroyed when a level is left.
        var holder = new GameObject("ResourcePrefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        var abilities = Child("Abilities", holder.transform);
        // names and steps are parallel arrays. Index i gives both the ability's name and its
        // per-level step, and i is also cast to SFAbilityTypes, so both arrays must follow that
        // enum's order.
        string[] names = { "Vitality", "Health", "Attractiveness", "Agility", "Vigour", "Fluidity", "Bounce", "Efficiency" };
        float[] steps = { 1f, 1f, 1f, 0.05f, 0.15f, 0.15f, 0.25f, 1f };
        for (var i = 0; i < names.Length; i++)
        {
            var ability = Child(names[i], abilities.transform).AddComponent<SFAbilityRepresentation>();
            ability.Type = (SFAbilityTypes)i;
            ability.Name = names[i];
            // The colour fades from red to blue across the eight abilities: i = 0 gives (1, 0.3,
            // 0), i = 4 gives (0.5, 0.3, 0.5).
            ability.AbilityColor = new Color(1f - i / 8f, 0.3f, i / 8f, 1f);
            ability.Levels = new SFAbilityRepresentationLevel[3];
            // Every level stores the same step as its modifier and costs l + 1 crystals, while the
            // description shows the running total. For Bounce, with step 0.25, the three totals
            // read 0.25, 0.5 and 0.75.
            for (var l = 0; l < 3; l++) ability.Levels[l] = new SFAbilityRepresentationLevel { Description = names[i] + " +" + steps[i] * (l + 1), LevelAbilityModifier = steps[i], LevelUpCost = l + 1 };
        }
        Resources.Register("Abilities", abilities);
    }

    /// <summary>
    /// Builds the HUD canvas with its buttons, texts, hearts, boss bar and controller icon. The
    /// pause menu and the controls window go under parent rather than under the HUD. All
    /// coordinates are in the 1280 by 720 layout.
    /// </summary>
    private static SFHUD Hud(Transform parent)
    {
        var root = Ui("HUD", parent, 640f, 360f, 1280f, 720f, typeof(Canvas), typeof(CanvasGroup), typeof(Animator));
        var t = root.transform;
        var hud = root.AddComponent<SFHUD>();
        hud.anim = root.GetComponent<Animator>();
        // Move buttons sit bottom-left and action buttons bottom-right, each pair 180 apart in x.
        // None of them gets a click handler here.
        hud.LeftButton = Button("LeftButton", t, 100f, 100f);
        hud.RightButton = Button("RightButton", t, 280f, 100f);
        hud.SmashButton = Button("SmashButton", t, 1000f, 100f);
        hud.JumpButton = Button("JumpButton", t, 1180f, 100f);
        hud.VirtualPadLeft = Ui("VirtualPad", t, 100f, 360f, 120f, 200f).AddComponent<SFVirtualPad>();
        hud.VirtualPadLeft.stick = Ui("Stick", hud.VirtualPadLeft.transform, 100f, 360f, 60f, 60f).transform;
        // Text puts each label at its parent's position, so these labels start at the HUD root's
        // position.
        hud.JumpText = Text("JumpText", t);
        hud.TimeText = Text("TimeText", t);
        hud.CollectiblesGameObject = Ui("Collectibles", t, 1180f, 660f, 160f, 60f);
        hud.CollectibleText = Text("CollectibleText", hud.CollectiblesGameObject.transform);
        hud.TimeCountDownObject = Ui("TimeCountDown", t, 640f, 660f, 160f, 60f);
        Text("CountDownText", hud.TimeCountDownObject.transform);
        // The countdown, and the pause menu below, are hidden once wired; nothing here shows them
        // again.
        hud.TimeCountDownObject.SetActive(false);
        hud.PauseMenu = Ui("PauseMenu", parent, 640f, 360f, 600f, 400f, typeof(Canvas), typeof(Animator));
        var menu = hud.PauseMenu.transform;
        hud.LevelNameText = Text("LevelName", menu);
        hud.FinalCollectiblesText = Text("Collectibles", menu);
        hud.FinalTimeText = Text("Time", menu);
        hud.DeathCountText = Text("Deaths", menu);
        Button("ResumeButton", menu, 540f, 250f, hud.OnResumeButtonClicked);
        Button("MainMenuButton", menu, 740f, 250f, hud.OnMainMenuClicked);
        hud.PauseMenu.SetActive(false);
        // The pause button sits top-right and calls the HUD's pause handler; the HUD keeps only
        // its GameObject.
        hud.PauseImage = Button("PauseButton", t, 1220f, 660f, hud.OnPauseButtonClicked).gameObject;
        // There is one heart per slot, laid out left to right 60 apart from x = 40. Only the first
        // InitialHealthSlots start active; any slots beyond that wait hidden.
        hud.Hearts = new Image[SFHUD.MaxHealthSlots];
        for (var i = 0; i < hud.Hearts.Length; i++)
        {
            hud.Hearts[i] = Ui("Heart" + i, t, 40f + 60f * i, 660f, 50f, 50f).AddComponent<Image>();
            hud.Hearts[i].gameObject.SetActive(i < SFHUD.InitialHealthSlots);
        }
        // Both heart sprites are bare Sprite objects told apart only by name.
        hud.HeartOn = new Sprite { name = "HeartOn" };
        hud.HeartOff = new Sprite { name = "HeartOff" };
        // The boss bar and its fill share the same centre and size near the top of the screen.
        hud.HealthBar = Ui("BossHealthBar", t, 640f, 620f, 600f, 30f).AddComponent<SFHealthBar>();
        hud.HealthBar.FillImage = Ui("Fill", hud.HealthBar.transform, 640f, 620f, 600f, 30f).AddComponent<Image>();
        hud.ControllerGameObject = Ui("Controller", t, 640f, 60f, 80f, 80f);
        hud.ControllerImage = hud.ControllerGameObject.AddComponent<Image>();
        hud.DisconnectImage = Ui("Disconnected", hud.ControllerGameObject.transform, 640f, 60f, 80f, 80f).AddComponent<Image>();
        hud.ControllerGameObject.SetActive(false);

        // The controls window's cancel event calls the close button's OnClicked, so the back key
        // and the close button lead to the same handler.
        var window = Ui("ControlsWindow", parent, 640f, 360f, 800f, 600f).AddComponent<SFGameControlsWindow>();
        window.DeviceNameText = Text("Device", window.transform);
        window.ControlsText = Text("Controls", window.transform);
        window.PromptText = Text("Prompt", window.transform);
        window.ControllersText = Text("Controllers", window.transform);
        var screen = Ui("Menu", window.transform, 640f, 360f, 800f, 600f).AddComponent<SFNavigationScreen>();
        window.CloseButton = Button("CloseButton", screen.transform, 640f, 100f).gameObject.AddComponent<SFTheButton>();
        screen.SelectableObjects = new[] { new SFSelectableConfig { Name = "Close", Type = SFSelectableObjectType.Default, Object = window.CloseButton.gameObject } };
        screen.OnCancel = new UnityEvent();
        screen.OnCancel.AddListener(window.CloseButton.OnClicked);
        hud.ControlsMenuWindow = window;
        // The window is hidden only after all its references are set.
        window.gameObject.SetActive(false);
        return hud;
    }

    /// <summary>
    /// Creates the goo at GooStart with every material, child and particle field it reads. It then
    /// builds its templates under prefabs: the ball, the jump effect, the dead goo, the level title
    /// and the collectible.
    /// </summary>
    private static SFGoo Goo(SFHUD hud, Transform parent, Transform prefabs)
    {
        var go = Child("Goo", parent, typeof(SkinnedMeshRenderer), typeof(AudioSource), typeof(Animator));
        go.transform.position = GooStart;
        var goo = go.AddComponent<SFGoo>();
        goo.NumBalls = 8;
        goo.Complex = true;
        goo.HUD = hud;
        goo.anim = go.GetComponent<Animator>();
        goo.GooMaterial = new Material((Shader)null);
        // The renderer's only shared material is the same instance as GooMaterial, so changes to
        // one show on the other.
        go.GetComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { goo.GooMaterial };
        goo.BlobDead = new Material((Shader)null);
        goo.Bubbles = new Material((Shader)null);
        goo.BlobParts = new Material((Shader)null);
        goo.EyeTrail = new Material((Shader)null);
        goo.UICollectibleMat = new Material((Shader)null);
        // These two leg materials are the same instances handed to the ball template's tentacle
        // below.
        goo.Leg_Materials = new[] { new Material((Shader)null), new Material((Shader)null) };
        goo.eyemats = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
        goo.EyeTrailRenderers = new TrailRenderer[0];
        goo.EyeRims = new SpriteRenderer[0];
        goo.CenterObject = Child("Center", go.transform).transform;
        goo.Eyes = Child("Eyes", go.transform);
        // Eye[0] and Eye[1] are the left and right eyes, and each eyeball is a child of the eye
        // with the same index.
        goo.Eye = new[] { Child("EyeL", goo.Eyes.transform), Child("EyeR", goo.Eyes.transform) };
        goo.Eyeballs = new[] { Child("EyeballL", goo.Eye[0].transform, typeof(SpriteRenderer)), Child("EyeballR", goo.Eye[1].transform, typeof(SpriteRenderer)) };
        goo.BlobGlow = Child("Glow", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        goo.BlobGlow.sharedMaterial = new Material((Shader)null);
        goo.ImpactParticle = Particles("Impact", go.transform);
        goo.DeathParticle = Particles("Death", go.transform);
        goo.water_bubbles = Particles("Bubbles", go.transform);
        goo.water_bubbles2 = Particles("Bubbles2", go.transform);
        goo.move_particles = Particles("Move", go.transform);
        goo.jump_particles = Particles("Jump", go.transform);
        // The magnet is a trigger circle tagged "Magnet", so it reports overlaps without blocking
        // anything.
        goo.MagnetCollider = Child("Magnet", go.transform, typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
        goo.MagnetCollider.isTrigger = true;
        goo.MagnetCollider.tag = "Magnet";

        // The ball template lives under the inactive prefabs holder, with a collider radius of
        // 0.4, and its tentacle draws from the goo's two leg materials.
        var ball = Child("Ball", prefabs, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(ParticleSystem));
        ball.GetComponent<CircleCollider2D>().radius = 0.4f;
        Child("Skin", ball.transform, typeof(SpriteRenderer));
        var tentacle = ball.AddComponent<SFTentacle>();
        tentacle.LegMaterial1 = goo.Leg_Materials[0];
        tentacle.LegMaterial2 = goo.Leg_Materials[1];
        tentacle.parts = ball.GetComponent<ParticleSystem>();
        goo.BallTemplate = ball;
        goo.JumpEffect = Child("JumpEffect", prefabs).transform;
        goo.pref_deadgoo = Child("DeadGoo", prefabs, typeof(Rigidbody2D)).transform;
        var title = Ui("LevelTitle", prefabs, 640f, 360f, 600f, 100f).AddComponent<SFLevelTitle>();
        title.text = Text("Name", title.transform);
        goo.level_title = title.transform;
        // The collectible template and its collect effect are both put under prefabs, at the
        // origin.
        goo.CollectiblePrefab = Collectible(prefabs, Vector3.zero, prefabs);
        return goo;
    }

    /// <summary>
    /// Makes a collectible with a trigger collider and a kinematic body at position under parent,
    /// or at the root when parent is null. Its collect effect, an audio source with a fading light,
    /// is placed under prefabs and referenced from the collectible.
    /// </summary>
    private static GameObject Collectible(Transform parent, Vector3 position, Transform prefabs)
    {
        var go = Child("Collectible", parent, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(Animator));
        go.transform.position = position;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        // Kinematic, so physics never moves it; the trigger still reports contacts.
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        var collectible = go.AddComponent<SFCollectible>();
        collectible.anim = go.GetComponent<Animator>();
        collectible.gfx = Child("Gfx", go.transform).transform;
        collectible.ren = Child("Sprite", collectible.gfx, typeof(SpriteRenderer)).GetComponent<Renderer>();
        collectible.ren.sharedMaterial = new Material((Shader)null);
        collectible.spec = Child("Spec", go.transform).transform;
        collectible.glow = Particles("Glow", go.transform);
        collectible.col_part = Particles("Collect", go.transform);
        var effect = Child("CollectEffect", prefabs, typeof(AudioSource));
        var flash = Child("Light", effect.transform, typeof(Light));
        flash.AddComponent<SFStandaloneFadeLight>().light = flash.GetComponent<Light>();
        collectible.collect_effect = effect.transform;
        return go;
    }

    /// <summary>
    /// Lays out one of each player object as a root object, left to right from x = 6 to x = 50,
    /// with the water at x = -30.
    /// </summary>
    private static void PlayerObjects(SFGoo goo, Transform prefabs)
    {
        // A live collectible in the level, at the root, beside the template Goo made under
        // prefabs.
        Collectible(null, new Vector3(6f, 2f, 0f), prefabs);

        var enemy = new GameObject("Enemy", typeof(BoxCollider2D), typeof(Animator)).AddComponent<SFEnemy>();
        enemy.transform.position = new Vector3(10f, 0.5f, 0f);
        enemy.HitPoints = 2;
        enemy.DeathCollectiblesCount = 2;
        enemy.break_parts = new GameObject[0];
        enemy.destroy_parts = new GameObject[0];

        var box = new GameObject("GiftBox", typeof(BoxCollider2D), typeof(AudioSource));
        box.transform.position = new Vector3(14f, 0.5f, 0f);
        var breakable = box.AddComponent<SFBreakableScripted>();
        breakable.collision_object = Child("Collision", box.transform, typeof(BoxCollider2D)).transform;
        breakable.particles = new ParticleSystem[0];
        breakable.break_parts = new GameObject[0];
        breakable.destroy_parts = new GameObject[0];
        // The gift box has a single spawnable entry: the goo's collectible template.
        box.AddComponent<SFGiftBox>().Prefabs = new[] { new SFGiftBox.SFSpawnable { Spawnable = goo.CollectiblePrefab, Weight = 1, NumCollectibles = 1 } };

        var checkpoint = new GameObject("CheckPoint", typeof(BoxCollider2D)).AddComponent<SFCheckPoint>();
        checkpoint.transform.position = new Vector3(20f, 0f, 0f);
        checkpoint.SpawnPosition = Child("Spawn", checkpoint.transform).transform;
        // The respawn point is two units above the checkpoint itself.
        checkpoint.SpawnPosition.position = new Vector3(20f, 2f, 0f);

        var water = new GameObject("Water", typeof(BoxCollider2D)).AddComponent<SFWater>();
        water.transform.position = new Vector3(-30f, -4f, 0f);
        // The water is a 20 by 6 trigger centred at (-30, -4), so it spans x from -40 to -20 and y
        // from -7 to -1.
        water.GetComponent<BoxCollider2D>().size = new Vector2(20f, 6f);
        water.GetComponent<BoxCollider2D>().isTrigger = true;
        water.WaterMaterial = new Material((Shader)null);

        var mount = new GameObject("Enterprise", typeof(Rigidbody2D), typeof(Animator)).AddComponent<SFMount>();
        mount.transform.position = new Vector3(30f, 2f, 0f);
        mount.GetComponent<Rigidbody2D>().isKinematic = true;
        mount.AttachPoint = Child("AttachPoint", mount.transform).transform;
        mount.MountedCollider = Child("MountedCollider", mount.transform, typeof(BoxCollider2D)).GetComponent<Collider2D>();
        mount.Gfx = Child("Gfx", mount.transform, typeof(SpriteRenderer)).transform;
        mount.break_parts = new GameObject[0];
        mount.destroy_parts = new GameObject[0];

        var changer = new GameObject("MassChanger", typeof(BoxCollider2D)).AddComponent<SFMassChanger>();
        changer.transform.position = new Vector3(40f, 0f, 0f);
        changer.itemtag = "NoSoundColliders";
        changer.mass = 5f;
        // The crate is the mass changer's only item, placed four units to its right.
        changer.items = new[] { new GameObject("HeavyCrate", typeof(BoxCollider2D), typeof(Rigidbody2D)) };
        changer.items[0].transform.position = new Vector3(44f, 0.5f, 0f);

        var point = new GameObject("CameraPoint").AddComponent<SFCameraPoint>();
        point.transform.position = new Vector3(50f, 4f, 0f);
        point.distance = new Vector2(6f, 6f);
        // Shows the camera point's settings: a 6 by 6 distance and a zoom level of -4.
        point.zoom_level = -4f;
    }

    /// <summary>
    /// Makes a 150 by 150 image button. A listener is added only when onClick is given, which is
    /// why the HUD's move and action buttons have none.
    /// </summary>
    public static Button Button(string name, Transform parent, float x, float y, UnityAction onClick = null)
    {
        var button = Ui(name, parent, x, y, 150f, 150f, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Makes a 200 by 40 label placed at the parent's x and y as they are when called.
    /// </summary>
    private static Text Text(string name, Transform parent)
    {
        return Ui(name, parent, parent.position.x, parent.position.y, 200f, 40f).AddComponent<Text>();
    }
}
