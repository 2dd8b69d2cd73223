/*
 * Lets an SFGoo rider board a vehicle of one of two kinds and steer it with HUD buttons. A
 * tentacle trigger, or a direct call to AttachRider, stores the rider. Update then pulls the rider
 * onto AttachPoint, and after ControlTimer seconds a timer callback makes the body non-kinematic
 * and shows the mount's buttons. FixedUpdate steers only while a rider is set, the mount is not
 * disabled and the body is non-kinematic; it clamps velocity and tilts Gfx from the vertical
 * motion. DettachRider makes the body kinematic, restores the normal buttons unless the rider
 * died, and keeps the mount disabled until the rider is more than 4 units away. On death it also
 * spawns DestroyEffect and breaks the mount apart.
 */
using UnityEngine;

public class SFMount : MonoBehaviour {

	public enum SFMountType
	{
		Enterprise,
		SubMarine,
	}

	[Header("Common")]
	public SFMountType Type;
	public Transform AttachPoint;
	public Collider2D MountedCollider;
	public PolygonCollider2D UpCollider;
	public Transform DestroyEffect;
	public ParticleSystem bubbles;
	public GameObject[] break_parts;
    public GameObject[] destroy_parts;

	[Header("Enterprise Only")]
	public float ControlTimer = 1.5f;
	public float FlashingDuration = 2.5f;
	public float FlashingSpeed = 0.3f;
	public float HorizontalAccelaration = 100000f;
	public float VerticalAccelaration = 150000f;
	public float MaxVelocity = 10f;
	public float Slide = 0.5f;

	[Header("SubMarine Only")]
	public float HorizontalVelocity = 5f;
	public float HorizontalDesseleration = 2f;
	public float VerticalForce = 12f;
	public Vector2 Force;

	public Transform Gfx;

	/// <summary>
	/// Current rider, or null when free; it can be set before Start, in which case Start finishes
	/// the attach.
	/// </summary>
	private SFGoo _mountedObject;
	private Rigidbody2D _rigidBody;
	/// <summary>
	/// True from a dismount until the rider is more than 4 units from AttachPoint. While it is set,
	/// steering and triggers that would start a new mount are ignored.
	/// </summary>
	private bool _disabled = false;
	/// <summary>
	/// True while Update is still pulling the rider onto AttachPoint.
	/// </summary>
	private bool _mounting = false;
	private Animator _animator;
	private int _ignoreGooLayer;
	private int _mountLayer;
	private SpriteRenderer[] _spriteRenderers;
	private AudioSource _audioSource;
	/// <summary>
	/// Y position from the previous physics step, used to derive the Gfx tilt.
	/// </summary>
	private float _prevy;
	private float rot = 0;
	private bool _initialized = false;

	// Use this for initialization
	void Start()
	{
	
		_rigidBody = GetComponent<Rigidbody2D>();
		_animator = GetComponent<Animator>();
		_ignoreGooLayer = LayerMask.NameToLayer("Ignore_Goo");
		_mountLayer = LayerMask.NameToLayer("Mount");
		_spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		_audioSource = GetComponentInChildren<AudioSource>();
		if (Type == SFMountType.SubMarine)
		{
			// The submarine gets no gravity; its vertical motion comes only from VerticalForce.
			_rigidBody.gravityScale = 0;
		}

		_prevy = transform.position.y;
		_initialized = true;
		// A rider stored by an earlier AttachRider call is attached now that the components above
		// have been fetched.
		if (_mountedObject != null)
		{
			AttachRider(_mountedObject);
		}
	}

