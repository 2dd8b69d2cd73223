using UnityEngine;

/// <summary>
/// Shakes this object around the position it had when DoShake started the shake, and puts it
/// back there when the shake ends.
/// </summary>
public class SFShaker : MonoBehaviour
{
    private Vector3 _startPosition;

    public float Duration = 1.0f;

    public Vector3 Amount = new Vector3(0.5f, 0.5f, 0.0f);

    /// <summary>
    /// Far in the past so no shake runs before DoShake is called.
    /// </summary>
    private float _startTime = -1000.0f;

    /// <summary>
    /// Set from DoShake until the object is put back at the start position.
    /// </summary>
    private bool _shaking;

    void Start()
    {

    }

    public void DoShake()
    {
        _startTime = Time.time;
        // A shake still running keeps its start, so the object is not shaken away from its rest.
        if (!_shaking)
        {
            _startPosition = transform.position;
        }
        _shaking = true;
    }

    public void Update()
    {
        if( Time.time - _startTime < Duration )
        {
            // One random factor scales all axes, so the offset always lies on the line through
            // Amount.
            transform.position = _startPosition + Random.Range(-1.0f, 1.0f) * Amount;
        }
        else if (_shaking)
        {
            transform.position = _startPosition;
            _shaking = false;
        }
    }
}
