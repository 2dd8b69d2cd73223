/*
 * Plays the goo in a level scene and checks its build, rolling, body states, jumping, smashing,
 * injury and death, collectibles and magnet, water, mount and checkpoints. It also covers
 * abilities bought with crystals, input devices and remapping, touch controls, the HUD, the pause
 * menu, the camera and a mass changer. Session's Play starts a level and returns the goo. Ball and
 * LevelScene.Contact send trigger and collision messages straight to it, while Press, Run and the
 * Input setters drive it in simulated time. Crystals and Pointer build the stored progress and
 * pointer events that the ability tests need.
 */
using System;
using System.Linq;
using Soomla;
using Soomla.Levelup;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Session;
using Object = UnityEngine.Object;

/// <summary>The player's side of a level (the goo, its controls, abilities and the HUD) in the example's level 2.</summary>
public class PlayerTests
{
    /// <summary>Crystals earned, as the map records completed levels.</summary>
    private static void Crystals(int count)
    {
        // Each crystal is recorded as a level completed in normal mode. For example, Crystals(3)
        // stores PIMNumLevels 3, unique ids 1 to 3 at indexes 0 to 2, and PISNormalCompleted1 to
        // 3.
        PlayerPrefs.SetInt("PIMNumLevels", count);
        for (var i = 0; i < count; i++)
        {
            PlayerPrefs.SetInt("PIMLevelUniqueId" + i, i + 1);
            PlayerPrefs.SetInt("PISNormalCompleted" + (i + 1), 1);
        }
    }

    private static PointerEventData Pointer(float x, float y)
    {
        // The event belongs to no event system; only its screen position is set.
        return new PointerEventData(null) { position = new Vector2(x, y) };
    }

    [Fact]
    public void LevelStartCountsCollectiblesAndRespawnsAtCheckpointWithoutWhatWasTaken()
    {
        var goo = Play();
        Assert.Equal(1 + 2 + 1, goo.TotalCollectibleCount); // the collectible, the enemy's drops, the gift box's
        Assert.Equal(2, goo.Health);
        Assert.Equal(new[] { "HeartOn", "HeartOn", "HeartOff" }, goo.HUD.Hearts.Take(3).Select(h => h.sprite.name));
        Assert.NotNull(GameObject.Find("LevelTitle(Clone)"));

        // The collectible is taken before the checkpoint is reached. The respawn therefore keeps
        // the count at 1 and leaves that collectible gone, while the unbroken gift box is still
        // there.
        Object.FindObjectOfType<SFCollectible>().SendMessage("OnTriggerEnter2D", Ball(goo));
        Object.FindObjectOfType<SFCheckPoint>().SendMessage("OnTriggerEnter2D", Ball(goo));
        goo.Die(); // as a trap does
        Run(3.1f);
        // The respawn replaces the goo, so it is looked up again. It stands 2 units above the
        // checkpoint, and the level title is gone.
        goo = SFGooGlobals.FindGoo();
        Assert.Equal(new Vector3(20f, 2f, 0f), goo.transform.position);
        Assert.Equal(1, goo.CollectibleCount);
        Assert.Empty(Object.FindObjectsOfType<SFCollectible>());
        Assert.NotNull(Object.FindObjectOfType<SFGiftBox>());
        Assert.Null(GameObject.Find("LevelTitle(Clone)"));
    }

    [Fact]
    public void RollingPushesTheBallsAndUpDownSwitchHardNormalSoft()
    {
        var goo = Play();
        // Arrow keys roll the goo. Up switches to the hard state, with EyeState 2 and target
        // velocity 12. Down, held for 0.6 s, reaches the soft state, with EyeState 0 and target
        // velocity 5.6, and every wheel joint is off.
        Run(0.3f);
        Press(KeyCode.RightArrow, 0.3f);
        var right = goo.GetAverageVelocity().x;
        Assert.True(right > 0f);
        Press(KeyCode.LeftArrow, 0.5f);
        Assert.True(goo.GetAverageVelocity().x < 0f);

        Press(KeyCode.UpArrow, 0.3f);
        Assert.Equal(2, goo.anim.GetInteger("EyeState"));
        Assert.Equal(12f, goo.TargetVelocity, 3);
        Press(KeyCode.DownArrow, 0.6f);
        Assert.Equal(0, goo.anim.GetInteger("EyeState"));
        Assert.Equal(5.6f, goo.TargetVelocity, 3);
        Assert.All(goo.WheelJoints, j => Assert.False(j.enabled));
    }

