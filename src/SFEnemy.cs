/*
 * Handles an enemy's hit points, death and culling. ReduceHP counts hits down and calls Kill at
 * zero; otherwise it reports the remaining hit points through OnInjuredAction. Kill plays the
 * death animation and effect and moves the object to layer 14 shortly afterwards. It also breaks
 * the enemy apart when it has break parts, fires OnDeath, drops collectibles in normal play and
 * removes its SFMover. Each collectible is flung out as a solid body, then after 0.6 s becomes a
 * trigger and is pulled toward the goo. CheckCamera, called from outside and limited to one check
 * every 0.5 to 1.5 s, switches the enemy's behaviour components by its distance from the view.
 */
using UnityEngine;
using Soomla;
using System;
using UnityEngine.Events;

public class SFEnemy : MonoBehaviour {
    
    public float CantKillGooTime;
    public bool KillGoo = true;
    public bool CanBeKilled = true;
    public bool InjureGooWhenSmashed = true;
    public bool CanBeKilledByTrap = true;
    public bool IsBoss;
    public bool BossVulnerable;
    public int boss_hp = 5;
    public int HitPoints = 1;
    public bool dead = false;
    public bool IsBreakable = true;
    public Transform die_effect;
    public GameObject[] break_parts;
    public GameObject[] destroy_parts;

    public int DeathCollectiblesCount = 4;

    public UnityEngine.Events.UnityAction OnDeath;

    public UnityAction<int> OnInjuredAction;

    public bool DieOnImpact;

	public int UniqueId = -1;
	
	public bool LockDamage = false;

    public bool UseOldCullingSystem = false;
    
    /// <summary>
    /// Measured in half-screens from the view centre: 1 is the screen edge, and the default 2 adds
    /// half a screen beyond each edge.
    /// </summary>
    public float ActivationRange = 2.0f;
    [HideInInspector]
    public bool Activated = true;

    public string AchievementId = string.Empty;

    public void Kill(bool spawnCollectibles = true)
    {
        KillGoo = false;

		Animator anim = GetComponent<Animator>();
		if(anim != null)
		{
			anim.SetTrigger("OnDeath");
		}

        dead = true;

        if (die_effect != null)
        {
            Transform deatheffect = Instantiate(die_effect, transform.position, die_effect.rotation) as Transform;
            Destroy(deatheffect.gameObject, 2.0f);
        }

        // The layer change waits 0.1 s and affects the object and its direct children only, so
        // deeper descendants keep their layer. The this == null check covers the enemy being
        // destroyed before the timer fires.
        SFTimerManager.GetInstance().AddTimer(0.1f, () => {

            if(this == null)
            {
                return;
            }

            gameObject.layer = 14;
            for(int i = 0; i < gameObject.transform.childCount; i++)
            {
                gameObject.transform.GetChild(i).gameObject.layer = 14;
            }

        }, false, string.Empty);

        // Breaking needs break parts and IsBreakable. The enemy's own 2D colliders are then
        // disabled while the parts fly.
        if (break_parts != null && break_parts.Length > 0 && IsBreakable)
        {
            Break();

            var colliders = GetComponents<Collider2D>();
            foreach (var coll in colliders)
            {
                coll.enabled = false;
            }
        }
        if (OnDeath != null) OnDeath();

        // Collectibles drop only in normal play, only when DeathCollectiblesCount is positive and
        // only when spawnCollectibles is true. The number spawned comes from
        // GetDeathCollectiblesCount.
        if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
        {
            if(DeathCollectiblesCount > 0 && spawnCollectibles)
            {
                SpawnCollectibles();
            }
        }

        SFMover mover = GetComponent<SFMover>();
        if(mover != null)
        {
            Destroy(mover);
        }
    }


    float _nextCameraCheck = 0;

