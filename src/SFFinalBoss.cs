/*
 * Drives the final boss. Each LateUpdate keeps some parts upright, blends the hands toward the
 * player, moves the torso along x in one of two follow modes, and mirrors damage on the linked
 * SFEnemy into its own hp, hit animation and life broadcasts. The other private methods set
 * animator parameters, spawn bullets, balls, explosions and shockwaves, or change the state that
 * LateUpdate reads. Trigger contacts from the collision notifier hurt the player unless the boss
 * was hit less than 3 seconds ago.
 */
using System;
using UnityEngine;

public class SFFinalBoss : SFBossBase {

	public bool InjureGoo = true;
	public Transform[] fixed_parts;
	bool hand_aiming = false;
	float aiming_amount = 0f;
	public Transform[] hands;
	public Transform[] guns;
	public Animator anim;
	public Transform bullet1;
	public Transform torso;
	public Transform explosion;
	public Transform explosion_small;
	public AudioSource _audioSource;
	public AudioClip[] _voiceLaugh;
	public AudioClip[] _voiceHurt;
	public float shaking = 0f;
	int attack = 0;
	public int hp = 10;
	int follow_player = 0;
	float follow_x;
	float current_x;
	public float follow_amount;
	public Transform spike_ball;
	public Transform spike_ball_spawnpoint;
	public ParticleSystem hit_sparks;
	public Transform shockwave;
	public Transform spring;

	public SFCollisionNotifier collisionNotifier;
	private float hit_time;

	public SFEnemy scr_enemy;

	// Use this for initialization
	public override void Start() 
	{
		base.Start();
		collisionNotifier.TriggerEnterHandler = TriggerEnter2D;
		collisionNotifier.CollisionEnterHandler = CollisionEnter2D;
		// The enemy starts with the same hp, so the comparison in LateUpdate only sees new damage.
		scr_enemy.boss_hp = hp;
		SFEventDelegator.Broadcast(SFEventTypes.BossEnabled, (float)hp, Color.clear, Color.clear, -1f);

		BossAchievement = "Boss4";
	}

	// Update is called once per frame
	void LateUpdate() 
	{
		// This runs in LateUpdate, after animation, so these parts keep a zero world rotation
		// whatever the animator set.
		for(int i=0;i<fixed_parts.Length;i++)
		{
			fixed_parts[i].eulerAngles = Vector3.zero;
		}

		if(hand_aiming)
		{
			// The first hand's target has its y turned by 180 and its z mirrored, while the second
			// hand uses the plain direction to the player.
			Quaternion q = Quaternion.FromToRotation(new Vector3(1f, 0f, 0f), new Vector3(SFGoo.pos.x, SFGoo.pos.y, 0f) - hands[0].position);
			q.eulerAngles = new Vector3(q.eulerAngles.x, q.eulerAngles.y + 180f, -q.eulerAngles.z + 180f);
			hands[0].rotation = Quaternion.Lerp(hands[0].rotation, q, aiming_amount);
			hands[1].rotation = Quaternion.Lerp(hands[1].rotation, Quaternion.FromToRotation(new Vector3(1f, 0f, 0f), new Vector3(SFGoo.pos.x, SFGoo.pos.y, 0f) - hands[1].position), aiming_amount);
			// aiming_amount rises by 2 per second, so aim fully locks on in 0.5 s; the else branch
			// eases it back to 0 at the same rate while still blending toward the player.
			if(aiming_amount < 1f)
			{
				aiming_amount += Time.deltaTime * 2f;
				if(aiming_amount > 1f)
				{
					aiming_amount = 1f;
				}
			}
		}
		else
		{
			Quaternion q = Quaternion.FromToRotation(new Vector3(1f, 0f, 0f), new Vector3(SFGoo.pos.x, SFGoo.pos.y, 0f) - hands[0].position);
			q.eulerAngles = new Vector3(q.eulerAngles.x, q.eulerAngles.y + 180f, -q.eulerAngles.z + 180f);
			hands[0].rotation = Quaternion.Lerp(hands[0].rotation, q, aiming_amount);
			hands[1].rotation = Quaternion.Lerp(hands[1].rotation, Quaternion.FromToRotation(new Vector3(1f, 0f, 0f), new Vector3(SFGoo.pos.x, SFGoo.pos.y, 0f) - hands[1].position), aiming_amount);
			if(aiming_amount > 0f)
			{
				aiming_amount -= Time.deltaTime * 2f;
				if(aiming_amount < 0f)
				{
					aiming_amount = 0f;
				}
			}
		}

		if(shaking > 0f)
		{
			SFCamera.shake = shaking;
		}

		// Mode 1 moves the torso a follow_amount share of the way toward the player, smoothed at 5
		// per second, and keeps follow_x as the last x.
		if(follow_player == 1)
		{
			torso.position = new Vector3(Mathf.Lerp(follow_x, Mathf.Lerp(torso.position.x, SFGoo.pos.x, follow_amount), Time.deltaTime * 5f), torso.position.y, torso.position.z);
			follow_x = torso.position.x;
		}

		// Mode 2 eases toward the stored follow_x and records current_x, which is where
		// HitParticles spawns its shockwaves.
		if(follow_player == 2)
		{
			torso.position = new Vector3(Mathf.Lerp(torso.position.x, follow_x, follow_amount), torso.position.y, torso.position.z);
			current_x = torso.position.x;
		}

		// A boss_hp below the cached hp means new damage: it fires the hit animation, starts the 3
		// second window in which the boss can't injure, and at zero or below starts death with a 2
		// s cutscene delay.
		if(scr_enemy.boss_hp < hp)
		{
			anim.SetTrigger("OnHit");
			hit_time = Time.time;
			hp = scr_enemy.boss_hp;
			SFEventDelegator.Broadcast(SFEventTypes.BossLifeUpdated, (float)hp);
			if(hp <= 0)
			{
				OnDeath(2f);
			}
		}
	}