    [Fact]
    public void GooOfTheDefaultFiveSimpleBallsIsBuiltAndTurnsItsCentreWithThem()
    {
        // The handler changes the goo as soon as the scene loads, so Play returns a goo built from
        // five simple balls.
        UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> onLoaded = (scene, mode) =>
        {
            var built = Object.FindObjectOfType<SFGoo>();
            built.NumBalls = 5; // the component's own defaults
            built.Complex = false;
        };
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += onLoaded;
        try
        {
            var goo = Play();
            Assert.Equal(5, goo.BallRigs.Length);
            Assert.NotEqual(0f, Mathf.Round(goo.CenterObject.eulerAngles.z)); // turned to the balls' down axis, as the skin's UV is
        }
        finally
        {
            // Removing the handler in finally keeps it from affecting any later scene load.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onLoaded;
        }
    }

    [Fact]
    public void JumpNeedsGroundContact()
    {
        var goo = Play();
        Run(0.3f);
        // Without contact, Space leaves each ball's vertical velocity at 0. A contact from below
        // with a new ground collider lets the same key launch every ball upward at 9.6 to 12 and
        // writes a jump value to the HUD.
        Press(KeyCode.Space, 0.2f);
        Assert.All(goo.BallRigs, b => Assert.Equal(0f, b.velocity.y));

        LevelScene.Contact(goo, new GameObject("Ground").AddComponent<BoxCollider2D>(), Vector2.up);
        Press(KeyCode.Space, 0.1f);
        Assert.All(goo.BallRigs, b => Assert.InRange(b.velocity.y, 9.6f, 12f));
        Assert.StartsWith("jump x=", goo.HUD.JumpText.text);
    }

    [Fact]
    public void SmashHurtsThenKillsAnEnemyBreaksABoxAndCountsSmashes()
    {
        var goo = Play(setup: Program.Start);
        var enemy = Object.FindObjectOfType<SFEnemy>();
        // After 0.7 s, Smash sets every ball falling at 30. Landing on the enemy from above takes
        // one hit point and bounces the balls up at 20.
        Run(0.7f);
        Press(KeyCode.LeftShift, 0.05f);
        Assert.All(goo.BallRigs, b => Assert.Equal(-30f, b.velocity.y));
        LevelScene.Contact(goo, enemy.GetComponent<Collider2D>(), Vector2.up);
        Assert.Equal(1, enemy.HitPoints);
        Assert.All(goo.BallRigs, b => Assert.Equal(20f, b.velocity.y));

        // The second smash kills the enemy without costing a heart. It also brings StatSmashes and
        // SmashMachine1's step to 1.
        Run(0.7f);
        Press(KeyCode.LeftShift, 0.05f);
        LevelScene.Contact(goo, enemy.GetComponent<Collider2D>(), Vector2.up);
        Assert.True(enemy.dead);
        Assert.Equal(2, goo.Health);
        int smashes;
        SteamUserStats.GetStat("StatSmashes", out smashes);
        Assert.Equal((1, 1), (smashes, GameObject.Find("SmashMachine1").GetComponent<SFPlatformAchievement>().CurrentStep));

        // The third smash breaks the gift box. Assert.False on the destroyed Unity object passes
        // because a destroyed object compares false. The box's collectible then joins the others.
        Run(0.7f);
        Press(KeyCode.LeftShift, 0.05f);
        var box = Object.FindObjectOfType<SFGiftBox>();
        LevelScene.Contact(goo, box.GetComponent<Collider2D>(), Vector2.up);
        Run(1.3f);
        Assert.False(box);
        Assert.Equal(1 + 2 + 1, Object.FindObjectsOfType<SFCollectible>().Length); // the level's, the enemy's drops, the box's
    }