	public void Update()
	{
		if (_mounting && _mountedObject != null)
		{
			Vector3 del = AttachPoint.position - _mountedObject.GetAveragePos();
			// Snaps the rider into place once it is within 0.05 units. Otherwise it moves the
			// rider 40% of the remaining gap each frame, so a 1 unit gap becomes 0.6 and then
			// 0.36. Only after the snap does the collider move to the Mount layer.
			if (del.magnitude < 0.05f)
			{
				_mountedObject.transform.position += del;
				_mounting = false;
				MountedCollider.gameObject.layer = _mountLayer;
			}
			else
			{
				_mountedObject.transform.position += del * 0.4f;
			}
		}

		if (_disabled && _mountedObject != null)
		{
			// A squared distance above 16 means more than 4 units apart; clearing both fields lets
			// the mount take a rider again.
			if ((_mountedObject.GetAveragePos() - AttachPoint.position).sqrMagnitude > 16.0f)
			{
				_disabled = false;
				_mountedObject = null;
			}
		}
	}

	void FixedUpdate()
	{

		if (_mountedObject == null) return;
		if (_disabled) return;
		if (_rigidBody.isKinematic) return;

		SFHUD hud = _mountedObject.HUD;

		UpdateButtonState();
		switch(Type)
		{
			case SFMountType.Enterprise:
                HandleEnterpriseMovement(hud);
				break;
			case SFMountType.SubMarine:
				HandleSubMarineMovement(hud);
				break;
		}
		
		Vector2 vel = _rigidBody.velocity;
		// Horizontal speed is clamped both ways but vertical speed only upward, so falling is not
		// limited; with MaxVelocity 10, (-14, 12) becomes (-10, 10).
		vel.x = Mathf.Clamp(vel.x, -MaxVelocity, MaxVelocity);
		if (vel.y > MaxVelocity) vel.y = MaxVelocity;
		
		_rigidBody.velocity = vel;

		// The tilt eases 15% per step toward the y change times 100; rising 0.02 per step aims at
		// 2 degrees.
		rot = Mathf.Lerp(rot, (transform.position.y - _prevy) * 100, 0.15f);
		if (Gfx != null) Gfx.eulerAngles = new Vector3(Gfx.eulerAngles.x, Gfx.eulerAngles.y, rot);
		_prevy = transform.position.y;

	}

	private void HandleEnterpriseMovement(SFHUD hud)
	{
        SFControlsHandler handler = hud.ButtonHandler;

        float delta = Time.fixedDeltaTime;

        // Left pushes left but fires the TurnRight trigger, and Right does the reverse. Holding
        // either one stops the stopAnimator slide started below. Forces scale by the step time; at
        // 0.02 s, 100000 gives 2000.
        if (handler.IsButtonDown(hud.LeftButton))
        {
			SFTimerManager.GetInstance().StopAnimator("stopAnimator");
			_animator.ResetTrigger("TurnLeft");
			_animator.ResetTrigger("Close");
			_animator.SetTrigger("TurnRight");
			_rigidBody.AddForce(new Vector2(-HorizontalAccelaration * delta, 0));
		}
		else if (handler.IsButtonDown(hud.RightButton))
		{
			SFTimerManager.GetInstance().StopAnimator("stopAnimator");
			_animator.ResetTrigger("TurnRight");
			_animator.ResetTrigger("Close");
			_animator.SetTrigger("TurnLeft");
			_rigidBody.AddForce(new Vector2(HorizontalAccelaration * delta, 0));
		}
		else
		{
			_animator.ResetTrigger("TurnLeft");
			_animator.ResetTrigger("TurnRight");
			_animator.SetTrigger("Close");
			// With no direction held, the current x velocity, 0 and Slide are passed under the key
			// stopAnimator. The callback writes each value into the x velocity, keeps y, and
			// checks that the body still exists.
			SFTimerManager.GetInstance().AddAnimator(_rigidBody.velocity.x, 0, Slide, delegate(float value) {
				if (_rigidBody != null) _rigidBody.velocity = new Vector2(value, _rigidBody.velocity.y);
			}, false, 0, "stopAnimator");
		}
		
		// A Smash click dismounts; otherwise an upward force is added on every step the rider
		// stays on.
		if (handler.IsButtonClicked(hud.SmashButton))
		{
			DettachRider(false);
		}
        else
        {
            _rigidBody.AddForce(new Vector2(0, VerticalAccelaration * delta));
        } 
	}

