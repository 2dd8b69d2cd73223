using UnityEngine;
using System;

/// <summary>
/// A single point in the platform trajectory
/// </summary>
[Serializable]
public class SFMoverPoint
{
    /// <summary>
    /// The time in seconds to wait on this platform before moving to the next platform.
    /// </summary>
    public float WaitTime;
    /// <summary>
    /// The position of this platform in world (local) coordinates. Be sure to position the
    /// start platform somewhere in the scene for authoring convenience.
    /// </summary>
    public Vector3 Pos = Vector3.zero;
}

/// <summary>
/// A simple moving platform implementation. Specify the locations of all points in the scene.
/// The speed will be implicitly computed based on the time it should take to move to the destination,
/// which gets set to the Speed property (in units per second).
/// </summary>
public class SFMover : MonoBehaviour {

    /// <summary>
    /// Speed of the platform at all times while traveling. The amount of time to get to the
    /// next destination is implied by the Speed value and
    /// the distance between the source and destination platforms.
    /// </summary>
    public float Speed = 10.0f;

	public bool MovesForward { get; set;}

    /// <summary>
    /// All the places this platform will move.
    /// </summary>
    public SFMoverPoint[] Points = { new SFMoverPoint(){Pos = Vector3.zero, WaitTime = 0.0f}, new SFMoverPoint(){Pos = Vector3.zero, WaitTime = 0.0f}};

    /// <summary>
    /// Moving platform: Update drives travel and reversal, and FixedUpdate also moves along the
    /// same path.
    /// </summary>
    private bool _stopped;

	private bool _movesForward;

	private float _elapsedWaitTime;
	
    private int _platformIndex;
	
    private Vector3 _source;
	
    private Vector3 _destination;

    private bool _traveling = false;

    private float _timeToArrival;

	public void Update()
	{
		// A direction change waits until the platform has waited WaitTime at its current point,
		// then swaps the source and destination legs.
		if (_movesForward != MovesForward && _elapsedWaitTime >= Points[_platformIndex].WaitTime)
		{
			_elapsedWaitTime = 0;
			_movesForward = MovesForward;
			
			var temp = _source;
			_source = _destination;
			_destination = temp;

            _traveling = false;
		}

        if (!_traveling)
        {
            _elapsedWaitTime = 0;
            _source = Points[_platformIndex].Pos;

            _platformIndex += _movesForward ? 1 : -1;
            
            // Past either end the index wraps, e.g. going forward after the last point returns to
            // index 0, so the route loops rather than ping-pongs.
            if (_platformIndex >= (Points != null ? Points.Length : 0) || _platformIndex < 0)
            {
                _platformIndex = _movesForward ? 0 : Points.Length - 1;
            }

    		var dest = Points[_platformIndex].Pos;
    		var dist = (dest - _source).magnitude;
            _destination = dest;
            _dir = (dest - _source).normalized;
            // Travel time is distance over Speed; e.g. 10 units at Speed 10 takes 1 second. Speed
            // must be non-zero.
            _timeToArrival = dist / Speed;
            _traveling = true;
        }

        _elapsedWaitTime += Time.deltaTime;

        if (_elapsedWaitTime >= _timeToArrival)
        {
            _elapsedWaitTime = 0;
            transform.localPosition = _destination;
            _traveling = false;

        }
        else
        {
            // Position moves by _dir times the elapsed time, one unit per second with no Speed
            // factor, so the platform can snap ahead when _timeToArrival ends.
            transform.localPosition = _source + _dir * _elapsedWaitTime;
        }
        
	}

	private void TravelPlatforms(Vector3 delta)
	{
		var dest = Points[_platformIndex].Pos;
		var dist = (dest - _source).magnitude;
        _dir = (dest - _source).normalized;
        _timeToArrival = dist / Speed;
		
		_elapsedWaitTime = 0;

        _source = Points[_platformIndex].Pos;

        _platformIndex += _movesForward ? 1 : -1;

		if (_platformIndex >= (Points != null ? Points.Length : 0) || _platformIndex < 0)
		{
			_platformIndex = _movesForward ? 0 : Points.Length - 1;
		}

		_destination = dest;
	}

	void FixedUpdate()
	{
        if (Points == null || Points.Length == 0)
        {
            return;
        }

        // Only FixedUpdate honours Stop; Update keeps moving the platform.
        if (_stopped)
        {
            return;
        }

        var delta = _dir * Time.deltaTime * Speed;
		
        _elapsedWaitTime += Time.deltaTime;

        if (_elapsedWaitTime >= _timeToArrival)
		{
			_elapsedWaitTime = 0;
            transform.localPosition = _destination;
			TravelPlatforms(Points[_platformIndex].Pos);
		}
		else
		{
            transform.localPosition = _source + (_dir * _elapsedWaitTime);
		}
	}

	// Enables or disables forward movement
    public void SetMovesForward(bool movesForward)
    {
        // Setting both fields makes the change skip the reversal check in Update, so the platform
        // only picks the new direction at its next point.
        MovesForward = movesForward;
        _movesForward = movesForward;
    }

    /// <summary>
    /// Causes the platform to stop.
    /// </summary>
    /// <param name="stop"></param>
    public void Stop(bool stop)
    {
        _stopped = stop;
    }

    Vector3 _dir;
}
