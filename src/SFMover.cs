/*
 * Moves an object along a polyline of SFMoverPoint positions at a set speed, forward or backward,
 * waiting at points that have a WaitTime. _currentPos is the index of the current segment's start
 * point and _currentDelta the distance covered along that segment; Update advances them and places
 * the object through its Rigidbody2D when it has one. At the ends it can reverse, jump to the
 * start or wrap (Looping), and it fades out a child AudioSource and drives a "MoveState" integer
 * on any extra Animators. Points are read in the space of this transform, or, when the mover moves
 * itself, in the space of its initial world matrix.
 */
using UnityEngine;

public class SFMover : MonoBehaviour
{
    public Transform MovedObject;
    public SFMoverPoint[] Points;
    public bool AutoPlay = false;
    public bool Looping = false;
    public float AnimationSpeedOffset = 0.0f;

    public Animator[] ExtraAnimator;

    public bool JumpToStart = false;
    private int _currentPos = 0;
    private float _currentDelta = 0.0f;

    public float Velocity = 4.0f;
    public float BackwardsVelocity = -1.0f;

    public bool MovesForward = true;

    public float AnimationSpeedMultiplier = -1.0f;

    private float _waitUntilTime = -1.0f;
    private AudioSource _audioSource = null;
    private bool _stoppingSound = false;
    private bool _selfMovedObject = false;

    private Matrix4x4 _world;
    private Matrix4x4 _invWorld;

    void Start()
    {
        if( Points == null )
        {
            // Two default points both sit at the origin, so the segment has zero length.
            Points = new SFMoverPoint[2] {
                new SFMoverPoint(),
                new SFMoverPoint() };
        }

        if( Looping )
        {
            int l = Points.Length;
            System.Array.Resize( ref Points, l + 1 );
            // Looping closes the path by repeating the first point at the end; it is the same
            // object, not a copy.
            Points[l] = Points[0];
        }

        if( MovedObject == null )
        {
            MovedObject = transform;
            // A self-moved object would otherwise carry its own points along as it moves, so its
            // points are taken relative to the matrix captured here at start.
            SnapInitialWorldMatrix();

            _selfMovedObject = true;
        }
        else
        {
            MovedObject.transform.position = GetPosition(_currentPos);
        }

        _audioSource = GetComponentInChildren<AudioSource>();
        // A source set to play on awake is left alone and never started or faded here.
        if (_audioSource != null && _audioSource.playOnAwake)
            _audioSource = null;

        if( Points[0].WaitTime > 0.0f )
        {
            _waitUntilTime = Time.time + Points[0].WaitTime;
        }
    }

