/*
 * Moves an enemy in periodic hops along _dir and turns it around when it touches a layer 9
 * trigger, flipping its graphics to match.
 */
using UnityEngine;

public class SFFlySnake : MonoBehaviour {

	public float speed;
	public ParticleSystem[] steam_parts;
	public Transform gfx;

	private Animator _anim;
	private Rigidbody2D _rig;
	private int _dir;
	private float _jumpTime;
	public float jump_interval = 4f; // default 4

	private SFEnemy _enemy;
	
	// the snakes will start facing the wrong way
	public bool StartReversed = false;
	
	private Collider2D _lastHitCollider;
	
	void Start () 
	{
		_anim = GetComponent<Animator>();
		_rig = GetComponent<Rigidbody2D>();
		_dir = -1;
		_enemy = GetComponent<SFEnemy>();
		
		if(StartReversed)
		{
			_dir = 1;
			gfx.Rotate(0f, 180f, 0f);
		}
	}
	
	void FixedUpdate () 
	{
		if(_enemy.dead)
			enabled = false;
		
		// _jumpTime starts at 0, so the first hop comes once game time passes jump_interval; each
		// hop sets the velocity to speed sideways and 6 up.
		if(Time.time > _jumpTime + jump_interval && !_enemy.dead)
		{
			_rig.velocity = new Vector2(speed * _dir, 6f);
			_jumpTime = Time.time;
			_anim.SetBool("moving", true);
		}
	}
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		// low hit, stop jumping
		if(coll.contacts[0].point.y < transform.position.y - 0.2f)
		{
			_anim.SetBool("moving", false);
		}
	}
	
	void EmitParts(int count)
	{
		for(int i=0;i<steam_parts.Length;i++)
		{
			steam_parts[i].Emit(count);
		}
	}
	
	void Float()
	{
		foreach (ParticleSystem part in steam_parts)
		{
			part.Emit(1);
		}
		_rig.velocity += new Vector2(0f, 1f);
	}
	
	public void OnTriggerEnter2D(Collider2D collider)
	{
		if(collider.gameObject.layer == 9)
		{
			// Ignoring the collider that caused the last turn stops one trigger from flipping the
			// snake back and forth; a dead snake only stops.
			if(collider != _lastHitCollider)
			{
				if(_enemy.dead)
				{
					Rigidbody2D rig = GetComponent<Rigidbody2D>();
					rig.velocity = new Vector2(0f, 0f);
				}
				else
				{
					_lastHitCollider = collider;
					_dir *= -1; 
					gfx.Rotate(0f, 180f, 0f);
				}
			}
		}
	}
}