	private void HandleSubMarineMovement(SFHUD hud)
	{
        SFControlsHandler handler = hud.ButtonHandler;

        float delta = Time.fixedDeltaTime;
		bool isControlling = false;

		if (handler.IsButtonDown(hud.SmashButton))
		{
			_rigidBody.AddForce(new Vector2(0, -VerticalForce * delta));
			isControlling = true;
		}
		else if (handler.IsButtonDown(hud.JumpButton))
		{
			_rigidBody.AddForce(new Vector2(0, VerticalForce * delta));
			isControlling = true;
		}

		// X velocity is reset each step and y is zeroed, so the only vertical push is the force
		// added this step. Holding up or down slows forward speed, e.g. 5 - 2 = 3.
		_rigidBody.velocity = new Vector2(isControlling? HorizontalVelocity - HorizontalDesseleration : HorizontalVelocity, 0);
	}

	public void DettachRider(bool died)
	{
		switch (Type)
		{
			case SFMountType.Enterprise:
			case SFMountType.SubMarine:
				// Both kinds share this path; turning kinematic first makes FixedUpdate return
				// early from the next step.
				_rigidBody.isKinematic = true;
                if (!died)
                {
                    // A rider that died skips this step. Otherwise the right and smash buttons get
                    // back their non-mounted anchors and positions, and all movement buttons are
                    // shown again.
                    SFHUD hud = _mountedObject.HUD;
                    //switch back to normal buttons
                    SetButtonPivotAndPos(hud.RightButton.gameObject.GetComponent<RectTransform>(), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0.5f, 0.5f), new Vector3(216f, 180f, 0f));

                    hud.RightButton.gameObject.SetActive(true);
                    hud.LeftButton.gameObject.SetActive(true);
                    hud.JumpButton.gameObject.SetActive(true);
                    hud.VirtualPadLeft.gameObject.SetActive(true);

                    SetButtonPivotAndPos(hud.SmashButton.gameObject.GetComponent<RectTransform>(), new Vector2(1f, 0f), new Vector2(1f, 0f), new Vector2(0.5f, 0.5f), new Vector3(-207.1f, 95f, 0f));
                    hud.SmashButton.gameObject.SetActive(true);
                }
				_mountedObject.SetMount(null);
				_disabled = true;
				// Moving the collider to Ignore_Goo and setting _disabled together stop the same
				// rider from re-mounting until Update sees it 4 units away.
				MountedCollider.gameObject.layer = _ignoreGooLayer;
				_animator.ResetTrigger("Close");
				_animator.SetTrigger("Open");
				_rigidBody.gravityScale = 1;
				_rigidBody.velocity = new Vector2(0, 0);
				if (UpCollider) UpCollider.gameObject.SetActive(false);
				break;
		}

