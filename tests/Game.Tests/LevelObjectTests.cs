/*
 * Checks how level objects, enemies, pickups, the end-of-level gears screen and the cut scenes
 * behave, one xUnit fact per area. Each fact starts a level with Play or loads a scene, moves time
 * forward with Engine.Step or Run, and drives objects directly by sending trigger and clip-event
 * messages or calling their handlers. It then asserts on transforms, animator parameters,
 * PlayerPrefs, KeyValueStorage and SteamUserStats. The private helpers hold steps several facts
 * share: saved progress, a smash, and the gears screen's clip events fired in a fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Program;
using static Session;

public class LevelObjectTests
{
    /// <summary>
    /// Looks up a scene object by name and returns its T component. If no active object has that
    /// name, GameObject.Find gives null and the call throws instead of failing an assertion.
    /// </summary>
    private static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>Saved progress of <paramref name="count"/> completed levels, each holding its crystal.</summary>
    private static void Crystals(int count)
    {
        // Writes saved progress for every level, not only the first count. Keys use the 1-based id
        // i+1 while the loop runs from 0. For example, Crystals(1) sets the three completion flags
        // ending in 1 to 1 and every later flag to 0.
        PlayerPrefs.SetInt("PIMNumLevels", Scenes.LevelCount);
        for (var i = 0; i < Scenes.LevelCount; i++)
        {
            PlayerPrefs.SetInt("PIMLevelUniqueId" + i, i + 1);
            // A flag is written for each level and mode, zeros included, so any earlier value
            // under those keys is overwritten.
            foreach (var mode in new[] { "Normal", "Survival", "TimeTrial" }) PlayerPrefs.SetInt("PIS" + mode + "Completed" + (i + 1), i < count ? 1 : 0);
        }
    }

    /// <summary>The smash key held until the goo smashes, then its balls touch <paramref name="other"/> from above.</summary>
    private static void Smash(SFGoo goo, Component other)
    {
        // The binding is stored as a KeyCode member name and parsed back here. Enum.Parse throws
        // if the name is not a KeyCode member.
        var key = (KeyCode)System.Enum.Parse(typeof(KeyCode), SFInputManager.Instance.GetKeyCode(SFControlGameAction.Smash));
        Input.SetKey(key, true);
        // Steps at most 60 frames and stops as soon as the goo reports a smash. If 60 frames are
        // not enough, the assertion after the key is released fails.
        for (var i = 0; i < 60 && !goo.IsSmashing(); i++) Engine.Step();
        Input.SetKey(key, false);
        Assert.True(goo.IsSmashing());
        // The contact is reported with an upward normal, so the target sees the goo's balls land
        // on it from above.
        LevelScene.Contact(goo, other.GetComponent<Collider2D>(), Vector2.up);
    }

    /// <summary>The goo reaches the level's end; the gears screen comes up, its clip's events count the gear and show the buttons.</summary>
    private static SFEndlevelgears Finish(SFGoo goo)
    {
        // The end trigger gets one of the goo's ball colliders directly, so no physics contact is
        // needed to finish the level.
        GameObject.Find("LevelEnd").SendMessage("OnTriggerEnter2D", Ball(goo));
        return CountGears();
    }

    /// <summary>
    /// Waits for the gears screen to appear, sets its count, then fires the clip events in the
    /// order its clip would. FindObjectOfType gives null if the screen has not come up within 1.1
    /// s, and the SendMessage after it then throws.
    /// </summary>
    private static SFEndlevelgears CountGears()
    {
        Run(1.1f);
        var gears = Object.FindObjectOfType<SFEndlevelgears>();
        gears.SendMessage("SetCount");
        Run(2.5f);
        foreach (var clipEvent in new[] { "WhiteGear", "Connectgears", "EndSorting", "EmbedCap" }) gears.SendMessage(clipEvent);
        Run(6f);
        return gears;
    }

    /// <summary>A click on <paramref name="button"/> (if any), then the loader's clip event that starts the load.</summary>
    private static void ClickAndLoad(Component button)
    {
        // A null button skips the click. The map fact passes null because its own clicks have
        // already started the load.
        if (button != null) Program.Click(button);
        // Sends the loader the event its clip would fire. The asserts that follow need the load
        // started this way.
        SFGooLevelLoader.GetInstance().SendMessage("OnStartLoading");
        Run(0.1f);
    }

    [Fact]
    public void MoversFollowTheirPointsWithWaitsBackAndForthAndLooping()
    {
        // Play is passed level 3, the same level most of the facts below use.
        Play(3);
        var elevator = GameObject.Find("Elevator").transform;
        var carousel = GameObject.Find("Carousel").transform;
        Run(0.9f);
        // After 0.9 s the elevator is still at its first point, so it waits there before moving.
        Assert.Equal(0f, elevator.position.y);
        var top = 0f;
        var cornerVisited = false;
        var backAtStart = false;
        // The loop adds Engine.FrameTime each pass, so it steps about 4 / FrameTime frames. Float
        // rounding can add one more frame.
        for (var t = 0f; t < 4f; t += Engine.FrameTime)
        {
            Engine.Step();
            top = Mathf.Max(top, elevator.position.y);
            // The carousel must reach (-8, 10) first. backAtStart only turns true if it then comes
            // back to (-12, 6), which proves it loops rather than stopping.
            cornerVisited |= (carousel.position - new Vector3(-8f, 10f, 0f)).magnitude < 0.2f;
            backAtStart |= cornerVisited && (carousel.position - new Vector3(-12f, 6f, 0f)).magnitude < 0.2f;
        }
        // The highest point is exactly 5 and the elevator is back at 0 at the end, which shows it
        // goes out and back.
        Assert.Equal(5f, top);
        Assert.True(backAtStart);
        Assert.Equal(0f, elevator.position.y, 3);
    }

    [Fact]
    public void ButtonAndLeverActivateTheirTargetsWhichResetAfterTheirTime()
    {
        var goo = Play(3);
        var ball = Ball(goo);
        var door = GameObject.Find("Door").transform;
        var beam = Find<LineRenderer>("ButtonBeam");
        var gate = Find<Animator>("Gate");
        var button = Find<SFButtonTrigger>("PressureButton");
        // The stay handler is called every frame for 1.2 s to keep the button held down. Its
        // targets are then checked: the door raised to 4, the beam and its Zap collider off, the
        // turntable at 45 degrees, the gate's activated flag set.
        for (var t = 0f; t < 1.2f; t += Engine.FrameTime)
        {
            button.OnTriggerStay2D(ball);
            Engine.Step();
        }
        Assert.Equal(4f, door.position.y, 3);
        Assert.False(beam.enabled);
        Assert.False(beam.transform.Find("Zap").GetComponent<Collider2D>().enabled);
        Assert.Equal(45f, Find<Rigidbody2D>("TurnTable").rotation, 3);
        Assert.True(gate.GetBool("OnActivated") && !gate.GetBool("OnDeactivated"));
        // 1.6 s without a press is enough for every target to go back to where it started.
        Run(1.6f);
        Assert.Equal(0f, door.position.y, 3);
        Assert.True(beam.enabled);
        Assert.True(gate.GetBool("OnDeactivated"));

        var lever = Find<SFLever>("Lever");
        var lift = GameObject.Find("Lift").transform;
        // The lever is turned to 10 before the collision so the notifier sees it thrown. The lift
        // then rises above 13 and settles back at 10 after 1.5 s more.
        lever.lever.rotation = 10f;
        lever.notifier.OnCollisionEnter2D(new Collision2D { gameObject = goo.Balls[0] });
        Run(0.9f);
        Assert.True(lift.position.y > 13f);
        Run(1.5f);
        Assert.Equal(10f, lift.position.y, 3);
    }

    [Fact]
    public void BeamKeepsItsScheduleAndFanAndValveActByTheirAngle()
    {
        var goo = Play(3);
        var beam = Find<LineRenderer>("Beam");
        var zap = beam.transform.Find("Zap").GetComponent<Collider2D>();
        // The beam's schedule: off at the start, on after 1.1 s, off 2 s later, on again 1 s after
        // that.
        Assert.False(beam.enabled || zap.enabled);
        Run(1.1f);
        Assert.True(beam.enabled && zap.enabled);
        Run(2f);
        Assert.False(beam.enabled || zap.enabled);
        Run(1f);
        Assert.True(beam.enabled);

        var field = Find<SFForceField>("ForceField");
        var ball = goo.BallRigs[0];
        // Velocity is cleared before each stay call, so any upward speed afterwards comes only
        // from the field. It stays at 0 until the fan is turned to 90 degrees and a frame is
        // stepped.
        ball.velocity = Vector2.zero;
        field.OnTriggerStay2D(ball.GetComponent<Collider2D>());
        Assert.Equal(0f, ball.velocity.y);
        GameObject.Find("Fan").transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        Engine.Step();
        ball.velocity = Vector2.zero;
        field.OnTriggerStay2D(ball.GetComponent<Collider2D>());
        Assert.True(ball.velocity.y > 0f);

        var valve = Find<SFValve>("Valve");
        // A valve turned to 90 degrees turns its first object and emission on. At identity
        // rotation both go off again.
        valve.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        Engine.Step();
        Assert.True(valve.GameObjects[0].activeSelf && valve.ParticleSystems[0].enableEmission);
        valve.transform.rotation = Quaternion.identity;
        Engine.Step();
        Assert.False(valve.GameObjects[0].activeSelf || valve.ParticleSystems[0].enableEmission);
    }

    [Fact]
    public void CannonFiresOnItsIntervalsAndItsBallExplodesOnContact()
    {
        var goo = Play(3);
        var cannon = Find<SFProjectileSpawner>("Cannon");
        // Filters by clone name so other SFProjectiles in the scene are not counted. It is a
        // function so every call searches again as balls spawn and get destroyed.
        System.Func<SFProjectile[]> balls = () => Object.FindObjectsOfType<SFProjectile>().Where(p => p.name == "Cannonball(Clone)").ToArray();
        // Nothing at 2.9 s and one ball at 3.1 s, so the first shot falls between them. The second
        // falls between 4.9 s and 5.1 s.
        Run(2.9f);
        Assert.Empty(balls());
        Run(0.2f);
        Assert.Single(balls());
        Assert.True(cannon.anim.GetBool("OnAttack"));
        Run(1.8f);
        Assert.Single(balls());
        Run(0.2f);
        var ball = balls()[0];
        Assert.Equal(2, balls().Length);
        // The ball read here flies left at 10 units per second.
        Assert.Equal(new Vector2(-10f, 0f), ball.GetComponent<Rigidbody2D>().velocity);

        // The hit ball is gone after one frame, leaving only the other ball, and an explosion
        // clone has been spawned.
        ball.gameObject.SendMessage("OnTriggerEnter2D", Ball(goo));
        Engine.Step();
        Assert.Single(balls());
        Assert.NotNull(GameObject.Find("ProjectileExplosion(Clone)"));
    }

    [Fact]
    public void SmashKillsAnEnemyWhoseDropsHomeToTheGoo()
    {
        var goo = Play(3);
        // One completed level is the progress the ability purchase needs here. The assertion fails
        // if BuyAbility returns false.
        Crystals(1);
        Assert.True(SFAbilityManager.Instance.BuyAbility(SFAbilityTypes.EnemyCollectibles));
        Run(0.5f);
        var blob = Find<SFEnemy>("Blob");
        Smash(goo, blob);
        Assert.True(blob.dead);
        Assert.True(blob.GetComponent<Animator>().GetBool("OnDeath"));
        Assert.Null(blob.transform.Find("Shell"));
        // Three drops are expected from the blob, told apart from other collectibles by their
        // clone name.
        var drops = Object.FindObjectsOfType<SFCollectible>().Where(c => c.name == "Collectible(Clone)").ToArray();
        Assert.Equal(3, drops.Length);
        // Drops start on layer 13 and leave it within 0.7 s. In the next 0.2 s they close more
        // than 3 units on the goo's average position.
        Assert.Equal(13, drops[0].gameObject.layer);
        Run(0.7f);
        Assert.NotEqual(13, drops[0].gameObject.layer);
        var distance = (goo.GetAveragePos() - drops[0].transform.position).magnitude;
        Run(0.2f);
        Assert.True((goo.GetAveragePos() - drops[0].transform.position).magnitude < distance - 3f);
        Run(5f);
        // Unity's bool conversion is false for a destroyed object, so this checks that the blob
        // has been removed.
        Assert.False(blob);
    }

    [Fact]
    public void TrapsHurtOrKillTheGooAndKillEnemies()
    {
        var goo = Play(3);
        var ball = Ball(goo);
        var spikes = GameObject.Find("Spikes");
        // One entry into the spikes leaves health at 1 and turns the second heart sprite off. A
        // stay call after it does no more damage.
        spikes.SendMessage("OnTriggerEnter2D", ball);
        Assert.Equal(1, goo.Health);
        Assert.Same(goo.HUD.HeartOff, goo.HUD.Hearts[1].sprite);
        Assert.True(spikes.GetComponent<Animator>().GetBool("OnAttack"));
        spikes.SendMessage("OnTriggerStay2D", ball);
        Assert.Equal(1, goo.Health);

        var crawler = Find<SFEnemy>("Crawler");
        // The same spikes kill an enemy that enters them, not only the goo.
        spikes.SendMessage("OnTriggerEnter2D", crawler.GetComponent<Collider2D>());
        Assert.True(crawler.dead);
        GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", ball);
        Assert.True(goo.IsDead());
    }

    [Fact]
    public void CrawlerPatrolsBetweenWallsAndTentaclesSetOffSnailHooverAndKamikaze()
    {
        var goo = Play(3);
        var crawler = Find<SFCrawler>("Crawler");
        var body = crawler.GetComponent<Rigidbody2D>();
        Run(0.5f);
        // The crawler walks left at 2. Hitting the left wall turns it right, and it stands still
        // until it moves right at 2 two seconds later.
        Assert.Equal(-2f, body.velocity.x);
        crawler.gameObject.SendMessage("OnTriggerEnter2D", GameObject.Find("WallLeft").GetComponent<Collider2D>());
        Assert.Equal(1f, crawler.GetDirection());
        Assert.False(crawler.GetComponent<Animator>().GetBool("IsMoving"));
        Run(2f);
        Assert.Equal(2f, body.velocity.x);

        var tentacle = Ball(goo);
        var snail = Find<SFCrawler>("Snail");
        // A ball collider sent to the snail's sensor plays the part of a tentacle. The snail then
        // speeds up to 20 and cannot be killed.
        snail.transform.Find("Sensor").SendMessage("OnTriggerEnter2D", tentacle);
        Run(0.8f);
        Assert.Equal(20f, snail.MaxVelocity);
        Assert.False(snail.GetComponent<SFEnemy>().CanBeKilled);
        // Four wall hits, alternating left and right with 1.1 s between them, end the snail's run:
        // it can be killed again and slows to 2.
        for (var i = 0; i < 4; i++)
        {
            snail.gameObject.SendMessage("OnTriggerEnter2D", GameObject.Find(i % 2 == 0 ? "WallLeft" : "WallRight").GetComponent<Collider2D>());
            Run(1.1f);
        }
        Assert.True(snail.GetComponent<SFEnemy>().CanBeKilled);
        Assert.Equal(2f, snail.MaxVelocity);

        var hoover = Find<SFHoover>("Hoover");
        hoover.transform.Find("Sensor").SendMessage("OnTriggerEnter2D", tentacle);
        Assert.True(hoover.HooverEffector.enabled);
        // While triggered, the hoover's effector pulls with -20. It switches off again within 3.1
        // s.
        Assert.Equal(-20f, hoover.HooverEffector.forceMagnitude);
        Run(3.1f);
        Assert.False(hoover.HooverEffector.enabled);

        var kamikaze = GameObject.Find("Kamikaze");
        kamikaze.transform.Find("Sensor").SendMessage("OnTriggerEnter2D", tentacle);
        // The kamikaze is moved onto the goo's average position. Its explosion kills it and leaves
        // the goo with 1 health.
        kamikaze.transform.position = goo.GetAveragePos();
        Run(2.1f);
        Assert.True(kamikaze.GetComponent<SFEnemy>().dead);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.Equal(1, goo.Health);
    }

    [Fact]
    public void CrawlerWithoutAnEnemyTurnsAtWalls()
    {
        Play(3);
        // Only the enemy component is removed, so the clone made next is a crawler with no
        // SFEnemy.
        Object.DestroyImmediate(Find<SFEnemy>("Crawler"));
        var crawler = Object.Instantiate(Find<SFCrawler>("Crawler")); // starts without one
        Run(0.5f);
        crawler.gameObject.SendMessage("OnTriggerEnter2D", GameObject.Find("WallLeft").GetComponent<Collider2D>());
        Assert.Equal(1f, crawler.GetDirection());
    }

    [Fact]
    public void SentryFlySnakeMedusaHangerAndMuzzleFrogBehaveAsScripted()
    {
        var goo = Play(3);
        var sentry = Find<SFEnemy>("StaticEnemy");
        var snake = Find<Rigidbody2D>("FlySnake");
        // After 2.1 s the sentry is attacking and cannot be killed, and the fly snake flies
        // up-left at (-3, 6).
        Run(2.1f);
        Assert.False(sentry.CanBeKilled);
        Assert.True(sentry.GetComponent<Animator>().GetBool("attacking"));
        Assert.Equal(new Vector2(-3f, 6f), snake.velocity);
        // Once the snake hits the left wall, the sentry can be killed again within 1 s.
        snake.gameObject.SendMessage("OnTriggerEnter2D", GameObject.Find("WallLeft").GetComponent<Collider2D>());
        Run(1f);
        Assert.True(sentry.CanBeKilled);

        var medusa = Find<Rigidbody2D>("Medusa");
        Assert.Equal(-1f, medusa.velocity.y, 3);
        // The medusa sinks at 1. Pushed down 1.5 more, it turns upward and sets move_up.
        medusa.transform.position += Vector3.down * 1.5f;
        Run(0.5f);
        Assert.True(medusa.velocity.y > 0f && medusa.GetComponent<Animator>().GetBool("move_up"));
        Run(0.6f);
        Assert.Equal(new Vector2(3f, 6f), snake.velocity);

        var hanger = GameObject.Find("Hanger").transform;
        // The hanger is placed 8 above the goo. It drops to about 4 above (checked to whole
        // units), then returns to exactly 8 with its attack flag cleared.
        hanger.position = new Vector3(SFGoo.pos.x, SFGoo.pos.y + 8f, 0f);
        Run(0.6f);
        Assert.Equal(SFGoo.pos.y + 4f, hanger.position.y, 0);
        Assert.True(hanger.GetComponent<Animator>().GetBool("Attack"));
        Run(2.5f);
        Assert.Equal(SFGoo.pos.y + 8f, hanger.position.y, 3);
        Assert.False(hanger.GetComponent<Animator>().GetBool("Attack"));

        var frog = Find<SFCrawler>("MuzzleFrog");
        // Smashing the frog does not kill it. It only loses its cannon: the spawner is off, its
        // speed is 4 and HasCannon is false.
        Smash(goo, frog);
        Assert.False(frog.GetComponent<SFEnemy>().dead);
        Assert.False(frog.GetComponent<SFProjectileSpawner>().enabled);
        Assert.Equal(4f, frog.MaxVelocity);
        Assert.False(frog.GetComponent<Animator>().GetBool("HasCannon"));
    }

    [Fact]
    public void CollectibleIsCountedAndRemovedAndHeartHealsUnlessFull()
    {
        var goo = Play(3);
        var ball = Ball(goo);
        var collectible = GameObject.Find("Collectible").GetComponent<SFCollectible>();
        // The magnet collider only magnetizes the collectible. The two entries by the same ball
        // after it count it once.
        collectible.gameObject.SendMessage("OnTriggerEnter2D", goo.MagnetCollider);
        Assert.True(collectible.Magnetized());
        collectible.gameObject.SendMessage("OnTriggerEnter2D", ball);
        collectible.gameObject.SendMessage("OnTriggerEnter2D", ball);
        Assert.Equal(1, goo.CollectibleCount);
        Run(0.5f);
        // The collectible is destroyed within 0.5 s, and the HUD text then starts with the new
        // count.
        Assert.False(collectible);
        Assert.StartsWith("1/", goo.HUD.CollectibleText.text);

        var hearts = Object.FindObjectsOfType<SFHeartCollectible>();
        // The first heart heals the goo to 3 and lights the third heart. The second heart, picked
        // up at full health, leaves health at 3 and is not destroyed.
        hearts[0].OnTriggerEnter2D(ball);
        Assert.Equal(3, goo.Health);
        Assert.Same(goo.HUD.HeartOn, goo.HUD.Hearts[2].sprite);
        hearts[1].OnTriggerEnter2D(ball);
        Engine.Step();
        Assert.Equal(3, goo.Health);
        Assert.False(hearts[0]);
        Assert.True(hearts[1]);
    }

    [Fact]
    public void SmashedGiftBoxGivesItsItemToTheMagnetAndSkinBoxUnlocksItsSkin()
    {
        var goo = Play(3, Program.Start);
        Crystals(1);
        Assert.True(SFAbilityManager.Instance.BuyAbility(SFAbilityTypes.CollectiblesMagnet));
        Run(0.5f);
        var box = GameObject.Find("GiftBox");
        Smash(goo, box.transform);
        var item = GameObject.Find("Collectible(Clone)");
        // The dropped item appears at the box's position, and the box adds one to StatCrates.
        Assert.Equal(box.transform.position, item.transform.position);
        int crates;
        SteamUserStats.GetStat("StatCrates", out crates);
        Assert.Equal(1, crates);
        item.SendMessage("OnTriggerEnter2D", goo.MagnetCollider);
        Engine.Step();
        // A positive dot product means the item's velocity points toward the magnet.
        Assert.True(Vector2.Dot(item.GetComponent<Rigidbody2D>().velocity, goo.MagnetCollider.transform.position - item.transform.position) > 0f);
        Run(1.3f);
        Assert.False(box);

        // The skin box's unlock is seen as this key going from null to the string "True".
        Assert.Null(KeyValueStorage.GetValue("gs_1"));
        Smash(goo, GameObject.Find("SkinBox").transform);
        Assert.Equal("True", KeyValueStorage.GetValue("gs_1"));
    }

    [Fact]
    public void CheckpointRespawnsTheGooWithCollectedThingsKeptAndCountsItsFirstUse()
    {
        var goo = Play(3, Program.Start);
        var ball = Ball(goo);
        // A collectible and a heart are taken before the checkpoint, to check that both stay
        // collected after the respawn.
        GameObject.Find("Collectible").SendMessage("OnTriggerEnter2D", ball);
        GameObject.Find("Heart").SendMessage("OnTriggerEnter2D", ball);
        Engine.Step();
        var checkpoint = GameObject.Find("CheckPoint");
        checkpoint.SendMessage("OnTriggerEnter2D", ball);
        Assert.True(checkpoint.GetComponent<Animator>().GetBool("OnActivate"));
        // Activating the checkpoint saves a flag for level 3 and adds one to StatCheckpoints.
        Assert.Equal(1, PlayerPrefs.GetInt("Chkp3_1"));
        int stat;
        SteamUserStats.GetStat("StatCheckpoints", out stat);
        Assert.Equal(1, stat);

        GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", ball);
        Run(4f);
        // The goo is looked up again after dying, because the asserts below must read the goo that
        // respawned.
        goo = SFGooGlobals.FindGoo();
        Assert.Equal(new Vector3(19f, 2f, 0f), goo.transform.position);
        Assert.Equal(1, goo.CollectibleCount);
        // The collected count survives the respawn and the taken heart does not come back.
        Assert.Equal(2, Object.FindObjectsOfType<SFCollectible>().Length); // the two left on its slope
        Assert.Single(Object.FindObjectsOfType<SFHeartCollectible>());
        // Entering the checkpoint again after the respawn leaves the stat at 1, so only its first
        // use is counted.
        GameObject.Find("CheckPoint").SendMessage("OnTriggerEnter2D", Ball(goo));
        SteamUserStats.GetStat("StatCheckpoints", out stat);
        Assert.Equal(1, stat);
    }

    [Fact]
    public void LevelEndStopsTheMusicSavesCompletionCountsAchievementsAndShowsTheGears()
    {
        var goo = Play(3, () => { Program.Start(); PlayerPrefs.SetInt("PIMHasTimeTrial3", 0); }); // survival, no time trial
        var music = SFSingleton<SFMusicThemeManager>.Instance.GetComponent<AudioSource>();
        var levelMusic = music.clip;
        var ball = Ball(goo);
        Run(0.6f);
        // Smashing the gift box and the blob adds their drops, so collecting every SFCollectible
        // reaches the level's total.
        Smash(goo, GameObject.Find("GiftBox").transform);
        Smash(goo, Find<SFEnemy>("Blob"));
        Run(0.7f);
        foreach (var collectible in Object.FindObjectsOfType<SFCollectible>()) collectible.gameObject.SendMessage("OnTriggerEnter2D", ball);
        Assert.Equal(goo.TotalCollectibleCount, goo.CollectibleCount);

        var gears = Finish(goo);
        // Finishing swaps the music clip, hides the HUD, saves the level as completed, unlocks
        // level 4 and adds one to StatCollector.
        Assert.NotSame(levelMusic, music.clip);
        Assert.False(goo.HUD.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("PISNormalCompleted3"));
        Assert.Equal(1, PlayerPrefs.GetInt("PISLevelUnlocked4"));
        int collector;
        SteamUserStats.GetStat("StatCollector", out collector);
        Assert.Equal(1, collector);
        // The bar is full. Image.fillAmount is clamped to 1, while the text still shows all 6
        // against the target of 4.
        Assert.Equal(1f, gears.count_bars[0].fillAmount);
        Assert.Equal("6/4", gears.count_text[0].text);
        Assert.True(gears.anim.GetBool("showbuttons"));
        Assert.True(gears.NextModeButton.gameObject.activeSelf);
        Assert.Equal(2, gears.gear_dummies.Count(d => d.childCount > 0)); // normal and survival gears

        // The next-mode button reloads level 3 in survival mode with a new goo.
        ClickAndLoad(gears.NextModeButton);
        Assert.Equal(SFGooPlayMode.Survival, SFGooGlobals.GooPlayMode);
        Assert.Equal("3", Application.loadedLevelName);
        Assert.NotSame(goo, SFGooGlobals.FindGoo());

        // A time trial that runs out (75 s here) neither unlocks nor makes the map's upgrade button glow.
        Play(3, () => { Program.Start(); SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial; });
        // One second past the time limit, so the trial has run out before the gears screen is
        // counted.
        Run(76f);
        gears = CountGears();
        // A trial that runs out shows the time-is-up sprite.
        Assert.Same(gears.time_is_up, gears.level_complete[0].sprite);
        Assert.False(gears.anim.GetBool("unlock") || SFGooGlobals.GainedCrystal);

        // A level with no collectibles (the final boss's, its end reached) has reached its target of 0.
        gears = Finish(Play(LevelObjects.FinalBossLevel, Program.Start));
        // With nothing to collect the text reads 0/0, and success is still set.
        Assert.Equal("0/0", gears.count_text[0].text);
        Assert.True(gears.anim.GetBool("success"));
    }

    [Fact]
    public void GearsScreenWithoutTheGooSetsItselfUpForItsModes()
    {
        // The fields are set on the HUD's gears prefab before it is copied, so the copy starts
        // with them.
        var prefab = Play(3, Program.Start).HUD.end_level.GetComponent<SFEndlevelgears>();
        prefab.normal_mode = false; // hard mode and time trial: two gears, the second one timed out
        prefab.current_gear = 1;
        prefab.time_elapsed = 6f;
        // Destroy takes effect at the end of the frame, so a frame is stepped before the copy is
        // made without any goo.
        foreach (var goo in Object.FindObjectsOfType<SFGoo>()) Object.Destroy(goo.gameObject);
        Engine.Step();
        var gears = Object.Instantiate(prefab);
        Engine.Step();
        Assert.Equal(2, gears.anim.GetInteger("gear")); // the time gear
    }

    [Fact]
    public void GearsRetryReplaysTheLevelAndNextGoesToTheMap()
    {
        var goo = Play(3, Program.Start);
        var gears = Finish(goo);
        Assert.Equal("0/4", gears.count_text[0].text); // nothing collected
        // Retry reloads level 3 in normal mode with a new goo. Next then loads the main scene,
        // where the map screen appears within 1 s.
        ClickAndLoad(gears.RetryButton);
        Assert.Equal("3", Application.loadedLevelName);
        Assert.NotSame(goo, SFGooGlobals.FindGoo());
        Assert.Equal(SFGooPlayMode.Normal, SFGooGlobals.GooPlayMode);

        ClickAndLoad(Finish(SFGooGlobals.FindGoo()).NextButton);
        Assert.Equal("main", Application.loadedLevelName);
        Run(1f);
        Assert.NotNull(Object.FindObjectOfType<SFMapScreen>());
    }

    [Fact]
    public void SecretRoomIsRememberedAndCountedOnce()
    {
        var goo = Play(3, Program.Start);
        GameObject.Find("SecretRoom").SendMessage("OnTriggerEnter2D", Ball(goo));
        // Two different balls enter, but the room is saved once for level 3.
        GameObject.Find("SecretRoom").SendMessage("OnTriggerEnter2D", Ball(goo, 1));
        Assert.Equal(1, PlayerPrefs.GetInt("SecretRoom3_1"));
        Application.LoadLevel("3");
        Run(0.1f);
        // After reloading the level, entering again leaves StatSecretRooms at 1.
        GameObject.Find("SecretRoom").SendMessage("OnTriggerEnter2D", Ball());
        int rooms;
        SteamUserStats.GetStat("StatSecretRooms", out rooms);
        Assert.Equal(1, rooms);
    }

    [Fact]
    public void BossFightsShowTheHealthBarAndTheBossDeathEndsTheLevelInItsCutScene()
    {
        // Both boss levels go through the same steps. Only the final boss's goo is hurt first, and
        // the asserts further down branch on that.
        foreach (var level in new[] { LevelObjects.Boss3Level, LevelObjects.FinalBossLevel })
        {
            var goo = Play(level, Program.Start);
            var bar = goo.HUD.HealthBar;
            var boss = Object.FindObjectsOfType<SFEnemy>().Single(e => e.IsBoss);
            var hurt = level == LevelObjects.FinalBossLevel; // hit by its spike ball: no completion, no unlock
            if (hurt) Object.Instantiate(Object.FindObjectOfType<SFFinalBoss>().spike_ball).SendMessage("OnTriggerEnter2D", Ball(goo));
            Assert.True(bar.gameObject.activeSelf);
            // The bar is full before the first smash, even after the goo was hurt.
            Assert.Equal(1f, bar.FillImage.fillAmount);
            // The boss is made open to damage directly. Three smashes, 0.6 s apart, empty its bar,
            // and the first leaves two thirds.
            boss.BossVulnerable = true;
            for (var hit = 1; hit <= 3; hit++)
            {
                Smash(goo, boss);
                Run(0.6f);
                if (hit == 1) Assert.Equal(2f / 3f, bar.FillImage.fillAmount, 3);
            }
            Assert.Equal(0f, bar.FillImage.fillAmount);
            if (level == LevelObjects.Boss3Level)
            {
                var boss3 = Object.FindObjectOfType<SFBoss3>();
                // The Boss3 clip events fire in order. Junior is spawned and the parts broken
                // before the death event hands over to the gears screen.
                boss3.SendMessage("Break"); // the clip's events
                boss3.SendMessage("SpawnJunior");
                Engine.Step();
                Assert.True(boss3.anim && !boss3.breakable_parts[0].gameObject.activeSelf);
                Assert.NotNull(GameObject.Find("Junior(Clone)"));
                boss3.SendMessage("OnDeathAnimationFinished");
            }
            var gears = CountGears();
            Assert.Same(gears.boss_defeated, gears.level_complete[0].sprite);
            // Unlocking and gaining a crystal both depend on the goo not being hurt. The
            // achievement is granted either way.
            Assert.Equal(!hurt, gears.anim.GetBool("unlock"));
            Assert.Equal(!hurt, SFGooGlobals.GainedCrystal);
            Run(2.5f);
            // 2.5 s after the gears screen, each boss level loads its own cut scene.
            Assert.Equal(level == LevelObjects.Boss3Level ? "boss3" : "ending", Application.loadedLevelName);
            Assert.Equal(hurt ? 0 : 1, PlayerPrefs.GetInt("PISNormalCompleted" + level));
            bool counted;
            SteamUserStats.GetAchievement(level == LevelObjects.Boss3Level ? "Boss3" : "Boss4", out counted);
            Assert.True(counted);
        }
    }

    [Fact]
    public void CutScenesPickTheEndingByCrystalsRememberTheyWereSeenAndReturn()
    {
        Session.Fresh();
        Scenes.Register();
        Application.LoadLevel("intro");
        Run(0.5f);
        var intro = Object.FindObjectOfType<SFCutScene>();
        Assert.True(intro.GetComponent<Animator>().enabled);
        // The tap goes to the touch notifier, then the skip button is clicked. The intro is then
        // saved as viewed and level 1 loads.
        intro.GetComponent<SFTouchNotifier>().OnPointerClick(new PointerEventData(EventSystem.current));
        Program.Click(intro.GetComponentInChildren<SFTheButton>());
        Engine.Step();
        Assert.Equal("true", KeyValueStorage.GetValue("Intro_viewed"));
        Assert.Equal("1", Application.loadedLevelName);

        // 18 and 17 sit on either side of the good-ending threshold, so both branches of the
        // ending run.
        foreach (var crystals in new[] { 18, 17 })
        {
            Session.Fresh();
            Scenes.Register();
            Crystals(crystals);
            Application.LoadLevel("ending");
            Run(0.5f);
            var ending = Object.FindObjectOfType<SFCutScene>();
            // The ending's clip events fire in this order to choose and start an ending.
            foreach (var clipEvent in new[] { "OnDecideEndingClip", "OnDecideEnding", "OnIntroFinished" }) ending.SendMessage(clipEvent);
            // With 18 crystals the Ending parameter is 1 and the first object listed in
            // DisableObjectsOnBadEnding stays active. With 17 it is 0 and the object is off.
            Assert.Equal(crystals >= 18 ? 1 : 0, ending.GetComponent<Animator>().GetInteger("Ending"));
            Assert.Equal(crystals >= 18, ending.DisableObjectsOnBadEnding[0].activeSelf);
            Run(2.6f);
            // Only the good ending moves on to the credits by itself within 2.6 s. Holding the
            // mouse button for 0.6 s reaches the credits in both cases.
            Assert.Equal(crystals >= 18 ? "credits" : "ending", Application.loadedLevelName);
            Input.SetKey(KeyCode.Mouse0, true);
            Run(0.6f);
            Input.SetKey(KeyCode.Mouse0, false);
            Assert.Equal("credits", Application.loadedLevelName);
            Assert.Equal("true", KeyValueStorage.GetValue("Ending_viewed"));
        }
        // The credits' finish event leads back to the main scene.
        Object.FindObjectOfType<SFCutScene>().SendMessage("OnIntroFinished");
        Engine.Step();
        Assert.Equal("main", Application.loadedLevelName);
    }

    [Fact]
    public void LevelChosenOnTheMapShowsItsTitleAndFarEnemiesAreCulled()
    {
        Session.Fresh();
        Scenes.Register();
        Program.Start();
        // Level 3 is unlocked and the secondPlay flag is set before Play is clicked.
        PlayerPrefs.SetInt("PISLevelUnlocked3", 1);
        KeyValueStorage.SetValue("secondPlay", bool.TrueString);
        var start = Object.FindObjectOfType<SFStartScreen>();
        Program.Click(start.PlayButton);
        Run(0.5f);
        // Index 2 is the level-3 button. Its first leg child is clicked after it, and then the
        // loader's event starts the load.
        var button = start.MapScreen.LevelButtons[2];
        Program.Click(button);
        Program.Click(button.LegsParent.GetChild(0));
        Run(0.1f);
        ClickAndLoad(null);
        Assert.Equal("3", Application.loadedLevelName);
        // The loaded level shows the same title as the map button that chose it.
        Assert.Equal(button.LevelNameText.text, Object.FindObjectOfType<SFLevelTitle>().text.text);

        // FarCrawler is absent and FarSentry is disabled while they are far from the goo. Moving
        // the goo 100 units right for 5 s brings FarCrawler in and removes Crawler.
        Assert.Null(GameObject.Find("FarCrawler"));
        Assert.False(Find<SFStaticEnemy>("FarSentry").enabled);
        Assert.NotNull(GameObject.Find("Crawler"));
        SFGooGlobals.FindGoo().transform.position += new Vector3(100f, 0f, 0f);
        Run(5f);
        Assert.NotNull(GameObject.Find("FarCrawler"));
        Assert.Null(GameObject.Find("Crawler"));
    }

    [Fact]
    public void LevelsAndCutScenesRunWithoutErrors()
    {
        var errors = new List<string>();
        // Only Error and Exception log entries are collected, each with its stack trace.
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text + stack); };
        Application.logMessageReceived += onLog;
        try
        {
            Play(1, Program.Start);
            foreach (var scene in new[] { "1", "3", "18", "24", "intro", "ending", "credits" })
            {
                Application.LoadLevel(scene);
                Run(3f);
            }
        }
        finally { Application.logMessageReceived -= onLog; }
        Assert.Empty(errors);
    }
}