    //If there are many enemies, disable them when they are not visible (when they are outside of the camera).
    public void CheckCamera()
    {
        if(Time.time < _nextCameraCheck)
        {
            return;
        }
        // The next check is a random 0.5 to 1.5 s away, which spreads the checks of many enemies
        // over different frames.
        _nextCameraCheck = Time.time + UnityEngine.Random.Range(0.5f, 1.5f);

        // The viewport point is remapped so the screen centre is 0 and its edges are ±1, the units
        // that ActivationRange is compared in.
        Vector3 ScreenPos = Camera.main.WorldToViewportPoint (transform.position);
        ScreenPos.x -= 0.5f;
        ScreenPos.y -= 0.5f;
        ScreenPos *= 2.0f;

        float range = ActivationRange;
        bool newActivation = false;

        if(ScreenPos.x > -range && ScreenPos.y > -range 
            && ScreenPos.x < range && ScreenPos.y < range)
        {
            newActivation = true;
        }

        // ActivateEnemy runs only when the state changes, not on every check.
        if(newActivation && !Activated)
        {
            ActivateEnemy(newActivation);
        }
        else if(!newActivation && Activated)
        {
            ActivateEnemy(newActivation);
        }
    }

    /// <summary>
    /// Switches only the listed behaviour components that exist on this object; any other component
    /// keeps its state.
    /// </summary>
    void ActivateEnemy(bool activate)
    {
        SFCrawler crawler = GetComponent<SFCrawler>();
        if (crawler != null)
        {
            crawler.enabled = activate;
        }
        SFFlySnake snake = GetComponent<SFFlySnake>();
        if (snake != null)
        {
            snake.enabled = activate;
        }
        SFStaticEnemy staticenemy = GetComponent<SFStaticEnemy>();
        if (staticenemy != null)
        {
            staticenemy.enabled = activate;
        }
        SFPlaySound playsoundenemy = GetComponent<SFPlaySound>();
        if (playsoundenemy != null)
        {
            playsoundenemy.enabled = activate;
        }
        SFProjectileSpawner spawner = GetComponent<SFProjectileSpawner>();
        if (spawner != null)
        {
            spawner.enabled = activate;
        }
        SFPressa pressa = GetComponent<SFPressa>();
        if (pressa != null)
        {
            pressa.enabled = activate;
        }

        Activated = activate;
    }

    /// <summary>
    /// Detaches each break part and removes its 2D collider. Each part gets a Rigidbody with a
    /// random launch and spin, draws on the collectible layer, and is destroyed along with the
    /// enemy after 5 s. destroy_parts are destroyed at once.
    /// </summary>
    public void Break()
    {
        for (int i = 0; i < break_parts.Length; i++)
        {

            var coll = break_parts[i].GetComponent<Collider2D>();
            if (coll != null)
            {
                Destroy(coll);
            }

            break_parts[i].transform.parent = null;

            Rigidbody rigid = break_parts[i].GetComponent<Rigidbody>();
            if (rigid == null)
            {
                rigid = break_parts[i].AddComponent<Rigidbody>();
            }
            Rigidbody2D rigid2D = null;

            if (rigid == null)
            {
                rigid2D = break_parts[i].AddComponent<Rigidbody2D>();
            }

            SpriteRenderer sprend = break_parts[i].GetComponent<SpriteRenderer>();
            if (sprend != null && rigid != null)
            {
				// The centre of mass is the sprite's bounds centre relative to the part's pivot,
				// so the part spins around its visible middle.
				Vector3 CenterOffset = 
					sprend.bounds.center - break_parts[i].transform.position;
                rigid.centerOfMass = CenterOffset;

                sprend.sortingLayerName = "collectible";
                sprend.sortingOrder = 100;
            }
			
            break_parts[i].transform.position -= new Vector3(0, 0, 0.1f);

            if (rigid != null)
            {
                rigid.velocity = new Vector3(UnityEngine.Random.Range(-7f, 7f), UnityEngine.Random.Range(10f, 1f), UnityEngine.Random.Range(0f, -2f));
                rigid.angularVelocity = new Vector3(0, 0, UnityEngine.Random.Range(-360f, 360f));
            }
            if (rigid2D != null)
            {
                rigid2D.velocity = new Vector2(UnityEngine.Random.Range(-7f, 7f), UnityEngine.Random.Range(10f, 1f));
                rigid2D.angularVelocity = UnityEngine.Random.Range(-360f, 360f);
            }
        }

        for (int i = 0; i < destroy_parts.Length; i++)
        {
            Destroy(destroy_parts[i].gameObject);
        }

        // A dead enemy's effect was spawned by Kill.
        if (die_effect != null && !dead)
        {
            Transform deatheffect = Instantiate(die_effect, transform.position, die_effect.rotation) as Transform;
            Destroy(deatheffect.gameObject, 1.5f);
        }

        // Removing the Animator stops it from driving this object during the 5 s before it is
        // destroyed.
        Destroy(gameObject.GetComponent<Animator>());

        foreach(var part in break_parts)
        {
            Destroy(part, 5.0f);
        }
        Destroy(gameObject, 5.0f);
    }

