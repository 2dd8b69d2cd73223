/*
 * Drives a crawling enemy's attack: a tentacle entering the child trigger stops it, sets the
 * attacking animation, makes it unkillable and plays a loop, then after 0.7 s it resumes crawling
 * fast and spinning. The crawler's wait callback counts waits during an attack and, after a random
 * count, ends it: it becomes killable, the loop fades, and half a second later the animation and
 * speed are restored. The end time gates the next attack by TimeBetweenAttacks.
 */
using UnityEngine;

public class SFSnail : MonoBehaviour {

	public Transform ActivationTrigger;
	public float TimeBetweenAttacks = 5.0f;
	/*the minimum number of rolls the enemy will wait before attacking again*/
	public int MinNumberOfRolls = 2;
	/*the maximum number of rolls the enemy will wait before attacking again*/
	public int MaxNumberOfRolls = 5;

	private SFCrawler _crawler;

	private Animator _animator;

	private float _initialVelocity;

	private int _waitCounter;

	private bool _attacking;

	/// <summary>
	/// Starts far in the past so the first tentacle contact passes the cooldown check.
	/// </summary>
	private float _lastAttackTime = -100.0f;

	private SFEnemy _enemy;
	public Transform dust;
	private Vector3 dustpos;
	public AudioSource attackloop;

	private void Start () {
		SFCollisionNotifier collisionNotifier = GetComponentInChildren <SFCollisionNotifier> ();
		collisionNotifier.TriggerEnterHandler = TriggerHandler;

		_enemy = GetComponent<SFEnemy>();

		_crawler = GetComponent <SFCrawler> ();
		_crawler.OnWait = OnWait;

		_animator = GetComponent <Animator> ();
		dustpos = dust.localPosition;
	}

	public void TriggerHandler (Collider2D collider) {

		if (_animator == null) {
			return;
		}

		SFTentacle tentacle = collider.gameObject.GetComponent <SFTentacle> ();
		if (tentacle == null) {
			return;
		}

		if (_attacking) {
			return;
		}

		if (Time.time - _lastAttackTime < TimeBetweenAttacks) {
			return;
		}

		_crawler.Stop (true);
		_animator.SetBool ("Attacking", true);

		_enemy.CanBeKilled = false;
		attackloop.Play();
		_attacking = true;

		SFTimerManager.GetInstance ().AddTimer (7.0f / 10.0f, delegate {
			// Unity compares a destroyed object equal to null, so the delayed callback does
			// nothing once the snail is gone.
			if (this == null) {
				return;
			}
			_initialVelocity = _crawler.MaxVelocity;
			_crawler.MaxVelocity = 20.0f;
			_crawler.AngularVelocity = 500.0f;
			_crawler.Stop (false);
		});
	}

	public void Update () {
		if (ActivationTrigger != null) {
			Vector3 eulerAngles = ActivationTrigger.rotation.eulerAngles;
			eulerAngles.z = 0;
			// Only the world z angle is cleared, so the trigger keeps its x and y rotation but
			// does not turn with the snail.
			ActivationTrigger.rotation = Quaternion.Euler (eulerAngles);
		}
		dust.position = transform.position + dustpos;
	}

	public void OnWait(bool v) {
		if (!v) {
			return;
		}

		if (!_attacking) {
			return;
		}

		_waitCounter++;
		// A new threshold is drawn on each wait, and the integer Random.Range excludes its max.
		// With 2 and 5 the draw is 2, 3 or 4, and the attack ends once the count reaches the drawn
		// value.
		if (_waitCounter < Random.Range (MinNumberOfRolls, MaxNumberOfRolls)) {
			return;
		}
		_waitCounter = 0;

		_attacking = false;
		_lastAttackTime = Time.time;

		_crawler.AngularVelocity = 0.0f;

		_enemy.CanBeKilled = true;
		SFTimerManager.GetInstance ().FadeoutAudioSource(attackloop, 0.5f);
		SFTimerManager.GetInstance ().AddTimer (0.5f, delegate {
			if (this == null) {
				return;
			}
			if (_animator == null) {
				return;
			}
			_animator.SetBool("Attacking", false);
			_crawler.MaxVelocity = _initialVelocity;
		});
	}
}
