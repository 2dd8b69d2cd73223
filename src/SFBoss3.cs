/*
 * Runs a boss as a state machine keyed by an integer phase, which FixedUpdate checks on every
 * physics step. Phase 1 walks to a corner and phase 2 charges at the player. Phase 3 walks and
 * phase 4 plays a shooting animation. Phase 5 buries the boss and phase 6 waits for spawned
 * minions to die. DecideMove picks the next attack and, through a two-second timer, leaves phase 0
 * (the idle wait) for it. Small single-argument methods set the attack flag and phases, fire
 * bullets, spawn minions and break off parts. Health is polled from the SFEnemy component, and
 * death is handed to the base class once the death animation reports it is done.
 */
using UnityEngine;

public class SFBoss3 : SFBossBase
{
    public Transform gfx;
    public Animator anim;
    public Transform right_corner;
    public Transform left_corner;
    public Rigidbody2D rig;
    /// <summary>
    /// True means gfx is turned 180 degrees around Y and false means unrotated; every flip below
    /// updates both together.
    /// </summary>
    private bool face_left = true;
    /// <summary>
    /// Starts at 0, which has no block in FixedUpdate, so the boss stands still until something
    /// sets a phase.
    /// </summary>
    private int phase;
    private bool attacking;
    /// <summary>
    /// True when the boss is left of or level with the player, i.e. the player is to the right.
    /// </summary>
    private bool attack_left;
    public float speed = 10;
    /// <summary>
    /// Wall hits left in the current charge sequence; DecideMove sets it and OnCollisionEnter2D
    /// counts it down.
    /// </summary>
    private int attacks_count = 2;
    /// <summary>
    /// Set by every phase change so that the new phase's entry trigger fires once.
    /// </summary>
    private bool phaseStart = true;
    /// <summary>
    /// Last move picked by DecideMove, so the same move is never picked twice in a row; starting at
    /// 0 means the first pick is 1 or 2.
    /// </summary>
    private int prev_move;
    public Transform bullet1;
    public Transform bulletpoint1;
    public bool center_focus;
    public Transform center;
    public Transform cam_point;
    public Transform camera_point;
    public Transform junior;
    /// <summary>
    /// Filled in order by SpawnJunior, with junior_count as the next free slot.
    /// </summary>
    Transform[] juniors = new Transform[6];
    int junior_count;

    public Transform hit_effect;
    public SFEnemy enemy;
    /// <summary>
    /// Last health seen; comparing it with enemy.boss_hp each step is how hits are detected.
    /// </summary>
    private int hp;
    private SFBossCameraPoint boss_campoint;
    public SFCameraPoint camscr;

    public Transform[] breakable_parts;
    /// <summary>
    /// Index of the next entry of breakable_parts that Break will knock off.
    /// </summary>
    private int broken_parts;

    public Transform explosion, explosion_big;

    public AudioSource aud;
    public AudioClip wall_hit;

    public override void Start()
    {
        base.Start();
        // Caching the starting health keeps the first FixedUpdate from treating it as a hit; the
        // same value goes out with BossEnabled.
        hp = enemy.boss_hp;
        boss_campoint = camera_point.GetComponent<SFBossCameraPoint>();
        SFEventDelegator.Broadcast<float, Color, Color, float>(SFEventTypes.BossEnabled, hp, Color.clear, Color.clear, -1.0f);
        // Achievement id that the base OnDeath increments.
        BossAchievement = "Boss3";
    }

