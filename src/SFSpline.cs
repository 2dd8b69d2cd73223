/*
 * Turns a closed loop of cubic Bezier points, or a list of render points passed in, into meshes,
 * 2D colliders, spawned prefabs and collectibles, and edits that loop. BuildMesh samples each
 * segment into render points and splits them into runs per style wherever a segment has that style
 * on. Each run becomes a strip mesh with optional left and right caps, or a row of spaced prefabs.
 * BuildMesh then triangulates the loop into a fill mesh, sets PolygonCollider2D paths, and
 * replaces the child objects and collectibles from the last build. Several editing methods call
 * BuildMesh again. ExecuteInEditMode makes all of this run in the editor too, hence
 * DestroyImmediate throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[ExecuteInEditMode]
public class SFSpline : MonoBehaviour
{
    /// <summary>
    /// Style table shared by every spline through _styles; Start overwrites whatever is assigned
    /// here.
    /// </summary>
    public SFSplineStyles Styles;
    public bool CreateOutlineCollision;
    public Material FillMaterial;
    public int SortingOrder;
    public bool CollectiblesFill;
    public bool CollectiblesOutline;

    /// <summary>
    /// Child objects holding the styled strip meshes from the last build, destroyed and replaced by
    /// BuildMesh.
    /// </summary>
    [HideInInspector]
    public GameObject[] SplineObjects = new GameObject[0];
    public bool CreateCollision = true;
    public bool Fill = true;
    public float FillUScale = 1;
    public float FillVScale = 1;
    public string SortingLayerName = "Default";
    /// <summary>
    /// Bezier sampling step; each segment gets 1/Step + 1 samples, 101 for the default 0.01.
    /// </summary>
    public float Step = 0.01f;
    public float OptimizeAngle = 0.999f;
    public float OptimizeDistance = 0.1f;
    public float RelaxCount = 80;
    public SFSplineOutline[] Outlines = new SFSplineOutline[0];
    public List<SFSplineRenderPoint> RenderPoints = new List<SFSplineRenderPoint>();
    public bool TransformUv = true;

    /// <summary>
    /// Closed loop: the last point's segment runs back to the first, as GetNext wraps.
    /// </summary>
    [HideInInspector]
    public SFSplinePoint[] Points = {
                                   new SFSplinePoint(new Vector3(0, 3, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), true),
                                   new SFSplinePoint(new Vector3(3, 3, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), true),
                                   new SFSplinePoint(new Vector3(3, 0, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), true),
                                   new SFSplinePoint(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), new Vector3(1, 0, 0), true),
                               };

    /// <summary>
    /// Prefabs spawned along styles that have a SpawnedPrefab; all are destroyed at the start of
    /// each outline build.
    /// </summary>
    [HideInInspector]
    public List<GameObject> PlacedPrefabs = new List<GameObject>();
    public GameObject CollectiblePrefab;
    public float CollectibleSpacing = 2;
    private List<GameObject> _collectibles = new List<GameObject>();
    
    /// <summary>
    /// Found once and then handed to every spline's Styles in Start.
    /// </summary>
    private static SFSplineStyles _styles = null;

    public int TriangleCount { get { return _triangleCount; } }
    public int VertexCount { get { return _vertexCount; } }
    private int _triangleCount;
    private int _vertexCount;

    public void Start()
    {
        if (_styles == null)
        {
            _styles = FindObjectOfType<SFSplineStyles>();
        }
        
        Styles = _styles;
    }

    /// <summary>
    /// Rebuilds everything from Points, or from renderPoints when given. In that case each render
    /// point stands for one spline point, and Points is replaced with that many fresh corner points
    /// when the counts differ, so per-point style, scale and offset lookups have a matching entry.
    /// </summary>
    public void BuildMesh(List<SFSplineRenderPoint> renderPoints = null)
    {
        SFDebug.Log("spline build mesh called");

        if (RelaxCount == 0)
        {
            RelaxCount = 80;
        }

        OptimizeAngle = 1f;

        // Corner and mirrored handles are refreshed before sampling, since the samples are taken
        // from them.
        UpdateCorners();

        // Truncated, so a Step that does not divide 1 evenly stops short of alpha 1 on each
        // segment; for example 0.3 gives 3 steps and alphas 0, 0.3, 0.6 and 0.9.
        int steps = (int)(1.0f / Step);

        RenderPoints = new List<SFSplineRenderPoint>();
        var intervalHigh = new List<SFSplineRenderPoint>();
        
        if (renderPoints != null)
        {
            // external render points are provided
            if (Points == null || Points.Length != renderPoints.Count)
            {
                Points = new SFSplinePoint[renderPoints.Count];
                for (int i = 0; i < renderPoints.Count; i++)
                {
                    Points[i] = new SFSplinePoint(new Vector3(), new Vector3(), new Vector3(), true);
                }
            }

            RenderPoints = renderPoints;
            intervalHigh = renderPoints;
        }
        else
        {
            for (int i = 0; i < Points.Length; i++)
            {
                int next = GetNext(i);

                for (int j = 0; j <= steps; j++)
                {
                    float alpha = j * Step;

                    Vector3 pos = GetPoint(Points[i].Pos, Points[i].RightPos, Points[next].LeftPos, Points[next].Pos, alpha);
                    Vector3 first = GetFirstDerivative(Points[i].Pos, Points[i].RightPos, Points[next].LeftPos, Points[next].Pos, alpha);

                    // Tangent turned a quarter turn counter-clockwise; for a segment heading along
                    // +X the normal is +Y.
                    Vector3 normal = new Vector3(-first.y, first.x, 0);
                    normal.Normalize();

                    SFSplineRenderPoint point = new SFSplineRenderPoint();
                    point.Segment = i;
                    point.Alpha = alpha;
                    point.Normal = normal;
                    point.Pos = pos;
                    point.Pos.z = 0;

                    RenderPoints.Add(point);

                    // The alpha-1 sample coincides with the next segment's alpha-0 sample, so the
                    // fill path leaves it out while RenderPoints keeps it for the outline runs.
                    if (j < steps)
                    {
                        intervalHigh.Add(point);
                    }
                }
            }
        }

        if (CreateCollision || CreateOutlineCollision)
        {
            PolygonCollider2D polygonCollider2D = GetComponent<PolygonCollider2D>();

            if (polygonCollider2D == null)
            {
                polygonCollider2D = gameObject.AddComponent<PolygonCollider2D>();
            }

            // Paths are cleared here and then appended by the outline strips and by the fill, so
            // both kinds of collision can share one collider.
            polygonCollider2D.pathCount = 0;
        }
        else
        {
            PolygonCollider2D polygonCollider2D = gameObject.GetComponent<PolygonCollider2D>();
            if (polygonCollider2D != null)
            {
                DestroyImmediate(polygonCollider2D);
            }
        }

        var splineMeshes = new List<SFSplineMesh>();

        BuildOutlines(RenderPoints, splineMeshes);

        Vector3[] smoothNormals = new Vector3[0];

        // Render points passed in are used for the fill as they are, without thinning.
        if (renderPoints == null)
        {
            intervalHigh = OptimizeInterval(intervalHigh, out smoothNormals);
        }

        var path = new List<Vector2>();

        foreach (SFSplineRenderPoint point in intervalHigh)
        {
            path.Add(point.Pos);
        }

        if (Fill)
        {
            splineMeshes.Add(BuildFill(path));
        }

        if (CreateCollision)
        {
            BuildPolygonCollider(path.ToArray());
        }

        foreach (GameObject go in SplineObjects)
        {
            DestroyImmediate(go);
        }

        // The fill's MeshFilter and MeshRenderer are removed as well and re-added below only when
        // Fill is on, so turning Fill off leaves no old fill behind.
        MeshFilter oldMeshFilter = gameObject.GetComponent<MeshFilter>();
        if (oldMeshFilter != null)
        {
            DestroyImmediate(oldMeshFilter);
        }

        MeshRenderer oldMeshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (oldMeshRenderer != null)
        {
            DestroyImmediate(oldMeshRenderer);
        }

        _triangleCount = 0;
        var splineObjects = new List<GameObject>();

        foreach (SFSplineMesh sfSplineMesh in splineMeshes)
        {
            MeshFilter meshFilter;
            MeshRenderer meshRenderer;
                        
            // Style -1 marks the fill, which lives on this object; every style strip gets its own
            // child object at this object's position and rotation.
            if (sfSplineMesh.Style != -1)
            {
                GameObject go = new GameObject();
                go.transform.position = transform.position;
                go.transform.rotation = transform.rotation;
                go.transform.parent = gameObject.transform;
                go.transform.localScale = new Vector3(1, 1, 1);
                meshFilter = go.AddComponent<MeshFilter>();
                meshRenderer = go.AddComponent<MeshRenderer>();

                splineObjects.Add(go);
            }
            else
            {
                meshFilter = gameObject.GetComponent<MeshFilter>();
                if (meshFilter == null)
                {
                    meshFilter = gameObject.AddComponent<MeshFilter>();
                }
                else if (meshFilter.sharedMesh != null)
                {
                    DestroyImmediate(meshFilter.sharedMesh);
                }

                meshRenderer = gameObject.GetComponent<MeshRenderer>();
                if (meshRenderer == null)
                {
                    meshRenderer = gameObject.AddComponent<MeshRenderer>();
                }
            }

            Mesh mesh = new Mesh();

            mesh.subMeshCount = 1;

            mesh.vertices = sfSplineMesh.Verts.ToArray();
            mesh.uv = sfSplineMesh.Uvs.ToArray();
            mesh.colors = sfSplineMesh.Colors.ToArray();
            mesh.SetTriangles(sfSplineMesh.Tris.ToArray(), 0);
            _triangleCount += sfSplineMesh.Tris.Count;

            meshRenderer.materials = new[] { sfSplineMesh.Material };

            if (sfSplineMesh.Style == -1)
            {
                // Only this exact lower-case spelling is rewritten, and the field keeps the new
                // value.
                if (SortingLayerName.Equals("default"))
                {
                    SortingLayerName = "Default";
                }

                meshRenderer.sortingLayerName = SortingLayerName;
                meshRenderer.sortingOrder = SortingOrder;
            }
            else
            {
                meshRenderer.sortingLayerName = SortingLayerName;
                // A strip's order is the spline's SortingOrder plus its style's own, so styles
                // layer relative to the fill.
                meshRenderer.sortingOrder = SortingOrder + Styles.Styles[sfSplineMesh.Style].SortingOrder;
            }

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            meshFilter.sharedMesh = mesh;
        }

        SplineObjects = splineObjects.ToArray();

        // Removed at once, as the strips above are, so this also works in edit mode.
        foreach (GameObject collectible in _collectibles)
        {
            DestroyImmediate(collectible);
        }

        _collectibles.Clear();

        BuildCollectiblesFill();
        BuildCollectiblesOutline();
    }

    /// <summary>
    /// Makes the fill mesh from the closed path. Vertices are the path points at z 0.02, and
    /// triangles come from SFTriangulator in the same point order. UVs are the positions (world
    /// positions when TransformUv is set) scaled by FillUScale and FillVScale, then shifted by
    /// whole units.
    /// </summary>
    private SFSplineMesh BuildFill(List<Vector2> pathList)
    {
        // half-point - calculate and save

        float minX = -1;
        float minY = -1;
        float maxX = -1;
        float maxY = -1;

        // k == 0 seeds all four bounds with the first point, so the -1 starting values never take
        // part; an empty path leaves them at -1.
        for (int k = 0; k < pathList.Count; k++)
        {
            Vector3 v = (TransformUv ? transform.TransformPoint(pathList[k]) : (Vector3)pathList[k]);

            if (v.x < minX || k == 0)
            {
                minX = v.x;
            }

            if (v.x > maxX || k == 0)
            {
                maxX = v.x;
            }

            if (v.y < minY || k == 0)
            {
                minY = v.y;
            }

            if (v.y > maxY || k == 0)
            {
                maxY = v.y;
            }
        }

        Vector2[] points = pathList.ToArray();

        var triangulator = new SFTriangulator(points);

        // Centre of the scaled bounds; only its integer part is subtracted, so UVs move by whole
        // tiles and a repeating texture keeps its phase. Example: x from 2 to 7 with FillUScale 1
        // gives 4.5, truncated to 4, so x 7 maps to u 3.
        float halfX = (minX + maxX) * 0.5f * FillUScale;
        float halfY = (minY + maxY) * 0.5f * FillVScale;

        var mesh = new SFSplineMesh();

        for (int k = 0; k < points.Length; k++)
        {
            mesh.Verts.Add(new Vector3(points[k].x, points[k].y, 0.02f));
            Vector3 v = (TransformUv ? transform.TransformPoint(points[k]) : (Vector3)(points[k]));
            v.x *= FillUScale;
            v.y *= FillVScale;
            v.x -= (int)halfX;
            v.y -= (int)halfY;
            mesh.Uvs.Add(v);
            mesh.Colors.Add(Color.white);
        }

        int[] tri = triangulator.Triangulate();
        mesh.Tris = new List<int>(tri);

        mesh.Material = FillMaterial;
        mesh.Style = -1;

        return mesh;
    }

    /// <summary>
    /// Adds the path as one more collider path; BuildMesh has already created the collider whenever
    /// CreateCollision is set.
    /// </summary>
    private void BuildPolygonCollider(Vector2[] path)
    {
        PolygonCollider2D polygonCollider2D = GetComponent<PolygonCollider2D>();

        polygonCollider2D.pathCount += 1;
        polygonCollider2D.SetPath(polygonCollider2D.pathCount - 1, path);
    }

    /// <summary>
    /// For each style, splits the render points into runs over segments that have the style on,
    /// then turns each run into prefabs or into strip meshes appended to splineMeshes.
    /// </summary>
    private void BuildOutlines(List<SFSplineRenderPoint> renderPoints, List<SFSplineMesh> splineMeshes)
    {
        // remove all prefabs and build them anew
        foreach (GameObject placedPrefab in PlacedPrefabs)
        {
            DestroyImmediate(placedPrefab);
        }

        PlacedPrefabs.Clear();

        for (int j = 0; j < Styles.Styles.Length; j++)
        {
            // build all splines, one by one (for each style)

            SFSplineStyle style = Styles.Styles[j];

            var intervalParts = new List<List<SFSplineRenderPoint>>();
            var intervalPart = new List<SFSplineRenderPoint>();

            int latestPointIndex = -1;

            for (int r = 0; r < renderPoints.Count; r++)
            {
                SFSplineRenderPoint renderPoint = renderPoints[r];
                // A point takes its style flag from the spline point that starts its segment.
                bool active = Points[renderPoint.Segment].GetStyle(j);

                if (active)
                {
                    // Within a run, a point is taken when it lies on the same segment as the point
                    // before it or opens the run. The first point of each following segment fails
                    // both tests and is dropped, since it repeats the alpha-1 point just added. In
                    // polyline mode, where the counts match, every active point is taken.
                    if (latestPointIndex == renderPoint.Segment ||
                        latestPointIndex == -1 || Points.Count() == renderPoints.Count)
                    {
                        intervalPart.Add(renderPoint);
                    }
                }

                latestPointIndex = renderPoint.Segment;

                // A run closes at the first inactive point or at the end of the list; runs are not
                // joined across the end of the list back to its start.
                if (!active || r == renderPoints.Count - 1)
                {
                    if (intervalPart.Count > 0)
                    {
                        intervalParts.Add(intervalPart);
                        intervalPart = new List<SFSplineRenderPoint>();
                    }

                    latestPointIndex = -1;
                }
            }

            // for all interval parts of the active spline
            for (int i = 0; i < intervalParts.Count; i++)
            {
                // Styles with a spawn prefab get prefabs along the run instead of meshes.
                if (style.SpawnedPrefab != null)
                {
                    PlacePrefabs(style, intervalParts[i]);
                    continue;
                }

                float uScale = style.UScale;
                float uScaleLeft = style.LeftLength;
                float uScaleRight = style.RightLength;

                // Sizes the caps and the middle so that the middle holds a whole number of tiles.
                // Example: run length 10, UScale 1 and ForceExactFitHowManyTilesInMidPart 1 give
                // 10 tiles and caps of 10/12 ≈ 0.83 each. uScale becomes 10/(10 − 1.67) = 1.2, so
                // the middle's 8.33 units span exactly 10 in U; BuildInterval forces uOffset to 1
                // in this mode.
                if (style.ForceExactFit)
                {
                    float native = 0; // uncalibrated length

                    for (int k = 0; k < intervalParts[i].Count - 1; k++)
                    {
                        native += (intervalParts[i][k + 1].Pos - intervalParts[i][k].Pos).magnitude;
                    }

                    float nativeWithScale = native * style.UScale;
                    int roundedTiles = (int) Mathf.Round(nativeWithScale);
                    uScaleLeft = uScaleRight = native / (roundedTiles * style.ForceExactFitHowManyTilesInMidPart + 2);
                    uScale = roundedTiles / (native - uScaleLeft - uScaleRight);
                }

                // Equal counts mean each render point is a spline point, so the edges are
                // straight. Each point's normal becomes the average of its two edge normals, or
                // the single edge's normal at a run end. This writes into the shared render point
                // objects, so RenderPoints sees the new normals too.
                if (renderPoints.Count == Points.Length)
                {
                    Vector3[] normalSegments = new Vector3[intervalParts[i].Count - 1];

                    for (int k = 0; k < intervalParts[i].Count - 1; k++)
                    {
                        Vector3 p0 = intervalParts[i][k].Pos;
                        Vector3 p1 = intervalParts[i][k + 1].Pos;

                        Vector3 diff = p1 - p0;
                        diff.Normalize();

                        normalSegments[k] = new Vector3(-diff.y, diff.x, 0);
                    }

                    // smooth corners
                    for (int k = 0; k < intervalParts[i].Count; k++)
                    {
                        Vector3 smoothNormal = new Vector3();
                        if (k > 0)
                        {
                            smoothNormal += normalSegments[k - 1];
                        }
                        if (k < intervalParts[i].Count - 1)
                        {
                            smoothNormal += normalSegments[k];
                        }
                        smoothNormal.Normalize();

                        intervalParts[i][k].Normal = smoothNormal;
                    }
                }

                Vector3[] smoothNormals = new Vector3[0];


                // prepare -- cut out pieces of left and right
                if (style.LeftMaterial != null)
                {
                    // CutPiece removes the cap's length from the front of the run, so the middle
                    // built below starts where the cap ends; the caps must be cut before the
                    // middle is built.
                    var intervalCut = CutPiece(intervalParts[i], uScaleLeft);
                    intervalCut = OptimizeInterval(intervalCut, out smoothNormals);
                    SFSplineMesh mesh = BuildInterval(j, 0, intervalCut, null, 0);

                    if (mesh != null)
                    {
                        splineMeshes.Add(mesh);
                    }
                }

                if (style.RightMaterial != null)
                {
                    intervalParts[i].Reverse();
                    var intervalCut = CutPiece(intervalParts[i], uScaleRight); // cut the backwards version
                    intervalParts[i].Reverse();
                    intervalCut.Reverse(); // flip the result back to be forward

                    intervalCut = OptimizeInterval(intervalCut, out smoothNormals);
                    SFSplineMesh mesh = BuildInterval(j, 2, intervalCut, null, 0);

                    if (mesh != null)
                    {
                        splineMeshes.Add(mesh);
                    }
                }

                // What remains after both cuts is the middle, the only part whose U follows uScale
                // and whose normals come from the thinning pass.
                var intervalHigh = intervalParts[i];
                intervalHigh = OptimizeInterval(intervalHigh, out smoothNormals);
                {
                    SFSplineMesh mesh = BuildInterval(j, 1, intervalHigh, smoothNormals, uScale);
                    if (mesh != null)
                    {
                        splineMeshes.Add(mesh);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the run as a polyline and spawns one prefab every PrefabSpacing of length, starting at
    /// the first point, converting each spot to world space. progress is the length of the edges
    /// already passed. For example, spacing 1 over edges of 2.5 and 1 places prefabs at 0, 1 and 2
    /// on the first edge and at 3 (alpha 0.5) on the second. The run needs at least two points,
    /// since interval[current + 1] is read before any check.
    /// </summary>
    private void PlacePrefabs(SFSplineStyle style, List<SFSplineRenderPoint> interval)
    {
        float howFar = 0;
        int current = 0;
        float progress = 0;

        while (true)
        {
            var p0 = interval[current].Pos;
            var p1 = interval[current + 1].Pos;

            float alpha = (howFar - progress) / (p1 - p0).magnitude;

            if (alpha > 1)
            {
                progress += (p1 - p0).magnitude;

                current++;

                if (current == interval.Count - 1)
                {
                    break;
                }

                continue;
            }

            Vector3 forPrefab = p0 + alpha * (p1 - p0);

            forPrefab = transform.TransformPoint(forPrefab);
            GameObject spawned = Instantiate(style.SpawnedPrefab, forPrefab, Quaternion.identity);
            spawned.transform.SetParent(transform);
            PlacedPrefabs.Add(spawned);

            howFar += style.PrefabSpacing;
        }
    }

    /// <summary>
    /// Extrudes the style's cross-section profile (style.Points) along the run: one ring of
    /// vertices per run point, joined ring to ring by two triangles per profile edge. type 0 is the
    /// left cap, 1 the middle and 2 the right cap, and the type selects the U rule and the
    /// material. Returns null when the run has fewer than two points and so no triangles.
    /// </summary>
    private SFSplineMesh BuildInterval(int styleIndex, int type, List<SFSplineRenderPoint> interval, Vector3[] smoothNormals, float uScale)
    {
        var mesh = new SFSplineMesh();

        SFSplineStyle style = Styles.Styles[styleIndex];

        float progress = 0;
        SFSplineRenderPoint lastPoint = null;

        float totalLen = 0;

        for (int j = 0; j < interval.Count - 1; j++)
        {
            totalLen += (interval[j + 1].Pos - interval[j].Pos).magnitude;
        }

        float distance = 0;

        var revPath = new List<Vector2>();
        var path = new List<Vector2>();

        for (int j = 0; j < interval.Count; j++)
        {
            SFSplineRenderPoint point = interval[j];
            
            // read the proper width from both ends of the interval based on the alpha
            float scaleStart = Points[point.Segment].GetScale(styleIndex);
            float scaleEnd = Points[GetNext(point.Segment)].GetScale(styleIndex);
            // Width, offset and U rate are blended between the segment's start point and the next
            // point by the sample's alpha; for example, scales 1 and 3 at alpha 0.25 give 1.5.
            float scale = Mathf.Lerp(scaleStart, scaleEnd, point.Alpha);

            float offsetStart = Points[point.Segment].GetOffset(styleIndex);
            float offsetEnd = Points[GetNext(point.Segment)].GetOffset(styleIndex);
            float offset = Mathf.Lerp(offsetStart, offsetEnd, point.Alpha);

            float uOffsetStart = Points[point.Segment].GetUOffset(styleIndex);
            float uOffsetEnd = Points[GetNext(point.Segment)].GetUOffset(styleIndex);
            float uOffset = Mathf.Lerp(uOffsetStart, uOffsetEnd, point.Alpha);

            if (style.ForceExactFit)
            {
                uOffset = 1;
            }

            // progress is the middle strip's U: length so far times uScale times the blended
            // uOffset, so 2 units at uScale 0.5 and uOffset 1 give U 1.
            if (lastPoint != null)
            {
                float len = (point.Pos - lastPoint.Pos).magnitude;
                progress += len * uScale * uOffset;
                distance += len;
            }

            float totalLocalLen = 0;

            for (int k = 0; k < style.Points.Length - 1; k++)
            {
                totalLocalLen += (style.Points[k + 1] - style.Points[k]).magnitude;
            }

            float profileDistance = 0;

            for (int k = 0; k < style.Points.Length; k++)
            {
                // Caps pass null and use each point's own normal; the middle reads the parallel
                // smoothed array by position in the run.
                Vector3 normal = smoothNormals == null ? point.Normal : smoothNormals[j];
                Vector3 p = style.Points[k];
                // Profile y pushes out along the normal, scaled and offset, while profile x and z
                // are added unrotated in mesh space.
                mesh.Verts.Add(point.Pos + normal * (p.y * scale + offset) + new Vector3(p.x, 0, p.z));

                // The first profile vertex of each ring feeds one side of the collision outline,
                // and the last vertex feeds the other side.
                if (k == 0)
                {
                    revPath.Add(mesh.Verts[mesh.Verts.Count - 1]);
                }
                else if (k == style.Points.Length - 1)
                {
                    path.Add(mesh.Verts[mesh.Verts.Count - 1]);
                }

                float uValue = progress + offset;

                // Caps ignore progress: their U runs from 0 to 1 by length across the cap, plus
                // the style's left or right U offset.
                if (type == 0 || type == 2)
                {
                    uValue = distance / totalLen;
                }

                if (type == 0)
                {
                    uValue += style.LeftUOffset;
                }
                else if (type == 2)
                {
                    uValue += style.RightUOffset;
                }

                mesh.Uvs.Add(new Vector2(uValue, 0 + style.VOffset + (profileDistance / totalLocalLen)));

                if (k != style.Points.Length - 1)
                {
                    profileDistance += (style.Points[k + 1] - style.Points[k]).magnitude;
                }

                mesh.Colors.Add(Color.white);
            }

            if (lastPoint != null)
            {
                // Start of the previous ring. With a 3-point profile, the second ring brings the
                // count to 6, so this is 0; each step adds 2 quads, that is 4 triangles.
                int vertIndex = mesh.Verts.Count - style.Points.Length * 2;
                for (int k = 0; k < style.Points.Length - 1; k++)
                {
                    mesh.Tris.Add(vertIndex + k);
                    mesh.Tris.Add(vertIndex + 1 + k);
                    mesh.Tris.Add(vertIndex + style.Points.Length + 1 + k);

                    mesh.Tris.Add(vertIndex + style.Points.Length + 1 + k);
                    mesh.Tris.Add(vertIndex + style.Points.Length + k);
                    mesh.Tris.Add(vertIndex + k);
                }
            }

            lastPoint = point;
        }

        // The outer side forward plus the inner side backward make one closed outline around the
        // strip, added as another path. BuildMesh has created the collider, since
        // CreateOutlineCollision is set.
        if (CreateOutlineCollision)
        {
            PolygonCollider2D polygonCollider2D = gameObject.GetComponent<PolygonCollider2D>();
            revPath.Reverse();
            foreach (Vector2 v in revPath)
            {
                path.Add(v);
            }
            polygonCollider2D.pathCount += 1;
            polygonCollider2D.SetPath(polygonCollider2D.pathCount - 1, path.ToArray());
        }

        if (mesh.Tris.Count == 0)
        {
            return null;
        }

        if (type == 0)
        {
            mesh.Material = style.LeftMaterial;
        }
        else if (type == 1)
        {
            mesh.Material = style.MidMaterial;
        }
        else if (type == 2)
        {
            mesh.Material = style.RightMaterial;
        }

        mesh.Style = styleIndex;

        return mesh;
    }

    /// <summary>
    /// Thins a run in two passes and returns the kept points, with their normals in a parallel
    /// array; the first and last points always stay. The first pass drops a point closer than 0.3
    /// to the last kept point on the same segment. The second drops a point whose normal has a dot
    /// product above 0.9999 with the last kept normal on the same segment, that is, along nearly
    /// straight stretches.
    /// </summary>
    private List<SFSplineRenderPoint> OptimizeInterval(List<SFSplineRenderPoint> intervalHigh, out Vector3[] smoothNormalsResult)
    {
        var tempIntervalHigh = new List<SFSplineRenderPoint>();

        for (int i = 0; i < intervalHigh.Count; i++)
        {
            if (i != 0 && i != intervalHigh.Count - 1)
            {
                // The comparison is with the last kept point, not the last one seen, so a gentle
                // curve still keeps a point at least every 0.3 units.
                if ((intervalHigh[i].Pos - tempIntervalHigh[tempIntervalHigh.Count - 1].Pos).magnitude < 0.3f &&
                    intervalHigh[i].Segment == tempIntervalHigh[tempIntervalHigh.Count - 1].Segment) // distance opt.
                {
                    continue;
                }
            }

            tempIntervalHigh.Add(intervalHigh[i]);
        }
        
        var smoothNormals = new Vector3[tempIntervalHigh.Count];
        
        // copy all
        for (int i = 0; i < tempIntervalHigh.Count; i++)
        {
            smoothNormals[i] = tempIntervalHigh[i].Normal;
        }

        var reducedIntervalHigh = new List<SFSplineRenderPoint>();
        var reducedSmoothNormals = new List<Vector3>();

        SFSplineRenderPoint previousPoint = null;
        Vector3 previousNormal = Vector3.zero;

        for (int i = 0; i < tempIntervalHigh.Count; i++)
        {
            if (i != 0 && i != tempIntervalHigh.Count - 1)
            {
                float a = Vector3.Dot(previousNormal, smoothNormals[i]);

                // A point on a different segment from the last kept one is always kept, so each
                // segment's first surviving point stays.
                if (a > 0.9999f && tempIntervalHigh[i].Segment == previousPoint.Segment) // orientation opt.
                {
                    continue;
                }
            }

            previousPoint = tempIntervalHigh[i];
            previousNormal = smoothNormals[i];

            reducedIntervalHigh.Add(tempIntervalHigh[i]);
            reducedSmoothNormals.Add(smoothNormals[i]);
        }

        tempIntervalHigh = reducedIntervalHigh;
        smoothNormalsResult = reducedSmoothNormals.ToArray();

        return tempIntervalHigh;
    }

    /// <summary>
    /// Splits off the first `length` units of the run. It returns the points up to that distance
    /// plus an interpolated end point, and removes them from interval in place. The end point is
    /// put back at the front of interval, so the rest starts exactly where the piece ends.
    /// </summary>
    private List<SFSplineRenderPoint> CutPiece(List<SFSplineRenderPoint> interval, float length)
    {
        List<SFSplineRenderPoint> cut = new List<SFSplineRenderPoint>();

        if (interval.Count == 0)
        {
            return cut;
        }

        float howFar = 0;
        var cutCount = 0;

        for (cutCount = 0; cutCount < interval.Count - 1; cutCount++)
        {
            // first just add vertices

            cut.Add(interval[cutCount]);
            int next = cutCount + 1;
            Vector3 diff = interval[next].Pos - interval[cutCount].Pos;
            float newHowFar = howFar + diff.magnitude;

            // Example: points at distances 0, 0.6 and 1.5 with length 1; the second edge crosses 1
            // at coeff (1 − 0.6)/0.9 ≈ 0.44, the cut is [p0, p1, new], and interval becomes [new,
            // p2].
            if (newHowFar > length)
            {
                float coeff = (length - howFar) / (newHowFar - howFar);
                
                SFSplineRenderPoint pointAtIndex = SFSplineRenderPoint.Lerp(interval[cutCount], interval[next], coeff);

                cut.Add(pointAtIndex);

                break;
            }

            howFar = newHowFar;
        }

        // If the run is no longer than length, no edge crosses it: cut holds every point but the
        // last, the whole interval is removed, and only cut's last point is put back.
        for (int i = 0; i <= cutCount; i++)
        {
            interval.RemoveAt(0);
        }

        if (cut.Count > 0)
        {
            interval.Insert(0, cut.Last());
        }

        return cut;
    }

    /// <summary>
    /// Cubic Bezier point for anchors p0 and p3 and handles p1 and p2; t outside 0 to 1 is clamped.
    /// </summary>
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);

        float q = 1.0f - t;

        Vector3 ret = q * q * q * p0 + 3.0f * q * q * t * p1 + 3.0f * q * t * t * p2 + t * t * t * p3;

        return ret;
    }

    /// <summary>
    /// Derivative of the same curve, the tangent that BuildMesh turns into normals.
    /// </summary>
    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);

        float q = 1.0f - t;

        return 3 * q * q * (p1 - p0) + 6 * q * t * (p2 - p1) + 3 * t * t * (p3 - p2);
    }

    /// <summary>
    /// Indices wrap, so Points is treated as a closed loop.
    /// </summary>
    public int GetPrev(int index)
    {
        return index == 0 ? Points.Length - 1 : index - 1;
    }

    public int GetNext(int index)
    {
        return index == Points.Length - 1 ? 0 : index + 1;
    }

    /// <summary>
    /// Inserts a point after splineIndex, with handles pointing a fifth of the way back to that
    /// point and on to the next one, stored relative to Pos. It copies the previous point's style
    /// flags but not its scales or offsets, and does not rebuild the mesh.
    /// </summary>
    public void InsertPoint(int splineIndex, Vector3 localPos, EPointType pointType)
    {
        List<SFSplinePoint> splinePoints = Points.ToList();
        Vector3 leftPos = (Points[splineIndex].Pos - localPos) * 0.2f;
        Vector3 rightPos = (Points[GetNext(splineIndex)].Pos - localPos) * 0.2f;
        var point = new SFSplinePoint(localPos, leftPos, rightPos, false);
        point.PointType = pointType;
        splinePoints.Insert(splineIndex + 1, point);
        Points = splinePoints.ToArray();
        point.Styles = (bool[])Points[splineIndex].Styles.Clone();
    }

    /// <summary>
    /// Removes one point without rebuilding; its two neighbours become the ends of one segment.
    /// </summary>
    public void RemovePoint(int pointIndex)
    {
        List<SFSplinePoint> splinePoints = Points.ToList();
        splinePoints.RemoveAt(pointIndex);
        Points = splinePoints.ToArray();
    }

    /// <summary>
    /// Corner points get handles 30% of the way to each neighbour. Mirrored points get opposite
    /// handles of equal length along their averaged direction. Example: handle offsets (-2, 0) and
    /// (1, 1) give half their difference, (-1.5, -0.5), as the left offset and (1.5, 0.5) as the
    /// right. Free points keep their handles.
    /// </summary>
    public void UpdateCorners()
    {
        for (int i = 0; i < Points.Length; i++)
        {
            if (Points[i].PointType == EPointType.Corner)
            {
                SFSplinePoint nextPoint = Points[GetNext(i)];
                SFSplinePoint prevPoint = Points[GetPrev(i)];
                Points[i].RightPos = Points[i].Pos + (nextPoint.Pos - Points[i].Pos) * 0.3f;
                Points[i].LeftPos = Points[i].Pos + (prevPoint.Pos - Points[i].Pos) * 0.3f;
            }
            else if (Points[i].PointType == EPointType.Mirrored)
            {
                Vector3 fromLeft = Points[i].LeftPos - Points[i].Pos;
                Vector3 fromRight = Points[i].RightPos - Points[i].Pos;
                Vector3 diff = fromLeft - fromRight;
                diff *= 0.5f;
                Points[i].LeftPos = Points[i].Pos + diff;
                Points[i].RightPos = Points[i].Pos - diff;
            }
        }
    }

    /// <summary>
    /// Grows Outlines to fit the index and fills a null entry, so for a non-negative index it
    /// always returns an outline.
    /// </summary>
    public SFSplineOutline GetOutline(int outlineIndex)
    {
        if (outlineIndex >= Outlines.Length)
        {
            Array.Resize(ref Outlines, outlineIndex + 1);
        }

        if (Outlines[outlineIndex] == null)
        {
            Outlines[outlineIndex] = new SFSplineOutline();
        }

        return Outlines[outlineIndex];
    }

    /// <summary>
    /// Adds interval to the outline after folding in every stored interval for which Union returns
    /// true; Union widens the new interval in place, and those stored intervals are dropped.
    /// </summary>
    public void AddInterval(int outlineIndex, SFSplineInterval interval)
    {
        var outline = GetOutline(outlineIndex);
        var newList = new List<SFSplineInterval>();
        for (int i = 0; i < outline.Intervals.Length; i++)
        {
            SFSplineInterval otherInterval = outline.Intervals[i];
            if (!Union(otherInterval, interval))
            {
                newList.Add(otherInterval);
            }
        }

        newList.Add(interval);
        outline.Intervals = newList.ToArray();
        SFDebug.Log("intervals = " + outline.Intervals.Length);
    }

    /// <summary>
    /// Compares stored i1 with new i2 in (point, amount) order. false keeps both, when one ends
    /// before the other starts; true drops i1. When i2 starts first and i1 starts inside it, i2
    /// takes i1's end. When i2 starts at or after i1, i2 takes i1's start, and i1's end too if i2
    /// ends before i1. When i2 ends exactly where i1 starts, it returns true without changing i2.
    /// </summary>
    private bool Union(SFSplineInterval i1, SFSplineInterval i2)
    {
        if (ComparePoints(i2.StartPoint, i2.StartAmount, i1.StartPoint, i1.StartAmount))
        {
            if (ComparePoints(i1.StartPoint, i1.StartAmount, i2.EndPoint, i2.EndAmount))
            {
                i2.EndPoint = i1.EndPoint;
                i2.EndAmount = i1.EndAmount;
                return true;
            }

            if (ComparePoints(i2.EndPoint, i2.EndAmount, i1.StartPoint, i1.StartAmount))
            {
                return false;
            }

            return true;
        }

        if (ComparePoints(i1.EndPoint, i1.EndAmount, i2.StartPoint, i2.StartAmount))
        {
            return false;
        }

        if (ComparePoints(i2.EndPoint, i2.EndAmount, i1.EndPoint, i1.EndAmount))
        {
            i2.StartPoint = i1.StartPoint;
            i2.StartAmount = i1.StartAmount;

            i2.EndPoint = i1.EndPoint;
            i2.EndAmount = i1.EndAmount;

            return true;
        }

        i2.StartPoint = i1.StartPoint;
        i2.StartAmount = i1.StartAmount;

        return true;
    }

    /// <summary>
    /// True when (p1, a1) comes strictly before (p2, a2), comparing point index first and then
    /// amount; equal pairs give false.
    /// </summary>
    public bool ComparePoints(int p1, float a1, int p2, float a2)
    {
        if (p1 < p2)
        {
            return true;
        }

        if (p2 < p1)
        {
            return false;
        }

        if (a1 < a2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Brute-force search: returns the sampled t, stepped by 0.025 from 0, whose curve point is
    /// nearest worldPos; worldPos and the control points are compared directly, so they must be in
    /// the same space.
    /// </summary>
    public static float FindClosestPos(Vector3 worldPos, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float closestT = -1;
        float closestDist = 0;

        for (float i = 0; i <= 1; i += 0.025f)
        {
            Vector3 p = GetPoint(p0, p1, p2, p3, i);
            Vector3 diff = p - worldPos;

            if (closestT == -1 || diff.magnitude < closestDist)
            {
                closestT = i;
                closestDist = diff.magnitude;
            }
        }

        return closestT;
    }

    /// <summary>
    /// Turns the style on for every segment and, by default, rebuilds.
    /// </summary>
    public void FillStyle(int style, bool buildMesh = true)
    {
        for (int i = 0; i < Points.Length; i++)
        {
            Points[i].SetStyle(style, true);
        }

        if (buildMesh)
        {
            BuildMesh();
        }
    }

    /// <summary>
    /// Turns the style on for segments whose straight chord, measured in world space, is more
    /// horizontal (horz) or more vertical; other segments keep their flags. A chord at exactly 45°
    /// matches neither. Always rebuilds.
    /// </summary>
    public void FillStyleDirectional(int style, bool horz)
    {
        for (int i = 0; i < Points.Length; i++)
        {
            int next = i == Points.Length - 1 ? 0 : i + 1;
            Vector3 p0 = transform.TransformPoint(Points[i].Pos);
            Vector3 p1 = transform.TransformPoint(Points[next].Pos);

            Vector3 diff = p1 - p0;

            if (horz)
            {
                if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
                {
                    Points[i].SetStyle(style, true);
                }
            }
            else
            {
                if (Mathf.Abs(diff.y) > Mathf.Abs(diff.x))
                {
                    Points[i].SetStyle(style, true);
                }
            }
        }

        BuildMesh();
    }

    public void ClearStyle(int style, bool buildMesh = true)
    {
        for (int i = 0; i < Points.Length; i++)
        {
            Points[i].SetStyle(style, false);
        }

        if (buildMesh)
        {
            BuildMesh();
        }
    }
    
    /// <summary>
    /// Moves the points so the centre of their bounding box sits at the local origin in x and y,
    /// and moves the transform's position by that same vector; the points' z stays unchanged.
    /// </summary>
    public void CenterPivot()
    {
        Bounds b = new Bounds(Points[0].Pos, Vector3.zero);

        foreach (SFSplinePoint point in Points)
        {
            b.Encapsulate(point.Pos);
        }

        Vector3 effectivePos = b.center;
        effectivePos.z = 0;

        foreach (SFSplinePoint point in Points)
        {
            point.Pos -= effectivePos;
        }

        transform.position += effectivePos;

        BuildMesh();
    }

    /// <summary>
    /// Spawns a collectible at each grid point inside the collider, the grid being world-space
    /// multiples of CollectibleSpacing; OverlapPoint tests every path on the collider, outline
    /// strips included.
    /// </summary>
    private void BuildCollectiblesFill()
    {
        if (!CollectiblesFill)
        {
            return;
        }

        PolygonCollider2D polygonCollider = GetComponent<PolygonCollider2D>();
        // Without either collision option the collider is gone, and there is no inside to test.
        if (polygonCollider == null)
        {
            return;
        }

        Bounds b = polygonCollider.bounds;
        
        float step = CollectibleSpacing;
        
        // Rounding up snaps to the grid: spacing 2 with bounds x from -3.1 to 4.5 gives columns
        // -2, 0, 2 and 4, since the strict < below leaves out the rounded-up maximum of 6.
        float minX = Mathf.Ceil(b.min.x / step) * step;
        float minY = Mathf.Ceil(b.min.y / step) * step;
        float maxX = Mathf.Ceil(b.max.x / step) * step;
        float maxY = Mathf.Ceil(b.max.y / step) * step;
        
        for (float y = minY; y < maxY; y += step)
        {
            for (float x = minX; x < maxX; x += step)
            {
                if (!polygonCollider.OverlapPoint(new Vector2(x, y)))
                {
                    continue;
                }

                GameObject go = Instantiate(CollectiblePrefab);
                go.transform.position = new Vector3(x, y, transform.position.z);
                _collectibles.Add(go);
                go.transform.SetParent(transform);
            }
        }
    }

    /// <summary>
    /// Drops collectibles every CollectibleSpacing along the render points, wrapping from the last
    /// point to the first, but only on edges that run rightward in local x by at least 0.1.
    /// </summary>
    private void BuildCollectiblesOutline()
    {
        if (!CollectiblesOutline)
        {
            return;
        }

        float step = CollectibleSpacing;

        float togo = 0;

        for (int i = 0; i < RenderPoints.Count; i++)
        {
            Vector3 p0 = RenderPoints[i].Pos;
            Vector3 p1 = RenderPoints[(i + 1) % RenderPoints.Count].Pos;

            if (p1.x - p0.x < 0.1f)
            {
                continue;
            }

            Vector3 w0 = transform.TransformPoint(p0);
            Vector3 w1 = transform.TransformPoint(p1);
            Vector3 diff = w1 - w0;

            float len = diff.magnitude;

            float x = togo;
            for (; x < len; x += step)
            {
                Vector3 pos = Vector3.Lerp(w0, w1, x/len);

                GameObject go = Instantiate(CollectiblePrefab);
                go.transform.position = new Vector3(pos.x, pos.y, transform.position.z);
                _collectibles.Add(go);
                go.transform.SetParent(transform);
            }

            // Leftover distance carries into the next edge that is used: spacing 2 on an edge of
            // length 3 places collectibles at 0 and 2, x ends at 4, so the next edge starts at 1.
            // Skipped edges leave togo unchanged.
            togo = x - len;
        }
    }

    /// <summary>
    /// Replaces each selected point by two free points placed chamferSize along its two edges, with
    /// handles pointing back toward the old corner, and copies only the style flags. Each pass
    /// handles the first selected point, clears its flag and restarts, since the insert shifts
    /// indices; the loop stops after a pass finds none. Example: a corner at (0, 0) between (-3, 0)
    /// and (0, 3) with size 1 becomes points at (-1, 0) and (0, 1).
    /// </summary>
    public void ChamferSelectedPoint(float chamferSize)
    {
        var points = new List<SFSplinePoint>();
        points.AddRange(Points);

        bool applied = true;
        while (applied)
        {
            applied = false;
            for (int i = 0; i < points.Count; i++)
            {
                SFSplinePoint p = points[i];

                if (!p.IsPointSelected)
                {
                    continue;
                }

                applied = true;

                int next = i == points.Count - 1 ? 0 : i + 1;
                int prev = i == 0 ? points.Count - 1 : i - 1;
                SFSplinePoint prevPoint = points[prev];
                SFSplinePoint nextPoint = points[next];

                Vector3 d1 = prevPoint.Pos - p.Pos;
                d1.Normalize();
                Vector3 d2 = nextPoint.Pos - p.Pos;
                d2.Normalize();

                Vector3 h1 = p.Pos + d1 * chamferSize;
                Vector3 h2 = p.Pos + d2 * chamferSize;

                d1 = prevPoint.Pos - h1;
                d2 = nextPoint.Pos - h2;
                d1.Normalize();
                d2.Normalize();

                d1 = d1 * chamferSize * 0.7f;
                d2 = d2 * chamferSize * 0.7f;

                SFSplinePoint newPoint = new SFSplinePoint(h1, d1, -d1, false);
                newPoint.PointType = EPointType.Free;
                newPoint.Styles = new bool[p.Styles.Length];
                Array.Copy(p.Styles, newPoint.Styles, p.Styles.Length);

                p.PointType = EPointType.Free;
                p.LeftPos = p.Pos - d2;
                p.RightPos = p.Pos + d2;
                p.Pos = h2;
                p.IsPointSelected = false;

                points.Insert(i, newPoint);

                break;
            }
        }

        Points = points.ToArray();
        BuildMesh();
    }
    
    /// <summary>
    /// Blends each render point 0.3/0.4/0.3 with its neighbours around the loop. Where the two
    /// edges at a point meet near a right angle (|dot| under 0.4, roughly 66° to 114°), that point
    /// and both its neighbours stay put.
    /// </summary>
    public void SmoothRenderPoints()
    {
        bool[] cornerPoints = new bool[RenderPoints.Count];

        for (int i = 0; i < cornerPoints.Length; i++)
        {
            cornerPoints[i] = false;
        }

        for (int i = 0; i < RenderPoints.Count; i++)
        {
            int prev = i == 0 ? RenderPoints.Count - 1 : i - 1;
            int next = i == RenderPoints.Count - 1 ? 0 : i + 1;

            Vector3 d0 = RenderPoints[prev].Pos - RenderPoints[i].Pos;
            Vector3 d1 = RenderPoints[next].Pos - RenderPoints[i].Pos;
            d0.Normalize();
            d1.Normalize();

            float dot = Vector2.Dot(d0, d1);

            if (Mathf.Abs(dot) < 0.4f)
            {
                cornerPoints[(i - 1 + cornerPoints.Length) % cornerPoints.Length] = true;
                cornerPoints[i] = true;
                cornerPoints[(i + 1) % cornerPoints.Length] = true;
            }
        }

        for (int i = 0; i < RenderPoints.Count; i++)
        {
            int prev = i == 0 ? RenderPoints.Count - 1 : i - 1;
            int next = i == RenderPoints.Count - 1 ? 0 : i + 1;

            // All corners are marked before any point moves; the blend then runs in order in
            // place, so each point already sees its smoothed previous neighbour.
            if (!cornerPoints[i])
            {
                 RenderPoints[i].Pos = 0.3f * RenderPoints[prev].Pos +
                                       0.4f * RenderPoints[i].Pos +
                                       0.3f * RenderPoints[next].Pos;
            }
        }
    }
}
