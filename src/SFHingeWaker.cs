using UnityEngine;

/// <summary>
/// Used to work around a unity bug where changes to a hinges limits will not
/// "wake up" the joint. The end effect is the hinge will not move even though
/// its limits change.
/// </summary>
public class SFHingeWaker : MonoBehaviour {
    /// <summary>
    /// Copies the hinge limits onto itself whenever they differ from the last values seen.
    /// </summary>
    private HingeJoint2D _hinge;
    private JointAngleLimits2D _lastLimits;
	// Use this for initialization
	void Start () 
    {
        _hinge = GetComponent<HingeJoint2D>();
	}

    /// <summary>
    /// Since Unity does not have a flag to indicate changes to the limits, just
    /// check at each fixed update.
    /// </summary>
    public void FixedUpdate()
    {
        if (_hinge == null)
        {
            return;
        }
        
        // _lastLimits starts at 0/0, so the first FixedUpdate reassigns the limits unless both are
        // already zero.
        if (_hinge.limits.min != _lastLimits.min || _hinge.limits.max != _lastLimits.max)
        {
            _lastLimits = _hinge.limits;
            // Writing the limits back through the setter is what moves the joint to the new
            // limits.
            _hinge.limits = _lastLimits;
        }
    }
}