    void LateUpdate()
    {
        // While center_focus is set, both camera points are pinned to center every frame at zoom
        // -8.
        if (center_focus)
        {
            cam_point.position = center.position;
            camera_point.position = center.position;
            camscr.zoom_level = -8.0f;
        }
    }
    void FixedUpdate()
    {
        // Once health reaches 0 every behaviour below stops, leaving the boss in its death
        // animation.
        if (hp == 0)
            return;

        int current_hp = enemy.boss_hp;
        // Only a drop counts: hp 10 and boss_hp 8 give one hit effect, hp 8, a broadcast of 8 and
        // GetHit; a drop to 0 triggers the death animation instead.
        if (hp > current_hp)
        {
            Instantiate(hit_effect, transform.position, hit_effect.rotation);
            hp = current_hp;
            SFEventDelegator.Broadcast<float>(SFEventTypes.BossLifeUpdated, hp);
            if (hp > 0)
                anim.SetTrigger("GetHit");
            else
            {
                anim.SetBool("Dead", true);
                anim.SetTrigger("OnDeath");
            }
        }

        if (phase == 1)
        {
            //переменная attack_left содержит информацию о том с какой стороны от гуся находится босс
            if (transform.position.x > SFGoo.pos.x)
                attack_left = false;
            else
                attack_left = true;

            //moving
            if ((!attack_left && transform.position.x < right_corner.position.x) ||
                (attack_left && transform.position.x > left_corner.position.x))
            {
                // The walk goes on until the boss reaches the corner on its own side: with the
                // player to the left it walks right until x reaches right_corner, away from the
                // player. On entry gfx turns toward the direction of travel and Moving fires once.
                if (phaseStart == true)
                {
                    if (!attack_left && face_left == true)
                    {
                        gfx.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                        face_left = false;
                    }
                    if (attack_left && face_left == false)
                    {
                        gfx.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                        face_left = true;
                    }
                    anim.SetTrigger("Moving");
                    phaseStart = false;
                }
                if (!attack_left)
                    rig.velocity = new Vector3(speed, rig.velocity.y);
                else
                    rig.velocity = new Vector3(-speed, rig.velocity.y);
            }
            else
            {
                // At the corner the flips are the reverse of the walk's, so the boss turns round
                // to face the player before phase 2 starts.
                anim.SetTrigger("Idle");
                if (attack_left && face_left == true)
                {
                    gfx.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    face_left = false;
                }
                if (!attack_left && face_left == false)
                {
                    gfx.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                    face_left = true;
                }
                // Only horizontal speed is cleared, so gravity still acts.
                rig.velocity = new Vector3(0.0f, rig.velocity.y);
                SetPhase(2);
            }
        }

        if (phase == 2)
        {
            //приварился пальцем и полетел
            if (phaseStart == true)
            {
                // The Punch animation starts here; the dash itself only begins once Attacking(1)
                // sets attacking.
                anim.SetTrigger("Punch");
                phaseStart = false;
            }
            if (attacking)
            {
                // Charges at 30 units/s toward the player's side as it was judged at the end of
                // phase 1, since phase 2 does not update attack_left.
                if (attack_left == false)
                    rig.velocity = new Vector3(-30.0f, rig.velocity.y);
                else
                    rig.velocity = new Vector3(30.0f, rig.velocity.y);
            }
        }

        if (phase == 3)
        {
            //moving
            if (transform.position.x > SFGoo.pos.x)
                attack_left = false;
            else
                attack_left = true;

            // Same walk as phase 1, but it ends in phase 4.
            if ((!attack_left && transform.position.x < right_corner.position.x) ||
                (attack_left && transform.position.x > left_corner.position.x))
            {
                if (phaseStart == true)
                {
                    if (!attack_left && face_left == true)
                    {
                        gfx.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                        face_left = false;
                    }
                    if (attack_left && face_left == false)
                    {
                        gfx.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                        face_left = true;
                    }
                    anim.SetTrigger("Moving");
                    phaseStart = false;
                }
                if (!attack_left)
                    rig.velocity = new Vector3(speed, rig.velocity.y);
                else
                    rig.velocity = new Vector3(-speed, rig.velocity.y);
            }
            else
            {
                anim.SetTrigger("Idle");
                if (attack_left && face_left == true)
                {
                    gfx.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    face_left = false;
                }
                if (!attack_left && face_left == false)
                {
                    gfx.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                    face_left = true;
                }
                rig.velocity = new Vector3(0.0f, rig.velocity.y);
                SetPhase(4);
            }
        }

        if (phase == 4)
        {
            //shooting
            if (phaseStart == true)
            {
                // Shoot fires once; bullets come from Shoot1, and nothing in FixedUpdate leaves
                // phase 4.
                anim.SetTrigger("Shoot");
                phaseStart = false;
            }
        }

        if (phase == 5)
        {
            if (phaseStart)
            {
                // Bury fires once; nothing in FixedUpdate leaves phase 5.
                anim.SetTrigger("Bury");
                phaseStart = false;
            }

        }

        if (phase == 6)
        {   
            //respawning maggots
            if (!juniors[0] && !juniors[1] && !juniors[2] && !juniors[3] && !juniors[4])
            {
                DecideMove();
                junior_count = 0;
                transform.position = new Vector3(Random.Range(-349.0f, -325.0f), transform.position.y, 0.0f);
                anim.SetTrigger("Unbury");
            } 
        }

    }

