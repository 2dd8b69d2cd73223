/*
 * Makes a crawling enemy pull with an area effector when a tentacle enters its child trigger.
 * TriggerHandler halts the crawler, starts the effector, sound and animation, and sets a timer
 * that ends the attack after AttackDuration and resumes crawling. Death turns the effector off.
 */
using UnityEngine;

public class SFHoover : MonoBehaviour
{
	public float AttackDuration = 3.0f;
	public float MinimumIntervalBetweenAttacks = 3.0f;
	public AreaEffector2D HooverEffector;

	private Animator _animator;
	private SFCrawler _crawler;
	private float _nextTriggerTime = 0.0f;

	public AudioClip AttackSound;
	public AudioSource AudSource;

	void Start()
	{
		SFCollisionNotifier notifier = GetComponentInChildren<SFCollisionNotifier> ();
		notifier.TriggerEnterHandler = TriggerHandler;
		_crawler = GetComponent<SFCrawler> ();
		_animator = GetComponent<Animator> ();
		HooverEffector.enabled = false;

		SFEnemy enemy = GetComponent<SFEnemy>();
		enemy.OnDeath += delegate() {
			HooverEffector.enabled = false;
		};
	}

	private void StartAttack(bool start)
	{
		SFDebug.Log ("hoober start attck start=" + start);
		// The force is multiplied by the crawler's direction on both the start call and the stop
		// call.
		HooverEffector.forceMagnitude *= _crawler.GetDirection();
		HooverEffector.enabled = start;
		if(start)
		{
			AudSource.PlayOneShot(AttackSound);
		}

		if (_animator != null) {
			_animator.SetBool ("IsAttacking", start);
		}
	}

	public void TriggerHandler(Collider2D collider)
	{
		if (Time.time < _nextTriggerTime) {
			return;
		}
		if (collider.gameObject.GetComponent<SFTentacle> () == null) {
			return;
		}

		// The cooldown counts from the start of the attack, so with the defaults the next attack
		// can begin 6 seconds later.
		_nextTriggerTime = Time.time + AttackDuration + MinimumIntervalBetweenAttacks;
		_crawler.Stop (true);
		StartAttack(true);
		SFTimerManager.GetInstance ().AddTimer(AttackDuration, delegate() {
			// Skips the reset if the enemy was destroyed before the timer fired.
			if (this == null) {
				return;
			}
			StartAttack(false);
			_crawler.Stop(false);
		}, false);
	}
}