    [Fact]
    public void InjuryTakesAHeartThenDeathCountsAndReloadsTheLevelAfterTheFade()
    {
        var goo = Play();
        var enemy = Object.FindObjectOfType<SFEnemy>().GetComponent<Collider2D>();
        Run(0.2f);
        // A side contact with the enemy costs a heart, and its HUD slot turns off.
        LevelScene.Contact(goo, enemy, Vector2.right);
        Assert.Equal(1, goo.Health);
        Assert.Equal("HeartOff", goo.HUD.Hearts[1].sprite.name);
        LevelScene.Contact(goo, enemy, Vector2.right);
        Assert.Equal(1, goo.Health); // invincible for a while

        // After 2.6 s of cover, a third contact kills the goo and counts one death. The level
        // reloads between 2.9 and 3.1 s later with a new goo at 2 health, and the death count
        // stays 1 across the reload.
        Run(2.6f);
        LevelScene.Contact(goo, enemy, Vector2.right);
        Assert.True(goo.IsDead());
        Assert.Equal(1, SFGooGlobals.DeathCount);
        Run(2.9f);
        Assert.Same(goo, SFGooGlobals.FindGoo());
        Run(0.2f);
        Assert.NotSame(goo, SFGooGlobals.FindGoo());
        Assert.Equal(2, SFGooGlobals.FindGoo().Health);
        Assert.Equal(1, SFGooGlobals.DeathCount);
    }

    [Fact]
    public void CollectibleCountsOnTheHudAndTheMagnetPullsItIn()
    {
        // With Attractiveness stored as 0, the magnet radius is 1.8. The magnet trigger turns the
        // collectible into a dynamic body moving toward the goo.
        var goo = Play(setup: () => KeyValueStorage.SetValue("Attractiveness", "0"));
        Assert.Equal(1.8f, goo.MagnetCollider.radius, 3);
        var collectible = Object.FindObjectOfType<SFCollectible>();
        collectible.SendMessage("OnTriggerEnter2D", goo.MagnetCollider);
        Run(0.1f);
        var body = collectible.GetComponent<Rigidbody2D>();
        Assert.False(body.isKinematic);
        Assert.True(body.velocity.x < 0f); // towards the goo on its left

        // Only a ball's trigger takes the collectible, which raises the count to 1 and updates the
        // HUD text.
        collectible.SendMessage("OnTriggerEnter2D", Ball(goo));
        Run(0.1f);
        Assert.Equal(1, goo.CollectibleCount);
        Assert.Equal("1/3", goo.HUD.CollectibleText.text);
    }

    [Fact]
    public void WaterChangesDragGravityAndMusicUntilLeft()
    {
        var goo = Play();
        var water = Object.FindObjectOfType<SFWater>();
        // Every ball enters the water, which gives drag 4, gravity scale 1.5 and the underwater
        // snapshot. A single ball leaving restores drag 0, gravity 3 and the normal snapshot.
        for (var i = 0; i < goo.Balls.Length; i++) water.SendMessage("OnTriggerEnter2D", Ball(goo, i));
        Assert.All(goo.BallRigs, b => Assert.Equal((4f, 1.5f), (b.drag, b.gravityScale)));
        Assert.Same(AudioScene.UnderWaterSnapshot, AudioScene.Mixer.Snapshot);

        water.SendMessage("OnTriggerExit2D", Ball(goo));
        Assert.All(goo.BallRigs, b => Assert.Equal((0f, 3f), (b.drag, b.gravityScale)));
        Assert.Same(AudioScene.NormalSnapshot, AudioScene.Mixer.Snapshot);

        // A fast fall onto the surface splashes, and the waves die down again.
        foreach (var rig in goo.BallRigs) rig.velocity = new Vector2(0f, -12f);
        Engine.Step();
        // The ball is placed at the surface height at x −25 before its trigger fires. Ten seconds
        // later, every mesh vertex lies between −7 and 2.
        Ball(goo).transform.position = new Vector3(-25f, water.transform.position.y, 0f);
        water.SendMessage("OnTriggerEnter2D", Ball(goo));
        Run(10f);
        Assert.All(water.GetComponent<MeshFilter>().sharedMesh.vertices, v => Assert.InRange(v.y, -7f, 2f));
    }

