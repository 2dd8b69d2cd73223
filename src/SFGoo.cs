/*
 * Drives a soft-body blob player made of a ring of physics balls, skinned by a generated fan mesh
 * whose rim vertices follow the balls. Start gathers level objects, gives them position-based ids,
 * restores checkpoint state, then builds the ring and applies skin and colours. The ring uses
 * wheel joints, or membrane springs plus opposing wheel joints when Complex is set. FixedUpdate
 * turns HUD input into forces and velocities, and per-ball collision notifiers call back into
 * CheckCollision, which tracks grounding, smash hits and enemy damage. Update maps the pad's
 * vertical axis to a stiffness state and repairs tangled rings, and LateUpdate moves the eyes and
 * texture rotation. CalcAvg must run before the cached average position and velocity are read, and
 * with StaticGoo set most of this stays off so only a display blob is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Levelup;
using UnityEngine;

public class SFGoo : MonoBehaviour
{
	/// <summary>
	/// Squeeze level derived from goo_state in ApplyState (1 is Top, 0 is Middle, anything else
	/// Bottom); it is only used to pick the squeeze or unsqueeze sound when the level changes.
	/// </summary>
	private enum SquezeState
	{
		Top = 0,
		Middle = 1,
		Bottom = 2,
    }

    /// <summary>
    /// Number of balls in the ring; Balls, BallRigs, SkinBalls and the simple-mode WheelJoints are
    /// all sized to it, and the mesh gets two rim vertices per ball.
    /// </summary>
    public int NumBalls = 5;

	/// <summary>
	/// Distance of each ball from the centre when the ring is built or reset; the mesh rim uses
	/// this plus SkinnedMeshOffset.
	/// </summary>
	public float Radius = 2.0f;

	/// <summary>
	/// Seconds after the last ground contact during which the jump button is enabled, and also how
	/// long a jump keeps overriding vertical velocity after it starts.
	/// </summary>
	public float JumpDuration = 0.2f;

	/// <summary>
	/// Base vertical velocity a jump sets; GetStateJumpVelocity adds the high-jump bonus only in
	/// the middle state.
	/// </summary>
	public float JumpVelocity = 12f;

	/// <summary>
	/// Vertical velocity set on every ball when smashing; halved in water.
	/// </summary>
	public float SmashVelocity = -30f;

	/// <summary>
	/// Extra radius for the mesh rim so the skin reaches past the ball centres.
	/// </summary>
	public float SkinnedMeshOffset = 0.1f;

	/// <summary>
	/// Angular spread in degrees of each ball's pair of rim vertices, placed at minus and plus half
	/// of it around the ball's angle.
	/// </summary>
	public float AngleOffset = 20f;

	/// <summary>
	/// Spring frequency for membrane joints; ApplyState scales it between two thirds and one and a
	/// half times this value depending on state.
	/// </summary>
	public float MembraneFrequency = 25f;

	/// <summary>
	/// Horizontal force per ball while grounded, multiplied by the scaled input axis, or by forc
	/// when PushGoo is set.
	/// </summary>
	public float PushForceOnGround = 15f;

	/// <summary>
	/// Scale of the tangential velocity added to each ball while grounded, which makes the ring
	/// roll.
	/// </summary>
	public float RotationalForceOnGround = 0.3f;

	/// <summary>
	/// Horizontal force per ball while airborne.
	/// </summary>
	public float PushForceOnAir = 25f;

	/// <summary>
	/// Top rolling speed used to scale pushes; ApplyState overwrites it every frame from
	/// BaseVelocity, so its inspector value is replaced for the playable goo.
	/// </summary>
	public float TargetVelocity = 8f;

	public float BaseVelocity = 8f;

	/// <summary>
	/// Health before the initial-health ability; CalculateMaxInitialHealth adds the ability and
	/// caps the sum at the current slot count.
	/// </summary>
	public int BaseInitialHealth = 2;

	/// <summary>
	/// Current hearts; also the index of the first empty heart in HUD.Hearts, which Injure and
	/// IncreaseHealth rely on.
	/// </summary>
	public int Health = 2;

	[HideInInspector]
	public int CollectibleCount;

	/// <summary>
	/// Start adds the scene collectibles, each enemy's death collectibles and each gift box's count
	/// to this.
	/// </summary>
	public int TotalCollectibleCount;

	[HideInInspector]
	public GameObject[] Balls;

	[HideInInspector]
	public Rigidbody2D[] BallRigs;

	public Camera MainCamera;

	public Transform JumpEffect;

	public GameObject BallTemplate;

    public Light GooLight;

    public GameObject Eyes;

    public GameObject[] Eye;

    public GameObject[] Eyeballs;

    public SpriteRenderer[] EyeRims;

    public Material EyeTrail;

	public GameObject CenterBallTemplate;

	public Transform CenterObject;

    public Material BlobDead;

    public Material Bubbles;

    public Material BlobParts;

    public Renderer BlobGlow;

    public Material GooMaterial;

	public bool Complex;

	[HideInInspector]
	public WheelJoint2D[] WheelJoints;

	[HideInInspector]
	public SpringJoint2D[] MembraneJoints;

	public float OpposingFrequency;

    public SFHUD HUD;

    public ParticleSystem ImpactParticle;

	public ParticleSystem DeathParticle;

	/// <summary>
	/// Prefab spawned by SpawnOneDeathBlob after a dismembering death.
	/// </summary>
	public Transform pref_deadgoo;

	/// <summary>
	/// Seconds since the last ground contact before the smash button becomes available.
	/// </summary>
	public float SmashTimer = 0.4f;

    private SquezeState _squezeState;

    public Transform level_title;

	/// <summary>
	/// Eye position written every LateUpdate by the playable goo, so other code can read it without
	/// a reference.
	/// </summary>
	public static Vector2 pos;

	/// <summary>
	/// ConfigureStaticGoo sets each static ball's active state from this.
	/// </summary>
	public bool ShowLegs = true;

	/// <summary>
	/// Cleared by the first Injure and never set back in this class.
	/// </summary>
	public bool Flawless = true;

	/// <summary>
	/// Eye offset from the ring centre taken at start; CheckEyes adds it to the current centre
	/// every frame.
	/// </summary>
	private Vector3 _eyePos;

	/// <summary>
	/// Time of the last contact whose normal points mostly up (y above 0.2); grounding, jump and
	/// smash availability all measure from it.
	/// </summary>
	private float _lastGroundedTime = 0f;

	/// <summary>
	/// -100 is a sentinel meaning no jump is running; CheckInput sets the real start time on a
	/// fresh press and restores the sentinel once the button is up and the jump window is over.
	/// </summary>
	private float _jumpStartTime = -100f;

	/// <summary>
	/// An x below -100000 means no jump distance is being measured; it is set on jump start and
	/// pushed back out of range by an upward-facing contact on collision enter.
	/// </summary>
	private Vector3 _jumpStartPos = new Vector3(-1000000f, 0f, 0f);

	/// <summary>
	/// Smoothed horizontal input in [-1, 1] that CheckInput turns into forces and CheckEyes uses
	/// for looking around.
	/// </summary>
	private float _horzAxis;

	private float _horzAxisTarget;

	/// <summary>
	/// SmoothDamp's velocity state for _horzAxis; it must persist between calls.
	/// </summary>
	private float _currentVel;

	/// <summary>
	/// Cached by CalcAvg and read through GetAveragePos and GetAverageVelocity.
	/// </summary>
	private Vector3 _avgPos;

	private Vector2 _avgVel;

	private bool _smashing;

	/// <summary>
	/// Set once no ground contact has been seen for 0.2 s, or at jump start, and cleared by the
	/// landing branch of CheckCollision so the landing sound plays once.
	/// </summary>
	private bool _airBorne;

	/// <summary>
	/// Time of the last smash landing; gates the jump and smash buttons and the smashHit window.
	/// </summary>
	private float _lastSmashTime;

	public Color Blob_Color;

	public Color Blob_Rim;

	public Material[] Leg_Materials;

	public GameObject CollectiblePrefab;

	private SFGooLevelLoader _gooLevelLoader;

	private bool _dead;

	private bool _inWater;

	private float _waterTimeStamp;

	private int _invalidFrameCount;

	private AudioSource _audioSource;

	public AudioClip JumpClip;

	public AudioClip SmashClip;

	public AudioClip LandClip;

	public AudioClip SquezeClip;

	public AudioClip UnSquezeClip;

	public AudioClip SplashClip;

	public AudioClip DamageClip;

	public AudioClip DeathClip;

	private bool _isInvincible;

	public Material UICollectibleMat;

	public Animator anim;

	public Material[] eyemats;

	public ParticleSystem water_bubbles;

	public ParticleSystem water_bubbles2;

	public ParticleSystem move_particles;

	public ParticleSystem jump_particles;

	/// <summary>
	/// -1, 0 or 1 from the rounded vertical pad axis; read by movement smoothing and the stat
	/// getters.
	/// </summary>
	private int goo_state;

	private SFTentacle[] _tentacles;

	public TrailRenderer[] EyeTrailRenderers;

	private bool face_left;

	public Transform fire_effect;

    private Transform[] powerup_effects = new Transform[9];

	private SkinnedMeshRenderer meshRenderer;

	private float UVSpeed;

	private float UVRot;

	/// <summary>
	/// Copy of _horzAxis for eye placement; _facingAxis ramps toward the pressed direction and back
	/// to 0 after idling.
	/// </summary>
	private float _runAxis;

	private float _facingAxis;

	/// <summary>
	/// Smoothed fraction of vertical velocity used to shift eyes and pupils.
	/// </summary>
	private float _currentVely;

	/// <summary>
	/// Last time a direction button was held; after 2 s without one the facing drifts back to
	/// centre.
	/// </summary>
	private float _movementStopTimeStamp;

    /// <summary>
    /// Display-only goo: balls are kinematic on the Dead_Goo layer and most update, input, damage
    /// and water code returns early.
    /// </summary>
    public bool StaticGoo;

	/// <summary>
	/// Cleared on death; when false CheckInput stops right after the PushGoo push.
	/// </summary>
	public bool HasInput = true;

	/// <summary>
	/// Its radius is 0.8 plus the magnet ability effect; magnetized collectibles are pulled toward
	/// its position.
	/// </summary>
	public CircleCollider2D MagnetCollider;

	/// <summary>
	/// Tracks whether WheelJoints are enabled so ApplyState only toggles them when the state
	/// crosses -0.5.
	/// </summary>
	private bool wheelEnabled = true;

    /// <summary>
    /// Static so it survives level reloads; Start resets the death count only when the loaded level
    /// differs from this.
    /// </summary>
    private static int _lastPlayedLevel = -1;

    private float _movementEfficiencyModifier;

    private float _normalModeJumpModifier;

    private float _softModeSpeedModifier;

    private float _smashJumpHeight;

    /// <summary>
    /// Scene collectibles found at start plus any appended by OnCollectiblesSpawned; the magnet
    /// loop walks it.
    /// </summary>
    private SFCollectible[] _collectibles;

    private SFMount _mount;

    private int _ignoreRaycastLayer;

    /// <summary>
    /// Set by SetGooSkin; when present it wins over the skin manager's current skin.
    /// </summary>
    private SFGooSkin _currentSkin;

    /// <summary>
    /// Skin prefab instance under CenterObject, destroyed and replaced on each skin update.
    /// </summary>
    private GameObject _skinAttachement;

    /// <summary>
    /// Makes static goo duplicate its materials only on the first skin update.
    /// </summary>
    private bool _materialsDuplicated;

    /// <summary>
    /// Death blobs still to spawn; Update spawns one each time more than 8 frames have passed since
    /// the last.
    /// </summary>
    private int _spawnDeathBlobCount;

    private int _lastFrameCount;

    /// <summary>
    /// Largest horizontal distance and height reached since the jump started, shown in the HUD jump
    /// text.
    /// </summary>
    private Vector2 _maxJumpDistance = Vector2.zero;

	/// <summary>
	/// 9999 marks that no previous rotation exists yet, so the first CheckUvRotation frame reports
	/// zero spin.
	/// </summary>
	private float PrevRot = 9999f;

    /// <summary>
    /// Sums world position and velocity over BallRigs and divides by its length, e.g. five balls at
    /// x 0, 1, 2, 3, 4 average to x 2. BallRigs must already be built. GetAveragePos and
    /// GetAverageVelocity only return these cached values, so anything that moves the balls needs
    /// another CalcAvg before fresh averages are read.
    /// </summary>
    private void CalcAvg()
	{
		_avgPos = Vector3.zero;
		_avgVel = Vector2.zero;
		foreach (Rigidbody2D rigidbody2D in BallRigs)
		{
			_avgPos += rigidbody2D.transform.position;
			_avgVel += rigidbody2D.velocity;
		}
		_avgVel /= BallRigs.Length;
		_avgPos /= BallRigs.Length;
	}

	/// <summary>
	/// Appends newly spawned collectibles to _collectibles so the magnet loop reaches them; with 10
	/// existing and 3 new, the array grows to 13 and the new ones fill indices 10 to 12.
	/// TotalCollectibleCount is not changed here.
	/// </summary>
	private void OnCollectiblesSpawned(SFCollectible[] collectibles)
	{
		if (StaticGoo) return;

		int length = _collectibles.Length;
		int totalLength = length + collectibles.Length;
		Array.Resize(ref _collectibles, totalLength);

		for (int i = length, j = 0; i < totalLength; ++i, ++j)
		{
			_collectibles[i] = collectibles[j];
		}
	}

    /// <summary>
    /// Sets up the playable goo in a fixed order: SetPowerUps fixes Health before the heart loop
    /// dims the rest, ids are assigned before checkpoint filtering uses them, and CreateAll builds
    /// the ring before the eyes, audio, tentacles and skin that depend on it.
    /// </summary>
    private void Start()
    {
        if (StaticGoo)
        {
            StartStaticGoo();
            return;
        }

        // Tells a level loader, if one is in the scene, that the goo has finished loading.
        SFGooLevelLoader gooLevelLoader = FindObjectOfType<SFGooLevelLoader>();
        if (gooLevelLoader != null)
        {
            gooLevelLoader.GooFinishedLoading();
        }
        // Starts unmounted; a mounted checkpoint may attach a mount further down.
        SetMount(null);
        SetPowerUps();
        _squezeState = SquezeState.Middle;
        meshRenderer = GetComponent<SkinnedMeshRenderer>();
        SFHUD hud = HUD.GetComponent<SFHUD>();
        hud.anim.SetTrigger("hearts");
        hud.show_hearts = true;
        hud.hearts_time = Time.time;
        // SetPowerUps already lit the hearts below Health; this turns off every heart at or above
        // it.
        for (int i = 0; i < HUD.Hearts.Length; i++)
        {
            if (i >= Health)
            {
                HUD.Hearts[i].sprite = HUD.HeartOff;
            }
        }

        // Reloading the same level after a death keeps the count; entering a different level
        // starts it at zero.
        if (_lastPlayedLevel != UnityEngine.Application.loadedLevel)
        {
            SFGooGlobals.DeathCount = 0;
        }
        _lastPlayedLevel = UnityEngine.Application.loadedLevel;

        _collectibles = FindObjectsOfType<SFCollectible>();
        TotalCollectibleCount += _collectibles.Length;
        // Collectibles and enemies are also published through the SFGooGlobals lists.
        SFGooGlobals.Collectibles = _collectibles.ToList();
        SFEnemy[] enemyArray = FindObjectsOfType<SFEnemy>();
        SFGooGlobals.Enemies = enemyArray.ToList();
        foreach (SFEnemy enemy in enemyArray)
        {
            TotalCollectibleCount += enemy.DeathCollectiblesCount;
        }

        SFGiftBox[] giftBoxes = FindObjectsOfType<SFGiftBox>();
        foreach (SFGiftBox box in giftBoxes)
        {
            TotalCollectibleCount += box.GetNumCollectibles();
        }

        SFHeartCollectible[] heartCollectibles = FindObjectsOfType<SFHeartCollectible>();
        foreach(SFHeartCollectible heartCollectible in heartCollectibles)
        {
            // The id comes from x and y in truncated tenths of a unit, so it is stable across
            // reloads and differs for objects in other tenths (y within 1000 units up or down).
            heartCollectible.UniqueId = (int)(heartCollectible.transform.position.x * 10f) * 20000 +
                (int)(heartCollectible.transform.position.y * 10f);
        }

        foreach (SFCollectible collectible in _collectibles)
        {
            // Worked example: x 12.34 and y 5.67 give 123 * 20000 + 56 = 2460056.
            collectible.UniqueId = (int)(collectible.transform.position.x * 10f) * 20000 + (int)(collectible.transform.position.y * 10f);
        }

        foreach (SFEnemy enemy in enemyArray)
        {
            enemy.UniqueId = (int)(enemy.transform.position.x * 10f) * 20000 + (int)(enemy.transform.position.y * 10f);
        }

        foreach (SFGiftBox box in giftBoxes)
        {
            box.UniqueId = (int)(box.transform.position.x * 10f) * 20000 + (int)(box.transform.position.y * 10f);
        }

        Vector3 position = new Vector3();
        bool mount = false;
        List<int> deadEnemiesIds = new List<int>();
        List<int> collIds = new List<int>();
        SFGooGlobals.LevelStartTime = Time.time;
        // Returns true when a checkpoint is stored, filling the spawn position, collectible count,
        // ids of objects to keep, enemy ids and whether the goo was mounted.
        if (SFCheckPoint.GetSpawnPosition(ref position, ref CollectibleCount, ref collIds, ref deadEnemiesIds, ref mount))
        {
            // A mounted checkpoint moves the scene's mount to the spawn point and reattaches the
            // goo; without a mount in the scene the goo just spawns there.
            if (mount)
            {
                SFMount theMount = FindObjectOfType<SFMount>();
                if (theMount != null)
                {
                    theMount.transform.position = position;
                    theMount.AttachRider(this);
                    transform.position = position;
                }
                else
                {
                    transform.position = position;
                }
            }
            else
            {
                transform.position = position;
            }

            // The camera is snapped to the goo after the teleport.
            SFCamera cam = MainCamera.GetComponent<SFCamera>();
            cam.ResetPosition();
            // Only gift boxes, hearts and collectibles whose ids appear in collIds survive;
            // enemies missing from deadEnemiesIds stay but drop no collectibles.
            foreach (SFGiftBox box in giftBoxes)
            {
                if (!collIds.Contains(box.UniqueId))
                {
                    Destroy(box.gameObject);
                }
            }
            foreach (SFHeartCollectible heartCollectible in heartCollectibles)
            {
                if (!collIds.Contains(heartCollectible.UniqueId))
                {
                    Destroy(heartCollectible.gameObject);
                }
            }
            foreach (SFCollectible collectible in _collectibles)
            {
                if (!collIds.Contains(collectible.UniqueId))
                {
                    Destroy(collectible.gameObject);
                }
            }
            foreach (SFEnemy enemy in enemyArray)
            {
                if (!deadEnemiesIds.Contains(enemy.UniqueId))
                {
                    enemy.DeathCollectiblesCount = 0;
                }
            }
        }
        else
        {
            // Without a checkpoint this is a fresh start, so the level title is shown and removed
            // after 8 seconds.
            Transform notice = Instantiate(level_title, Vector3.zero, Quaternion.identity) as Transform;
            Destroy(notice.gameObject, 8f);
        }
        SFGooGlobals.LastDeathTime = 0f;
        CreateAll();
        // Eye trails and movement particles are switched off here and turned back on by a 0.5 s
        // timer.
        foreach (TrailRenderer renderer in EyeTrailRenderers)
        {
            renderer.enabled = false;
        }
        move_particles.enableEmission = false;
        SFTimerManager.GetInstance().AddTimer(0.5f, delegate
        {
            foreach (TrailRenderer item in EyeTrailRenderers)
            {
                item.enabled = true;
            }
            move_particles.enableEmission = true;
        });
        // _eyePos is the eyes' offset from the cached ring centre; CheckEyes keeps that offset
        // every frame.
        if (Eyes != null)
        {
            _eyePos = Eyes.transform.position - GetAveragePos();
        }
        _audioSource = GetComponent<AudioSource>();
        _tentacles = GetComponentsInChildren<SFTentacle>();
        // The skin goes on first, then ChangeColor writes the colours into the materials the skin
        // set up.
        UpdateGooSkin();
        ChangeColor(Blob_Color, Blob_Rim);
        HideLegs();
        CheckIfInWater();
        _ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");

        // Subscribes the playable goo to spawned collectibles and ability changes.
        if (!StaticGoo)
        {
            SFEventDelegator.AddListener<SFCollectible[]>(SFEventTypes.CollectiblesSpawned, OnCollectiblesSpawned);
            SFEventDelegator.AddListener<SFAbility>(SFEventTypes.AbilityUpdated, OnAbilityUpdated);
        }
    }

    /// <summary>
    /// Builds a display-only goo: ApplyState(0) sets only the eye animation and goo_state, then the
    /// ring, eyes, skin and colours are set up with no input, checkpoint or HUD work.
    /// </summary>
    private void StartStaticGoo()
    {
        _squezeState = SquezeState.Middle;
        ApplyState(0f);
        meshRenderer = GetComponent<SkinnedMeshRenderer>();
        CreateAll();
        foreach (TrailRenderer renderer in EyeTrailRenderers)
        {
            renderer.enabled = false;
        }
        move_particles.enableEmission = false;
        if (Eyes != null)
        {
            _eyePos = Eyes.transform.position - GetAveragePos();
        }
        _audioSource = GetComponent<AudioSource>();
        _tentacles = GetComponentsInChildren<SFTentacle>();
        UpdateGooSkin();
        ChangeColor(Blob_Color, Blob_Rim);
        _ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
    }

	/// <summary>
	/// Order matters: averages are refreshed first, then ApplyState reads the pad's vertical axis,
	/// CenterObject (the mesh's centre bone) moves to the new centre, and CheckAutoReset compares
	/// the balls against it.
	/// </summary>
	private void Update()
	{
		if (StaticGoo) return;

		CalcAvg();
		ApplyState(HUD.VirtualPadLeft.axis.y);
		CenterObject.position = GetAveragePos();
		CheckAutoReset();
		// The first blob spawns on the first frame past 8, each later one 9 frames after the
		// previous, so six blobs spread over about 45 frames.
		if (_spawnDeathBlobCount > 0)
		{
			if (Time.frameCount - _lastFrameCount > 8)
			{
				_spawnDeathBlobCount--;
				_lastFrameCount = Time.frameCount;
				SpawnOneDeathBlob();
			}
		}
	}

	/// <summary>
	/// Runs after the frame's physics and animation, so texture rotation and eye placement use
	/// final ball positions.
	/// </summary>
	private void LateUpdate()
	{
		if (StaticGoo) return;

        CheckUvRotation();
        CheckEyes();
        pos = Eyes.transform.position;
    }

	/// <summary>
	/// Each physics step refreshes averages, collects HUD touch and button input into a shared
	/// list, then lets CheckInput apply movement. Afterwards it tracks jump distance, marks the goo
	/// airborne after 0.2 s without ground contact, drives movement particles and pulls magnetized
	/// collectibles.
	/// </summary>
	public void FixedUpdate()
	{
		if (StaticGoo) return;

		CalcAvg();
		List<int> list = new List<int>();
		HUD.ButtonHandler.CheckInput(list);
		HUD.VirtualPadLeft.CheckActionInput();
		if (HUD.VirtualPadLeft.gameObject.activeInHierarchy)
		{
			HUD.VirtualPadLeft.CheckTouchInput(list);
		}
		CheckInput();
		// Jump distance is tracked only while a jump is being measured.
		if (_jumpStartPos.x > -100000f)
		{
			Vector2 vector = GetAveragePos() - _jumpStartPos;
			if (Math.Abs(vector.x) > _maxJumpDistance.x)
			{
				_maxJumpDistance.x = Math.Abs(vector.x);
			}
			if (vector.y > _maxJumpDistance.y)
			{
				_maxJumpDistance.y = vector.y;
			}
			HUD.JumpText.text = "jump x=" + string.Format("{0:0.00}", _maxJumpDistance.x) + " y=" + string.Format("{0:0.00}", _maxJumpDistance.y);
		}
		if (_lastGroundedTime < Time.time - 0.2f)
		{
			_airBorne = true;
		}
		Vector2 averageVelocity = GetAverageVelocity();
		// Particles run when |vx| + |vy| exceeds 10, with alpha max(|vx|, |vy|) / 20: a velocity
		// of (12, 3) sums to 15 and gives alpha 0.6.
		if (Mathf.Abs(averageVelocity.x) + Mathf.Abs(averageVelocity.y) > 10f)
		{
			move_particles.startColor = new Color(1f, 1f, 1f, Mathf.Max(Mathf.Abs(averageVelocity.x), Mathf.Abs(averageVelocity.y)) / 20f);
			move_particles.enableEmission = true;
		}
		else
		{
			move_particles.enableEmission = false;
		}
		// With any magnet ability, each magnetized collectible that still has a body is made
		// dynamic, given drag 1 and pushed with force 300 toward the magnet collider.
		float abilityEffect = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.CollectiblesMagnet);
		if (abilityEffect > 0f)
		{
			foreach (SFCollectible collectible in _collectibles)
			{
                if (!collectible.Magnetized()) { continue; }
                if (collectible.GetRigidbody() == null) { continue; }
                if (collectible.GetTransform() == null) { continue; }
				if (MagnetCollider.transform != null)
				{
					collectible.GetRigidbody().isKinematic = false;
					collectible.GetRigidbody().AddForce((MagnetCollider.transform.position - collectible.GetTransform().position).normalized * 300f);
					collectible.GetRigidbody().drag = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Rounds the input to -1, 0 or 1 with thresholds at -0.5 and 0.5: -0.6 gives (int)0.9 - 1 =
	/// -1, 0.3 gives (int)1.8 - 1 = 0, and 0.5 gives 1. The result sets the eye animation,
	/// goo_state, target speed, membrane and wheel stiffness, the squeeze sound and whether wheel
	/// joints are on.
	/// </summary>
	public void ApplyState(float state)
	{
		state = (int)(state + 1.5) - 1;
		if (anim)
		{
			// Eye state is 0, 1 or 2 for playable goo and always 1 for static goo.
			anim.SetInteger("EyeState", (!StaticGoo) ? ((int)(state + 1f)) : 1);
		}
		goo_state = (int)state;
		if (StaticGoo)
		{
			return;
		}
		// With BaseVelocity 8: state 1 gives 8 * 1.5 = 12, state 0 gives 8.8, and state -1 with no
		// speed bonus gives 8 * 0.7 = 5.6.
		TargetVelocity = BaseVelocity * (1.1f + GetStateMovementSpeed(state) * 0.4f);
		foreach (SpringJoint2D springJoint2D in MembraneJoints)
		{
			// The lerp factor 0.5 + state / 2 is 0, 0.5 or 1; with MembraneFrequency 25 that
			// yields about 16.7, 29.2 or 37.5.
			springJoint2D.frequency = Mathf.Lerp(MembraneFrequency / 1.5f, MembraneFrequency * 1.5f, 0.5f + state / 2f);
		}
		foreach (WheelJoint2D wheelJoint2D in WheelJoints)
		{
			JointSuspension2D suspension = wheelJoint2D.suspension;
			// States -1 and 0 both give the floor of 0.5; only state 1 gives a stiff 30.
			suspension.frequency = Mathf.Max(0.5f, 30f * state);
			wheelJoint2D.suspension = suspension;
		}
		SquezeState squezeState = (goo_state != 1) ? ((goo_state != 0) ? SquezeState.Bottom : SquezeState.Middle) : SquezeState.Top;
		if (squezeState != _squezeState)
		{
			AudioClip clip = null;
			// Moving toward Bottom plays the squeeze clip and moving toward Top plays the
			// unsqueeze clip, at a random pitch between 0.75 and 1.25.
			switch (_squezeState)
			{
			case SquezeState.Top:
				switch (squezeState)
				{
				case SquezeState.Middle:
					clip = SquezeClip;
					break;
				case SquezeState.Bottom:
					clip = SquezeClip;
					break;
				}
				break;
			case SquezeState.Middle:
				switch (squezeState)
				{
				case SquezeState.Top:
					clip = UnSquezeClip;
					break;
				case SquezeState.Bottom:
					clip = SquezeClip;
					break;
				}
				break;
			case SquezeState.Bottom:
				switch (squezeState)
				{
				case SquezeState.Top:
					clip = UnSquezeClip;
					break;
				case SquezeState.Middle:
					clip = UnSquezeClip;
					break;
				}
				break;
			}
			if (clip != null)
			{
				_audioSource.pitch = UnityEngine.Random.Range(0.75f, 1.25f);
				_audioSource.PlayOneShot(clip);
			}
			_squezeState = squezeState;
		}
		// Wheel joints are turned off only in state -1 and back on otherwise; wheelEnabled avoids
		// writing them every frame.
		if (state < -0.5f && wheelEnabled)
		{
			foreach (WheelJoint2D wheelJoint2D in WheelJoints)
			{
				wheelJoint2D.enabled = false;
			}
			wheelEnabled = false;
		}
		if (state > -0.5f && !wheelEnabled)
		{
			foreach (WheelJoint2D wheelJoint2D in WheelJoints)
			{
				wheelJoint2D.enabled = true;
			}
			wheelEnabled = true;
		}
	}

    private bool _isCrouched;
	/// <summary>
	/// Turns input into forces each physics step. PushGoo drives the goo before the HasInput check,
	/// and a mount stops everything after the axis smoothing, so mounted goo still looks around but
	/// gets no force, jump or smash.
	/// </summary>
	private void CheckInput()
	{
		if (StaticGoo) return;

        if (PushGoo)
		{
			Vector2 averageVelocity = GetAverageVelocity();
			float averageAngularVelocity = GetAverageAngularVelocity(averageVelocity);
            // forc picks its direction once from the current horizontal velocity, with exactly 0
            // counting as leftward, and keeps that sign afterwards.
            if (forc == 0)
            {
				if (averageVelocity.x > 0)
				{
					forc = 0.1f;
				}
				else
				{
					forc = -0.1f;
                }
            }
			for (int i = 0; i < NumBalls; i++)
			{
				// Tangential velocity is only added while the average spin is below 1.2 times
				// TargetVelocity, which caps rolling speed.
				if (Mathf.Abs(averageAngularVelocity) < TargetVelocity * 1.2f)
				{
					BallRigs[i].velocity += (Vector2)Balls[i].transform.right * forc * RotationalForceOnGround ;
				}
			}
			PushBalls(new Vector2(PushForceOnGround * forc, 0f));
		}
		if (!HasInput)
		{
			return;
		}
		// Left wins when both buttons are down; releasing both sets the target to 0.
		if (HUD.ButtonHandler.IsButtonDown(HUD.LeftButton))
		{
			_horzAxisTarget = -1f;
			_movementStopTimeStamp = Time.time;
		}
		else if (HUD.ButtonHandler.IsButtonDown(HUD.RightButton))
		{
			_horzAxisTarget = 1f;
			_movementStopTimeStamp = Time.time;
		}
		else if (_horzAxisTarget != 0f)
		{
			_horzAxisTarget = 0f;
		}
		// The stiff state eases in over 0.4 s minus the efficiency ability, e.g. 0.3 s with a 0.1
		// bonus; other states use 0.2 s.
		if (goo_state == 1)
		{
            _horzAxis = Mathf.SmoothDamp(_horzAxis, _horzAxisTarget, ref _currentVel, 0.4f - _movementEfficiencyModifier);
		}
		else
		{
			_horzAxis = Mathf.SmoothDamp(_horzAxis, _horzAxisTarget, ref _currentVel, 0.2f);
		}
		if (_horzAxis > 0f)
		{
			face_left = false;
		}
		else
		{
			face_left = true;
		}
		float horzAxis = _horzAxis;

        if (_mount != null)
        {
            return;
        }

        Vector2 velocity = GetAverageVelocity();
		float angularVelocity = GetAverageAngularVelocity(velocity);
		// Push shrinks as speed nears TargetVelocity: with 8, |vx| 0 gives 1, 4 gives 0.5, 8 gives
		// 0, and 12 is capped at 9.6, giving 0.2.
		float pushScale = Mathf.Abs((TargetVelocity - Mathf.Min(Mathf.Abs(velocity.x), TargetVelocity * 1.2f)) / TargetVelocity);
		float opposingBoost = 1f;
		// Input against the motion is boosted by 1 + 5|vx| up to 10, so pushing left at vx 1
		// multiplies by 6. A vx between -0.1 and 0.1 with rightward input also counts as opposing.
		if ((velocity.x > 0.1f && _horzAxis * TargetVelocity < 0f) || (velocity.x < 0.1f && _horzAxis * TargetVelocity > 0f))
		{
			opposingBoost = Mathf.Min(1f + Mathf.Abs(velocity.x) * 5f, 10f);
		}
		horzAxis *= pushScale * opposingBoost;
		// Counts as grounded when a contact happened within 0.1 s; grounded goo rolls and pushes,
		// airborne goo only gets the air force.
		if (Time.time - _lastGroundedTime < 0.1f)
		{
			for (int j = 0; j < NumBalls; j++)
			{
				if (Mathf.Abs(angularVelocity) < TargetVelocity * 1.2f)
				{
					BallRigs[j].velocity += (Vector2)Balls[j].transform.right * horzAxis * RotationalForceOnGround;
				}
			}
			PushBalls(new Vector2(PushForceOnGround * horzAxis, 0f));
		}
		else
		{
			PushBalls(new Vector2(PushForceOnAir * horzAxis, 0f));
		}
		// Jump is enabled within JumpDuration of ground contact and more than 0.5 s after the last
		// smash landing, and always in water.
		bool interactable = Time.time - _lastGroundedTime < JumpDuration && Time.time - _lastSmashTime > 0.5f;
		if (_inWater)
		{
			interactable = true;
		}
		HUD.JumpButton.interactable = interactable;
		// A jump keeps running for JumpDuration after it starts even if the button is released,
		// and keeps going while the button stays down.
		if (HUD.ButtonHandler.IsButtonDown(HUD.JumpButton) || Time.time - _jumpStartTime < JumpDuration)
		{
			// The sentinel marks a fresh press: the start is recorded, the sound plays, and the
			// dust effect spawns at the lowest ball's height (starting from the eye offset's y),
			// or the body compresses instead in water.
			if (_jumpStartTime == -100f)
			{
				_waterTimeStamp = Time.time;
				_jumpStartPos = GetAveragePos();
				_jumpStartTime = Time.time;
				_maxJumpDistance = Vector2.zero;
				_audioSource.pitch = UnityEngine.Random.Range(0.75f, 1.25f);
				_audioSource.PlayOneShot(JumpClip);
				float y = _eyePos.y;
				for (int l = 0; l < Balls.Length; l++)
				{
					if (Balls[l].transform.position.y < y)
					{
						y = Balls[l].transform.position.y;
					}
				}
				if (!_inWater)
				{
					Transform effect = UnityEngine.Object.Instantiate(JumpEffect, new Vector3(Eyes.transform.position.x, y, Eyes.transform.position.z), JumpEffect.rotation) as Transform;
					UnityEngine.Object.Destroy(effect.gameObject, 0.5f);
				}
				else
				{
					Compress();
				}
				_airBorne = true;
			}
			// Velocity ramps from 80% to 100% of the state jump velocity: halfway through, 0.5 *
			// 0.2 + 0.8 = 0.9, so 12 becomes 10.8, and 7.56 in water.
			float jumpProgress = (Time.time - _jumpStartTime) / JumpDuration;
			if (jumpProgress >= 1f)
			{
				HUD.JumpButton.interactable = false;
				jumpProgress = 1f;
			}
			jumpProgress = jumpProgress * 0.2f + 0.8f;
			float waterJumpFactor = (!_inWater) ? 1f : 0.7f;
			ApplyVerticalVelocity(GetStateJumpVelocity() * jumpProgress * waterJumpFactor);
		}
		else
		{
			_jumpStartTime = -100f;
		}
		// Smash needs the goo airborne longer than SmashTimer, 0.6 s since the last smash landing,
		// and no smash in progress.
		HUD.SmashButton.interactable = Time.time - _lastGroundedTime > SmashTimer && Time.time - _lastSmashTime > 0.6f && !_smashing;
		if (HUD.ButtonHandler.IsButtonClicked(HUD.SmashButton))
		{
			// Invincible goo moves its balls to layer 8 while smashing; the smash landing in
			// CheckCollision puts them back on layer 15.
			if (_isInvincible)
			{
				foreach (GameObject ball in Balls)
				{
					ball.layer = 8;
				}
			}
			// Keeps the average horizontal velocity and sets only the vertical one, halved in
			// water.
			float waterSmashFactor = (!_inWater) ? 1f : 0.5f;
			ApplySmashVelocity(SmashVelocity * waterSmashFactor);
			_smashing = true;
		}
		// Besides landing, a smash also ends once more than 0.5 s has passed since the last smash
		// landing and the goo falls slower than 7.
		if (_smashing)
		{
			if (Time.time > _lastSmashTime + 0.5f)
			{
				if (GetAverageVelocity().y > -7f)
				{
					_smashing = false;
				}
			}
		}
		// Backspace lays the ring out again around its centre.
		if (UnityEngine.Input.GetKeyDown(KeyCode.Backspace))
		{
			ResetBalls();
		}
	}

	public Vector2 GetAverageVelocity()
	{
		return _avgVel;
	}

	/// <summary>
	/// Gives every ball the same velocity, which removes any spin or wobble along with the old
	/// motion.
	/// </summary>
	public void GooJump(Vector2 velocity)
	{
		foreach (Rigidbody2D rigidbody2D in BallRigs)
		{
			rigidbody2D.velocity = velocity;
		}
	}

	/// <summary>
	/// Takes each ball's velocity relative to the ring's average, expresses it in the ball's own
	/// axes and averages the local x parts. With balls rotated as in CreateBalls, local x lies
	/// along the ring, so the result measures how fast the ring spins.
	/// </summary>
	private float GetAverageAngularVelocity(Vector2 avgVel)
	{
		float sum = 0f;
		for (int i = 0; i < Balls.Length; i++)
		{
			Vector2 vector = Balls[i].transform.InverseTransformVector(BallRigs[i].velocity - avgVel);
			sum += vector.x;
		}
		return sum / Balls.Length;
	}

    /// <summary>
    /// Recalculates the averages so reads later in the same step see the smash velocity.
    /// </summary>
    private void ApplySmashVelocity(float amount)
    {
        Vector2 averageVelocity = GetAverageVelocity();
        averageVelocity.y = amount;
        for (int i = 0; i < Balls.Length; i++)
        {
            BallRigs[i].velocity = averageVelocity;
        }
        CalcAvg();
    }

	/// <summary>
	/// Sets only the vertical part of every ball's velocity, keeping horizontal motion and spin.
	/// </summary>
	private void ApplyVerticalVelocity(float velocity)
	{
		for (int i = 0; i < Balls.Length; i++)
		{
			Vector3 vector = BallRigs[i].velocity;
			vector.y = velocity;
			BallRigs[i].velocity = vector;
		}
	}

	/// <summary>
	/// Turns each skin ball so its local up points away from the ring centre; CreateAllSimple calls
	/// it before CreateGeometry, so the bind poses use this orientation.
	/// </summary>
	private void CheckFakeBalls()
	{
		Vector3 averagePos = GetAveragePos();
		for (int i = 0; i < SkinBalls.Length; i++)
		{
			Vector3 vector = SkinBalls[i].transform.position - averagePos;
			SkinBalls[i].transform.rotation = Quaternion.FromToRotation(new Vector3(0f, 1f, 0f), vector);
		}
	}

    [HideInInspector]
    public GameObject[] SkinBalls; 
	
    /// <summary>
    /// Places the eyes each frame. Run input dominates the whole-eye shift and facing dominates the
    /// pupils; a smoothed fraction of vertical speed moves both up or down; the eye group squashes
    /// with its height offset and each eye stretches by how far the group lags the centre
    /// horizontally.
    /// </summary>
    private void CheckEyes()
	{
		if (Eyes == null)
		{
			return;
		}
		if (StaticGoo)
		{
			return;
		}
		Vector3 averagePos = GetAveragePos();
		_runAxis = _horzAxis;
		// Facing ramps at 6 per second toward the held direction and stays within [-1, 1].
		if (_horzAxis > 0.1)
		{
			_facingAxis += Time.deltaTime * 6f;
			if (_facingAxis > 1f)
			{
				_facingAxis = 1f;
			}
		}
		else if (_horzAxis < -0.1)
		{
			_facingAxis -= Time.deltaTime * 6f;
			if (_facingAxis < -1f)
			{
				_facingAxis = -1f;
			}
		}
		// After 2 s without direction input, facing drifts back to 0 at the same rate.
		if (Time.time - _movementStopTimeStamp > 2f)
		{
			if (_facingAxis > 0f)
			{
				_facingAxis -= Time.deltaTime * 6f;
				if (_facingAxis < 0f)
				{
					_facingAxis = 0f;
				}
			}
			if (_facingAxis < 0f)
			{
				_facingAxis += Time.deltaTime * 6f;
				if (_facingAxis > 0f)
				{
					_facingAxis = 0f;
				}
			}
		}
		// With run 0.5 and facing 1: eyeShift is 0.55 and pupilShift 0.95, each doubled, clamped
		// to 1 and scaled to 1.3.
		float eyeShift = 0.9f * _runAxis + 0.1f * _facingAxis;
		float pupilShift = 0.1f * _runAxis + 0.9f * _facingAxis;
		eyeShift = Mathf.Clamp(eyeShift * 2f, -1f, 1f) * 1.3f;
		pupilShift = Mathf.Clamp(pupilShift * 2f, -1f, 1f) * 1.3f;
		float y = GetAverageVelocity().y;
		float targetVely = y * 0.1f;
		// Eases toward 10% of vertical velocity at rate 4 per second; the eyes clamp it to [-0.8,
		// 0.3] and the pupils to [-0.1, 0.1].
		_currentVely += (targetVely - _currentVely) * Time.deltaTime * 4f;
		// Measured before the eyes move this frame, so it is last frame's eye height against the
		// current centre.
		float eyeHeight = Eyes.transform.position.y - averagePos.y;
		Eyes.transform.position = averagePos + new Vector3(eyeShift * 0.3f, Mathf.Clamp(_currentVely, -0.8f, 0.3f), 0f) + _eyePos;
		Eyes.transform.rotation = Quaternion.identity;
		Eyes.transform.localScale = new Vector3(0.61f, 0.61f - Mathf.Abs(0.3f * eyeHeight), 0.61f);
		Eyeballs[0].transform.localPosition = new Vector3(pupilShift * 0.1f, Mathf.Clamp(_currentVely, -0.1f, 0.1f), 0f);
		Eyeballs[1].transform.localPosition = new Vector3(pupilShift * 0.1f, Mathf.Clamp(_currentVely, -0.1f, 0.1f), 0f);
		Eye[0].transform.localPosition = new Vector3(-0.4f, eyeShift * 0.3f * eyeHeight, 0f);
		Eye[1].transform.localPosition = new Vector3(0.4f, (0f - eyeShift) * 0.3f * eyeHeight, 0f);
		// Horizontal gap between the centre and the moved eyes: one eye widens and the other
		// narrows by it.
		float eyeLag = averagePos.x - Eyes.transform.position.x;
		Eye[0].transform.localScale = new Vector3(1.7f - eyeLag / 2f, 1.7f + eyeLag / 3f, 1.7f);
		Eye[1].transform.localScale = new Vector3(1.7f + eyeLag / 2f, 1.7f - eyeLag / 3f, 1.7f);
	}

    /// <summary>
    /// Adds the same force to every ball, so the total is dir times the ball count.
    /// </summary>
    public void PushBalls(Vector2 dir)
    {
        for (int i = 0; i < Balls.Length; i++)
        {
            BallRigs[i].AddForce(dir);
        }
    }

	/// <summary>
	/// Pushes every ball by 40% of amount sideways and pulls each toward a ring neighbour at half
	/// the amount: the next index for negative amounts and the previous for positive, wrapping at
	/// the ends, which twists the ring.
	/// </summary>
	public void Push(float amount)
	{
		for (int i = 0; i < Balls.Length; i++)
		{
			BallRigs[i].AddForce(new Vector2(amount * 0.4f, 0f));
		}
		for (int j = 0; j < Balls.Length; j++)
		{
			int neighbour;
			if (amount < 0f)
			{
				neighbour = ((j != Balls.Length - 1) ? (j + 1) : 0);
			}
			else
			{
				neighbour = ((j != 0) ? (j - 1) : (Balls.Length - 1));
			}
			Vector3 normalized = (Balls[neighbour].transform.position - Balls[j].transform.position).normalized;
			BallRigs[j].AddForce(normalized * Mathf.Abs(amount) * 0.5f);
		}
	}

	/// <summary>
	/// Builds the body in the mode set by Complex, then writes the colours into shared materials,
	/// which changes every renderer that uses them.
	/// </summary>
	public void CreateAll()
	{
		if (Complex)
		{
			CreateAllComplex();
		}
		else
		{
			CreateAllSimple();
		}
		Renderer blobRenderer = GetComponent<Renderer>();
		blobRenderer.sharedMaterial.color = Blob_Color;
		blobRenderer.sharedMaterial.SetColor("_RimColor", Blob_Rim);

        SFTentacle tentacle = GetComponentInChildren<SFTentacle>();
        if (tentacle != null)
        {
            tentacle.LegMaterial1.color = Blob_Color;
            tentacle.LegMaterial1.SetColor("_RimColor", Blob_Rim);
            tentacle.LegMaterial2.color = Blob_Color;
            tentacle.LegMaterial2.SetColor("_RimColor", Blob_Rim);
        }
        for (int i = 0; i < Eyeballs.Length; i++)
		{
			SpriteRenderer eyeball = Eyeballs[i].GetComponent<SpriteRenderer>();
			// Eyeball tint averages colour, rim and white: red (1,0,0) and blue (0,0,1) give rgb
			// (1, 0.5, 1).
			eyeball.color = (Blob_Color + Blob_Rim + Color.white) / 2f;
		}
		Color color = (Blob_Rim + Blob_Color) / 2f;
		BlobParts.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.5f));
		Bubbles.SetColor("_TintColor", Blob_Rim);
		BlobGlow.sharedMaterial.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.2f));
		EyeTrail.SetColor("_TintColor", Blob_Rim);
	}

	/// <summary>
	/// Writes inner and rim colours into the blob, legs, eyes, dead-blob, glow, trail and
	/// collectible UI materials and remembers them in Blob_Color and Blob_Rim. Transparency 1 uses
	/// blend mode One, anything else SrcAlpha. Injure calls it repeatedly to flicker.
	/// </summary>
	public void ChangeColor(Color inner, Color rim, float transparency = 1f)
	{
		// Unity reports a destroyed object as null here, so timer callbacks that arrive after
		// destruction do nothing.
		if (this == null)
		{
			return;
		}
        Renderer blobRenderer = GetComponent<Renderer>();
        blobRenderer.sharedMaterial.color = inner;
        blobRenderer.sharedMaterial.SetColor("_RimColor", rim);
        blobRenderer.sharedMaterial.SetInt("_SourceBlendMode", (transparency == 1f ? (int)UnityEngine.Rendering.BlendMode.One : (int)UnityEngine.Rendering.BlendMode.SrcAlpha));
        blobRenderer.sharedMaterial.SetFloat("_Transparency", transparency);

        for ( int i = 0; i < Leg_Materials.Length; i++ )
		{
			Material legMaterial = Leg_Materials[ i ];
			legMaterial.color = inner;
			legMaterial.SetColor( "_RimColor", rim);
		}
        for ( int i = 0; i < eyemats.Length; i++ )
		{
			Material eyeMaterial = eyemats[ i ];
			eyeMaterial.color = inner - new Color( 0, 0, 0, 0.5f );
			eyeMaterial.SetColor("_Color", inner);
			eyeMaterial.SetColor( "_RimColor", rim);
		}
		// Static goo tints its eye rims through per-renderer property blocks instead of the shared
		// sprite materials.
		if (StaticGoo)
		{
			for (int i = 0; i < EyeRims.Length; ++i)
			{
				ChangeRendererMaterialProperties(EyeRims[i], null, null, null, inner, rim);
			}
		}
        BlobDead.color = inner;
        BlobDead.SetColor("_RimColor", rim);
        if (GooLight)
           GooLight.color = rim;
        for (int i = 0; i < Eyeballs.Length; i++)
        {
            SpriteRenderer eyeball = Eyeballs[i].GetComponent<SpriteRenderer>();
            eyeball.color = (inner + rim + Color.white) / 2f;
        }
		Color color = (rim + inner) / 2f;
		BlobParts.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.5f));
		Bubbles.SetColor("_TintColor", rim);
		BlobGlow.sharedMaterial.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.2f));
		EyeTrail.SetColor("_TintColor", rim);
		Blob_Color = inner;
		Blob_Rim = rim;
		UICollectibleMat.color = inner;
		UICollectibleMat.SetColor("_RimColor", rim);
    }

    /// <summary>
    /// Destroys any earlier balls and wheel joints on this object, then lays NumBalls balls on a
    /// circle 6.28 / NumBalls radians apart (five balls: about 72 degrees). Each gets a wheel joint
    /// on the goo, anchored at its start position, whose suspension angle points outward, so it
    /// springs radially. Membrane joints are not made here.
    /// </summary>
    public void CreateAllSimple()
	{
		if (Balls != null)
		{
			for (int i = 0; i < Balls.Length; i++)
			{
				UnityEngine.Object.DestroyImmediate(Balls[i]);
			}
		}
		WheelJoint2D[] components = base.gameObject.GetComponents<WheelJoint2D>();
		for (int j = 0; j < components.Length; j++)
		{
			UnityEngine.Object.DestroyImmediate(components[j]);
		}
		// 6.28 is just under 2 pi, so the gap between the last and first ball is marginally wider
		// than the others.
		float angleStep = 6.28f / NumBalls;
		float angle = 0f;
		Balls = new GameObject[NumBalls];
		BallRigs = new Rigidbody2D[NumBalls];
		SkinBalls = new GameObject[NumBalls];
		WheelJoints = new WheelJoint2D[NumBalls];
		for (int k = 0; k < NumBalls; k++)
		{
			float x = Mathf.Cos(angle) * Radius;
			float y = Mathf.Sin(angle) * Radius;
			GameObject ball = UnityEngine.Object.Instantiate(BallTemplate);
			ball.name = "Ball#" + (k + 1);
			ball.transform.parent = base.transform;
			ball.transform.localPosition = new Vector3(x, y, 0f);
			SFCollisionNotifier notifier = ball.AddComponent<SFCollisionNotifier>();
			notifier.CollisionStayHandler = CollisionStayHandler;
			notifier.CollisionEnterHandler = CollisionEnterHandler;
			Balls[k] = ball;
			Balls[k].tag = "NoSoundColliders";
			BallRigs[k] = ball.GetComponent<Rigidbody2D>();
			ConfigureStaticGoo(Balls[k], LayerMask.NameToLayer("Dead_Goo"));
			// The skin bone is the ball's sprite child, not the ball itself as in complex mode.
			SkinBalls[k] = ball.GetComponentInChildren<SpriteRenderer>().gameObject;
			WheelJoint2D wheelJoint2D = base.gameObject.AddComponent<WheelJoint2D>();
			wheelJoint2D.connectedBody = ball.GetComponent<Rigidbody2D>();
			wheelJoint2D.anchor = ball.transform.localPosition;
			JointSuspension2D jointSuspension = new JointSuspension2D();
			jointSuspension.angle = Mathf.Rad2Deg * angle;
			jointSuspension.dampingRatio = 0.7f;
			jointSuspension.frequency = 3f;
			wheelJoint2D.suspension = jointSuspension;
			WheelJoints[k] = wheelJoint2D;
			angle += angleStep;
		}
		CheckFakeBalls();
		CreateGeometry();
	}

	/// <summary>
	/// CalcAvg must follow CreateBalls because the membrane reads the new ball positions and
	/// CreateGeometry places CenterObject at the new average.
	/// </summary>
	public void CreateAllComplex()
	{
		CreateBalls();
		CalcAvg();
		CreateComplexMembrane();
		CreateOpposingJoints();
		CreateGeometry();
	}

	/// <summary>
	/// Places balls like CreateAllSimple but turns each so its local x follows the ring, lowers
	/// drag to 0.2 and uses the ball itself as skin bone. Collision notifiers route each ball's
	/// contacts to this goo's handlers.
	/// </summary>
	private void CreateBalls()
	{
		if (Balls != null)
		{
			for (int i = 0; i < Balls.Length; i++)
			{
				UnityEngine.Object.DestroyImmediate(Balls[i]);
			}
		}
		float angleStep = 6.28f / NumBalls;
		float angle = 0f;
		Balls = new GameObject[NumBalls];
		BallRigs = new Rigidbody2D[NumBalls];
		SkinBalls = new GameObject[NumBalls];
		for (int j = 0; j < NumBalls; j++)
		{
			float x = Mathf.Cos(angle) * Radius;
			float y = Mathf.Sin(angle) * Radius;
			GameObject ball = UnityEngine.Object.Instantiate(BallTemplate);
			ball.name = "Ball#" + (j + 1);
			ball.tag = "NoSoundColliders";
			ball.transform.parent = base.transform;
			ball.transform.localPosition = new Vector3(x, y, 0f);
			ball.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Rad2Deg * angle - 90f);
			ball.GetComponentInChildren<Rigidbody2D>().drag = 0.2f;
			SFCollisionNotifier notifier = ball.AddComponent<SFCollisionNotifier>();
			notifier.CollisionStayHandler = CollisionStayHandler;
			notifier.CollisionEnterHandler = CollisionEnterHandler;
			Balls[j] = ball;
			BallRigs[j] = ball.GetComponent<Rigidbody2D>();
			SkinBalls[j] = ball;
			ConfigureStaticGoo(Balls[j], LayerMask.NameToLayer("Dead_Goo"));
			angle += angleStep;
		}
	}

	/// <summary>
	/// Static goo only: puts the ball and its children on the given layer, makes it kinematic at
	/// unit scale, and gives child mesh renderers the goo mesh's sorting layer with their order
	/// raised past the mesh's. The ball's active state then follows ShowLegs.
	/// </summary>
	private void ConfigureStaticGoo(GameObject go, int layerNumber)
	{
		if (!StaticGoo)
		{
			return;
		}
        if (go == null)
        {
            return;
        }
		go.layer = layerNumber;
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		Rigidbody2D body = go.GetComponent<Rigidbody2D>();
		if (body != null)
		{
			body.isKinematic = true;
		}
		SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
		{
			child.gameObject.layer = layerNumber;
			MeshRenderer childRenderer = child.gameObject.GetComponentInChildren<MeshRenderer>();
			if (childRenderer != null)
			{
				childRenderer.sortingLayerName = skinnedMeshRenderer.sortingLayerName;
				childRenderer.sortingOrder += skinnedMeshRenderer.sortingOrder + 1;
			}
		}
		go.SetActive(ShowLegs);
	}

	/// <summary>
	/// Static goo only: forces every tentacle hidden.
	/// </summary>
	private void HideLegs()
	{
		if (!StaticGoo)
		{
			return;
		}
		for (int i = 0; i < _tentacles.Length; i++)
		{
			SFTentacle tentacle = _tentacles[i];
			tentacle.ForceTentacleVisible(false);
		}
	}

	private void Crouch(bool value)
	{
		if (_isCrouched == value)
		{
			return;
		}
		_isCrouched = value;
		foreach (SpringJoint2D springJoint2D in MembraneJoints)
		{
			springJoint2D.frequency = (_isCrouched ? 20f : MembraneFrequency);
		}
		foreach (WheelJoint2D wheelJoint2D in WheelJoints)
		{
			wheelJoint2D.enabled = !_isCrouched;
		}
	}

	/// <summary>
	/// Joins ball i to ball i + NumBalls / 2 with integer division: six balls give pairs 0-3, 1-4,
	/// 2-5, and five give 0-2 and 1-3. The anchor sits at the opposite ball's position, with an
	/// undamped suspension at frequency 1. This replaces WheelJoints, so ApplyState and Die work on
	/// these joints.
	/// </summary>
	private void CreateOpposingJoints()
	{
		List<WheelJoint2D> list = new List<WheelJoint2D>();
		for (int i = 0; i < NumBalls / 2; i++)
		{
			WheelJoint2D wheelJoint2D = Balls[i].AddComponent<WheelJoint2D>();
			GameObject opposite = Balls[i + NumBalls / 2];
			wheelJoint2D.connectedBody = opposite.GetComponent<Rigidbody2D>();
			wheelJoint2D.anchor = wheelJoint2D.transform.InverseTransformPoint(opposite.transform.position);
			JointSuspension2D suspension = new JointSuspension2D
			{
				angle = 90f,
				dampingRatio = 0f,
				frequency = 1f
			};
			wheelJoint2D.suspension = suspension;
			list.Add(wheelJoint2D);
		}
		WheelJoints = list.ToArray();
	}

	private void CreateSimpleMembrane()
	{
		for (int i = 0; i < NumBalls; i++)
		{
			int next = ((i != NumBalls - 1) ? (i + 1) : 0);
			Vector3 vector = Balls[next].transform.position - Balls[i].transform.position;
			SpringJoint2D springJoint2D = Balls[i].AddComponent<SpringJoint2D>();
			springJoint2D.connectedBody = Balls[next].GetComponent<Rigidbody2D>();
			springJoint2D.distance = vector.magnitude;
			springJoint2D.frequency = 20f;
		}
	}

	/// <summary>
	/// Uses the largest extent of an active collider on ball 0 as the anchor offset. For each ball
	/// and the next, wrapping to 0, it adds two springs, one between facing sides and one between
	/// top points, with rest lengths taken from the current anchor positions so the ring starts at
	/// rest.
	/// </summary>
	private void CreateComplexMembrane()
	{
		List<SpringJoint2D> list = new List<SpringJoint2D>();
		float anchorOffset = 0f;
		Collider2D[] colliders = Balls[0].GetComponentsInChildren<Collider2D>();
		for (int i = 0; i < colliders.Length; i++)
		{
			// A later active collider overwrites the offset from an earlier one.
			if (colliders[i].isActiveAndEnabled)
			{
				anchorOffset = Mathf.Max(colliders[i].bounds.extents.x, colliders[i].bounds.extents.y);
			}
		}
		for (int j = 0; j < NumBalls; j++)
		{
			int next = ((j != NumBalls - 1) ? (j + 1) : 0);
			Vector3 normalized = (Balls[next].transform.position - Balls[j].transform.position).normalized;
			SpringJoint2D springJoint2D = Balls[j].AddComponent<SpringJoint2D>();
			springJoint2D.anchor = new Vector2(0f - anchorOffset, 0f);
			springJoint2D.connectedBody = Balls[next].GetComponent<Rigidbody2D>();
			springJoint2D.connectedAnchor = new Vector2(anchorOffset, 0f);
			springJoint2D.distance = ComputeAnchorDistance(Balls[j], springJoint2D.anchor, Balls[next], springJoint2D.connectedAnchor);
			springJoint2D.frequency = MembraneFrequency;
			springJoint2D.dampingRatio = 0.5f;
			list.Add(springJoint2D);
			springJoint2D = Balls[j].AddComponent<SpringJoint2D>();
			springJoint2D.anchor = new Vector2(0f, anchorOffset);
			springJoint2D.connectedBody = Balls[next].GetComponent<Rigidbody2D>();
			springJoint2D.connectedAnchor = new Vector2(0f, anchorOffset);
			springJoint2D.distance = ComputeAnchorDistance(Balls[j], springJoint2D.anchor, Balls[next], springJoint2D.connectedAnchor);
			springJoint2D.frequency = MembraneFrequency;
			springJoint2D.dampingRatio = 0.5f;
			list.Add(springJoint2D);
		}
		MembraneJoints = list.ToArray();
	}

	/// <summary>
	/// World distance between the two anchor points, used as the spring rest length.
	/// </summary>
	private float ComputeAnchorDistance(GameObject object1, Vector3 anchor1, GameObject object2, Vector3 anchor2)
	{
		return (object2.transform.TransformPoint(anchor2) - object1.transform.TransformPoint(anchor1)).magnitude;
	}

	/// <summary>
	/// Kills the goo once: blocks input, counts the death, fades out over 3 s, then either restarts
	/// play in the editor or reloads the level with the death time stored, and fades back in.
	/// Dismembering hides the body, frees the balls by disabling all joints and schedules six death
	/// blobs; otherwise only the audio is muted. The camera stops following and any mount is
	/// dropped.
	/// </summary>
	public void Die(bool dismember = true)
	{
		if (StaticGoo)
		{
			return;
		}
		if (_dead)
		{
			return;
		}
		_dead = true;
		HasInput = false;
		SFGooGlobals.DeathCount++;
		SFSingleton<SFMusicThemeManager>.Instance.NotifyGooDied();
		SFScreenFader.GetInstance().FadeOut(3f, delegate
			{
				SFGooEditor editor = FindObjectOfType<SFGooEditor>();
				if (editor != null)
				{
					editor.StopGame(false);
					editor.gameObject.SetActive(true);
					bool activeSelf = editor.EditorLobby.gameObject.activeSelf;
					if (activeSelf)
					{
						editor.EditorLobby.gameObject.SetActive(false);
					}
					editor.PlayGame(activeSelf, false);
                    }
				else
				{
					SFGooGlobals.LastDeathTime = Time.time - SFGooGlobals.LevelStartTime;
					UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
				}
				SFSingleton<SFMusicThemeManager>.Instance.NotifyGooRespawned();
				Time.timeScale = 1f;
				SFScreenFader.GetInstance().FadeIn(2f, delegate
				{
				});
			});
		// Marks the current Soomla LevelUp level as ended without success.
		if (SoomlaLevelUp.InitialWorld != null)
		{
			Level level = SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			level.End(false);
		}
		if (dismember)
		{
			BlobGlow.gameObject.SetActive(false);
			_audioSource.PlayOneShot(DeathClip);
			DeathParticle.Play();
            // Unparented so the effect stays where it played.
            DeathParticle.transform.parent = null;
			_spawnDeathBlobCount = 6;
			GetComponent<Renderer>().enabled = false;
			Eyes.SetActive(false);
			foreach (WheelJoint2D wheelJoint2D in WheelJoints)
			{
				wheelJoint2D.enabled = false;
			}
			foreach (SpringJoint2D springJoint2D in MembraneJoints)
			{
				springJoint2D.enabled = false;
				// Each membrane joint's ball also has its child renderer hidden.
				springJoint2D.gameObject.GetComponentInChildren<Renderer>().enabled = false;
			}
		}
		else
		{
			_audioSource.volume = 0f;
		}
		SFCamera gameCamera = FindObjectOfType<SFCamera>();
		gameCamera.enabled = false;

        if (_mount != null)
        {
            _mount.DettachRider(true);
            SetMount(null);
        }
    }

	/// <summary>
	/// Spawns a dead-goo piece within 0.5 of the eyes with a random velocity up to 4 per axis,
	/// parented beside the goo rather than under it.
	/// </summary>
	private void SpawnOneDeathBlob()
	{
		Transform deadBlob = UnityEngine.Object.Instantiate(pref_deadgoo, Eyes.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0f), pref_deadgoo.rotation) as Transform;
		deadBlob.SetParent(base.transform.parent);
		deadBlob.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-4f, 4f), UnityEngine.Random.Range(-4f, 4f));
	}

	/// <summary>
	/// Removes one heart and returns true only when that hit kills. Otherwise the goo is knocked
	/// back, its balls move to layer 15 and it flickers for 2.5 s, after which invincibility, layer
	/// and colours are restored. Invincible, static or zero-health goo is left alone.
	/// </summary>
	public bool Injure()
	{
		if (_isInvincible)
		{
			return false;
		}
		if (Health == 0)
		{
			return false;
		}
		if (StaticGoo)
		{
			return false;
		}
		Flawless = false;
		// Health is decremented first so it indexes the heart to empty: from 3, heart 2 turns off.
		Health--;
		HUD.Hearts[Health].sprite = HUD.HeartOff;
		SFHUD hud = HUD.GetComponent<SFHUD>();
		hud.show_hearts = true;
		hud.hearts_time = Time.time;
		hud.anim.SetTrigger("hearts");

		_audioSource.PlayOneShot(DamageClip);
		if (Health == 0)
		{
			Die();
			return true;
		}
		// Alphas are saved now because ChangeColor overwrites Blob_Color and Blob_Rim with flicker
		// alphas.
		float blobAlpha = Blob_Color.a;
		float rimAlpha = Blob_Rim.a;
		_isInvincible = true;
		if (_mount == null)
		{
			Vector2 averageVelocity = GetAverageVelocity();
			// Knockback is opposite to horizontal motion; Mathf.Sign(0) is 1, so a standing goo is
			// thrown left.
			GooJump(new Vector2(-14f * Mathf.Sign(averageVelocity.x), 15f));
		}
		int prevLayer = Balls[0].layer;
		foreach (GameObject ball in Balls)
		{
			ball.layer = 15;
		}
		int lastRes = 0;
		// val * 60 flips parity 60 times over the 2.5 s, about every 0.04 s, alternating alpha
		// between 0.7 and 0.4; ChangeColor runs only on a flip.
		SFTimerManager.GetInstance().AddAnimator(0f, 1f, 2.5f, delegate(float val)
		{
			if (this == null)
			{
				return;
			}
			Color blobColor = Blob_Color;
			Color rimColor = Blob_Rim;
			int parity = (int)(val * 60f) % 2;
			if (parity != lastRes)
			{
				lastRes = parity;
				Color inner = new Color(blobColor.r, blobColor.g, blobColor.b, (parity == 0) ? 0.7f : 0.4f);
				Color rim = new Color(rimColor.r, rimColor.g, rimColor.b, (parity == 0) ? 0.7f : 0.4f);
				ChangeColor(inner, rim, (parity == 0) ? 0.7f : 0.4f);
			}
			if (val == 1f)
			{
				_isInvincible = false;
				foreach (GameObject ball in Balls)
				{
					ball.layer = prevLayer;
				}
				ChangeColor(new Color(blobColor.r, blobColor.g, blobColor.b, blobAlpha), new Color(rimColor.r, rimColor.g, rimColor.b, rimAlpha));
			}
		}, false, 0f);
		if (_mount != null)
		{
			_mount.Injure();
		}
		return false;
	}

    /// <summary>
    /// Handles each contact of a ball collision: breakables, enemy hits in both directions,
    /// grounding, smash landings and landing sounds. smashHit also covers 0.1 s after a smash
    /// landing, so contacts just after touchdown still count as a smash.
    /// </summary>
    private void CheckCollision(Collision2D collision)
    {
		if (StaticGoo) return;

        for (int i = 0; i < collision.contacts.Length; i++)
        {
            bool smashHit = _smashing || Time.time - _lastSmashTime < 0.1f;
            var contact = collision.contacts[i];

            SFBreakableScripted breakable = contact.collider.gameObject.GetComponent<SFBreakableScripted>();

            // Breakables only break during a smash; if they do not stop it, the rest of this
            // contact is skipped and the smash continues, otherwise the goo bounces up.
            if (breakable != null && _smashing)
            {
                breakable.Break();
                if (!breakable.StopSmashing)
                {
                    continue;
                }

                GooJump(new Vector2(0f, 12f));
            }

            SFEnemy enemy = contact.collider.gameObject.GetComponentInParent<SFEnemy>();
            if (enemy != null && enemy.enabled)
            {
                // Smashing an enemy that can neither die nor hurt the goo when smashed bounces the
                // goo and gives it 0.2 s of grace before the enemy can harm it.
                if (smashHit && !enemy.CanBeKilled && !enemy.InjureGooWhenSmashed)
                {
                    enemy.CantKillGooTime = Time.time + 0.2f;
                    ApplyVerticalVelocity(15f);
                }
                // Without a killing smash, a harmful enemy whose grace time has passed injures the
                // goo, and one with DieOnImpact also loses HP.
                if (!smashHit || !enemy.CanBeKilled)
                {
                    if (enemy.KillGoo && enemy.CantKillGooTime < Time.time)
                    {
                        if (enemy.DieOnImpact)
                        {
                            enemy.ReduceHP();
                        }
                        if (!_isInvincible)
                        {
                            Injure();
                        }
                    }
                }
                // LockDamage blocks repeat hits for 0.3 s, since one smash reports contacts from
                // several balls and steps.
                if (smashHit && enemy.CanBeKilled && !enemy.LockDamage)
                {
                    enemy.LockDamage = true;
                    SFTimerManager.GetInstance().AddTimer(0.3f, delegate
                    {
                        enemy.LockDamage = false;
                    });
                    if (!enemy.IsBoss)
                    {
                        enemy.ReduceHP();
                        // Kill stats and achievements are counted only when HP reaches 0 outside
                        // the editor; blob pods count toward their own achievement once per
                        // UniqueId, remembered in PlayerPrefs.
                        if (enemy.HitPoints == 0 && SFPlatformAchievementsManager.GetInstance() != null && !SFGooGlobals.GooEditor)
                        {
                            SFBlobPod blobPod = enemy.GetComponent<SFBlobPod>();
                            if (blobPod == null)
                            {
                                SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatSmashes");
                                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SmashMachine1");
                                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SmashMachine2");
                                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SmashMachine3");
                                if (!string.IsNullOrEmpty(enemy.AchievementId))
                                {
                                    SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("Stat" + enemy.AchievementId);
                                    SFPlatformAchievementsManager.GetInstance().IncrementAchievement(enemy.AchievementId);
                                }
                            }
                            if (blobPod != null && !string.IsNullOrEmpty(blobPod.UniqueId))
                            {
                                bool hasValue = PlayerPrefs.GetInt(blobPod.UniqueId, 0) == 1;
                                if (!hasValue)
                                {
                                    SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatBlobPods");
                                    SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Blobpods");
                                    PlayerPrefs.SetInt(blobPod.UniqueId, 1);
                                }
                            }
                        }
                    }
                    else if (enemy.BossVulnerable)
                    {
                        --enemy.boss_hp;
                    }
                    // After any smash on a killable enemy it cannot harm the goo for 1 s, and the
                    // goo bounces at GetSmashJumpVelocity.
                    enemy.CantKillGooTime = Time.time + 1f;
                    GooJump(new Vector2(0f, GetSmashJumpVelocity()));
                }
            }
            Debug.DrawLine(contact.point, contact.point + contact.normal, Color.red, 0f, false);
            // A contact normal with y above 0.2 counts as ground.
            if (contact.normal.y > 0.2f)
            {
                _lastGroundedTime = Time.time;

                // A smash landing shakes the camera and plays effects unless in water, starts the
                // smash cooldown and ends the smash; invincible goo returns to layer 15.
                if (_smashing)
                {
                    if (!_inWater)
                    {
                        SFShaker shaker = MainCamera.GetComponent<SFShaker>();
                        shaker.DoShake();

                        _audioSource.PlayOneShot(SmashClip);
                        ImpactParticle.startSpeed = 10f;
                        ImpactParticle.Play();
                        jump_particles.Emit(20);
                    }
                    _lastSmashTime = Time.time;

                    if (_isInvincible)
                    {
                        foreach (GameObject ball in Balls)
                        {
                            ball.layer = 15;
                        }
                    }

                    _smashing = false;
                }

                // Landing plays once per airborne spell and not on the contact a jump starts from.
                // Volume is 1.5 * |vy| / 15: falling at 15 gives 1.5, particle speed 10 and 5
                // particles.
                if (Math.Abs(_jumpStartTime - _lastGroundedTime) > 0.1f && _airBorne)
                {
                    _airBorne = false;
                    _audioSource.pitch = UnityEngine.Random.Range(0.75f, 1.25f);
                    float magnitude = Mathf.Abs(GetAverageVelocity().y / 15f);
                    _audioSource.PlayOneShot(LandClip, magnitude * 2f - magnitude / 2f);
                    ImpactParticle.startSpeed = 5f + magnitude * 5f;
                    ImpactParticle.Emit(Mathf.RoundToInt(magnitude * 5f));
                }
            }
        }
    }

	/// <summary>
	/// Runs the shared contact handling, then any upward-facing contact ends jump-distance
	/// measurement.
	/// </summary>
	public void CollisionEnterHandler(Collision2D collision)
	{

		if (StaticGoo) return;

		CheckCollision(collision);
		ContactPoint2D[] contacts = collision.contacts;
		foreach (ContactPoint2D contactPoint2D in contacts)
		{
			if (contactPoint2D.normal.y > 0.2f)
			{
				_jumpStartPos.x = -1000000f;
			}
		}
	}

	public void CollisionStayHandler(Collision2D collision)
	{
		if (StaticGoo) return;

		CheckCollision(collision);
	}

	private void ChangeFrequency(float amount, bool absolute)
	{
		if (WheelJoints == null)
		{
			return;
		}
		for (int i = 0; i < WheelJoints.Length; i++)
		{
			JointSuspension2D suspension = WheelJoints[i].suspension;
			suspension.frequency += amount;
			if (suspension.frequency < 0.1f)
			{
				suspension.frequency = 0.1f;
			}
			if (absolute)
			{
				suspension.frequency = amount;
			}
			if (i == 0)
			{
				Debug.Log("inner frequency=" + suspension.frequency);
			}
			WheelJoints[i].suspension = suspension;
		}
	}

	private void ChangeFrequencyMembrane(float amount, bool absolute)
	{
	}

	public Vector3 GetAveragePos()
	{
		return _avgPos;
	}

	/// <summary>
	/// Builds a fan mesh: vertex 0 at the centre is bound to CenterObject, and each ball adds two
	/// rim vertices at its angle plus and minus half of AngleOffset, fully weighted to that ball's
	/// skin bone. Two triangles per ball cover its own arc and the gap to the next ball; five balls
	/// give 11 vertices and 10 triangles. Any previous mesh is destroyed and replaced.
	/// </summary>
	public void CreateGeometry()
	{
		CenterObject.transform.position = GetAveragePos();
		float radius = Radius;
		radius += SkinnedMeshOffset;
		Mesh mesh = new Mesh();
		List<Transform> bones = new List<Transform>();
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		List<BoneWeight> boneWeights = new List<BoneWeight>();
		List<Matrix4x4> bindposes = new List<Matrix4x4>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector4> tangents = new List<Vector4>();
		float angle = 0f;
		int numBalls = NumBalls;
		float angleStep = 6.28f / numBalls;
		vertices.Add(new Vector3(0f, 0f, 0f));
		uvs.Add(new Vector2(0.5f, 0.5f));
		normals.Add(new Vector3(0f, 0f, 1f));
		tangents.Add(new Vector4(1f, 0f, 0f, 1f));
		BoneWeight boneWeight = default(BoneWeight);
		boneWeight.boneIndex0 = 0;
		boneWeight.weight0 = 1f;
		boneWeights.Add(boneWeight);
		bones.Add(CenterObject.transform);
		// The centre bone's bind pose is identity; ball bind poses map the goo's local space into
		// each ball's space, since vertices are in goo space.
		bindposes.Add(CenterObject.transform.worldToLocalMatrix * CenterObject.transform.localToWorldMatrix);
		for (int i = 0; i < numBalls; i++)
		{
			bones.Add(SkinBalls[i].transform);
			bindposes.Add(SkinBalls[i].transform.worldToLocalMatrix * base.transform.localToWorldMatrix);
			for (int j = 0; j < 2; j++)
			{
				float offset = ((j != 0) ? AngleOffset : (0f - AngleOffset)) / 2f;
				offset *= Mathf.Deg2Rad;
				float x = Mathf.Cos(angle + offset) * radius;
				float y = Mathf.Sin(angle + offset) * radius;
				vertices.Add(new Vector3(x, y, 0f));
				// Maps the rim circle into UV range: x = radius gives u = 1, x = -radius gives 0,
				// and the centre gives 0.5.
				uvs.Add(new Vector2(0.5f * (x / radius + 1f), 0.5f * (y / radius + 1f)));
				normals.Add(new Vector3(0f, 0f, 1f));
				tangents.Add(new Vector4(1f, 0f, 0f, 1f));
				boneWeight = default(BoneWeight);
				boneWeight.boneIndex0 = i + 1;
				boneWeight.weight0 = 1f;
				boneWeights.Add(boneWeight);
			}
			angle += angleStep;
			int next = ((i != numBalls - 1) ? (i + 1) : 0);
			triangles.Add(0);
			triangles.Add(i * 2 + 1);
			triangles.Add(i * 2 + 2);
			triangles.Add(0);
			triangles.Add(next * 2 + 1);
			triangles.Add(i * 2 + 2);
		}
		mesh.bindposes = bindposes.ToArray();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.normals = normals.ToArray();
		mesh.tangents = tangents.ToArray();
		mesh.subMeshCount = 1;
		mesh.boneWeights = boneWeights.ToArray();
		mesh.SetTriangles(triangles.ToArray(), 0);
		mesh.RecalculateBounds();
		SkinnedMeshRenderer skinnedMeshRenderer = base.gameObject.GetComponent<SkinnedMeshRenderer>();
		if (skinnedMeshRenderer == null)
		{
			skinnedMeshRenderer = base.gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		if (skinnedMeshRenderer.sharedMesh != null)
		{
			UnityEngine.Object.DestroyImmediate(skinnedMeshRenderer.sharedMesh);
		}
		skinnedMeshRenderer.sharedMesh = mesh;
		skinnedMeshRenderer.bones = bones.ToArray();
		// Bones move independently of the renderer, so bounds are kept updated even off screen.
		skinnedMeshRenderer.updateWhenOffscreen = true;
		if (GooMaterial != null)
		{
			skinnedMeshRenderer.sharedMaterials = new Material[1]
			{
				GooMaterial
			};
		}
	}

	private void CreateLineRenderer()
	{
		LineRenderer lineRenderer = base.GetComponent<LineRenderer>();
		if (lineRenderer == null)
		{
			lineRenderer = base.gameObject.AddComponent<LineRenderer>();
		}
		lineRenderer.SetVertexCount(Balls.Length + 1);
		for (int i = 0; i <= Balls.Length; i++)
		{
			lineRenderer.SetPosition(i, Balls[i % Balls.Length].transform.position);
		}
		lineRenderer.useWorldSpace = true;
		lineRenderer.SetWidth(0.2f, 0.2f);
	}

	private void CheckCamera()
	{
		if (StaticGoo)
		{
			return;
		}
		Vector3 averagePos = GetAveragePos();
		Vector3 position = MainCamera.transform.position;
		float maxOffsetX = 4f;
		float maxOffsetY = 3f;
		if (averagePos.x < position.x - maxOffsetX)
		{
			position.x = averagePos.x + maxOffsetX;
		}
		if (averagePos.x > position.x + maxOffsetX)
		{
			position.x = averagePos.x - maxOffsetX;
		}
		if (averagePos.y < position.y - maxOffsetY)
		{
			position.y = averagePos.y + maxOffsetY;
		}
		if (averagePos.y > position.y + maxOffsetY)
		{
			position.y = averagePos.y - maxOffsetY;
		}
		MainCamera.transform.position = position;
	}

    /// <summary>
    /// Points the texture's down direction along the ring's orientation and spins a second UV layer
    /// with the ring's turning speed. Both go to the goo material as matrices that move the UV
    /// centre to the origin, rotate and move it back. It also turns CenterObject, the mesh's centre
    /// bone. Skipped when deltaTime is 0, where the speed division would fail.
    /// </summary>
    public void CheckUvRotation()
    {
		if (Time.deltaTime == 0f) return;

        Matrix4x4 inputMatrix = Matrix4x4.identity;
        inputMatrix.SetTRS(new Vector3(-0.5f, -0.5f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f));
        Matrix4x4 rotationMatrix = Matrix4x4.identity;
        Vector3 forward = default(Vector3);
        for (int i = 0; i < Balls.Length; i++)
        {
            if (i < Balls.Length / 2)
            {
                // The first half of the balls add the direction toward the centre and the rest add
                // the direction away from it, so the sum gives one "down" axis for the UV
                // rotation.
                forward += (CenterObject.transform.position - Balls[i].transform.position).normalized;
            }
            else
            {
                forward += (Balls[i].transform.position - CenterObject.transform.position).normalized;
            }
        }
        forward.Normalize();

        Quaternion rotation = Quaternion.FromToRotation(new Vector3(0, -1, 0), forward);
        CenterObject.rotation = rotation;

        // The first matrix adds a fixed 45-degree turn.
        rotationMatrix.SetTRS(default(Vector3), rotation * Quaternion.Euler(0f, 0f, 45f), new Vector3(1f, 1f, 1f));

        Matrix4x4 outputMatrix = Matrix4x4.identity;
        outputMatrix.SetTRS(new Vector3(0.5f, 0.5f, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f));
        meshRenderer.sharedMaterials[0].SetMatrix("_UVRotation", outputMatrix * rotationMatrix * inputMatrix);

        // First call: there is no previous angle yet, so spin starts at 0.
        if (PrevRot == 9999f)
        {
            PrevRot = (rotation.eulerAngles.z);
        }

        // calculate rotational speed
        UVSpeed = Mathf.Lerp( UVSpeed, ( rotation.eulerAngles.z - Mathf.LerpAngle( rotation.eulerAngles.z, PrevRot, 1f ) ) / ( Time.deltaTime * 60f ), 0.05f );
        // LerpAngle with t 1 gives the previous angle moved within 180 degrees of the current one,
        // so the difference above is the wrapped change in degrees, scaled per 1/60 s and eased at
        // 5% per frame; UVRot accumulates it against the spin.
        UVRot = UVRot - UVSpeed * Time.deltaTime * 55f;
        rotationMatrix.SetTRS( default(Vector3), rotation * Quaternion.Euler( 0f, 0f, UVRot ), new Vector3( 1f, 1f, 1f ) );
        meshRenderer.sharedMaterials[ 0 ].SetMatrix( "_UVRotation2", outputMatrix * rotationMatrix * inputMatrix );

        PrevRot = rotation.eulerAngles.z;

    }


    /// <summary>
    /// Puts balls back on a circle of Radius around the cached centre with the same rotations as
    /// CreateBalls; velocities are left as they are. Dead and static goo are skipped.
    /// </summary>
    private void ResetBalls()
	{
		if (_dead)
		{
			return;
		}
		if (StaticGoo)
		{
			return;
		}
		Debug.Log("Reseting ball...");
		Vector3 averagePos = GetAveragePos();
		float angle = 0f;
		float angleStep = 6.28f / NumBalls;
		for (int i = 0; i < NumBalls; i++)
		{
			float x = Mathf.Cos(angle) * Radius;
			float y = Mathf.Sin(angle) * Radius;
			Balls[i].transform.position = averagePos + new Vector3(x, y, 0f);
			Balls[i].transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Rad2Deg * angle - 90f);
			angle += angleStep;
		}
	}

	/// <summary>
	/// Counts frames with a broken ring and resets after more than 15 in a row. The ring is broken
	/// when any edge's outward normal (the edge rotated clockwise) points toward the centre,
	/// meaning it folded, or when the balls' summed Manhattan distance from CenterObject is under
	/// 7; five balls at radius 2 sum to about 12.6.
	/// </summary>
	private void CheckAutoReset()
	{
		bool invalid = false;
		Vector3 averagePos = GetAveragePos();
		float spread = 0f;
		for (int i = 0; i < Balls.Length; i++)
		{
			int next = ((i != Balls.Length - 1) ? (i + 1) : 0);
			Vector3 vector = Balls[next].transform.position - Balls[i].transform.position;
			Vector3 rhs = averagePos - Balls[i].transform.position;
			vector = new Vector3(vector.y, 0f - vector.x, 0f);
			float distance = Mathf.Abs((Balls[next].transform.position - CenterObject.transform.position).x) + Mathf.Abs((Balls[next].transform.position - CenterObject.transform.position).y);
			spread += distance;
			if (Vector3.Dot(vector, rhs) > 0f)
			{
				invalid = true;
			}
		}
		if (spread < 7f)
		{
			invalid = true;
		}
		if (invalid)
		{
			_invalidFrameCount++;
		}
		else
		{
			_invalidFrameCount = 0;
		}
		if (_invalidFrameCount > 15)
		{
			ResetBalls();
			_invalidFrameCount = 0;
		}
	}

	public bool IsSmashing()
	{
		return _smashing;
	}

	public float GetLastGroundedTime()
	{
		return _lastGroundedTime;
	}

	public void IncrementCollectibles()
	{
		if (StaticGoo) return;

		CollectibleCount++;
	}

	public bool IsInvincible()
	{
		return _isInvincible;
	}

	public void SetInvincible( bool invincible )
	{
		_isInvincible = invincible;
	}

	/// <summary>
	/// Replaces the constraints of every tentacle body with a freeze on x position.
	/// </summary>
	public void FreezeOnX()
	{
		if (_tentacles == null)
		{
			return;
		}
		for (int i = 0; i < _tentacles.Length; i++)
		{
			SFTentacle tentacle = _tentacles[i];
			Rigidbody2D body = tentacle.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.constraints = RigidbodyConstraints2D.FreezePositionX;
			}
		}
	}

	/// <summary>
	/// Adds a heart unless already at the slot limit, in which case it only flashes the hearts and
	/// returns false. The heart at index Health lights before incrementing: Health 2 lights heart 2
	/// and becomes 3.
	/// </summary>
	public bool IncreaseHealth()
	{
		if (StaticGoo)
		{
			return false;
		}
		if (Health == SFHUD.CurrentMaxHealthSlots)
		{
			ShowHealth();
			return false;
		}
		HUD.Hearts[Health].sprite = HUD.HeartOn;
		Health++;
		ShowHealth();
		return true;
	}

	private void ShowHealth()
	{
		if (StaticGoo)
		{
			return;
		}
		SFHUD hud = HUD.GetComponent<SFHUD>();
		hud.show_hearts = true;
		hud.hearts_time = Time.time;
		hud.anim.SetTrigger("hearts");
	}

	/// <summary>
	/// In water only if every tentacle reports InWater; with no tentacles the loop leaves it true.
	/// </summary>
	public void CheckIfInWater()
	{
		if (StaticGoo)
		{
			return;
		}
		bool inWater = true;
		foreach (SFTentacle tentacle in _tentacles)
		{
			if (!tentacle.InWater)
			{
				inWater = false;
			}
		}
		SetInWater(inWater);
	}

	/// <summary>
	/// Acts only on a change. Entering water plays a splash at volume 1.5 * |vy| / 32 (falling at
	/// 16 gives 0.75), and a fast entry below -5 adds 0.5 s of extra bubbles. Every child body gets
	/// drag 4 and gravity scale 1.5 in water, drag 0 and 3 outside.
	/// </summary>
	private void SetInWater(bool inWater)
	{
		if (StaticGoo)
		{
			return;
		}
		if (inWater == _inWater)
		{
			return;
		}
		if (!_inWater)
		{
			_audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
			float magnitude = Mathf.Abs(GetAverageVelocity().y / 32f);
			_audioSource.PlayOneShot(SplashClip, magnitude * 2f - magnitude / 2f);
		}
		_inWater = inWater;
		SFSingleton<SFMusicThemeManager>.Instance.SetWaterState(_inWater);
		water_bubbles.enableEmission = inWater;
		if (inWater && GetAverageVelocity().y < -5f)
		{
			water_bubbles2.enableEmission = true;
			SFTimerManager.GetInstance().AddTimer(0.5f, delegate
			{
				if (this == null)
				{
					return;
				}
				water_bubbles2.enableEmission = false;
			});
		}
		if (!inWater)
		{
            water_bubbles2.enableEmission = false;
		}
		foreach (Rigidbody2D rigidbody2D in GetComponentsInChildren<Rigidbody2D>())
		{
			rigidbody2D.drag = ((!_inWater) ? 0 : 4);
			rigidbody2D.gravityScale = ((!_inWater) ? 3f : 1.5f);
		}
	}

	/// <summary>
	/// Clears the tentacles' water flags and re-evaluates, which leaves the water whenever any
	/// tentacle exists.
	/// </summary>
	public void ResetWaterState()
	{
		if (StaticGoo)
		{
			return;
		}
		foreach (SFTentacle tentacle in _tentacles)
		{
			tentacle.InWater = false;
		}
		CheckIfInWater();
	}

	/// <summary>
	/// Shows the legs for 0.1 s and for 0.3 s pushes each body by its offset from the centre with y
	/// flipped, scaled by deltaTime and 15000 (4000 while the pad is held down past -0.5): sideways
	/// outward and vertically inward, squashing the body. Bodies are captured at call time.
	/// </summary>
	public void Compress()
	{
		if (StaticGoo)
		{
			return;
		}
		foreach (SFTentacle tentacle in _tentacles)
		{
			tentacle.ForceTentacleVisible(true);
		}
		SFTimerManager.GetInstance().AddTimer(0.1f, delegate
		{
			if (this == null)
			{
				return;
			}
			foreach (SFTentacle tentacle in _tentacles)
			{
				tentacle.ForceTentacleVisible(false);
			}
		});
		Rigidbody2D[] balls = GetComponentsInChildren<Rigidbody2D>();
		SFTimerManager.GetInstance().AddAnimator(0f, 1f, 0.3f, delegate(float val)
		{
			if (this == null)
			{
				return;
			}
			Vector2 center = GetAveragePos();
			foreach (Rigidbody2D rigidbody2D in balls)
			{
				Vector3 offset = rigidbody2D.position - center;
				float force = 15000f;
				if (HUD.VirtualPadLeft.axis.y < -0.5f)
				{
					force = 4000f;
				}
				rigidbody2D.AddForce(new Vector2(offset.x, 0f - offset.y) * Time.deltaTime * force);
			}
		});
	}

	public bool IsDead()
	{
		return _dead;
	}

    /// <summary>
    /// Only stores the skin; UpdateGooSkin applies it.
    /// </summary>
    public void SetGooSkin(SFGooSkin skin)
    {
        _currentSkin = skin;
    }

    /// <summary>
    /// Applies a skin: picks the stored skin or the manager's current one, swaps textures on goo,
    /// eye and glow materials, updates legs and reattaches the skin prefab under CenterObject.
    /// Static goo first duplicates its materials once, so texture changes then go to its own
    /// copies.
    /// </summary>
    public void UpdateGooSkin()
    {
        SFSkinManager manager = SFSingleton<SFSkinManager>.Instance;
        if (manager == null)
        {
            return;
        }

        SFGooSkin newSkin = _currentSkin != null ?
            _currentSkin : manager.GetCurrentSkin();
        if (newSkin == null)
        {
            return;
        }

        if (_skinAttachement != null)
        {
            UnityEngine.Object.Destroy(_skinAttachement);
        }

        _currentSkin = newSkin;
        if (StaticGoo && !_materialsDuplicated)
        {
            _materialsDuplicated = true;

            Material newMaterial = DuplicateMaterial(GooMaterial, false);
            if (newMaterial != null)
            {
                GooMaterial = newMaterial;
            }

            newMaterial = DuplicateMaterial(eyemats[0], true);
            if (newMaterial != null)
            {
                eyemats[0] = newMaterial;
            }

            newMaterial = DuplicateMaterial(eyemats[1], true);
            if (newMaterial != null)
            {
                eyemats[1] = newMaterial;
            }

            newMaterial = DuplicateMaterial(eyemats[2], true);
            if (newMaterial != null)
            {
                eyemats[2] = newMaterial;
            }

            newMaterial = DuplicateMaterial(BlobGlow.material, true);
            if (newMaterial != null)
            {
                BlobGlow.material = newMaterial;
            }
        }

        GooMaterial.SetTexture("_MainTex", _currentSkin.InnerTexture);
        GooMaterial.SetTexture("_RimTex", _currentSkin.RimTexture);
        GooMaterial.SetTexture("_LightTex", _currentSkin.SpecularTexture);

        // Eye materials 0, 1 and 2 take the calm, mad and normal textures.
        eyemats[0].SetTexture("_MainTex", _currentSkin.EyesTextures.CalmMainTexture);
        eyemats[0].SetTexture("_RimTex", _currentSkin.EyesTextures.CalmRimTexture);

        eyemats[1].SetTexture("_MainTex", _currentSkin.EyesTextures.MadMainTexture);
        eyemats[1].SetTexture("_RimTex", _currentSkin.EyesTextures.MadRimTexture);

        eyemats[2].SetTexture("_MainTex", _currentSkin.EyesTextures.NormalMainTexture);
        eyemats[2].SetTexture("_RimTex", _currentSkin.EyesTextures.NormalRimTexture);
        for (int i = 0; i < Eyeballs.Length; i++)
        {
            SpriteRenderer eyeball = Eyeballs[i].GetComponent<SpriteRenderer>();
            eyeball.sprite = _currentSkin.EyesTextures.EyeBallSprite;
        }

        BlobGlow.material.SetTexture("_MainTex", _currentSkin.GlowTexture);

        for (int i = 0; i < Eyeballs.Length; i++)
        {
            SpriteRenderer eyeball = Eyeballs[i].GetComponent<SpriteRenderer>();
            eyeball.sprite = _currentSkin.EyesTextures.EyeBallSprite;
        }

        if (_tentacles != null)
        {
            foreach (var tentacle in _tentacles)
            {
                tentacle.UpdateLegMaterial(_currentSkin, StaticGoo);
            }
        }

        if (meshRenderer != null)
        {
            meshRenderer.materials = new[] {GooMaterial};
        }

        // The attachment takes CenterObject's local space; static goo gets it at 0.7 scale and
        // draws its particles on the UI sorting layer at the top order.
        if (_currentSkin.Prefab != null)
        {
            _skinAttachement = Instantiate(_currentSkin.Prefab);
            _skinAttachement.layer = StaticGoo ? LayerMask.NameToLayer("Dead_Goo") : LayerMask.NameToLayer("NoBlurEffects");
            if (_skinAttachement != null)
            {
                _skinAttachement.transform.SetParent(CenterObject, false);
                if (StaticGoo)
                {
                    _skinAttachement.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                }

                if (StaticGoo)
                {
                    var particles = _skinAttachement.GetComponent<ParticleSystem>();
                    if (particles != null)
                    {
                        var particlesRenderer = particles.GetComponent<ParticleSystemRenderer>();
                        if (particlesRenderer != null)
                        {
                            particlesRenderer.sortingLayerName = "UI";
                            particlesRenderer.sortingOrder = Int16.MaxValue;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the material with the skin name appended and assigns it to the first child renderer
    /// using the original. With no such renderer the copy is returned only when ignoreRenderer is
    /// true; null tells the caller to keep the original.
    /// </summary>
    private Material DuplicateMaterial(Material originalMaterial, bool ignoreRenderer)
    {
        Material newMaterial = new Material(originalMaterial);
        newMaterial.name = newMaterial.name + "_" + _currentSkin.SkinName;

        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        var materialRenderer = renderers.FirstOrDefault(x => x.sharedMaterial == originalMaterial);
        if (materialRenderer != null)
        {
            materialRenderer.material = newMaterial;
            return newMaterial;
        }

        return ignoreRenderer ? newMaterial : null;
    }

    private void ChangeMaterialProperties(Material material, Texture2D mainTexture, Texture2D rimTexture, Texture2D lightTexture, Color mainColor, Color rimColor)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        var materialRenderer = renderers.FirstOrDefault(x => x.sharedMaterial == material);
        if (materialRenderer == null)
        {
            return;
        }

        ChangeRendererMaterialProperties(materialRenderer, mainTexture, rimTexture, lightTexture, mainColor, rimColor);
    }

    /// <summary>
    /// Overrides values on one renderer through a property block, leaving the shared material
    /// alone. Null textures and black colours mean leave unchanged, so pure black cannot be set
    /// this way.
    /// </summary>
    private void ChangeRendererMaterialProperties(Renderer materialRenderer, Texture2D mainTexture, Texture2D rimTexture, Texture2D lightTexture, Color mainColor, Color rimColor)
    {
        if (materialRenderer == null)
        {
            return;
        }

        MaterialPropertyBlock properties = new MaterialPropertyBlock();
        materialRenderer.GetPropertyBlock(properties);

        if(mainTexture != null)
        {
            properties.SetTexture("_MainTex", mainTexture);
        }
        if (rimTexture != null)
        {
            properties.SetTexture("_RimTex", rimTexture);
        }
        if (lightTexture != null)
        {
            properties.SetTexture("_LightTex", _currentSkin.SpecularTexture);
        }

        if (mainColor != Color.black)
        {
            properties.SetColor("_Color", mainColor);
        }

        if (rimColor != Color.black)
        {
            properties.SetColor("_RimColor", rimColor);
        }

        materialRenderer.SetPropertyBlock(properties);
    }

    /// <summary>
    /// Forwards level end to the mount if mounted.
    /// </summary>
    public void LevelEnd()
    {
        if (_mount != null)
        {
            _mount.LevelEnd();
        }
    }

    #region Powerups
    /// <summary>
    /// When true, CheckInput keeps pushing the goo in forc's direction, even without input.
    /// </summary>
    public bool PushGoo;

    /// <summary>
    /// 0 until the first push, then 0.1 or -0.1.
    /// </summary>
    private float forc;
    
    /// <summary>
    /// Max slots are settled first so the initial health can be capped by them; hearts below Health
    /// light up, the magnet radius is set and ability modifiers are cached.
    /// </summary>
    private void SetPowerUps()
	{
		if (StaticGoo) return;

		UpdateMaxHealth();
		Health = CalculateMaxInitialHealth();
        SFDebug.Log("Initial health : " + Health + " ability extra initial health : " + (int)SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.IncreaseInitialHealth));
        
		for (int i = 0; i < Health; ++i)
		{
			if (i < HUD.Hearts.Length)
			{
				HUD.Hearts [i].sprite = HUD.HeartOn;	
			}
		}

		if (MagnetCollider != null)
		{
			MagnetCollider.radius = 0.8f + SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.CollectiblesMagnet);
		}

		_movementEfficiencyModifier = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.MovementEfficiency);
		_normalModeJumpModifier = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.HighJump);
		_softModeSpeedModifier = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.MovementSpeed);
		_smashJumpHeight = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.SmashJumpHeight);
	}

	private void UpdateMaxHealth()
	{
		if (StaticGoo)
		{
			return;
		}
		int abilityEffect = (int)SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.IncreaseMaxHealth);
		int initialHealthSlots = SFHUD.InitialHealthSlots;
		int currentMaxHealthSlots = SFHUD.CurrentMaxHealthSlots;
		int maxHealthSlots = SFHUD.MaxHealthSlots;
		// If the stored slot count already covers the base plus the ability, it is clamped to that
		// sum. Otherwise it becomes that sum, capped at MaxHealthSlots.
		if (currentMaxHealthSlots >= abilityEffect + initialHealthSlots)
		{
			currentMaxHealthSlots = abilityEffect + initialHealthSlots;
		}
		else if (initialHealthSlots + abilityEffect > maxHealthSlots)
		{
			currentMaxHealthSlots = maxHealthSlots;
		}
		else
		{
			currentMaxHealthSlots = initialHealthSlots + abilityEffect;
		}

		// Hearts from the base slots up to the new maximum are shown empty; SetPowerUps lights
		// those below Health afterwards. With 3 base slots, ability 2, limit 6 and stored 3: 3 is
		// below 5 and 5 fits within 6, so there are 5 slots and hearts 3 and 4 appear.
		for (int i = SFHUD.InitialHealthSlots; i < currentMaxHealthSlots; ++i)
		{
			HUD.Hearts [i].gameObject.SetActive(true);
			HUD.Hearts [i].sprite = HUD.HeartOff;
		}
		SFHUD.CurrentMaxHealthSlots = currentMaxHealthSlots;

		// Health never exceeds the slot count.
		if (Health > currentMaxHealthSlots)
		{
			Health = currentMaxHealthSlots;
		}
	}

	/// <summary>
	/// Base plus the initial-health ability, capped at the current slots: base 2 and ability 1 give
	/// 3.
	/// </summary>
	private int CalculateMaxInitialHealth()
	{
		int val = BaseInitialHealth + (int)SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.IncreaseInitialHealth);
		if(val > SFHUD.CurrentMaxHealthSlots)
		{
			val = SFHUD.CurrentMaxHealthSlots;
		}

		return val; 
	}
	#endregion

    #region Mounts
    public void SetMount(SFMount mount)
    {
        _mount = mount;
    }

    public SFMount GetMount()
    {
        return _mount;
    }
    #endregion

    #region Stats
    /// <summary>
    /// Only the middle state gets the high-jump bonus: 12 with 0.25 becomes 15.
    /// </summary>
    private float GetStateJumpVelocity()
    {
        switch (goo_state)
        {
            case 0:
                return JumpVelocity + JumpVelocity * _normalModeJumpModifier;
        }

        return JumpVelocity;
    }

    /// <summary>
    /// Chooses by goo_state, which ApplyState sets before calling. In state -1 the speed bonus
    /// shrinks the negative term: -1 with 0.3 gives -0.7, so TargetVelocity rises from 5.6 to 6.56
    /// at BaseVelocity 8.
    /// </summary>
    private float GetStateMovementSpeed(float state)
    {
        switch (goo_state)
        {
            case -1:
                return state - state * _softModeSpeedModifier;                
        }

        return state;
    }

    /// <summary>
    /// 20 plus 20 times the ability: 0.25 gives 25.
    /// </summary>
    private float GetSmashJumpVelocity()
    {
        return 20f + 20f * _smashJumpHeight;
    }

    /// <summary>
    /// Refreshes the cached value for the changed ability. Max health flashes the hearts and
    /// rebuilds slots; initial health resets Health to its full starting value without changing
    /// heart sprites here.
    /// </summary>
    private void OnAbilityUpdated(SFAbility ability)
    {
        if (StaticGoo)
        {
            return;
        }

        SFHUD hud = HUD.GetComponent<SFHUD>();

        switch (ability.GetType())
        {
            case SFAbilityTypes.IncreaseMaxHealth:
                if (hud != null)
                {
                    hud.anim.SetTrigger("hearts");
                    hud.show_hearts = true;
                    hud.hearts_time = Time.time;
                }

                UpdateMaxHealth();
                break;

            case SFAbilityTypes.IncreaseInitialHealth:
                Health = CalculateMaxInitialHealth();
                SFDebug.Log("Initial health : " + Health + " ability extra initial health : " + (int)SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.IncreaseInitialHealth));
                break;

            case SFAbilityTypes.CollectiblesMagnet:
                MagnetCollider.radius = 0.8f + SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.CollectiblesMagnet);
                SFDebug.Log("Magnet radious : " + MagnetCollider.radius);
                break;

            case SFAbilityTypes.MovementEfficiency:
                _movementEfficiencyModifier = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.MovementEfficiency);
                break;

            case SFAbilityTypes.HighJump:
                _normalModeJumpModifier = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.HighJump);
                break;

            case SFAbilityTypes.MovementSpeed:
                _softModeSpeedModifier = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.MovementSpeed);
                break;

            case SFAbilityTypes.SmashJumpHeight:
                _smashJumpHeight = SFSingleton<SFAbilityManager>.Instance.GetAbilityEffect(SFAbilityTypes.SmashJumpHeight);
                break;

            case SFAbilityTypes.EnemyCollectibles:
                break;

            default:
                break;
        }
    }
    #endregion
}