    public void Update()
    {
        // Spawns at most one queued collectible every 5 frames, counting down
        // _spawnCollectiblesCount.
        if(_spawnCollectiblesCount > 0)
        {
            if(Time.frameCount - _lastFrameCount > 4)
            {
                _spawnCollectiblesCount--;
                SpawnOneCollectible();
                _lastFrameCount = Time.frameCount;
            }
        }
    }

    int _spawnCollectiblesCount;
    int _lastFrameCount;

    /// <summary>
    /// Spawns the whole count in one call, without going through the frame-spaced queue in Update.
    /// </summary>
    void SpawnCollectibles()
    {
        int spawnCount = GetDeathCollectiblesCount();
        for (int i = 0; i < spawnCount; i++)
        {
            SpawnOneCollectible();
        }
    }

    void SpawnOneCollectible()
    {
        // Don't create collectible if spawning after level end
        var realGoo = SFGooGlobals.FindGoo();
        if(realGoo == null)
        {
            return;
        }

        var newCollectible = (GameObject)Instantiate(realGoo.CollectiblePrefab);
        newCollectible.transform.position = transform.position;

        int oldLayer = newCollectible.gameObject.layer;
        // Layer 13 and a solid collider apply while the collectible flies as a physics body; the
        // old layer and trigger mode come back after 0.6 s.
        newCollectible.gameObject.layer = 13;

        var collider = newCollectible.GetComponentInChildren<Collider2D>();
        collider.isTrigger = false;

        Rigidbody2D rigidBody2D = newCollectible.GetComponent<Rigidbody2D>();
        if (rigidBody2D == null)
        {
            rigidBody2D = newCollectible.AddComponent<Rigidbody2D>();
        }

        rigidBody2D.fixedAngle = true;
        // After doubling, x velocity lies within ±10 and y within 0 to 10. The body has no gravity
        // and does not rotate.
        rigidBody2D.velocity = new Vector2(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(0f, 5f)) * 2f;
        rigidBody2D.gravityScale = 0;

        var collectible = newCollectible.GetComponentInChildren<SFCollectible>();

        //Animate the new collectible, apply random hue shifts, it looks cool.
        SFTimerManager.GetInstance().AddAnimator(0, 1, 2, (float v) => {

            if(collectible != null)
            {
                 collectible.RandomHue();
            }

        }, false, 0f, "default", false, null);
        collectible.RandomHue();
        collectible.glow.Play();

        // After 0.6 s the physics body is removed. A 4 s animator then moves the collectible
        // toward realGoo.GetAveragePos() at 30 units per second on each callback; its value
        // argument is ignored.
        SFTimerManager.GetInstance().AddTimer(0.6f, () => {

            if(this == null)
            {
                return;
            }

            collider.isTrigger = true;
            DestroyObject(rigidBody2D);

            newCollectible.gameObject.layer = oldLayer;

            SFTimerManager.GetInstance().AddAnimator(0, 1, 4, (float val) => {

                if(this == null)
                {
                   return;
                }

                if(collectible == null)
                {
                   return;
                }

                var dir = realGoo.GetAveragePos() - collectible.transform.position;
                dir.Normalize();

                collectible.transform.position = collectible.transform.position +
                    dir * 30 * Time.deltaTime;
            }, false, 0f, string.Empty, false, null);

        }, false, string.Empty);
    }

    public int GetDeathCollectiblesCount()
    {
        // An enemy set to drop nothing stays at 0. Otherwise the EnemyCollectibles ability bonus
        // is added and truncated, so 4 with a bonus of 2.7 gives 6.
        if(DeathCollectiblesCount == 0)
        {
            return 0;
        }

        return DeathCollectiblesCount + (int)SFAbilityManager.Instance.GetAbilityEffect(SFAbilityTypes.EnemyCollectibles);
    }

    public void ReduceHP()
    {
        // Each call removes one hit point. At 0 or below it kills the enemy with collectibles;
        // otherwise OnInjuredAction receives what is left, so 3 becomes 2.
        HitPoints--;
        if(HitPoints <= 0)
        {
            Kill(true);
        }
        else if(OnInjuredAction != null)
        {
            OnInjuredAction(HitPoints);
        }
    }
}
