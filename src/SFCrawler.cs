/*
 * Walks an enemy back and forth. FixedUpdate pushes the body along _direction with horizontal
 * speed clamped and optional spin. Contact with a layer 9 collider turns the crawler and pauses it
 * for WaitTime through a timer, and OnWait reports the pause start (true) and end (false). Once
 * the linked SFEnemy is dead the component disables itself, and a later layer 9 contact halts the
 * body. A movement sound plays while walking, pitched by horizontal speed.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFCrawler : MonoBehaviour 
{
	public Transform gfx;	

	public float Acceleration = 6;
	public float MaxVelocity = 2;
	public float WaitTime = 1;
	public bool HardModeOnly = false;

    private SFEnemy _enemy;    

    private Rigidbody2D _rigidbody;
	/// <summary>
	/// Always -1 or 1, since it only ever changes by multiplying by -1.
	/// </summary>
	float _direction = -1;	
    private Animator _anim;
	bool _isMoving = true;
    public bool StartReversed = false;
    public float AnimatorSpeed = 1;

    public UnityAction<bool> OnWait;

    public float AngularVelocity = 0f;

	void Start () 
	{
		// Outside survival mode, a hard-mode-only crawler removes itself before caching any
		// components.
		if(HardModeOnly && SFGooGlobals.GooPlayMode != SFGooPlayMode.Survival) 
        {
			GameObject.Destroy(this.gameObject);
			return;
		}

		_rigidbody = GetComponent<Rigidbody2D>();
		_anim = GetComponent<Animator> ();
		_anim.SetBool ("IsMoving", true);
        _anim.speed = AnimatorSpeed;
        _enemy = GetComponent<SFEnemy>();

        if (StartReversed)
        {
            _direction *= -1;
            // A 180° turn about y mirrors the graphics; every direction flip is paired with this
            // turn to keep them facing the way of travel.
            gfx.Rotate(0, 180, 0);
        }
	}

	void FixedUpdate()
	{
        CheckMovement();

        //die
        if(_enemy != null)
            if(_enemy.dead)
            {
                // Disabling stops FixedUpdate from pushing, and the animator speed returns to 1
                // from AnimatorSpeed.
                this.enabled = false;
                if(_anim)
                    _anim.speed = 1f;
            }

        if (MovementSource != null)
        {
            if (_isMoving)
            {
                if (!MovementSource.isPlaying)
                {
                    MovementSource.Play();
                }

                // Pitch is half the horizontal speed, e.g. 2 units per second gives pitch 1.
                MovementSource.pitch = Mathf.Abs(_rigidbody.velocity.x / 2);
            }
            else
            {
                MovementSource.Stop();
            }
        }
	}

    private void CheckMovement()
    {
        if (!_isMoving)
        {
            return;            
        }

        if (_rigidbody != null)
        {
            _rigidbody.AddForce(new Vector2(Acceleration * _direction, 0));

            Vector2 vel = _rigidbody.velocity;
            // Force is added every step, but speed is clamped, e.g. MaxVelocity 2 keeps vel.x
            // between -2 and 2.
            vel.x = Mathf.Clamp(vel.x, -MaxVelocity, MaxVelocity);
            _rigidbody.velocity = vel;

            // The spin sign follows the direction; with zero spin, rotation is frozen so the body
            // stays upright.
            float ang = -AngularVelocity * _direction;

            _rigidbody.constraints = ang == 0 ? RigidbodyConstraints2D.FreezeRotation : RigidbodyConstraints2D.None;

            _rigidbody.angularVelocity = ang;
        }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {        
        HandleTrigger(collider);
    }

    /// <summary>
    /// Contacts are ignored while paused; handling Stay too lets a wall already overlapped when
    /// walking resumes still turn the crawler.
    /// </summary>
    public void OnTriggerStay2D(Collider2D collider)
    {
        HandleTrigger(collider);
    }

    public void HandleTrigger(Collider2D collider)
    {
        if (!_isMoving)
        {
            return;
        }

        // Skipping the collider that caused the last turn stops continued contact with it from
        // flipping the crawler back and forth; ChangeDirection clears it.
        if (collider.gameObject.layer == 9 && collider != _lastHitCollider)
        {
            if (_enemy != null && _enemy.dead)
            {
                var rig = GetComponent<Rigidbody2D>();
                rig.velocity = new Vector2(0, 0);
                _isMoving = false;
                return;
            }

            _lastHitCollider = collider;

            _direction *= -1;
            gfx.Rotate(0, 180, 0);

            _anim.SetBool("IsMoving", false);
            _isMoving = false;

            _rigidbody.angularVelocity = 0;
            // Zeroing z removes any tilt from spinning before the pause.
            Vector3 ang = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(ang.x, ang.y, 0);

            if (OnWait != null)
            {
                OnWait(true);
            }

            SFTimerManager.GetInstance().AddTimer(WaitTime, () =>
            {
                // The timer may fire after the crawler is destroyed; Unity's null check stops the
                // callback then.
                if(this == null)
                {
                    return;
                }
                _isMoving = true;

                if (_anim != null)
                {
                    _anim.SetBool("IsMoving", true);
                }

                if (OnWait != null)
                {
                    OnWait(false);
                }
            }
            );
        }
    }

    public float GetDirection()
    {
        return _direction;
    }

    /// <summary>
    /// Stop(true) halts pushing and animation until Stop(false) is called or a pending wait timer
    /// sets moving again.
    /// </summary>
    public void Stop(bool stop)
    {
        _isMoving = !stop;
        if (_anim != null)
        {
            _anim.SetBool("IsMoving", !stop);
        }
    }

    /// <summary>
    /// Flips without pausing and forgets the last collider, so that collider can turn the crawler
    /// again.
    /// </summary>
    public void ChangeDirection()
    {
        _lastHitCollider = null;
        _direction *= -1;
        gfx.Rotate(0, 180, 0);
    }

    /// <summary>
    /// Reapplies the walking flag to the animator on re-enable if the crawler was moving.
    /// </summary>
    public void OnEnable()
    {
        if (_anim != null)
        {
            if (_isMoving)
            {
                _anim.SetBool("IsMoving", true);
            }
        }
    }

    public AudioSource MovementSource;

    private Collider2D _lastHitCollider;
}