    /// <summary>
    /// 1 turns on the phase 2 charge velocity and 0 turns it off; any other value is ignored.
    /// </summary>
    void Attacking(int value)
    {
        if (value == 0)
            attacking = false;
        if (value == 1)
            attacking = true;
    }
    void Shake(float value)
    {
        // SFCamera reads this static value and decays it by 2 per second.
        SFCamera.shake = value;
    }
    void SetPhase(int phs)
    {
        phase = phs;
        // Resetting phaseStart lets the new phase run its entry actions on the next step.
        phaseStart = true;
    }
    void SetPhaseOneSec(int phs)
    {
        // phaseStart is set at once, but the phase only changes when the 1-second timer fires.
        SFTimerManager.GetInstance().AddTimer(1.0f, () =>
        {
            phase = phs;
        });
        phaseStart = true;
    }
    void SetPhaseTwoSec(int phs)
    {
        // Same as SetPhaseOneSec with a 2-second delay; DecideMove uses it while the phase is 0,
        // which has no entry code to fire early.
        SFTimerManager.GetInstance().AddTimer(2.0f, () =>
        {
            phase = phs;
        });
        phaseStart = true;
    }
    void Shoot1(float angle)
    {
        // The bullet leaves bulletpoint1 turned by angle plus up to 3 degrees of jitter (angle 30
        // gives 27 to 33), flies along its local up at 25 units/s and is removed after 12 s. The
        // local rig here hides the boss's own field.
        Transform clone = Instantiate(bullet1, bulletpoint1.position, bulletpoint1.rotation) as Transform;
        Rigidbody2D rig = clone.GetComponent<Rigidbody2D>();
        clone.eulerAngles = new Vector3(clone.eulerAngles.x, clone.eulerAngles.y, clone.eulerAngles.z + angle + Random.Range(-3.0f, 3.0f));
        rig.velocity = clone.up * 25.0f;
        Destroy(clone.gameObject, 12f);
    }
    void Unbury()
    {
        // Picks a new random x between -349 and -325 and keeps the current height, as phase 6
        // does.
        transform.position = new Vector3(Random.Range(-349.0f, -325.0f), transform.position.y, 0.0f);
    }
    void DecideMove()
    {
        // In phase 6 the Idle trigger is skipped, because Unbury is triggered straight after.
        if (phase != 6)
            anim.SetTrigger("Idle");
        SetPhase(0);
        int rnd = prev_move;
        // Rerolls until the move differs; the int Random.Range excludes its top, giving 0 to 2, so
        // prev_move 1 yields 0 or 2.
        while (rnd == prev_move)
            rnd = Random.Range(0, 3);
        if (rnd == 0)
        {
            // Move 0 is one to three corner charges, because the upper bound 4 is excluded.
            SetPhaseTwoSec(1);
            attacks_count = Random.Range(1, 4);
        }
        if (rnd == 1)
        {
            SetPhaseTwoSec(3);
            attacks_count = 1;
        }
        if (rnd == 2)
        {
            SetPhaseTwoSec(5);
            attacks_count = 1;
        }
        prev_move = rnd;
        // Resets the slot index so new minions fill the array from slot 0.
        junior_count = 0;
    }
    void SpawnJunior()
    {
        // Each minion drops within 3 units of the boss with upward speed 5 and a random sideways
        // speed; one flung right starts its crawl reversed.
        Transform clone = Instantiate(junior, new Vector3(transform.position.x + Random.Range(-3.0f, 3.0f), transform.position.y, 0.0f), junior.rotation) as Transform;
        Vector2 vel = new Vector2(Random.Range(-5.0f, 5.0f), 5.0f);
        clone.GetComponent<Rigidbody2D>().velocity = vel;
        SFCrawler scr = clone.GetComponent<SFCrawler>();
        if (vel.x > 0.0f)
            scr.StartReversed = true;
        juniors[junior_count] = clone;
        junior_count++;
    }

