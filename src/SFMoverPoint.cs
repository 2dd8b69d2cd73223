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