    [Fact]
    public void MountTakesOverTheButtonsFliesAndSmashDismounts()
    {
        var goo = Play();
        var mount = Object.FindObjectOfType<SFMount>();
        // The goo rolls on a ground contact before the mount trigger. Once mounted, the jump
        // button is hidden.
        Run(0.5f);
        LevelScene.Contact(goo, new GameObject("Ground").AddComponent<BoxCollider2D>(), Vector2.up); // rolls in on the ground
        Run(0.05f);
        mount.SendMessage("OnTriggerEnter2D", Ball(goo));
        Assert.Same(mount, goo.GetMount());
        Assert.False(goo.HUD.JumpButton.gameObject.activeSelf);

        // After 1.7 s, the right button sits anchored to the right edge at (−72, 180) and moves
        // the mount right.
        Run(1.7f);
        var right = (RectTransform)goo.HUD.RightButton.transform;
        Assert.True(right.gameObject.activeSelf);
        Assert.Equal((new Vector2(1f, 0f), new Vector2(-72f, 180f)), (right.anchorMin, right.anchoredPosition));
        Press(KeyCode.RightArrow, 0.3f);
        Assert.True(mount.GetComponent<Rigidbody2D>().velocity.x > 0f);

        // Smash leaves the mount and brings the jump button back.
        Press(KeyCode.LeftShift, 0.05f);
        Assert.Null(goo.GetMount());
        Assert.True(goo.HUD.JumpButton.gameObject.activeSelf);
    }

    [Fact]
    public void CheckpointReachedOnFootAfterAMountedOneRespawnsTheGooOnFoot()
    {
        var goo = Play();
        var mount = Object.FindObjectOfType<SFMount>();
        var first = Object.FindObjectOfType<SFCheckPoint>();
        var second = Object.Instantiate(first.gameObject, new Vector3(25f, 0f, 0f), Quaternion.identity); // a later checkpoint
        Run(0.5f);
        mount.SendMessage("OnTriggerEnter2D", Ball(goo));
        // The mount's collider reaches the first checkpoint. A ball reaches the second one after
        // dismounting, and the respawn is on foot, 2 above it at (25, 2).
        first.SendMessage("OnTriggerEnter2D", mount.MountedCollider);
        Run(1.7f);
        Press(KeyCode.LeftShift, 0.05f); // Smash dismounts
        second.SendMessage("OnTriggerEnter2D", Ball(goo));
        goo.Die();
        Run(3.1f);
        goo = SFGooGlobals.FindGoo();
        Assert.Null(goo.GetMount());
        Assert.Equal(new Vector3(25f, 2f, 0f), goo.transform.position);
    }

    [Fact]
    public void AbilityUpgradeBuysAndLevelsWithCrystalsReachesTheGooIsStoredAndResetRefunds()
    {
        // Two IncreaseMaxHealth upgrades use up all three crystals. Each adds a heart slot, giving
        // four and then five of six, and Vitality is stored as 1.
        var goo = Play(setup: () => Crystals(3));
        var failed = 0;
        SFEventDelegator.AddListener<SFAbility>(SFEventTypes.AbilityUpdateFailed, a => failed++);
        SFEventDelegator.Broadcast(SFEventTypes.AbilityUpgradeRequest, SFAbilityTypes.IncreaseMaxHealth);
        Assert.True(goo.HUD.Hearts[3].gameObject.activeSelf); // a fourth heart slot
        SFEventDelegator.Broadcast(SFEventTypes.AbilityUpgradeRequest, SFAbilityTypes.IncreaseMaxHealth);
        Assert.Equal(new[] { true, true, true, true, true, false }, goo.HUD.Hearts.Select(h => h.gameObject.activeSelf));
        Assert.Equal("1", KeyValueStorage.GetValue("Vitality"));
        Assert.Equal(0, SFAbilityManager.Instance.GetRemainingCrystals());

        // A third request with no crystals left raises AbilityUpdateFailed once and leaves the
        // level unchanged.
        SFEventDelegator.Broadcast(SFEventTypes.AbilityUpgradeRequest, SFAbilityTypes.IncreaseMaxHealth);
        Assert.Equal(1, failed);
        Assert.Equal("1", KeyValueStorage.GetValue("Vitality"));

        // Reset stores −1 and gives back all three crystals.
        SFEventDelegator.Broadcast(SFEventTypes.AbilityResetRequest, SFAbilityTypes.IncreaseMaxHealth);
        Assert.Equal("-1", KeyValueStorage.GetValue("Vitality"));
        Assert.Equal(3, SFAbilityManager.Instance.GetRemainingCrystals());
    }

