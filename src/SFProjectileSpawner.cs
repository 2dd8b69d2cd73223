/*
 * Spawns SpawnablePrefab on a repeating schedule; the sum of Intervals makes one cycle. Spawn
 * times are derived each frame from Time.time, or from the time since the last enable when
 * GlobalTiming is off. Each spawn can override the projectile's animator speed, triggers OnAttack
 * on anim, and schedules the projectile's removal after AutoDestructTime. When a parent SFEnemy
 * dies, the spawner disables itself, which stops further spawns.
 */
using SFTimer;
using SFEventsHandling;
using UnityEngine;

public class SFProjectileSpawner : MonoBehaviour
{
    #region Public Fields

    public GameObject SpawnablePrefab;
    public Transform SpawnPosition;
    public Animator anim;

    public float[] Intervals = new float[] { 3, 2};
    public float AutoDestructTime = 10;

    public float ProjectileAnimationSpeed = 1;
    public bool OverrideProjectileAnimationSpeed = false;

    public bool GlobalTiming = true;

    #endregion Public Fields

    #region Private Fields

    private float _nextSpawnTime;
    private int _curInterval;
    private float _totalTime;

    private bool _firstPlay = true;

    private float _startTime;

    #endregion Private Fields

    #region Unity Methods
    public void OnEnable()
    {
        //so the projectile can spawn instantly ( upon level load)
        if (!GlobalTiming)
        {
            _startTime = Time.time;
            _firstPlay = true;
        }
    }

    public void Start()
    {
        foreach (var interval in Intervals)
        {
            // The default { 3, 2 } gives a 5 second cycle.
            _totalTime += interval;
        }

        var enemy = GetComponentInParent<SFEnemy>();

        if (enemy != null)
        {
            enemy.OnDeath += delegate ()
            {
                this.enabled = false;
            };
        }
    }


    public void Update()
    {
        var time = GlobalTiming ? Time.time : Time.time - _startTime ;

        // Example with { 3, 2 } at time 12: count is 2 and the cycle starts at 10. The loop tests
        // 10, then 13, so spawns land at cycle start and 3 seconds in.
        var count = (int)(time / _totalTime);

        var nextSpawnTime = count * _totalTime;
       

        foreach (var interval in Intervals)
        {
            //avoids the spawner spawning instantly when it have a global timing off and enables with the level
            if(!GlobalTiming && _firstPlay)
            {
                // On the first Update after enabling, only the cycle-start check is skipped; the
                // remaining intervals are still tested that frame.
                _firstPlay= false;
            }
            else if (time - Time.deltaTime < nextSpawnTime && time >= nextSpawnTime)
            {
                this.SpawnProjectile();
                break;
            }


            nextSpawnTime += interval;
        }
    }

    #endregion Unity Methods

    #region Private Methods

    void SpawnProjectile()
    {
        var pos = SpawnPosition != null ? SpawnPosition.position : this.transform.position;
        var rot = SpawnPosition != null ? SpawnPosition.rotation : this.transform.rotation;
        var projectileGameObject = (GameObject)Instantiate(SpawnablePrefab, pos, rot) ;
        // Activated explicitly, so an inactive prefab still yields a live projectile.
        projectileGameObject.SetActive(true);

        if (OverrideProjectileAnimationSpeed)
        {
            // This local shadows the field anim; the later OnAttack trigger uses the field, the
            // spawner's own animator.
            var anim = projectileGameObject.GetComponent<Animator>();
            if (anim != null)
            {
                anim.speed = ProjectileAnimationSpeed;
            }
        }

        if (anim) { anim.SetTrigger("OnAttack"); }

        SFTimerManager.GetInstance().AddTimer(AutoDestructTime, delegate ()
        {
            // The timer can outlive both objects. Unity's null check skips an already-exploded
            // projectile; one whose spawner was destroyed still goes.
            if (projectileGameObject == null)
            {
                return;
            }

            var projectile = projectileGameObject.GetComponent<SFProjectile>();

            if (projectile != null) 
            {
                projectile.DestroyProjectile();
            } 
            else 
            {
                Destroy(projectileGameObject);
            }
            
        });
    }

    #endregion Pivate Methods
}
