/*
 * Counts down and then explodes an enemy once a tentacle touches its child trigger or the enemy
 * dies. Trigger starts the Attack animation and sets the explosion time. When that time passes,
 * Update removes the bomb, spawns the explosion, kills the enemy, plays the sound, and injures the
 * goo if it is within ExplosionRadius.
 */
using UnityEngine;

public class SFKamikazee : MonoBehaviour
{
	public Animator anim; 
	public Transform bomb;
	public Transform explosion;
	public float ExplosionTimer = 2.0f;
	public float ExplosionRadius = 6.0f;
	public float AddExtraTimeOnDeath = 1.0f;

	private bool _triggered = false;
	private float _triggerTime = -1.0f;
	private SFEnemy _enemy;
	private Vector3 _colliderOffset;
	private AudioSource _audioSource;

	void Start()
	{
		SFCollisionNotifier notifier = GetComponentInChildren<SFCollisionNotifier> ();
		notifier.TriggerEnterHandler = HandlerTrigger;
		BoxCollider2D boxCollider = notifier.gameObject.GetComponent<BoxCollider2D>();
		_colliderOffset = boxCollider.offset;
		_enemy = GetComponent<SFEnemy> ();
		// The enemy cannot be broken until the explosion re-enables this just before killing it.
		_enemy.IsBreakable = false;
		// If the enemy was already triggered, death moves the explosion to AddExtraTimeOnDeath
		// from now; otherwise Trigger overwrites that time with ExplosionTimer.
		_enemy.OnDeath += delegate() {
			_triggerTime = Time.time + AddExtraTimeOnDeath;
			Trigger();
		};
	}

	public void Update()
	{
		if (_audioSource == null) {
			_audioSource = GetComponentInChildren<AudioSource> ();
		}

		if (!_triggered) {
			return;
		}
		if ((Time.time > _triggerTime) && (_triggerTime > 0.0f)) {
			if(bomb != null && bomb.gameObject != null) {
				Destroy(bomb.gameObject);
			}
			Instantiate(explosion, transform.position, explosion.rotation);
			_enemy.IsBreakable = true;
			_enemy.Kill(false);
			
			_audioSource.Play();
			
			SFGoo goo = SFGooGlobals.FindGoo();
			if ((goo.GetAveragePos() - transform.position - _colliderOffset).magnitude <= ExplosionRadius) {
				goo.Injure();
			}
			// Setting -1 makes the explosion run only once.
			_triggerTime = -1.0f;
		}
	}
	
	private void Trigger()
	{
		if (_triggered) {
			return;
		}
		_triggered = true;
		_triggerTime = Time.time + ExplosionTimer;
		anim.SetTrigger("Attack");
	}
	private void HandlerTrigger(Collider2D collider)
	{
		if (collider.gameObject.GetComponent<SFTentacle> () != null) {
			Trigger();
		}
	}
}
