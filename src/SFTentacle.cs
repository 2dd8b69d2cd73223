using UnityEngine;
using System.Linq;

/// <summary>
/// One goo leg: swaps its rendered material by visibility and its physics material by direction
/// relative to the goo's average position.
/// </summary>
public class SFTentacle : MonoBehaviour {
	public Material LegMaterial1;
	public Material LegMaterial2;

	public PhysicsMaterial2D PhysicsMaterialNormal;
	public PhysicsMaterial2D PhysicsMaterialSlide;
    private PhysicsMaterial2D _physicsMaterialOverride;

    private float _lastTouchTime;

    private Renderer _renderer;
	private Collider2D _collider;

	private bool _visible;
	private bool _slippery;

    public Collider2D coll1;
    public ParticleSystem parts;
    private Rigidbody2D rig2d;

    private SFGoo goo;

    [HideInInspector]
    public bool InWater = false;

    private bool _materialsDuplicated;
    private bool _forceVisibility;

	// Use this for initialization
	void Start () {
		_renderer = GetComponentInChildren <Renderer> ();
		_collider = GetComponentInChildren <Collider2D> ();
        rig2d=GetComponentInChildren<Rigidbody2D>();
        // Centre of mass at the local origin so the leg rotates about its pivot rather than its
        // collider centre.
        rig2d.centerOfMass=new Vector2(0, 0);
        goo = GetComponentInParent<SFGoo>();
	}

    void Update()
    {
        if (goo.StaticGoo)
        {
            return;
        }

        // While ForceTentacleVisible holds visibility on, the automatic check is skipped.
        if (!_forceVisibility)
        {
            CheckVisibility();
        }
    }
    private void CheckVisibility()
    {
        Vector3 averagepos = goo.GetAveragePos();

        // We set the tentacle visibility based on two criteria:
        // 1. Has touched the ground recently
        // 2. Is lower than the average position of the balls
        SetTentacleVisible((Time.time - _lastTouchTime < 0.1f || transform.position.y < averagepos.y) && (Time.time - goo.GetLastGroundedTime()) < 0.1f);

        // Direction from the goo's average position to this leg; y above -0.5 means the leg points
        // less than about 60 degrees from straight down is false, so it counts as slippery.
        Vector2 diff = new Vector2(transform.position.x - averagepos.x, transform.position.y - averagepos.y).normalized;
        SetTentacleSlippery(diff.y > -0.5);
    }

	private void SetTentacleSlippery(bool slippery) {
		// Does nothing when unchanged so colliders are not reset every frame.
		if (slippery == _slippery) {
			return;
		}
		_slippery = slippery;

        Collider2D[] colliders = GetComponentsInChildren <Collider2D> ();
		foreach (Collider2D collider2d in colliders) {

			if (slippery) {
				// when the tentacle points up it is more slippery than when it points down
				// to make it less likely that the goo slides on the ground
				collider2d.sharedMaterial = PhysicsMaterialSlide;
			
				// we disable and enable the collider whenever the physics material is changing - otherwise Unity's
				// physics engine will crash.
				collider2d.enabled = false;
				collider2d.enabled = true;

			} else {
			
				// An override material, when set, replaces the normal grip material.
				collider2d.sharedMaterial = _physicsMaterialOverride != null ? _physicsMaterialOverride : PhysicsMaterialNormal;
                
				// we disable and enable the collider whenever the physics material is changing - otherwise Unity's
				// physics engine will crash.
				collider2d.enabled = false;
				collider2d.enabled = true;
			}
		}
    }

    public void ForceTentacleVisible(bool visible)
    {
        _forceVisibility = visible;
        SetTentacleVisible(visible);
    }

    private void SetTentacleVisible(bool visible) {
        // Does nothing when unchanged so the material is not reassigned every frame.
        if (visible == _visible) {
            return;
        }

        _visible = visible;

        if (visible) {
            if (_renderer != null) {
                _renderer.sharedMaterial = LegMaterial1;
            }
        } else {
            if (_renderer != null) {
                _renderer.sharedMaterial = LegMaterial2; 
            }
        }
    }

    void CheckCollision(Collision2D collision) {

        ContactPoint2D[] contacts = collision.contacts;
		foreach (ContactPoint2D contact in contacts) {
			// Contacts whose normal does not point clearly downward count as touching ground.
			if (contact.normal.y > -0.1f) 
			{
				_lastTouchTime = Time.time;
			}
		}

    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        CheckCollision(collision);

        if (goo != null)
        {
            // Above 5 units/s horizontal speed, each new contact has a 1 in 4 chance of kicking up
            // particles.
            if (Mathf.Abs(goo.GetAverageVelocity().x) > 5f)
            {
                if (Random.Range(0, 4) == 0)
                {
                    Step(1);
                }
            }
        }
    }

    public void OnCollisionStay2D(Collision2D collision)
    {
        CheckCollision(collision);
    }
    float step_time;
    public void Step(int amount)
    {
        // Prevents too many particles being spawned
        if (step_time + 0.5f < Time.time)
        {
            // Particles follow the leg's horizontal velocity, doubled and clamped to ±10.
            parts.startSpeed = Mathf.Clamp(rig2d.velocity.x * 2f, -10f, 10f);
            parts.Emit(amount);
            step_time = Time.time;
        }
    }

    public void UpdateLegMaterial(SFGooSkin currentSkin, bool staticGoo) {
        if (currentSkin == null) {
            return;
        }

        // For a static goo the leg materials are copied once, so texture changes do not alter the
        // shared assets used by other goos.
        if (staticGoo && !_materialsDuplicated)
        {
            _materialsDuplicated = true;
            Material mat1 = DuplicateMaterial(LegMaterial1);
            if (mat1 != null)
            {
                LegMaterial1 = mat1;
            }

            Material mat2 = DuplicateMaterial(LegMaterial2);
            if (mat2 != null)
            {
                LegMaterial2 = mat2;
            }
        }

        LegMaterial1.SetTexture("_MainTex", currentSkin.LegInnerTexture);
        LegMaterial1.SetTexture("_RimTex", currentSkin.LegRimTexture);
        LegMaterial2.SetTexture("_MainTex", currentSkin.LegExpandedInnerTexture);
        LegMaterial2.SetTexture("_RimTex", currentSkin.LegExpandedRimTexture);
    }

    /// <summary>
    /// Gives the first child renderer using the material its own copy, and returns the copy even
    /// when no renderer uses it, so the shared original is never changed.
    /// </summary>
    private Material DuplicateMaterial(Material originalMaterial)
    {
        Material duplicatedMaterial = new Material(originalMaterial);
        Renderer[] rends = gameObject.GetComponentsInChildren<Renderer>();
        Renderer rend = rends.FirstOrDefault(x => x.sharedMaterial == originalMaterial);
        if (rend != null)
        {
            rend.material = duplicatedMaterial;
        }
        return duplicatedMaterial;
    }
}
