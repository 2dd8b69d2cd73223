/// <summary>
/// How a spline point's handles behave: a corner points them at its neighbours, mirrored keeps them
/// opposite and equal, free leaves them as set.
/// </summary>
public enum EPointType
{
    Corner,
    Mirrored,
    Free,
}
