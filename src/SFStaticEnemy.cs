/*
 * Cycles an enemy between idle and attacking on a timer; while attacking it cannot be killed and
 * the animator's attacking flag is set.
 */
using UnityEngine;

public class SFStaticEnemy : MonoBehaviour {

	public float AttackInterval = 4.0f;
	public float AttackDuration = 3.0f;
	public float Delay = 0.0f;
	[HideInInspector]
	public bool Attacking;

	private float _attackTime;
	private Animator _anim;
	private SFEnemy _enemy;

	// Use this for initialization
	void Start () {
		_anim = GetComponent<Animator> ();
		_enemy = GetComponent<SFEnemy> ();

		_attackTime = Time.time + AttackInterval + Delay;
	}
	
	// Update is called once per frame
	void Update () {
		if (!Attacking && Time.time > _attackTime) {
			_enemy.CanBeKilled = false;
			if (_anim != null) {
				_anim.SetBool ("attacking", true);
			}
			Attacking = true;
		}
		if (Attacking && Time.time > (_attackTime + AttackDuration)) {
			if (_anim != null) {
				_anim.SetBool ("attacking", false);
			}
			Attacking = false;
			_enemy.CanBeKilled = true;
			// The next attack is timed from the end of the last one. With interval 4, duration 3
			// and delay 0 from t=0, attacks run from 4 to 7, then from 11 to 14.
			_attackTime = Time.time + AttackInterval;
		}
	}
}
