/*
 * Fills a level with its objects, chosen by level number. Build finds the goo and creates the
 * inactive LevelPrefabs holder, which it stores in _prefabs. Gears, Prefab and Boss3 place
 * templates under that holder so the templates stay inactive until they are copied. Every level
 * gets the end-of-level screen and a LevelEnd trigger at x 40. After that, a level gets either the
 * boss 3 arena, the final boss, or the common set of platforms, enemies and items, except for
 * LevelScene.PlayerLevel, which gets nothing more. Obj places everything at world coordinates with
 * z 0, even when the object has a parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Blocks;
using Object = UnityEngine.Object;

/// <summary>
/// The things in a level: platforms, buttons and levers with their targets, beams, fans, valves,
/// traps, enemies, collectibles, boxes, a checkpoint, a secret room, the culling optimizer and the
/// level's end with its end-of-level gears. The chapter bosses: boss 3 at level 18 (in its arena
/// around x = -337, where the goo starts) and the final boss at level 24. Prefabs are the children
/// of the inactive "LevelPrefabs".
/// </summary>
public static class LevelObjects
{
    public const int Boss3Level = 18;
    public const int FinalBossLevel = 24;

    /// <summary>
    /// _prefabs is set on every call to Build. Prefab, Gears and Boss3 all use it, so Build must
    /// create it before any of them runs.
    /// </summary>
    private static Transform _prefabs;

    public static void Build(int level)
    {
        var goo = SFGooGlobals.FindGoo();
        var holder = Obj("LevelPrefabs", null, 0f, 0f);
        // Because the holder is inactive, everything placed under it stays inactive in the
        // hierarchy; it is only used as a source to copy from.
        holder.SetActive(false);
        _prefabs = holder.transform;
        // The end-level screen is built under _prefabs, which is why the holder has to be stored
        // first.
        Object.FindObjectOfType<SFHUD>().end_level = Gears();
        // Every level, including the boss levels, gets this LevelEnd trigger at (40, 0).
        Trigger(Obj("LevelEnd", null, 40f, 0f)).gameObject.AddComponent<SFLevelEnd>();
        if (level == 1) CutScenes.Tutorial("TutorialFirstCrystal", null);
        if (level == Boss3Level)
        {
            // The goo starts at x -345, 15 units left of the boss at -330, and both lie inside the
            // arena's span of -349 to -325.
            goo.transform.position = new Vector3(-345f, 2f, 0f);
            Boss3(goo);
        }
        else if (level == FinalBossLevel) FinalBoss();
        else if (level != LevelScene.PlayerLevel) Common(goo);
    }

    private static void Common(SFGoo goo)
    {
        // Platforms and Enemies run first, and the rest of the common set follows in the same
        // pass.
        Platforms();
        Enemies();
        // The steam trap is switched off and handed to the valve, together with a Steam particle
        // system under the valve.
        var steam = Obj("Steam", null, 3f, 12f);
        Trigger(steam).gameObject.AddComponent<SFTrap>();
        steam.SetActive(false);
        var valve = Obj("Valve", null, 2f, 12f).AddComponent<SFValve>();
        valve.GameObjects = new[] { steam };
        valve.ParticleSystems = new[] { Particles("Steam", valve.transform) };
        var fan = Obj("Fan", null, -1f, 14f);
        var field = Trigger(Obj("ForceField", null, -2f, 12f)).gameObject.AddComponent<SFForceField>();
        field.ObjRotation = true;
        field.RotatedObject = fan;
        field.Particles = new[] { Particles("Wind", field.transform) };
        // The force is 30 straight up. The mask has only the goo ball's layer bit set: a ball
        // layer of 8 gives 1 << 8, which is 256, so nothing else is pushed.
        field.Force = new Vector2(0f, 30f);
        field.LayerMask = 1 << goo.BallTemplate.layer;
        // Both traps dismember the goo, but only the spikes injure it.
        Trap("Spikes", 4f, -2f, true);
        Trap("Acid", 6f, -2f, false);

        // A row of collectibles down a slope.
        foreach (var p in new[] { new Vector2(1f, 4f), new Vector2(2f, 3f), new Vector2(3f, 2f) })
        {
            Object.Instantiate(goo.CollectiblePrefab, p, Quaternion.identity).name = "Collectible";
        }
        // Both hearts share a single effect prefab.
        var heartEffect = Prefab("HeartEffect", typeof(ParticleSystem));
        Trigger(Obj("Heart", null, -3f, 4f)).gameObject.AddComponent<SFHeartCollectible>().collect_effect = heartEffect;
        Trigger(Obj("Heart", null, -4f, 6f)).gameObject.AddComponent<SFHeartCollectible>().collect_effect = heartEffect;
        // The gift box has a single spawnable entry, with weight 1, which drops one collectible.
        Box("GiftBox", 5f, 3f).AddComponent<SFGiftBox>().Prefabs = new[] { new SFGiftBox.SFSpawnable { Spawnable = goo.CollectiblePrefab, Weight = 1, NumCollectibles = 1 } };
        var skinBox = Box("SkinBox", -5f, 3f).AddComponent<SFSkinBox>();
        skinBox.SkinIndex = 1;
        // The display goo is static and has its component disabled, so it only stands inside the
        // skin box.
        skinBox.Goo = Obj("DisplayGoo", skinBox.transform, -5f, 3f).AddComponent<SFGoo>();
        skinBox.Goo.StaticGoo = true;
        skinBox.Goo.enabled = false;

        var checkpoint = Trigger(Obj("CheckPoint", null, 19f, 0f, typeof(Animator))).gameObject.AddComponent<SFCheckPoint>();
        checkpoint.PersistentId = 1;
        checkpoint.anim = checkpoint.GetComponent<Animator>();
        checkpoint.parts = Particles("Sparkles", checkpoint.transform);
        // The respawn point sits 2 units above the checkpoint, at (19, 2).
        checkpoint.SpawnPosition = Obj("Spawn", checkpoint.transform, 19f, 2f).transform;
        Trigger(Obj("SecretRoom", null, 0f, -8f)).gameObject.AddComponent<SFSecretRoom>().PersistentId = 1;
        new GameObject("Optimizer").AddComponent<SFOptimizer>();
    }

    /// <summary>Moving platforms, a pressure button and a lever with their targets, electric beams and a cannon.</summary>
    private static void Platforms()
    {
        var elevator = Mover("Elevator", -16f, 0f, new Vector3(0f, 5f, 0f));
        elevator.AutoPlay = true;
        // Mover adds a start point in front of the given offsets, so a single offset gives two
        // points, and both indexes 0 and 1 exist.
        elevator.Points[0].WaitTime = elevator.Points[1].WaitTime = 1f;
        // Two offsets give the carousel three points, and it loops through them.
        Mover("Carousel", -12f, 6f, new Vector3(4f, 0f, 0f), new Vector3(4f, 4f, 0f)).Looping = true;
        // The door does not move forward on its own; its Animator and Mover are what the pressure
        // button drives.
        var door = Mover("Door", -8f, 0f, new Vector3(0f, 4f, 0f));
        door.MovesForward = false;
        door.gameObject.AddComponent<Animator>();
        door.gameObject.AddComponent<AudioSource>().playOnAwake = false;
        var lift = Mover("LiftRail", -14f, 10f, new Vector3(0f, 4f, 0f));
        lift.MovesForward = false;
        // The rail's mover carries the Lift child instead of its own object.
        lift.MovedObject = Obj("Lift", lift.transform, -14f, 10f, typeof(BoxCollider2D)).transform;

        // The turntable's body is kinematic, so physics does not move it and it turns only through
        // SFRotator.
        var turnTable = Obj("TurnTable", null, -10f, 10f, typeof(Rigidbody2D)).AddComponent<SFButtonTriggerTarget>();
        turnTable.GetComponent<Rigidbody2D>().isKinematic = true;
        turnTable.gameObject.AddComponent<SFRotator>();
        var gate = Obj("Gate", null, -6f, 10f, typeof(Animator)).AddComponent<SFButtonTriggerTarget>();
        Beam("Beam", -18f, 4f, 1f, 2f);
        // ButtonBeam has no intervals, so the button switches it; Beam fires on intervals of 1 and
        // 2.
        var beam = Beam("ButtonBeam", -8f, 4f).AddComponent<SFButtonTriggerTarget>();

        var button = Obj("PressureButton", null, -6f, 0f, typeof(BoxCollider2D), typeof(Animator)).AddComponent<SFButtonTrigger>();
        button.Source = button.GetComponent<Animator>();
        button.Target = door.GetComponent<Animator>();
        button.TargetMover = door;
        // One press reaches the beam, the turntable and the gate. AutoReset resets the button
        // after 0.5.
        button.TargetObjects = new[] { beam, turnTable, gate };
        button.AutoReset = true;
        button.AutoResetTime = 0.5f;

        var lever = Obj("Lever", null, -4f, 8f, typeof(Animator)).AddComponent<SFLever>();
        var handle = Obj("Handle", lever.transform, -4f, 8f, typeof(BoxCollider2D));
        // The handle gets the lever's physics body and its collision notifier, so contact with the
        // handle is what the lever reacts to.
        lever.lever = handle.AddComponent<Rigidbody2D>();
        lever.notifier = handle.AddComponent<SFCollisionNotifier>();
        lever.anim = lever.GetComponent<Animator>();
        lever.TargetMover = lift;
        lever.TargetAnimator = gate.GetComponent<Animator>();
        // The lever has no trigger targets; it acts only on the lift's mover and the gate's
        // animator.
        lever.TriggerTargets = new SFButtonTriggerTarget[0];
        lever.AutoResetTarget = true;

        var cannon = Obj("Cannon", null, -16f, 12f, typeof(Animator)).AddComponent<SFProjectileSpawner>();
        cannon.anim = cannon.GetComponent<Animator>();
        // The muzzle sits 1 unit left of the cannon, at (-17, 12).
        cannon.SpawnPosition = Obj("Muzzle", cannon.transform, -17f, 12f).transform;
        cannon.SpawnablePrefab = Projectile("Cannonball");
    }

    private static void Enemies()
    {
        // These trigger walls at x 8 and x 18 are put on layer 9.
        Wall("WallLeft", 8f);
        Wall("WallRight", 18f);
        Crawler(Enemy("Crawler", 11f, 0f));
        var blob = Enemy("Blob", 10f, 2f);
        // The blob drops 2 collectibles, while every other enemy keeps the default of 0 set by
        // Enemy.
        blob.DeathCollectiblesCount = 2;
        blob.break_parts = new[] { Obj("Shell", blob.transform, 10f, 2.5f, typeof(SpriteRenderer)), Obj("Core", blob.transform, 10f, 1.5f, typeof(SpriteRenderer)) };
        blob.destroy_parts = new[] { Obj("Eye", blob.transform, 10f, 2f) };
        blob.die_effect = Prefab("Splash", typeof(ParticleSystem));
        var sentry = Enemy("StaticEnemy", 14f, 4f).gameObject.AddComponent<SFStaticEnemy>();
        sentry.AttackInterval = 2f;
        sentry.AttackDuration = 1f;

        // Snail, Kamikaze and Hoover each get a 6-by-4 Sensor child.
        var snail = Crawler(Enemy("Snail", 16f, 0f)).gameObject.AddComponent<SFSnail>();
        snail.ActivationTrigger = Sensor(snail.transform).transform;
        snail.dust = Obj("Dust", snail.transform, 16f, -0.5f).transform;
        snail.attackloop = snail.gameObject.AddComponent<AudioSource>();

        var kamikaze = Enemy("Kamikaze", 17f, 6f).gameObject.AddComponent<SFKamikazee>();
        kamikaze.anim = kamikaze.GetComponent<Animator>();
        kamikaze.bomb = Obj("Bomb", kamikaze.transform, 17f, 7f).transform;
        kamikaze.explosion = Prefab("Explosion", typeof(ParticleSystem));
        Sensor(kamikaze.transform);
        Obj("Boom", kamikaze.transform, 17f, 6f, typeof(AudioSource));

        var hoover = Crawler(Enemy("Hoover", 13f, 8f)).gameObject.AddComponent<SFHoover>();
        hoover.HooverEffector = Obj("Suction", hoover.transform, 13f, 8f).AddComponent<AreaEffector2D>();
        // The suction effector pulls with a magnitude of 20, four times the force field in the
        // editor's prop space.
        hoover.HooverEffector.forceMagnitude = 20f;
        hoover.AudSource = hoover.gameObject.AddComponent<AudioSource>();
        hoover.AttackSound = new AudioClip { name = "Suck" };
        Sensor(hoover.transform);

        var snake = Enemy("FlySnake", 12f, 10f).gameObject.AddComponent<SFFlySnake>();
        snake.speed = 3f;
        snake.jump_interval = 2f;
        snake.gfx = Obj("Gfx", snake.transform, 12f, 10f).transform;
        snake.steam_parts = new[] { Particles("Steam", snake.transform) };

        var medusa = Enemy("Medusa", 8f, 12f).gameObject.AddComponent<SFMedussa>();
        medusa.rig = medusa.GetComponent<Rigidbody2D>();
        medusa.anim = medusa.GetComponent<Animator>();

        var hanger = Enemy("Hanger", 15f, 12f).gameObject.AddComponent<SFHanger>();
        // The hanger keeps both its crawler and its SFEnemy, which sit on the same object.
        hanger.crawler = Crawler(hanger.GetComponent<SFEnemy>());
        hanger.enemy = hanger.GetComponent<SFEnemy>();
        hanger.rig = hanger.GetComponent<Rigidbody2D>();
        hanger.anim = hanger.GetComponent<Animator>();
        hanger.lineren = hanger.gameObject.AddComponent<LineRenderer>();
        hanger.distance = 4f;
        hanger.speed = 8f;

        var frog = Crawler(Enemy("MuzzleFrog", 7f, 8f));
        // The frog takes 2 hits and spits a projectile at a single interval of 2.
        frog.GetComponent<SFEnemy>().HitPoints = 2;
        var gun = frog.gameObject.AddComponent<SFProjectileSpawner>();
        gun.SpawnablePrefab = Projectile("Spit");
        gun.Intervals = new[] { 2f };
        frog.gameObject.AddComponent<SFMuzzleFrog>().effect = Prefab("Smoke", typeof(ParticleSystem));

        Crawler(Enemy("FarCrawler", 100f, 0f));
        // The two far enemies sit 100 units either side of the origin. Only the sentry has
        // UseOldCullingSystem set.
        Enemy("FarSentry", -100f, 0f).gameObject.AddComponent<SFStaticEnemy>().GetComponent<SFEnemy>().UseOldCullingSystem = true;
    }

    /// <summary>Boss 3 in its arena (x -349..-325), with its juniors, bullets and armour; its enemy (with the collider) is its child, so its clip's Break only sheds armour.</summary>
    private static void Boss3(SFGoo goo)
    {
        var boss = Obj("Boss3", null, -330f, 2f, typeof(Rigidbody2D), typeof(Animator)).AddComponent<SFBoss3>();
        var enemy = Obj("Body", boss.transform, -330f, 2f, typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<SFEnemy>();
        // The boss body drops no collectibles and has boss_hp 3.
        enemy.DeathCollectiblesCount = 0;
        enemy.IsBoss = true;
        enemy.boss_hp = 3;
        boss.CutSceneToPlay = "boss3";
        boss.enemy = enemy;
        boss.anim = boss.GetComponent<Animator>();
        boss.rig = boss.GetComponent<Rigidbody2D>();
        boss.gfx = Obj("Gfx", boss.transform, -330f, 2f).transform;
        // Both armour pieces are children of gfx, one unit either side of the body and one unit
        // above it.
        boss.breakable_parts = new[] { Obj("ArmourLeft", boss.gfx, -331f, 3f, typeof(SpriteRenderer)).transform, Obj("ArmourRight", boss.gfx, -329f, 3f, typeof(SpriteRenderer)).transform };
        boss.bulletpoint1 = Obj("Mouth", boss.gfx, -331f, 3f).transform;
        boss.aud = boss.gameObject.AddComponent<AudioSource>();
        boss.wall_hit = new AudioClip { name = "WallHit" };
        // The corners are at -347 and -327, so the centre is their midpoint: (-347 + -327) / 2 =
        // -337.
        boss.left_corner = Obj("LeftCorner", null, -347f, 0f).transform;
        boss.right_corner = Obj("RightCorner", null, -327f, 0f).transform;
        boss.center = Obj("ArenaCenter", null, -337f, 5f).transform;
        boss.cam_point = Obj("BossCamPoint", null, -337f, 5f).transform;
        var cameraPoint = Obj("BossCameraPoint", null, -337f, 5f).AddComponent<SFBossCameraPoint>();
        // The boss and the camera point share one SFCameraPoint, which follows the goo's centre
        // and the boss.
        boss.camscr = cameraPoint.scr_campoint = cameraPoint.gameObject.AddComponent<SFCameraPoint>();
        cameraPoint.player = goo.CenterObject;
        cameraPoint.boss = boss.transform;
        boss.camera_point = cameraPoint.transform;
        // The bullet template is a trap, so a hit from a bullet counts as touching a trap.
        var bullet = Prefab("Bullet", typeof(Rigidbody2D), typeof(CircleCollider2D));
        bullet.gameObject.AddComponent<SFTrap>();
        boss.bullet1 = bullet;
        var junior = Enemy("Junior", 0f, 0f);
        // Enemy creates the junior in the scene, and it is then moved under the inactive holder so
        // it becomes a template. Its Gfx child is added after the move.
        junior.transform.SetParent(_prefabs, false);
        boss.junior = Crawler(junior).transform;
        boss.hit_effect = Prefab("Hit", typeof(ParticleSystem));
        boss.explosion = Prefab("Explosion", typeof(ParticleSystem));
        boss.explosion_big = Prefab("BigExplosion", typeof(ParticleSystem));
    }

    private static void FinalBoss()
    {
        var enemy = Enemy("FinalBoss", 0f, 8f);
        enemy.IsBoss = true;
        var boss = enemy.gameObject.AddComponent<SFFinalBoss>();
        boss.CutSceneToPlay = "ending";
        // The final boss's own SFEnemy is created first and passed to it, and its hp is 3.
        boss.scr_enemy = enemy;
        boss.hp = 3;
        boss.anim = boss.GetComponent<Animator>();
        boss.torso = Obj("Torso", boss.transform, 0f, 8f).transform;
        boss.collisionNotifier = Obj("Body", boss.torso, 0f, 8f, typeof(BoxCollider2D)).AddComponent<SFCollisionNotifier>();
        boss.fixed_parts = new[] { Obj("Crown", boss.torso, 0f, 11f).transform };
        boss.hands = new[] { Obj("LeftHand", boss.torso, -6f, 6f).transform, Obj("RightHand", boss.torso, 6f, 6f).transform };
        // The guns are children of the hands, which are children of the torso, so each gun moves
        // with its hand and the torso.
        boss.guns = new[] { Obj("LeftGun", boss.hands[0], -7f, 6f).transform, Obj("RightGun", boss.hands[1], 7f, 6f).transform };
        boss.spring = Obj("Spring", boss.transform, 13f, -12f).transform;
        boss.spike_ball_spawnpoint = Obj("BallSpawn", boss.transform, 0f, 14f).transform;
        boss.hit_sparks = Particles("Sparks", boss.torso);
        boss._audioSource = boss.gameObject.AddComponent<AudioSource>();
        boss._voiceLaugh = new[] { new AudioClip { name = "Laugh" } };
        boss._voiceHurt = new[] { new AudioClip { name = "Hurt" } };
        boss.bullet1 = Prefab("Bullet", typeof(Rigidbody2D), typeof(CircleCollider2D));
        // Each final-boss bullet carries an SFProjectile with its own BulletExplosion template.
        boss.bullet1.gameObject.AddComponent<SFProjectile>().ExplosionPrefab = Prefab("BulletExplosion", typeof(ParticleSystem)).gameObject;
        boss.explosion = Prefab("Explosion", typeof(ParticleSystem));
        boss.explosion_small = Prefab("SmallExplosion", typeof(ParticleSystem));
        boss.spike_ball = Prefab("SpikeBall", typeof(Rigidbody2D), typeof(CircleCollider2D));
        // The spike ball and the shockwave are both traps.
        boss.spike_ball.gameObject.AddComponent<SFTrap>();
        boss.shockwave = Prefab("Shockwave", typeof(Rigidbody2D), typeof(BoxCollider2D));
        boss.shockwave.gameObject.AddComponent<SFTrap>();
    }

    /// <summary>The end-of-level screen the HUD instantiates: three gear slots with bars, caps, texts and the Retry, Next and Next-mode buttons.</summary>
    private static Transform Gears()
    {
        // The screen is built under _prefabs, so it stays an inactive template that the HUD copies
        // at the end of a level.
        var root = Ui("EndLevelGears", _prefabs, typeof(Canvas), typeof(Animator), typeof(AudioSource));
        var gears = root.AddComponent<SFEndlevelgears>();
        gears.anim = root.GetComponent<Animator>();
        gears.pref_gear = Ui("Gear", _prefabs, typeof(Image)).transform;
        // All seven arrays have three entries, one for each gear slot filled by the loop below.
        gears.gear_dummies = new Transform[3];
        gears.pref_cap = new Transform[3];
        gears.pref_cap_complete = new Transform[3];
        gears.animcaps = new Transform[3];
        gears.count_bars = new Image[3];
        gears.count_text = new Text[3];
        gears.counting_clips = new AudioClip[3];
        for (var i = 0; i < 3; i++)
        {
            // Dummies, moving caps, bars and counts are children of the screen, while the cap and
            // complete-cap templates go under _prefabs; slot 1, for example, gets Dummy1 and Cap1.
            gears.gear_dummies[i] = Ui("Dummy" + i, root.transform).transform;
            gears.pref_cap[i] = Ui("Cap" + i, _prefabs, typeof(Image)).transform;
            gears.pref_cap_complete[i] = Ui("CapComplete" + i, _prefabs, typeof(Image)).transform;
            gears.animcaps[i] = Ui("MovingCap" + i, root.transform, typeof(Image)).transform;
            gears.count_bars[i] = Ui("Bar" + i, root.transform).AddComponent<Image>();
            gears.count_bars[i].fillAmount = 0f; // empty, as the counting fills it from 0
            gears.count_text[i] = Ui("Count" + i, root.transform).AddComponent<Text>();
            gears.counting_clips[i] = new AudioClip { name = "Counting" + i };
        }
        gears.level_complete = new[] { Ui("LevelComplete", root.transform).AddComponent<Image>(), Ui("LevelCompleteShadow", root.transform).AddComponent<Image>() };
        gears.tlimit = Ui("TimeLimit", root.transform).AddComponent<Image>();
        gears.jewel_canvas = Ui("Jewel", root.transform).AddComponent<Canvas>();
        gears.timeUpSound = new AudioClip { name = "TimeUp" };
        gears.time_is_up = new Sprite { name = "TimeIsUp" };
        gears.boss_defeated = new Sprite { name = "BossDefeated" };
        // All three buttons are built the same way: an Image, a Button and an SFTheButton.
        gears.RetryButton = Ui("RetryButton", root.transform, typeof(Image), typeof(Button)).AddComponent<SFTheButton>();
        gears.NextButton = Ui("NextButton", root.transform, typeof(Image), typeof(Button)).AddComponent<SFTheButton>();
        gears.NextModeButton = Ui("NextModeButton", root.transform, typeof(Image), typeof(Button)).AddComponent<SFTheButton>();
        return root.transform;
    }

    private static SFMover Mover(string name, float x, float y, params Vector3[] points)
    {
        var mover = Obj(name, null, x, y, typeof(BoxCollider2D), typeof(Rigidbody2D)).AddComponent<SFMover>();
        // The body is kinematic, so the mover positions the platform and gravity or collisions do
        // not push it.
        mover.GetComponent<Rigidbody2D>().isKinematic = true;
        // There is one extra slot in front of the offsets: Points[0] is a default point, and each
        // given offset becomes Points[i + 1].
        mover.Points = new SFMoverPoint[points.Length + 1];
        mover.Points[0] = new SFMoverPoint();
        for (var i = 0; i < points.Length; i++) mover.Points[i + 1] = new SFMoverPoint { Pos = points[i] };
        return mover;
    }

    /// <summary>An electric beam between two points, on a schedule of intervals (none: switched by a button); its trigger hurts.</summary>
    private static GameObject Beam(string name, float x, float y, params float[] intervals)
    {
        var beam = Obj(name, null, x, y, typeof(AudioSource)).AddComponent<SFElectricity>();
        beam.lineren = beam.gameObject.AddComponent<LineRenderer>();
        beam.points = 6;
        // The line renderer's vertex count is set to the beam's 6 points.
        beam.lineren.SetVertexCount(beam.points);
        beam.strength = 0.3f;
        beam.start_point = Obj("Start", beam.transform, x, y).transform;
        // The end point is 6 units above the start, so the beam is vertical.
        beam.end_point = Obj("End", beam.transform, x, y + 6f).transform;
        beam.Intervals = intervals;
        beam.AudioSources = new[] { beam.GetComponent<AudioSource>() };
        // The damaging trigger sits halfway along the beam, 3 units above the start.
        Trigger(Obj("Zap", beam.transform, x, y + 3f)).gameObject.AddComponent<SFTrap>();
        Particles("Sparks", beam.transform);
        return beam.gameObject;
    }

    private static GameObject Projectile(string name)
    {
        var projectile = Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D)).gameObject;
        projectile.GetComponent<CircleCollider2D>().isTrigger = true;
        // The projectile is a trigger with no gravity, so it is not pulled down and does not
        // collide as a solid body.
        projectile.GetComponent<Rigidbody2D>().gravityScale = 0f;
        // Each call creates a separate ProjectileExplosion template, so Cannonball and Spit each
        // have their own.
        projectile.AddComponent<SFProjectile>().ExplosionPrefab = Prefab("ProjectileExplosion", typeof(ParticleSystem)).gameObject;
        projectile.AddComponent<SFTrap>();
        return projectile;
    }

    private static SFTrap Trap(string name, float x, float y, bool injure)
    {
        var trap = Trigger(Obj(name, null, x, y, typeof(Animator))).gameObject.AddComponent<SFTrap>();
        trap.anim = trap.GetComponent<Animator>();
        trap.InjureGoo = injure;
        trap.DismemberGoo = true;
        return trap;
    }

    private static GameObject Box(string name, float x, float y)
    {
        var box = Obj(name, null, x, y, typeof(BoxCollider2D), typeof(AudioSource));
        var breakable = box.AddComponent<SFBreakableScripted>();
        // Collision is a child with its own box collider at the box's position.
        breakable.collision_object = Obj("Collision", box.transform, x, y, typeof(BoxCollider2D)).transform;
        breakable.particles = new[] { Particles("Splinters", box.transform) };
        breakable.break_parts = new[] { Obj("Lid", box.transform, x, y + 0.5f, typeof(SpriteRenderer)) };
        breakable.destroy_parts = new[] { Obj("Ribbon", box.transform, x, y) };
        breakable.die_effect = Prefab("Dust", typeof(ParticleSystem));
        return box;
    }

    private static SFEnemy Enemy(string name, float x, float y)
    {
        var enemy = Obj(name, null, x, y, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(Animator)).AddComponent<SFEnemy>();
        // Every enemy starts with no collectibles and empty part arrays, and callers overwrite
        // only the fields they need.
        enemy.DeathCollectiblesCount = 0;
        enemy.break_parts = new GameObject[0];
        enemy.destroy_parts = new GameObject[0];
        return enemy;
    }

    private static SFCrawler Crawler(SFEnemy enemy)
    {
        var crawler = enemy.gameObject.AddComponent<SFCrawler>();
        // The Gfx child is placed at the enemy's current world position.
        crawler.gfx = Obj("Gfx", enemy.transform, enemy.transform.position.x, enemy.transform.position.y).transform;
        return crawler;
    }

    /// <summary>The child trigger whose notifier tells an enemy that a goo tentacle came near.</summary>
    private static SFCollisionNotifier Sensor(Transform enemy)
    {
        var sensor = Obj("Sensor", enemy, enemy.position.x, enemy.position.y);
        // The sensor trigger is 6 by 4 and centred on the enemy.
        Trigger(sensor).size = new Vector2(6f, 4f);
        return sensor.AddComponent<SFCollisionNotifier>();
    }

    private static void Wall(string name, float x)
    {
        Trigger(Obj(name, null, x, 0f)).gameObject.layer = 9;
    }

    private static Transform Prefab(string name, params Type[] types)
    {
        // The template sits at (0, 0) in world space, which is also its local position under the
        // holder at the origin.
        return Obj(name, _prefabs, 0f, 0f, types).transform;
    }

    private static BoxCollider2D Trigger(GameObject go)
    {
        var collider = go.AddComponent<BoxCollider2D>();
        // Every box collider made here is a trigger.
        collider.isTrigger = true;
        return collider;
    }

    private static GameObject Obj(string name, Transform parent, float x, float y, params Type[] types)
    {
        var go = Child(name, parent, types);
        // The position is set after parenting and in world space, so a child lands at absolute
        // coordinates whatever its parent is.
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }
}