		// Breaking on death runs only when DestroyEffect is assigned; the spawned effect is
		// destroyed after one second.
		if (died && DestroyEffect)
		{
			Transform effect = Instantiate(DestroyEffect, transform.position, Quaternion.identity) as Transform;
			Destroy(effect.gameObject, 1);
			Break();
		}
	}

	public void Injure()
	{
		// Before Start has gathered the sprite renderers, there is nothing to flash.
		if (_spriteRenderers == null) return;

		float startTime = Time.time;

		// Passes 1.0, 0.3 and FlashingSpeed under the key injureAnim, and writes each value into
		// every sprite's alpha. Once more than FlashingDuration seconds have passed since the
		// call, the callback stops itself and restores full alpha.
		SFTimerManager.GetInstance().AddAnimator(1.0f, 0.3f, FlashingSpeed, delegate(float value) {
			foreach (SpriteRenderer sprite in _spriteRenderers)
			{
				if (sprite == null) continue;
				
				Color col = sprite.color;
				col.a = value;
				sprite.color = col;
			}

			if (Time.time - startTime > FlashingDuration)
			{
				SFTimerManager.GetInstance().StopAnimator("injureAnim");
				foreach (SpriteRenderer sprite in _spriteRenderers)
				{
					if (sprite == null) continue;
					
					Color col = sprite.color;
					col.a = 1.0f;
					sprite.color = col;
				}
			}
		}, true, 0, "injureAnim");

	}

	public void LevelEnd()
	{
		if (_audioSource != null)
		{
			SFTimerManager.GetInstance().FadeoutAudioSource(_audioSource, 0.3f, false);
		}
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		if (_disabled) return;
		if (_mountedObject != null) return;
		// Only tentacle colliders count, and the SFGoo is looked up on the tentacle's parent, not
		// on the collider itself.
		if (collider.GetComponent<SFTentacle>() == null) return;

		SFGoo goo = collider.transform.parent.GetComponent<SFGoo>();
		if (goo == null) return;

		AttachRider(goo);
		
	}

	public void AttachRider(SFGoo goo)
	{
		// A goo already riding a mount is ignored.
		if (goo.GetMount() != null) return;

		// Before Start, only the rider is stored; Start calls back here once the components exist.
		if (!_initialized)
		{
			_mountedObject = goo;
			return;
		}

		_mountedObject = goo;
		_mounting = true;
		goo.SetMount(this);

		if (bubbles != null)
			bubbles.enableEmission = true;

		SFDebug.Log("AudioSource : "+ _audioSource);
		if (_audioSource != null)
		{
			_audioSource.enabled = true;
		}
		
		_animator.ResetTrigger("Open");
		_animator.SetTrigger("Close");

		SFHUD hud = _mountedObject.HUD;
		// Both kinds hide every movement button during the ControlTimer wait.
		switch(Type)
		{
			case SFMountType.SubMarine:
				// since we use Enterprise's buttons so we just continue onto Enterprise case

			case SFMountType.Enterprise:
			{
				hud.JumpButton.gameObject.SetActive(false);
				hud.SmashButton.gameObject.SetActive(false);
				hud.RightButton.gameObject.SetActive(false);
				hud.LeftButton.gameObject.SetActive(false);
				hud.VirtualPadLeft.gameObject.SetActive(false);
			}
			break;
		}

		// The callback checks _mountedObject and _disabled because the rider may have dismounted
		// or died before the timer fires, and is kept until it is far away.
		SFTimerManager.GetInstance().AddTimer(ControlTimer, delegate(){
			
			if (_mountedObject != null && !_disabled)
			{
				_rigidBody.isKinematic = false;
				if (UpCollider) UpCollider.gameObject.SetActive(true);
				switch(Type)
				{
					// The submarine moves Smash to the bottom left and shows Jump and Smash, which
					// push up and down. The Enterprise moves Right to the bottom right and shows
					// Left, Right and Smash.
					case SFMountType.SubMarine:
						SetButtonPivotAndPos(hud.SmashButton.gameObject.GetComponent<RectTransform>(), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0.5f, 0.5f), new Vector3(66.66f, 95f, 0f));
						hud.JumpButton.gameObject.SetActive(true);
						hud.SmashButton.gameObject.SetActive(true);
						break;
					case SFMountType.Enterprise:
						//Move button to center Right
						SetButtonPivotAndPos(hud.RightButton.gameObject.GetComponent<RectTransform>(), new Vector2(1f, 0f), new Vector2(1f, 0f), new Vector2(0.5f, 0.5f), new Vector3(-72f, 180f, 0f));

						hud.RightButton.gameObject.SetActive(true);
						hud.LeftButton.gameObject.SetActive(true);
						hud.SmashButton.gameObject.SetActive(true);
						break;
				}
				_mountedObject.ResetWaterState();
			}

		}, false, string.Empty);
	}

    /// <summary>
    /// Applies the anchored position, anchors and pivot to one HUD button; callers pass either the
    /// mounted or the normal layout.
    /// </summary>
    private void SetButtonPivotAndPos(RectTransform rectTransform, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 pos)
    {
        rectTransform.anchoredPosition = pos;
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
        rectTransform.pivot = pivot;
    }

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// While the mount is ridden, its collisions go to the rider's handlers.
		if (_mountedObject == null) return;
		_mountedObject.CollisionEnterHandler(collision);
	}

	public void OnCollisionStay2D(Collision2D collision)
	{
		if (_mountedObject == null) return;
		_mountedObject.CollisionStayHandler(collision);
	}

	void UpdateButtonState()
	{
        SFHUD hud = _mountedObject.HUD;

		// Called on every steering step. For the Enterprise, Jump is non-interactable; for the
		// submarine, Left and Right are left as they are.
		switch (Type)
		{
			case SFMountType.Enterprise:
				hud.RightButton.interactable = true;
				hud.LeftButton.interactable = true;
				hud.JumpButton.interactable = false;
				hud.SmashButton.interactable = true;
				break;
			case SFMountType.SubMarine:
				hud.SmashButton.interactable = true;
				hud.JumpButton.interactable = true;
				break;
		}
	}

	public SFGoo GetRider()
	{
		return _mountedObject;
	}

	public void Break()
	{
		// Each break part loses its collider and its parent, and gets a Rigidbody, added if
		// missing.
		for (int i = 0; i < break_parts.Length; i++)
		{
			Collider2D collider = break_parts[i].GetComponent<Collider2D>();
			if (collider != null) Destroy(collider);

			break_parts[i].transform.parent = null;
			Rigidbody rigidBody = break_parts[i].GetComponent<Rigidbody>();
			if (rigidBody == null) rigidBody = break_parts[i].AddComponent<Rigidbody>();

			Rigidbody2D rigidBody2D = null;
			if (rigidBody == null) rigidBody2D = break_parts[i].AddComponent<Rigidbody2D>();

			SpriteRenderer spriteRenderer = break_parts[i].GetComponent<SpriteRenderer>();
			if (spriteRenderer != null && rigidBody != null)
			{
				// The centre of mass is set to the sprite bounds' centre, measured from the part's
				// position; the sprite is moved to the collectible sorting layer at order 100.
				Vector3 center = spriteRenderer.bounds.center - break_parts[i].transform.position;
				rigidBody.centerOfMass = center;
				spriteRenderer.sortingLayerName = "collectible";
				spriteRenderer.sortingOrder = 100;
			}
			break_parts[i].transform.position -= new Vector3(0, 0, 0.1f);
			if (rigidBody != null)
			{
				// Parts fly off with random sideways speed up to 7, upward speed between 1 and 10,
				// and spin of up to 360 degrees per second.
				rigidBody.velocity = new Vector3(Random.Range(-7f, 7f), Random.Range(10f, 1f), Random.Range(0f, -2f));
				rigidBody.angularVelocity = new Vector3(0f, 0f, Random.Range(-360f, 360f));
			}

			if (rigidBody2D != null) 
			{
				rigidBody2D.velocity = new Vector2(Random.Range(-7f, 7f), Random.Range(10f, 1f));
				rigidBody2D.angularVelocity = Random.Range(-360f, 360f);
			}
		}

		for (int i = 0; i < destroy_parts.Length; i++)
			Destroy(destroy_parts[i].gameObject);

		// The Animator is removed at once; the detached parts and the mount itself are destroyed
		// after five seconds.
		Destroy(gameObject.GetComponent<Animator>());
		foreach (GameObject chunk in break_parts)
			Destroy(chunk, 5);
		Destroy(gameObject, 5);
	}
}
