using Soomla;
using UnityEngine;

/// <summary>
/// Walks the map marker along PathPoints, one point per level in level order. The index it
/// stands at (or is heading to) is kept in KeyValueStorage "path" as "current:destination", the
/// value the save game stores and resets to "0:0".
/// </summary>
public class SFSplineWalker : MonoBehaviour
{
    private const string _pathKey = "path";

    public Transform[] PathPoints = new Transform[0];
    public float Speed = 10f;

    private int _targetIndex = -1;
    private float _delay;
    private bool _walking;

    public int GetCurrentPathIndex()
    {
        string value = KeyValueStorage.GetValue(_pathKey);
        int index;
        if (string.IsNullOrEmpty(value) || !int.TryParse(value.Split(':')[0], out index))
        {
            index = 0;
        }
        return ClampIndex(index);
    }

    /// <summary>
    /// Puts the marker on the stored point at once.
    /// </summary>
    public void OnMapScreenEnabled()
    {
        _walking = false;
        _targetIndex = GetCurrentPathIndex();
        if (_targetIndex < PathPoints.Length && PathPoints[_targetIndex] != null)
        {
            transform.position = PathPoints[_targetIndex].position;
        }
    }

    /// <summary>
    /// Stores the new index at once; the marker starts walking there, point by point, after delay
    /// seconds.
    /// </summary>
    public void SetDestinationIndex(int index, float delay = 0f)
    {
        index = ClampIndex(index);
        KeyValueStorage.SetValue(_pathKey, index + ":" + index);
        _delay = delay;
        _walking = true;
    }

    void Update()
    {
        if (!_walking || PathPoints.Length == 0)
        {
            return;
        }

        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            return;
        }

        int destination = GetCurrentPathIndex();
        if (_targetIndex < 0)
        {
            _targetIndex = destination;
        }

        Transform point = PathPoints[_targetIndex];
        if (point != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, point.position, Speed * Time.deltaTime);
            if (transform.position != point.position)
            {
                return;
            }
        }

        if (_targetIndex == destination)
        {
            _walking = false;
            return;
        }
        _targetIndex += destination > _targetIndex ? 1 : -1;
    }

    private int ClampIndex(int index)
    {
        return PathPoints.Length > 0 ? Mathf.Clamp(index, 0, PathPoints.Length - 1) : Mathf.Max(index, 0);
    }
}
