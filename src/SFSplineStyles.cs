using UnityEngine;

/// <summary>
/// The scene's outline styles. A spline point's style flags index this array.
/// </summary>
public class SFSplineStyles : MonoBehaviour
{
    public SFSplineStyle[] Styles = new SFSplineStyle[0];
}