    [Fact]
    public void AbilityStoredPastItsLevelTableRestoresAtItsTopLevel()
    {
        var goo = Play(setup: () => KeyValueStorage.SetValue("Vitality", "5")); // from a longer table of levels
        // Level 5 is past the table, so the ability takes its top level: all six heart slots and
        // the description "Vitality +3".
        Assert.Equal(new[] { true, true, true, true, true, true }, goo.HUD.Hearts.Select(h => h.gameObject.activeSelf));
        Assert.Equal("Vitality +3", SFAbilityManager.Instance.GetAbility(SFAbilityTypes.IncreaseMaxHealth).GetCurrentLevelDescription());
    }

    [Fact]
    public void AbilityWheelDragSnapsToAnAbilityAndACrystalUpgradesIt()
    {
        var start = StartMain();
        PlayerPrefs.SetInt("PISNormalCompleted6", 1); // the crystal of level 6, a boss level (normal mode only)
        // The second-play flag sends Play to the map, and the upgrade dialog opens once the fade
        // is over.
        KeyValueStorage.SetValue("secondPlay", "True");
        Click(start.PlayButton);
        Run(4f);
        Click(start.MapScreen.MapUpgradeButton);
        Run(1f);
        var wheel = start.MapScreen.UpgradeDialog.GetComponentInChildren<SFAbilitiesWheelContainer>();
        // The drag runs from 100 units right of the centre (640, 360) to the point at 100° on a
        // circle of radius 100. On release, the wheel snaps to 90°, where Vitality sits at level 0
        // of 3.
        wheel.OnPointerDown(Pointer(740f, 360f));
        wheel.OnDrag(Pointer(640f + 100f * Mathf.Cos(100f * Mathf.Deg2Rad), 360f + 100f * Mathf.Sin(100f * Mathf.Deg2Rad)));
        wheel.OnPointerUp(Pointer(623f, 458f));
        Run(1f);
        Assert.Equal(90f, wheel.transform.eulerAngles.z, 1);
        Assert.Equal("Vitality <color=white>[Level 0/3]</color>", wheel.AbilityNameText.text);
        Assert.Equal(LocalizationEditor.LEManager.GetLocString("ability_vitality_description"), wheel.AbilityDescriptionText.text);

        // Tapping the crystal spends it on the shown ability: Vitality becomes level 1 of 3 and is
        // stored as 0.
        Object.FindObjectOfType<SFCrystal>().OnPointerDown(Pointer(640f, 120f));
        Run(0.6f);
        Assert.Equal("Vitality <color=white>[Level 1/3]</color>", wheel.AbilityNameText.text);
        Assert.Equal("0", KeyValueStorage.GetValue("Vitality"));

        var slot = wheel.transform.Find("Ability2").GetComponent<SFAbilityGui>(); // a tap turns its slot into place, the centre against it
        slot.OnPointerDown(Pointer(440f, 360f));
        slot.OnPointerUp(Pointer(440f, 360f));
        // Once 1.5 s have passed, the wheel and its centre container both stand at 180°.
        Run(1.5f);
        Assert.Equal((180f, 180f), (Mathf.Round(wheel.transform.eulerAngles.z), Mathf.Round(wheel.CenterGooContainer.eulerAngles.z)));
    }

