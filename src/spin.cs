using UnityEngine;

/// <summary>
/// A spinner that turns the other way every ChangeTimer seconds; zero or less (the editor allows
/// down to -1) keeps one direction.
/// </summary>
public class spin : SFSpinner
{
    public float ChangeTimer = -1f;
    private float _elapsed;

    private void Update()
    {
        if (ChangeTimer <= 0f)
        {
            _elapsed = 0f;
            return;
        }

        _elapsed += Time.deltaTime;
        if (_elapsed >= ChangeTimer)
        {
            _elapsed -= ChangeTimer;
            speed = -speed;
        }
    }
}
