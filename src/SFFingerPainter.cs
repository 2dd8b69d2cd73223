/*
 * Lets the user paint a shape onto a Width by Height texture shown as a sprite, turns the painted
 * area into a spline object, and can paint an existing spline's mesh back into the texture. Update
 * reads the single touch each frame and applies the pen, the eraser or a beveled rectangle, while
 * DrawLines, hooked into the camera's renderer, previews the rectangle being dragged. Painted
 * pixels carry _fillColor and cleared ones _clearColor, and Polygonize tells them apart by the
 * blue channel alone. Polygonize traces that boundary into render points that CreateSplineObject
 * builds a mesh from, and the TransferStyle methods copy point styles between two such outlines.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFFingerPainter : MonoBehaviour
{
    public int Width = 512;
    public int Height = 512;
    private bool _drawing = true;
    public Material FillMaterial;
    public Slider BevelSlider;
    public Text TipPenText;
    public Text TipRectText;
    public Text TipEraserText;

    /// <summary>
    /// Blue 1 marks painted pixels and blue 0 cleared ones; Polygonize relies on this, so a new
    /// fill color needs a nonzero blue and a new clear color a zero blue.
    /// </summary>
    private Color _fillColor = new Color(0, 0, 1, 0.3f);
    private Color _clearColor = new Color(1, 0, 0, 0.3f);

    private Texture2D _texture;
    private SpriteRenderer _sprite;


    private bool _dragging = false;
    /// <summary>
    /// Boxed screen position where the current touch began, or null when no touch is in progress,
    /// so null can mean "not started".
    /// </summary>
    private object _startPos = null;
    /// <summary>
    /// World position of the previous pen sample, so each frame paints the segment from there to
    /// the current touch.
    /// </summary>
    private Vector3 _lastWorldPos;
    private int _currentTool = 0; //0 pen; 1 rect; 2 circle; 3 eraser

    private Vector2 _screenPos;

    private void Start()
    {
        _sprite = gameObject.AddComponent<SpriteRenderer>();
        // The texture must exist before ClearShape, which fills every pixel and uploads it.
        _texture = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
        ClearShape();

        // The centered pivot puts the image's middle at this object's position, which
        // WorldPosToImagePos depends on.
        _sprite.sprite = Sprite.Create(_texture, new Rect(0, 0, Width, Height), new Vector2(0.5f, 0.5f));

        SFOpenGlRenderer renderer = Camera.main.GetComponent<SFOpenGlRenderer>();
        // DrawLines is called from the renderer's viewport drawing to show the rectangle preview.
        renderer.OnDrawViewportAction += DrawLines;

        BevelSlider.gameObject.SetActive(false);
    }

    private void Update()
    {
        // While touches are blocked the drag ends, but _startPos is kept.
        if (SFTouchBlocker.IsTouchBlocked())
        {
            _dragging = false;
            return;
        }

        if (SFGooEditor.TouchCount == 1)
        {
            // Holding or releasing the right mouse button forces the eraser, whatever tool is
            // selected.
            int tool = Input.GetMouseButton(1) || Input.GetMouseButtonUp(1) ? 3 : _currentTool;
            _screenPos = SFGooEditor.TouchPos;
            // The z component is the camera's distance to the z = 0 plane when it looks along the
            // z axis, so ScreenToWorldPoint lands on the painting plane.
            Vector3 screenPos = new Vector3(_screenPos.x, _screenPos.y, -Camera.main.transform.position.z);
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            worldPos.z = 0;

            if (tool == 0 || tool == 3) //draw or erase tool
            {

                // A stroke starts only after the touch has moved more than one pixel from where it
                // began, so a tap without movement paints nothing.
                if (!_dragging)
                {
                    if (_startPos != null)
                    {
                        if ((_screenPos - (Vector2)_startPos).magnitude > 1.0f)
                        {
                            _lastWorldPos = worldPos;
                            _dragging = true;
                        }
                    }
                    if (SFGooEditor.TouchPhase == TouchPhase.Began)
                    {
                        _startPos = _screenPos;
                    }
                }

                if (_dragging && _startPos != null)
                {
                    // The brush radius is in texture pixels and scales with camera distance: at
                    // camera z = -10 it is 6 pixels.
                    float radius = Mathf.Abs(0.6f * Camera.main.transform.position.z);
                    Vector3 dir = worldPos - _lastWorldPos;
                    // Samples are spaced 0.5 world units apart along the segment: a 2-unit move
                    // gives step 0.25 and dabs at 0, 0.25, 0.5, 0.75 and 1. With no movement the
                    // step is infinite and only the point at 0 is painted.
                    float step = 0.5f / dir.magnitude;
                    for (float i = 0; i <= 1.0f; i += step)
                    {
                        Vector3 p = _lastWorldPos + i * dir;
                        Vector2 pixPos = WorldPosToImagePos(p);
                        PaintBrush(pixPos.x, pixPos.y, tool == 0 ? _fillColor : _clearColor, radius);
                    }
                    _lastWorldPos = worldPos;
                    _texture.Apply();
                }
            }
            else if (tool == 1) // rectangle tool
            {
                // The rectangle is committed only on release; until then DrawLines previews it.
                if (!_dragging && SFGooEditor.TouchPhase == TouchPhase.Began)
                {
                    _startPos = _screenPos;
                    _dragging = true;
                }
                else if (SFGooEditor.TouchPhase == TouchPhase.Ended && _startPos != null)
                {
                    Vector2 start = (Vector2)_startPos;
                    Vector3 spos = new Vector3(start.x, start.y, -Camera.main.transform.position.z);
                    Vector3 sworldPos = Camera.main.ScreenToWorldPoint(spos);
                    Vector2 p1 = WorldPosToImagePos(sworldPos);
                    Vector2 p2 = WorldPosToImagePos(worldPos);

                    Color fill = _fillColor;
                    // Dragging right and downward in image space fills, while dragging left or
                    // upward erases, matching the red preview in DrawLines.
                    if (p2.x < p1.x || p1.y < p2.y)
                    {
                        fill = _clearColor;
                    }
                    int x1 = (int)System.Math.Min(p1.x, p2.x);
                    int x2 = (int)System.Math.Max(p1.x, p2.x);
                    int y1 = (int)System.Math.Min(p1.y, p2.y);
                    int y2 = (int)System.Math.Max(p1.y, p2.y); 
                    // Corners are clamped to 0..Width and 0..Height; DrawBeveledRect itself skips
                    // any pixel outside the texture.
                    x1 = Mathf.Clamp(x1, 0, Width);
                    x2 = Mathf.Clamp(x2, 0, Width);
                    y1 = Mathf.Clamp(y1, 0, Height);
                    y2 = Mathf.Clamp(y2, 0, Height);
                    DrawBeveledRect(x1, y1, x2, y2, (int)BevelSlider.value, fill);
                    _texture.Apply();
                }
            }
        }
        else
        {
            // Any touch count other than one, such as a second finger or a release, cancels the
            // drag and forgets its start.
            _dragging = false;
            _startPos = null;
        }
    }

    /// <summary>
    /// Converts a world point to texture pixels: the local position is divided by Width/100, the
    /// sprite's size in units at Sprite.Create's default 100 pixels per unit, then shifted by half
    /// so the center maps to the middle. With Width 512, local x 0 gives 256 and local x 2.56 gives
    /// 512.
    /// </summary>
    private Vector2 WorldPosToImagePos(Vector2 worldPos)
    {
        Vector3 p = transform.InverseTransformPoint(worldPos);
        Vector2 p2 = p / (Width/100.0f);
        p2 += new Vector2(0.5f, 0.5f);
        p2.x = p2.x * Width;
        p2.y = p2.y * Height;
        return p2;
    }

    /// <summary>
    /// Stamps a filled disc of the given pixel radius centered on the fractional point, testing
    /// each pixel of the bounding square by its distance to that point.
    /// </summary>
    private void PaintBrush(float ix, float iy, Color col, float radius)
    {
        int cx = (int)ix;
        int cy = (int)iy;

        for (int y = (int)(cy - radius); y <= Mathf.Ceil(cy + radius); y++)
        {
            if (y < 0 || y >= Width) continue;
            for (int x = (int)(cx - radius); x <= Mathf.Ceil(cx + radius); x++)
            {
                if (x < 0 || x >= Width) continue;

                float px = x - ix;
                float py = y - iy;

                if (px * px + py * py < radius*radius)
                {
                    _texture.SetPixel(x, y, col);
                }
            }
        }
    }

    /// <summary>
    /// Builds a new object named "Shape" at this painter's position, with an SFSpline mesh built
    /// from the given render points, such as the output of Polygonize.
    /// </summary>
    public GameObject CreateSplineObject(List<SFSplineRenderPoint> renderPoints)
    {
        var splineObject = new GameObject();
        splineObject.name = "Shape";
        SFSpline spline = splineObject.AddComponent<SFSpline>();
        spline.FillUScale = 0.13f;
        spline.FillVScale = 0.13f;
        spline.FillMaterial = FillMaterial;
        spline.Styles = FindObjectOfType<SFSplineStyles>();
        spline.BuildMesh(renderPoints);
        splineObject.transform.position = transform.position;
        splineObject.AddComponent<SFEditorObject>();
        return splineObject;
    }

    /// <summary>
    /// Traces the painted area's outline into spline render points: it collects boundary pixels,
    /// chains them by nearest neighbor, scales them to local units, simplifies them, fixes the
    /// winding and computes normals.
    /// </summary>
    public List<SFSplineRenderPoint> Polygonize()
    {
        List<SFPair<int, int>> edgePoints = new List<SFPair<int, int>>();
        HashSet<SFPair<int, int>> outlinePoints = new HashSet<SFPair<int, int>>();
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                // Row scan: a pixel is on the outline when it is painted and its left neighbor
                // differs, or when its right neighbor is unpainted and differs from it; positions
                // beyond the texture count as unpainted.
                Color before = x == 0 ? _clearColor : _texture.GetPixel(x-1, y);
                Color pixel = _texture.GetPixel(x, y);
                Color after = x == Width-1 ? _clearColor : _texture.GetPixel(x+1, y);

                if ((pixel.b != before.b && pixel.b > 0) || (pixel.b != after.b && after.b == 0))
                {          
                    SFPair<int, int> p = new SFPair<int, int>(x, y);
                    outlinePoints.Add(p);
                }

                // The same test with the coordinates swapped scans columns, so top and bottom
                // edges are found too.
                before = (x == 0 ? _clearColor : _texture.GetPixel(y, x - 1));
                pixel = _texture.GetPixel(y, x);
                after = (x == Width - 1 ? _clearColor : _texture.GetPixel(y, x + 1));

                if ((pixel.b != before.b && pixel.b > 0) || (pixel.b != after.b && after.b == 0))
                {
                    SFPair<int, int> p = new SFPair<int, int>(y, x);
                    outlinePoints.Add(p);
                }
            }
        }

        edgePoints = outlinePoints.ToList();
        Debug.Log("edge point count=" + edgePoints.Count);

        // sort points
        var orderedPoints = new List<SFPair<int, int>>();
        // Greedy chaining from the first point: each step moves to the closest remaining point by
        // Manhattan distance within 5 pixels on both axes, and stops when none is close enough, so
        // outline points that cannot be reached this way are left out.
        int curr = 0;
        while (true)
        {
            float minDist = -1;
            int nextIndex = -1;
            for (int i = 0; i < edgePoints.Count; i++)
            {
                if (i != curr)
                {
                    if (Mathf.Abs(edgePoints[i].First - edgePoints[curr].First) <= 5)
                    {
                        if (Mathf.Abs(edgePoints[i].Second - edgePoints[curr].Second) <= 5)
                        {
                            int dist = Mathf.Abs(edgePoints[i].First - edgePoints[curr].First) + Mathf.Abs(edgePoints[i].Second - edgePoints[curr].Second);
                            if (dist < minDist || minDist == -1)
                            {
                                minDist = dist;
                                nextIndex = i;
                            }
                        }
                    }
                }
            }
            if (nextIndex == -1)
            {
                break;
            }
            orderedPoints.Add(edgePoints[curr]);
            edgePoints.RemoveAt(curr);
            // RemoveAt shifts every later element down by one, so an index past curr must be
            // lowered to still name the chosen point.
            if (curr < nextIndex)
            {
                curr = nextIndex - 1;
            }
            else
            {
                curr = nextIndex;
            }
        }
        SFDebug.Log("orderedPoints count=" + orderedPoints.Count);
        _texture.Apply();

        Vector2[] polygon = new Vector2[orderedPoints.Count];
        for (int i = 0; i < polygon.Length; i++)
        {
            // Centers the outline on the texture middle and divides by 10: with Width 512, x 306
            // becomes 5.0.
            polygon[i] = new Vector2((orderedPoints[i].First - Width/2) /10f, (orderedPoints[i].Second - Height/2)/10f);
        }

        List<Vector2> optimizedPoints = new List<Vector2>();


        //SimplifyPolygon
        for (int k = 0; k < 1 && polygon.Length > 0; k++)
        {
            optimizedPoints.Clear();

            int start = 0;
            // Extends each run from start until the summed deviation of the skipped points exceeds
            // 0.2 or the run spans over 20 points, then keeps the run's last point. It runs only
            // with at least one point, so an empty outline gives no render points.
            while (true)
            {
                optimizedPoints.Add(polygon[start]);

                int i = start + 1;
                for (; i < polygon.Length; i++)
                {
                    
                    float sum = 0;
                    for (int j = start + 1; j < i; j++)
                    {
                        sum += DistancePointToLine(polygon[j], polygon[start], polygon[i]);
                    }
                    if (sum > 0.2f)
                    {
                        break; 						
                    }
                    if (i - start > 20)
                    {
                        break;
                    }
                };
                if (i >= polygon.Length-1)
                {
                    break;
                }
                start = i-1;
            };

            polygon = optimizedPoints.ToArray();
        }

        //ensure that polygon is counterclockwise
        float area = 0;
        // The sum of (x2 - x1)(y1 + y2) over all edges, closing from last to first, has a sign set
        // by the winding direction; a negative sum reverses the list so every result has the same
        // winding.
        for (int i = 0; i < optimizedPoints.Count; i++)
        {
            int j = i == optimizedPoints.Count - 1 ? 0 : i+1;
            Vector2 p1 = optimizedPoints[i];
            Vector2 p2 = optimizedPoints[j];
            area += (p2.x-p1.x)*(p1.y+p2.y);
        }
        if (area < 0)
        {
            optimizedPoints.Reverse();
        }


        List<SFSplineRenderPoint> renderPoints = new List<SFSplineRenderPoint>();
        int segment = 0;
        for (int i = 0; i < optimizedPoints.Count; i++)
        {
            Vector3 normal = new Vector3();

            // The normal sums the incoming and outgoing edge directions, each turned a quarter
            // turn by subtracting (y, -x); the first and last points use only their one edge,
            // since the list is not treated as closed here.
            if (i > 0)
            {
                Vector2 p = (optimizedPoints[i] - optimizedPoints[i-1]).normalized;
                normal -= new Vector3(p.y, -p.x, 0);
            }
            if (i < optimizedPoints.Count - 1)
            {
                Vector2 p = (optimizedPoints[i+1] - optimizedPoints[i]).normalized;
                normal -= new Vector3(p.y, -p.x, 0);
            }
            normal.Normalize();

            SFSplineRenderPoint rp = new SFSplineRenderPoint();
            rp.Pos = optimizedPoints[i];
            rp.Normal = normal;
            // Segment is simply the point's index in the output.
            rp.Segment = segment++;
            renderPoints.Add(rp);
        }
        return renderPoints;
    }

    /// <summary>
    /// Smooths a closed point list in place, averaging each point with its neighbors by 0.3, 0.4
    /// and 0.3 but leaving corners and their neighbors untouched.
    /// </summary>
    void SmoothPoints(List<Vector2> optimizedPoints)
    {
        bool[] cornerPoints = new bool[optimizedPoints.Count];
        for (int i = 0; i < cornerPoints.Length; i++)
        {
            cornerPoints[i] = false;
        }

        //find corner points
        for (int i = 0; i < optimizedPoints.Count; i++)
        {
            int i1 = (i == 0 ? optimizedPoints.Count - 1 : i - 1);
            int i2 = (i == optimizedPoints.Count - 1 ? 0 : i + 1);
            Vector2 v1 = optimizedPoints[i1] - optimizedPoints[i];
            Vector2 v2 = optimizedPoints[i2] - optimizedPoints[i];
            v1.Normalize();
            v2.Normalize();
            float dot = Vector2.Dot(v1, v2);
            // The neighbors form a corner when the cosine of their angle is below 0.4 in size, an
            // angle of about 66 to 114 degrees.
            if (Mathf.Abs(dot) < 0.4f)
            {
                //corner point
                cornerPoints[((i-1)+cornerPoints.Length) % cornerPoints.Length] = true;
                cornerPoints[i] = true;
                cornerPoints[(i + 1)%cornerPoints.Length] = true;
            }
        }


        //perform smoothing
        for (int i = 0; i < optimizedPoints.Count; i++)
        {
            int i1 = (i == 0 ? optimizedPoints.Count - 1 : i - 1);
            int i2 = (i == optimizedPoints.Count - 1 ? 0 : i + 1);

            if (cornerPoints[i])
            {
                continue;
            }

            // Points are updated in order, so each average already uses the smoothed previous
            // point.
            optimizedPoints[i] = (optimizedPoints[i1]*0.3f + optimizedPoints[i]*0.4f + optimizedPoints[i2]*0.3f);
        }

    }

    /// <summary>
    /// Distance from p to the segment p1–p2: the projection factor t is clamped to 0..1, so points
    /// past either end are measured to that end.
    /// </summary>
    float DistancePointToLine(Vector2 p, Vector2 p1, Vector2 p2)
    {
        Vector2 d = p2 - p1;
        Vector2 d2 = p - p1;
        float d2d = Vector2.Dot(d, d2);
        float l2 = d.sqrMagnitude;
        float t = d2d / l2;

        t = Mathf.Clamp(t, 0, 1);

        Vector2 proj = p1 + d * t;

        return (p - proj).magnitude;
    }

    /// <summary>
    /// Resets every pixel to _clearColor and uploads the texture.
    /// </summary>
    public void ClearShape()
    {
        for (int y = 0; y < Height; y++)
        {
            for (int x = 0; x < Width; x++)
            {
                _texture.SetPixel(x, y, _clearColor);
            }
        }
        _texture.Apply();
    }

    public void OnPenSelected(bool val)
    {
        if (val)
        {
            _currentTool = 0;
        }
        UpdateTipTexts();
    }
    public void OnBoxSelected(bool val)
    {
        if (val)
        {
            _currentTool = 1;
        }
        // The bevel slider is shown only while the rectangle tool is selected.
        BevelSlider.gameObject.SetActive(val);
        UpdateTipTexts();
    }
    public void OnCircleSelected(bool val)
    {
        if (val)
        {
            _currentTool = 2;
        }
    }
    public void OnEraserSelected(bool val)
    {
        if (val)
        {
            _currentTool = 3;
        }
        UpdateTipTexts();
    }

    void UpdateTipTexts()
    {

    }


    private void DrawLines()
    {

        // Draws the rectangle outline between the touch start and the current touch as four vertex
        // pairs, in screen coordinates divided by screen size so both axes run from 0 to 1.
        if (_dragging && _currentTool == 1)
        {
            GL.Begin(GL.LINES);
            Vector2 start = (Vector2)_startPos;
            Vector3 spos = new Vector3(start.x/Screen.width, start.y/Screen.height, 0);
            Vector3 dp = new Vector3(_screenPos.x/Screen.width, _screenPos.y/Screen.height, 0);
            Color col = Color.blue;
            // Uses the same fill-or-erase test as on release: blue for fill, red for erase.
            if (dp.x < spos.x || spos.y < dp.y)
            {
                col = Color.red;
            }
            GL.Color(col);
            GL.Vertex(new Vector3(spos.x, spos.y,0));
            GL.Vertex(new Vector3(dp.x, spos.y,0));
            GL.Vertex(new Vector3(dp.x, spos.y,0));
            GL.Vertex(new Vector3(dp.x, dp.y,0));

            GL.Vertex(new Vector3(dp.x, dp.y,0));
            GL.Vertex(new Vector3(spos.x, dp.y,0));
            GL.Vertex(new Vector3(spos.x, dp.y,0));
            GL.Vertex(new Vector3(spos.x, spos.y,0));
            GL.End();
        }
    }

    /// <summary>
    /// The test is strict, so pixels at exactly the radius are outside.
    /// </summary>
    bool InsideCircle(int x, int y, int cx, int cy, float radius)
    {
        int dx = x - cx;
        int dy = y - cy;
        return dx * dx + dy * dy < radius * radius;
    }

    /// <summary>
    /// Fills the inclusive rectangle with col and rounds each corner: inside a bevelSize square at
    /// a corner, pixels outside the circle of that radius centered bevelSize inward are skipped.
    /// With bevelSize 0 no corner test applies and the whole rectangle is filled.
    /// </summary>
    void DrawBeveledRect(int x1, int y1, int x2, int y2, int bevelSize, Color col)
    {
        for (int y = y1; y <= y2; y++)
        {
            if (y < 0 || y >= Height) continue;
            for (int x = x1; x <= x2; x++)
            {
                // left, top
                if (x < x1 + bevelSize && y < y1 + bevelSize)
                {
                    if (!InsideCircle(x, y, x1 + bevelSize, y1 + bevelSize, bevelSize))
                    {
                        continue;
                    }
                }

                // left, bottom
                if (x < x1 + bevelSize && y > y2 - bevelSize)
                {
                    if (!InsideCircle(x, y, x1 + bevelSize, y2 - bevelSize, bevelSize))
                    {
                        continue;
                    }
                }

                // right, top
                if (x > x2 - bevelSize && y < y1 + bevelSize)
                {
                    if (!InsideCircle(x, y, x2 - bevelSize, y1 + bevelSize, bevelSize))
                    {
                        continue;
                    }
                }

                // right, bottom
                if (x > x2 - bevelSize && y > y2 - bevelSize)
                {
                    if (!InsideCircle(x, y, x2 - bevelSize, y2 - bevelSize, bevelSize))
                    {
                        continue;
                    }
                }

                if (x < 0 || x >= Width) continue;
                _texture.SetPixel(x, y, col);
            }
        }
    }

    /// <summary>
    /// Shows the slider value, truncated to an integer, in the slider's child text.
    /// </summary>
    public void OnBevelChanged(float val)
    {
        Text t = BevelSlider.GetComponentInChildren<Text>();
        t.text = "" + (int)val;
    }


    /// <summary>
    /// Replaces the painting with the spline's filled shape: it clears the texture, maps each
    /// triangle of the mesh's first submesh into texture pixels and fills it.
    /// </summary>
    public void Rasterize(SFSpline spline)
    {
        ClearShape();
        MeshFilter filter = spline.gameObject.GetComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        int[] triangles = mesh.GetIndices(0);
        int triangleCount = triangles.Length / 3;


        Vector2[] p = new Vector2[3];

        for (int i = 0; i < triangleCount; i++)
        {
            for (int v = 0; v < 3; v++)
            {
                Vector3 worldPos = spline.transform.TransformPoint(mesh.vertices[triangles[i*3+v]]);
                p[v] = WorldPosToImagePos(worldPos);
            }
            RasterizeTriangle(p);
        }
        _texture.Apply();
    }

    /// <summary>
    /// Scanline fill: one span end follows the long edge from the top to the bottom vertex, and the
    /// other follows the top-middle edge above the middle vertex and the middle-bottom edge below
    /// it.
    /// </summary>
    void RasterizeTriangle(Vector2[] p)
    {
        // sort vertices
        int topVert = -1;
        int middleVert = -1;
        int bottomVert = -1;
        for (int i = 0; i < 3; i++)
        {
            if (topVert == -1 || p[i].y < p[topVert].y)
            {
                topVert = i;
            }
            if (bottomVert == -1 || p[i].y > p[bottomVert].y)
            {
                bottomVert = i;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            if (i != topVert && i != bottomVert)
            {
                middleVert = i;
            }
        }

        Vector2 v1 = p[bottomVert] - p[topVert];

        for (int y = (int)p[topVert].y; y <= (int)p[bottomVert].y; y++)
        {
            if (y < 0 || y >= Height)
            {
                continue;
            }

            float s = Mathf.Clamp(y - p[topVert].y, 0, p[bottomVert].y - p[topVert].y);
            // A triangle whose vertices lie within 0.01 pixels of each other vertically is skipped
            // as flat.
            if (v1.y < 0.01f)
            {
                continue;
            }
            float x1 = p[topVert].x + (v1.x * s / v1.y);

            float x2;
            if (y < p[middleVert].y)
            {
                Vector2 v2 = p[middleVert] - p[topVert];
                if (v2.y == 0)
                {
                    continue;
                }
                s = Mathf.Clamp(y - p[topVert].y, 0, p[middleVert].y - p[topVert].y);
                x2 = p[topVert].x + (v2.x * s / v2.y);
            }
            else
            {
                Vector2 v2 = p[bottomVert] - p[middleVert];
                if (v2.y == 0)
                {
                    continue;
                }
                s = Mathf.Clamp(y - p[middleVert].y, 0, p[bottomVert].y - p[middleVert].y);
                x2 = p[middleVert].x + (v2.x * s / v2.y);
            }

            if (x2 < x1)
            {
                float tmp = x1;
                x1 = x2;
                x2 = tmp;
            }

            // Each span covers from round(x1) up to but not including round(x2).
            for (int i = Mathf.RoundToInt(x1); i < Mathf.RoundToInt(x2); i++)
            {
                if (i < 0 || i >= Width)
                {
                    continue;
                }
                _texture.SetPixel(i, y, _fillColor);
            }
        }
    }

    /// <summary>
    /// For each target render point, finds the nearest source render point in world space, skipping
    /// source points without styles, and copies that point's styles when the squared distance is
    /// under 0.2, about 0.45 units. w1 and w2 map each outline's local positions to world space,
    /// and the number of matched points is logged.
    /// </summary>
    public void TransferStyle(List<SFSplineRenderPoint> sourceRenderPoints, SFSplinePoint[] sourcePoints, Matrix4x4 w1, List<SFSplineRenderPoint> targetRenderPoints, SFSplinePoint[] targetPoints, Matrix4x4 w2)
    {    
        int matched = 0;
        for (int i = 0; i < targetRenderPoints.Count; i++)
        {
            Vector3 tgtPos = w2.MultiplyPoint(targetRenderPoints[i].Pos);
            int minIndex = -1;
            float minVal = -1;
            for (int j = 0; j < sourceRenderPoints.Count; j++)
            {
                if (sourcePoints[j].Styles.Length == 0)
                {
                    continue;
                }

                Vector3 srcPos = w1.MultiplyPoint(sourceRenderPoints[j].Pos);
                float dist = (tgtPos - srcPos).sqrMagnitude;

                if (minIndex == -1 || dist < minVal)
                {
                    minIndex = j;
                    minVal = dist;
                }
            }

            if (minIndex != -1 && minVal < 0.2f)
            {

                targetPoints[i].Styles = sourcePoints[minIndex].Styles;
                matched++;
            }
        }
        SFDebug.Log("matched" + matched);
    }

    /// <summary>
    /// Like TransferStyle but measures to source segments, closing the outline from the last point
    /// to the first, with no distance limit, and copies the styles of the segment's first point.
    /// The z component is dropped when positions are passed to DistancePointToLine.
    /// </summary>
    public void TransferStyleFromNearestSegment(List<SFSplineRenderPoint> sourceRenderPoints, SFSplinePoint[] sourcePoints, Matrix4x4 w1, List<SFSplineRenderPoint> targetRenderPoints, SFSplinePoint[] targetPoints, Matrix4x4 w2)
    {    
        for (int i = 0; i < targetRenderPoints.Count; i++)
        {
            Vector3 tgtPos = w2.MultiplyPoint(targetRenderPoints[i].Pos);
            int minIndex = -1;
            float minVal = 0;
            for (int j = 0; j < sourceRenderPoints.Count; j++)
            {
                int j2 = j == sourceRenderPoints.Count - 1 ? 0 : j+1;

                Vector3 pos1 = w1.MultiplyPoint(sourceRenderPoints[j].Pos);
                Vector3 pos2 = w1.MultiplyPoint(sourceRenderPoints[j2].Pos);
                float dist = DistancePointToLine(tgtPos, pos1, pos2);

                if (minIndex == -1 || dist < minVal)
                {
                    minIndex = j;
                    minVal = dist;
                }
            }

            if (minIndex != -1)
            {
                targetPoints[i].Styles = sourcePoints[minIndex].Styles;
            }
        }
    }
}