    [Fact]
    public void KeyboardOrConnectedPadProfileIsChosenAndARemappedKeyLoadsOnTheNextStart()
    {
        var goo = Play();
        // The keyboard is chosen at start. A known pad name switches the device within 0.6 s and
        // shows the HUD's controller object, and the pad's first axis rolls the goo.
        Assert.True(SFInputManager.Instance.IsInputDeviceKeyboard());
        Input.JoystickNames = new[] { "Generic Gamepad" };
        Run(0.6f);
        Assert.Equal("Generic Gamepad", SFInputManager.Instance.GetInputDeviceDisplayName());
        Assert.True(goo.HUD.ControllerGameObject.activeSelf);
        Input.SetAxis("Joystick Axis 1", 1f); // the stick rolls the goo right, then left
        Run(0.3f);
        Assert.True(goo.GetAverageVelocity().x > 0f);
        Input.SetAxis("Joystick Axis 1", -1f);
        Run(0.5f);
        Assert.True(goo.GetAverageVelocity().x < 0f);
        Input.SetAxis("Joystick Axis 1", 0f);

        var machine = GameObject.Find("Machine");
        // A clip played through the Machine's default source lets the test check that pausing
        // stops audio and resuming restarts it.
        machine.SendMessage("PlaySound", new AudioClip());
        var sound = machine.transform.Find("DefaultAudioSource").GetComponent<AudioSource>();
        Press(KeyCode.JoystickButton7); // paused, then paused again by the new pad's controls window
        Input.JoystickNames = new[] { "Acme Pad" }; // no profile: its controls are asked for
        Run(0.6f);
        Assert.True(goo.HUD.ControlsMenuWindow.IsWindowVisible());
        Assert.False(sound.isPlaying); // paused with the game
        // Each action is given the joystick button matching its enum value; for example, MoveRight
        // gets JoystickButton1, which is checked after the reload.
        foreach (SFControlGameAction action in Enum.GetValues(typeof(SFControlGameAction)))
        {
            Press(KeyCode.JoystickButton0 + (int)action, 0.35f);
        }
        Assert.False(goo.HUD.ControlsMenuWindow.IsWindowVisible());
        Program.Click(goo.HUD.PauseMenu.transform.Find("ResumeButton"));
        Run(0.6f);
        Assert.True(sound.isPlaying);

        // After the reload, the pad's controls are not asked for again, and the assigned button
        // drives the right HUD button.
        Application.LoadLevel(LevelScene.PlayerLevel);
        Run(0.6f);
        goo = SFGooGlobals.FindGoo();
        Assert.False(goo.HUD.ControlsMenuWindow.IsWindowVisible());
        Input.SetKey(KeyCode.JoystickButton1, true); // MoveRight
        Run(0.1f);
        Assert.True(goo.HUD.ButtonHandler.IsButtonDown(goo.HUD.RightButton));
    }

    [Fact]
    public void NewPadsControlsWindowClosesByTheBackKeyAndByItsButton()
    {
        var window = Play().HUD.ControlsMenuWindow;
        Input.JoystickNames = new[] { "Acme Pad" };
        Run(0.6f);
        Input.JoystickNames = new string[0]; // unplugged while its controls are asked: the window stays, on the keyboard
        Run(0.6f);
        // Escape on the keyboard closes the controls window.
        Press(KeyCode.Escape, 0.05f);
        Assert.False(window.IsWindowVisible());

        var hud = Object.FindObjectOfType<SFHUD>();
        Press(KeyCode.P, 0.05f); // paused: the window resumes the game, and holds its input while open
        Run(0.5f);
        Input.JoystickNames = new[] { "Acme Pad" };
        Run(0.6f);
        Assert.True(window.IsWindowVisible());
        Assert.False(hud.GetComponent<CanvasGroup>().interactable);
        // While the window is open, the HUD is not interactable. Closing it gives input back, and
        // within 1 s the game is no longer paused.
        Click(window.CloseButton);
        Assert.False(window.IsWindowVisible());
        Run(1f);
        Assert.True(hud.GetComponent<CanvasGroup>().interactable && !hud.Paused);
    }

