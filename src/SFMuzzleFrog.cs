/*
 * Hooks the enemy's injury callback so that at 1 HP or less the frog loses its cannon. The
 * animator flag clears, the projectile spawner stops, an effect spawns at the spawner and crawl
 * speed rises by 2.
 */
using UnityEngine;

public class SFMuzzleFrog : MonoBehaviour {
    public Transform effect;

    void Start()
    {
        Animator animator = GetComponent<Animator>();
        SFEnemy enemy = GetComponent<SFEnemy>();
        SFCrawler crawler = GetComponent<SFCrawler>();
        SFProjectileSpawner spawner = GetComponent<SFProjectileSpawner>();

        enemy.OnInjuredAction = delegate(int hp)
        {
            if (hp <= 1)
            {
                animator.SetBool("HasCannon", false);
                spawner.enabled = false;
                Instantiate(effect, spawner.transform.position, effect.rotation);
                crawler.MaxVelocity += 2;
            }
        };
    }
}