	void SoundLaugh() {
		if (_voiceLaugh == null) {
			return;
		}
		
		_audioSource.PlayOneShot(_voiceLaugh[UnityEngine.Random.Range(0, _voiceLaugh.Length)]);
	}
	
	void SoundHurt() {
		if (_voiceHurt == null) {
			return;
		}
		
		_audioSource.PlayOneShot(_voiceHurt[UnityEngine.Random.Range(0, _voiceHurt.Length)]);
	}

	void SpawnExplosion()
	{
		Vector3 v = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-2f, 2f), 0f);
		Instantiate(explosion, torso.position + v, Quaternion.identity);
		SFCamera.shake = 0.4f;
	}

	void SpawnExplosionSmall()
	{
		Vector3 v = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-2f, 2f), 0f);
		Instantiate(explosion_small, torso.position + v, Quaternion.identity);
		SFCamera.shake = 0.2f;
	}

	void HandAimingOn()
	{
		hand_aiming = true;
	}

	void HandAimingOff()
	{
		hand_aiming = false;
	}

	void ShuffleAttack()
	{
		// Picks attack 0 to 3, because the int Range leaves out its upper bound.
		anim.SetInteger("Attack_number", UnityEngine.Random.Range(0, 4));
	}

	void Shoot1()
	{
		Instantiate(bullet1, guns[0].position, guns[0].rotation);
		Instantiate(bullet1, guns[1].position, guns[1].rotation);
	}

	void Shake(float amount)
	{
		SFCamera.shake = amount;
	}

	void Shaking(float amount)
	{
		shaking = amount;
	}

	void SpawnBall()
	{
		Transform part = Instantiate(spike_ball, spike_ball_spawnpoint.position, Quaternion.identity) as Transform;
		// make it delete
		Destroy(part.gameObject, 10f);
	}

	void FollowPlayer(int value)
	{
		follow_player = value;
		if(follow_player == 1)
		{
			// Starting from 0 makes mode 1 begin its smoothing from x 0.
			follow_x = 0f;
		}
	}

	void AttackEnd()
	{
		// Cycles 0, 1, 2, 3 and back to 0, so attacks repeat in a fixed order as each one ends.
		if(attack == 0)
		{
			attack = 1;
		}
		else if(attack == 1)
		{
			attack = 2;
		}
		else if(attack == 2)
		{
			attack = 3;
		}
		else if(attack == 3)
		{
			attack = 0;
		}
		anim.SetInteger("Attack_number", attack);
	}

	void ResetSpring()
	{
		int x;
		// Places the spring at x 13 or -13 with even odds.
		if(UnityEngine.Random.Range(0, 2) == 0)
		{
			x = 13;
		}
		else
		{
			x = -13;
		}
		spring.localPosition = new Vector3(x, spring.localPosition.y, spring.localPosition.z);
	}

	void HitParticles()
	{
		hit_sparks.Emit(50);
		// Two shockwaves start 2 units either side of current_x at y -13 and slide apart at 15
		// units per second.
		Transform part = Instantiate(shockwave, new Vector3(current_x + 2f, -13f, 0f), Quaternion.identity) as Transform;
		part.GetComponent<Rigidbody2D>().velocity = new Vector2(15f, 0f);
		part = Instantiate(shockwave, new Vector3(current_x - 2f, -13f, 0f), Quaternion.identity) as Transform;
		part.GetComponent<Rigidbody2D>().velocity = new Vector2(-15f, 0f);
	}
	
	public void TriggerEnter2D(Collider2D collider) 
	{
		HandleTrigger(collider);
	}
	
	public void CollisionEnter2D(Collision2D coll)
	{
	}
	
	private void HandleTrigger(Collider2D collider) 
	{
		// Only layer 8 colliders are checked; within 3 s of the boss taking a hit, contact does no
		// harm, and invincible or smashing goo is spared.
		if (collider.gameObject.layer == 8) 
		{
			if(hit_time > Time.time - 3f)
			{
				return;
			}

			if(!InjureGoo)
			{
				return;
			}
			
			SFGoo goo = collider.gameObject.GetComponentInParent<SFGoo>();
			if (goo != null && !goo.IsInvincible() && !goo.IsSmashing()) {
				goo.Injure();
			}
		}
	}
	
	public override void OnDeath(float cutSceneDelay)
	{
		base.OnDeath(cutSceneDelay);
		anim.SetBool("OnDeath", true);
	}
}