    [Fact]
    public void TouchPressesAHudButtonAndTheVirtualPadSetsTheBodyState()
    {
        var goo = Play();
        Run(0.3f);
        // A touch at (280, 100) presses the HUD's right button and rolls the goo right.
        Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(280f, 100f), phase = TouchPhase.Began });
        Run(0.2f);
        Assert.True(goo.HUD.ButtonHandler.IsButtonDown(goo.HUD.RightButton));
        Assert.True(goo.GetAverageVelocity().x > 0f);

        goo.HUD.VirtualPadLeft.gameObject.SetActive(true); // as shown on a phone
        // On the virtual pad, a touch at y 342 gives the soft state, and moving it 20 higher gives
        // EyeState 1.
        Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(100f, 342f), phase = TouchPhase.Began });
        Run(0.1f);
        Assert.Equal(0, goo.anim.GetInteger("EyeState")); // soft
        Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(100f, 362f), phase = TouchPhase.Moved });
        Run(0.1f);
        Assert.Equal(1, goo.anim.GetInteger("EyeState")); // normal: near the pad's middle
    }

    [Fact]
    public void HudShowsTimeAndTheTimeTrialEndsTheLevelAtZero()
    {
        // The time trial starts with 3 s. After 1.1 s the HUD shows 1, the countdown shows 00:01
        // for the 1.9 s left, and the collectibles display is hidden.
        var goo = Play(setup: () =>
        {
            SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
            SFGooGlobals.TimeTrialTime = 3f;
        });
        Run(1.1f);
        Assert.Equal("1", goo.HUD.TimeText.text);
        Assert.Equal("00:01", goo.HUD.TimeCountDownObject.GetComponentInChildren<Text>().text);
        Assert.False(goo.HUD.CollectiblesGameObject.activeSelf);

        var thrown = "";
        // Exceptions logged while the clock runs out are collected. At zero the level ends with
        // none: the HUD and input are off, and the level counts one completion.
        Application.logMessageReceived += (text, stack, type) => thrown += type == LogType.Exception ? text : "";
        Run(2f);
        Assert.Equal("", thrown);
        Assert.False(goo.HUD.gameObject.activeSelf);
        Assert.False(goo.HasInput);
        Assert.Equal(1, PlayerPrefs.GetInt("PISNumTimesLevelCompleted2"));
    }

    [Fact]
    public void PauseStopsTimeAndShowsTheLevelAndResumeRestoresIt()
    {
        // A LevelUp world holding Level2 gives the pause menu a level to name.
        var goo = Play(setup: () =>
        {
            var world = new World("main");
            world.AddInnerWorld(new Level("Level2"));
            SoomlaLevelUp.Initialize(world);
        });
        Run(1.5f);
        // P pauses the game, setting the time scale to 0. The menu shows the level name, 0 of 4
        // collectibles, the 00:01 time and no deaths.
        Press(KeyCode.P, 0.05f);
        Run(0.5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(goo.HUD.PauseMenu.GetComponent<Animator>().GetBool("IsVisible"));
        Assert.Equal(new[] { "Level 2", "0/4", "00:01", "0" },
            new[] { goo.HUD.LevelNameText, goo.HUD.FinalCollectiblesText, goo.HUD.FinalTimeText, goo.HUD.DeathCountText }.Select(t => t.text));

        // Resume is clicked through a pointer event. After 1.1 s time runs again and the menu is
        // off.
        goo.HUD.PauseMenu.transform.Find("ResumeButton").GetComponent<Button>().OnPointerClick(Pointer(540f, 250f));
        Run(1.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(goo.HUD.PauseMenu.activeSelf);
    }

    [Fact]
    public void CameraFollowsTheGooAndHoldsAtACameraPoint()
    {
        var goo = Play();
        var camera = Camera.main.transform;
        goo.transform.position = new Vector3(10f, 2f, 0f); // where physics would have rolled it
        Run(3f);
        // After 3 s, the camera follows the goo to within 1 unit in x.
        Assert.InRange(camera.position.x, 9f, 11f);

        // With the goo near x 52, the camera holds at (50, 4, −15) instead of following it.
        goo.transform.position = new Vector3(52f, 3f, 0f);
        Run(3f);
        Assert.Equal(50f, camera.position.x, 1);
        Assert.Equal(4f, camera.position.y, 1);
        Assert.Equal(-15f, camera.position.z, 1);

        // A smash landing shakes the camera for a second; then it is back where it held.
        var held = camera.position;
        Press(KeyCode.LeftShift, 0.05f);
        LevelScene.Contact(goo, new GameObject("Ground").AddComponent<BoxCollider2D>(), Vector2.up);
        Run(1.05f);
        // The shake from the smash landing is over within 1.05 s, and the camera returns to within
        // 0.01 of the held position.
        Assert.True((camera.position - held).magnitude < 0.01f);
    }

    [Fact]
    public void MassChangerWeighsItsItemsOnATaggedTouch()
    {
        var goo = Play();
        var changer = Object.FindObjectOfType<SFMassChanger>();
        // Only a ball's touch weighs the items: the magnet collider leaves the first item's mass
        // at 1, and a ball sets it to 5.
        changer.SendMessage("OnTriggerEnter2D", goo.MagnetCollider);
        Assert.Equal(1f, changer.items[0].GetComponent<Rigidbody2D>().mass);
        changer.SendMessage("OnTriggerEnter2D", Ball(goo));
        Assert.Equal(5f, changer.items[0].GetComponent<Rigidbody2D>().mass);
    }
}