    public void Break()
    {
        // Each call breaks the next part in order; once all are broken, further calls do nothing.
        if (broken_parts >= breakable_parts.Length)
            return;

        SFCamera.shake = 0.2f;
        // The clone is made before the original is hidden, so the clone starts active; it is the
        // clone that flies off.
        Transform clone = Instantiate(breakable_parts[broken_parts], breakable_parts[broken_parts].position, breakable_parts[broken_parts].rotation) as Transform;
        Instantiate(explosion, breakable_parts[broken_parts].position, breakable_parts[broken_parts].rotation);
        breakable_parts[broken_parts].gameObject.SetActive(false);

        Rigidbody rig = clone.GetComponent<Rigidbody>();
        if (rig == null)
            rig = clone.gameObject.AddComponent<Rigidbody>();
        SpriteRenderer spr = clone.GetComponent<SpriteRenderer>();
        if (spr != null)
        {
            // Putting the centre of mass at the sprite's visual centre, relative to the part's
            // pivot, makes the piece spin around what is seen.
            Vector3 center = spr.bounds.center - (Vector3)breakable_parts[broken_parts].position;
            rig.centerOfMass = center;
            spr.sortingLayerName = "collectible";
            spr.sortingOrder = 100;
        }
        // Moves the clone 0.1 toward the camera, which sits at negative z, so it draws in front.
        clone.position -= new Vector3(0.0f, 0.0f, 0.1f);

        rig.velocity = new Vector3(Random.Range(-7.0f, 7.0f), Random.Range(10.0f, 1.0f), Random.Range(0.0f, -2.0f));
        rig.angularVelocity = new Vector3(0.0f, 0.0f, Random.Range(-360.0f, 360.0f));
        // The flying piece is removed after 5 seconds.
        Destroy(clone.gameObject, 5.0f);

        broken_parts++;
    }
    public void Explode()
    {
        SFCamera.shake = 1.0f;
        Instantiate(explosion_big, transform.position, explosion_big.rotation);
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (phase == 2)
        {
            if (attacking)
            {
                // Only a mostly horizontal contact normal counts as a wall hit: (1,0) passes,
                // while a floor (0,1) or a 45-degree slope (0.71) does not.
                if (Mathf.Abs(coll.contacts[0].normal.x) > 0.8f)
                {
                    attacks_count--;
                    // With 3 charges left a hit leaves 2 and the boss walks back to a corner; at 0
                    // DecideMove picks a new move.
                    if (attacks_count > 0)
                        SetPhase(1);
                    else
                    {
                        SetPhase(0);
                        DecideMove();
                    }
                    anim.SetTrigger("Idle");
                    SFCamera.shake = 1.0f;
                    aud.PlayOneShot(wall_hit, 1.0f);
                    attacking = false;
                    // The boss hops back from the wall at (±2, 3) and turns round.
                    if (face_left == true)
                    {
                        face_left = false;
                        rig.velocity = new Vector3(2.0f, 3.0f);
                        gfx.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    }
                    else
                    {
                        face_left = true;
                        rig.velocity = new Vector3(-2.0f, 3.0f);
                        gfx.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                    }
                }
            }
        }
    }

    public void OnDeathAnimationFinished()
    {
        // Hands over to the base class's ending with a delay value of 7.
        OnDeath(7f);
    }
}