    void Update()
    {
        if( Time.timeScale == 0.0f )
        {
            return;
        }

        if( MovedObject == null )
        {
            return;
        }

        // Fetched every frame, so a Rigidbody2D added or removed at run time is picked up.
        var rigidBody = MovedObject.GetComponent<Rigidbody2D>();

        if( Time.time < _waitUntilTime )
        {
            if (rigidBody != null)
            {
                rigidBody.velocity = Vector2.zero;
            }
            return;
        }

        int animatorMoveState = 0;
        // When there are several animators, the state read from the last one is the one used for
        // every later check.
        if (ExtraAnimator != null) {
            foreach (var anim in ExtraAnimator) {
                animatorMoveState = anim.GetInteger ("MoveState");
            }
        }

        // The end of travel is either the far end of the last segment while moving forward, or the
        // start of segment 0 while moving backward.
        if ((_currentPos == Points.Length - 2 && _currentDelta >= (Points [_currentPos + 1].Pos - Points [_currentPos].Pos).magnitude && MovesForward) || (_currentPos == 0 && _currentDelta <= 0.0f && !MovesForward)) {
            // Resets to the start of the path and returns. The object is placed there on the next
            // frame, when position is recomputed from point 0 and delta 0.
            if (JumpToStart) {
                _currentPos = 0;
                _currentDelta = 0.0f;
                return;
            }

            if (AutoPlay) {
                // AutoPlay turns the mover around at each end, which gives ping-pong motion;
                // without it the mover waits for SetMovesForward.
                MovesForward = !MovesForward;
            }

            if (ExtraAnimator != null) {
                foreach (var anim in ExtraAnimator) {
                    if (animatorMoveState != 0) {
                        anim.SetInteger ("MoveState", 0);
                    }
                }
            }

            if( _audioSource != null && _audioSource.isPlaying && !_stoppingSound)
            {
                _stoppingSound = true;

                // The callback sets the volume to each value the timer reports and stops the
                // source when it reports 0. _stoppingSound stops another fade from starting
                // meanwhile, and it stops a running fade from changing the volume once a new Play
                // has cleared it.
                SFTimerManager.GetInstance().AddAnimator( 1.0f, 0.0f, 0.25f, delegate (float val)
                {
                    if( _audioSource != null )
                    {
                        if (_stoppingSound)
                            _audioSource.volume = val;

                        if( val == 0.0f )
                        {
                            _audioSource.Stop();
                            _stoppingSound = false;
                        }
                    }
                });
            }

            if (rigidBody != null)
            {
                rigidBody.velocity = Vector2.zero;
            }
            return;
        }

        if( _audioSource != null && !_audioSource.isPlaying )
        {
            _audioSource.volume = 1.0f;
            _audioSource.Play();
        }

        Vector3 direction = Points[_currentPos + 1].Pos - Points[_currentPos].Pos;
        float velocity = Velocity;
        // A BackwardsVelocity of 0 or less, such as the default of -1, means backward motion uses
        // Velocity too.
        if( !MovesForward && BackwardsVelocity > 0.0f)
        {
            velocity = BackwardsVelocity;
        }

        float delta = velocity * Time.deltaTime;

        if( MovesForward )
            _currentDelta += delta;
        else
            _currentDelta -= delta;

        if( _currentDelta > direction.magnitude )
        {
            _currentPos++;

            _waitUntilTime = Time.time + Points[_currentPos].WaitTime;

            // Reaching the last index means the final segment is done. Example with three points:
            // after segment 1 the index becomes 2, and without looping it steps back to 1 with
            // delta set to segment 1's length, parking the object at the end.
            if( _currentPos == Points.Length - 1 )
            {
                if( Looping )
                {
                    _currentPos = 0;
                    _currentDelta = 0.0f;
                }
                else
                {
                    _currentPos--;
                    _currentDelta = direction.magnitude;
                }
            }
            else
            {
                _currentDelta = 0.0f;
            }
        }
        else if( _currentDelta <= 0.0f )
        {
            // Moving backward past a segment's start resumes at the far end of the previous
            // segment; before segment 0 the position is clamped to the first point.
            _currentPos--;
            if( _currentPos < 0 )
            {
                _currentPos = 0;
                _currentDelta = 0.0f;
            }
            else
            {
                direction = Points[_currentPos + 1].Pos - Points[_currentPos].Pos;
                _currentDelta = direction.magnitude;
            }

            _waitUntilTime = Time.time + Points[_currentPos].WaitTime;
        }

        var oldPos = MovedObject.position;
        // Right after crossing a segment, delta is 0, so the stale direction has no effect and the
        // position is exactly the new point.
        Vector3 pos = Points[_currentPos].Pos + _currentDelta * direction.normalized;

        Vector3 newPos = _selfMovedObject ? LocalToWorld( pos ) : transform.TransformPoint(pos);

        if (rigidBody != null)
        {
            // MovePosition lets physics move the body and carry objects resting on it, rather than
            // teleporting the transform.
            rigidBody.MovePosition(newPos);
        }
        else
            MovedObject.position = newPos;

        float animSpeed = 1.0f;

        if( AnimationSpeedMultiplier > 0.0f )
        {
            Vector3 delta2 = newPos - oldPos;
            delta2.z = 0.0f;
            float deltaDistance = delta2.magnitude;
            // Example: moving 0.1 units in 0.02 s gives 5 units per second; with a multiplier of
            // 0.2 and an offset of 0.5 the animator speed is 1.5.
            animSpeed = deltaDistance / Time.deltaTime;
            animSpeed = AnimationSpeedOffset + animSpeed * AnimationSpeedMultiplier;
        }

        if (ExtraAnimator != null) {
            foreach (var anim in ExtraAnimator) {
                // MoveState 1 means moving forward and 2 means moving backward. It is written only
                // when it differs from the value read at the start of the frame.
                if (MovesForward && animatorMoveState != 1) {
                    anim.SetInteger ("MoveState", 1);
                }

                if (!MovesForward && animatorMoveState != 2) {
                    anim.SetInteger ("MoveState", 2);
                }

                anim.speed = animSpeed;
            }
        }
    }

    public void AddPoint()
    {
        System.Array.Resize( ref Points, Points.Length + 1 );
        Points[Points.Length - 1] = new SFMoverPoint();

        // New points start at (3, 3, 0) in point space, so they can be found and dragged in the
        // editor.
        Points[Points.Length - 1].Pos = new Vector3( 3.0f, 3.0f, 0.0f );
    }

    public void SetMovesForward( bool movesForward )
    {
        MovesForward = movesForward;
    }

    public Vector3 GetPosition( int index )
    {
        if( _selfMovedObject )
        {
            // Positions of a self-moved object go through the start-time matrix; otherwise they go
            // through this transform's current pose.
            return LocalToWorld( Points[index].Pos );
        }
        else
        {
            return transform.TransformPoint( Points[index].Pos );
        }
    }

    public void SnapInitialWorldMatrix()
    {
        if (MovedObject != null)
        {
            _world = MovedObject.localToWorldMatrix;
            _invWorld = MovedObject.worldToLocalMatrix;
        }
    }

    /// <summary>
    /// The origin of the captured matrix is the moved object's world position at the time of the
    /// snapshot.
    /// </summary>
    public void ReturnToInitalWorldPos()
    {
        MovedObject.position = _world.MultiplyPoint(new Vector3(0.0f, 0.0f, 0.0f));
    }

    public Vector3 LocalToWorld( Vector3 pos )
    {
        return _world.MultiplyPoint( pos );
    }

    public Vector3 WorldToLocal( Vector3 pos )
    {
        return _invWorld.MultiplyPoint( pos );
    }

    private SFMover ()
    {
    }
}
