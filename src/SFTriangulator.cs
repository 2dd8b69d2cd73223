using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits a simple polygon, wound either way, into triangles by ear clipping. The triangles keep the
/// polygon's winding.
/// </summary>
public class SFTriangulator
{
    private readonly Vector2[] _points;

    public SFTriangulator(Vector2[] points)
    {
        _points = points;
    }

    public int[] Triangulate()
    {
        var triangles = new List<int>();
        var remaining = new List<int>();
        for (int i = 0; i < _points.Length; i++) remaining.Add(i);
        if (remaining.Count < 3) return triangles.ToArray();

        // +1 for a counterclockwise polygon, -1 for a clockwise one.
        float winding = Mathf.Sign(Area());
        int v = 0;
        int misses = 0;
        while (remaining.Count > 3)
        {
            int count = remaining.Count;
            v %= count;
            int prev = remaining[(v + count - 1) % count];
            int cur = remaining[v];
            int next = remaining[(v + 1) % count];
            // After a whole pass without an ear (only on degenerate input) a vertex is clipped anyway,
            // so the loop always ends.
            if (IsEar(prev, cur, next, remaining, winding) || misses >= count)
            {
                triangles.Add(prev);
                triangles.Add(cur);
                triangles.Add(next);
                remaining.RemoveAt(v);
                misses = 0;
            }
            else
            {
                v++;
                misses++;
            }
        }
        triangles.AddRange(remaining);
        return triangles.ToArray();
    }

    private float Area()
    {
        float area = 0f;
        for (int i = 0, j = _points.Length - 1; i < _points.Length; j = i++)
        {
            area += _points[j].x * _points[i].y - _points[i].x * _points[j].y;
        }
        return area * 0.5f;
    }

    private static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
    }

    /// <summary>
    /// An ear is a convex vertex whose triangle holds no other remaining vertex.
    /// </summary>
    private bool IsEar(int prev, int cur, int next, List<int> remaining, float winding)
    {
        Vector2 a = _points[prev], b = _points[cur], c = _points[next];
        if (Cross(a, b, c) * winding <= 0f) return false;
        foreach (int i in remaining)
        {
            if (i == prev || i == cur || i == next) continue;
            Vector2 p = _points[i];
            if (Cross(a, b, p) * winding >= 0f && Cross(b, c, p) * winding >= 0f && Cross(c, a, p) * winding >= 0f) return false;
        }
        return true;
    }
}
