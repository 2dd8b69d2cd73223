/*
 * Lets the user paint outline styles onto closed splines by dragging a single touch along them.
 * Start builds one toggle per textured style and hooks DrawLines into the shared GL renderer.
 * CheckInput, fed from SFGooEditor's touch state, locks onto the spline whose render point is
 * touched first and tracks the current point. On release it applies the selected style over the
 * shorter arc between the two points. OrderPoints is shared by painting and preview, so both agree
 * on the arc and its direction. The clear and fill buttons apply the selected style to every
 * spline, asking for confirmation when there are several.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine.UI;

#pragma warning disable 0693

public class SFOutlinePainter : MonoBehaviour {

    #region Properties
    [HideInInspector]
    public List<SFSpline> Splines;
    public ScrollRect OutlinesPanel;
    public RectTransform StyleTemplate;
    #endregion

    #region Fields
    SFSplineStyles _styles;
    /// <summary>
    /// Position of the chosen toggle in _materialIndices, not an index into the style array.
    /// </summary>
    int _selectedStyle;
    /// <summary>
    /// First and latest touched render-point indices of the current stroke; -1 means no stroke is
    /// in progress. Both are reset together when the touch ends.
    /// </summary>
    int _minIndex = -1;
    int _curIndex = -1;
    /// <summary>
    /// Maps toggle position to style index. Styles without a textured MidMaterial are skipped, so
    /// styles [no material, B, C] give [1, 2].
    /// </summary>
    List<int> _materialIndices = new List<int>();
    Vector2 _startPos;
    /// <summary>
    /// Spline the current stroke is locked to, null between strokes; DrawLines reads it to draw the
    /// preview.
    /// </summary>
    SFSpline _modifiedSpline;
    #endregion

    #region Start/Update
    void Start()
    {
        SFOpenGlRenderer renderer = FindObjectOfType<SFOpenGlRenderer>();
        renderer.OnDrawWorldAction += DrawLines;

        _styles = FindObjectOfType<SFSplineStyles>();
        for (int i=0; i<_styles.Styles.Length; i++)
        {
            var style = _styles.Styles[i];
            if (style.MidMaterial == null)
                continue;

            var texture = style.MidMaterial.mainTexture;
            // A style with a material but no texture gets no toggle; later styles still do.
            if (texture == null)
                continue;

            var copy = Instantiate<RectTransform>(StyleTemplate);
            copy.SetParent(StyleTemplate.transform.parent, false);

            var toggle = copy.FindChild("ToggleButton").GetComponent<Toggle>();
            // Captured per toggle so each listener reports its own position, which is the slot the
            // style index is about to take in _materialIndices.
            int idx = _materialIndices.Count;
            toggle.onValueChanged.AddListener((state) => OnStyleToggled(idx, state));

            var image = toggle.transform.FindChild("TextureImage").GetComponent<Image>();
            image.sprite = Sprite.Create((Texture2D) texture, new Rect(0, 0, texture.width, texture.height), new Vector2());

            _materialIndices.Add(i);

            // Setting isOn fires onValueChanged, so this also sets _selectedStyle. Only style 0 is
            // preselected; if it has no textured material, no toggle starts on and _selectedStyle
            // keeps its default of 0.
            if (i == 0)
                toggle.isOn = true;
        }
        // The template is only a source for clones and is hidden once all toggles exist.
        StyleTemplate.gameObject.SetActive(false);
    }
    #endregion

    #region DrawLines
    /// <summary>
    /// Returns true when the touch count is not exactly one; in every other case it returns false.
    /// </summary>
    public bool CheckInput()
    {
        if (SFGooEditor.TouchCount != 1)
            return true;

        if (SFGooEditor.TouchPhase == TouchPhase.Began)
            _startPos = SFGooEditor.TouchPos;

        foreach (var spline in Splines)
        {
            // Once a stroke has started, only its spline is searched.
            if (_modifiedSpline != null && spline != _modifiedSpline)
                continue;

            // Projects the touch onto this spline's plane, using the camera-to-spline depth as the
            // ScreenToWorldPoint distance.
            var pos = Camera.main.ScreenToWorldPoint(new Vector3(SFGooEditor.TouchPos.x, SFGooEditor.TouchPos.y, spline.transform.position.z - Camera.main.transform.position.z));

            float closest = 0;
            int closestIndex = -1;
            for (int i = 0; i < spline.RenderPoints.Count; i++)
            {
                var pointPos = spline.transform.TransformPoint(spline.RenderPoints[i].Pos);
                var offset = pointPos - pos;
                var distance = offset.magnitude;
                // Only render points within 1.2 world units are candidates, and the nearest of
                // them wins.
                if (distance < 1.2f)
                {
                    if (closestIndex == -1 || distance < closest)
                    {
                        closest = distance;
                        closestIndex = i;
                    }
                }
            }

            if (closestIndex != -1)
            {
                _curIndex = closestIndex;
                // The first hit of a stroke locks the spline and the start index, then returns at
                // once, so no other spline is searched this frame.
                if (_minIndex == -1)
                {
                    _modifiedSpline = spline;
                    _minIndex = closestIndex;
                    return false;
                }
            }
        }

        if (SFGooEditor.TouchPhase == TouchPhase.Ended)
        {
            if (_modifiedSpline != null)
            {
                int n = _modifiedSpline.RenderPoints.Count;
                int p1 = _minIndex;
                int p2 = _curIndex;
                // Normalises start and end into an ascending, possibly wrapped range along the
                // shorter way round the loop.
                bool reversed = OrderPoints(ref p1, ref p2, n);

                // The range is inclusive, so both touched points get the style. After wrapping, i
                // can exceed n, hence the modulo. The selected style index is passed together with
                // !reversed.
                for (int i = p1 ; i <= p2; i++)
                {
                    int j = i % n;
                    _modifiedSpline.Points[j].SetStyle(_materialIndices[_selectedStyle], !reversed);
                }

                _modifiedSpline.BuildMesh(_modifiedSpline.RenderPoints);
                SFGooGlobals.Modified = true;
            }

            // Stroke state is cleared on every release, even when no spline was locked.
            _modifiedSpline = null;
            _minIndex = -1;
            _curIndex = -1;
        }

        return false;
    }

    /// <summary>
    /// Turns two indices on a closed loop of numPoints into p1 &lt;= p2 covering the shorter arc,
    /// returning true if they were swapped. Adding 10 * numPoints keeps both positive after the
    /// later subtraction, so callers can use % safely. Example with 20 points, p1 = 2, p2 = 18:
    /// they become 202 and 218. The gap of 16 exceeds 10, so p2 becomes 198. They then swap to 198
    /// and 202 and the result is true; modulo 20 this covers 18, 19, 0, 1, 2.
    /// </summary>
    bool OrderPoints(ref int p1, ref int p2, int numPoints)
    {
        p1 += numPoints * 10;
        p2 += numPoints * 10;
        if (p2 - p1 > numPoints / 2)
            p2 -= numPoints;
        else if (p2 - p1 < -numPoints / 2)
            p1 -= numPoints;
        if (p2 < p1)
        {
            int temp = p1;
            p1 = p2;
            p2 = temp;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hooked to the GL renderer in Start. Draws every spline's outline as a closed yellow loop and
    /// then, during a stroke, the arc that will be painted.
    /// </summary>
    public void DrawLines()
    {
        if (!this.isActiveAndEnabled)
            return;

        GL.Begin(GL.LINES);
        GL.Color(new Color(1,1,0,0.7f));
        foreach (var spline in Splines)
        {
            for (int i = 0; i < spline.RenderPoints.Count; i++)
            {
                // The last point pairs with the first to close the loop.
                int j = i == spline.RenderPoints.Count - 1 ? 0 : i + 1;
                GL.Vertex(spline.transform.TransformPoint(spline.RenderPoints[i].Pos));
                GL.Vertex(spline.transform.TransformPoint(spline.RenderPoints[j].Pos));
            }
        }

        GL.End();

        if (_modifiedSpline == null)
            return;

        int n = _modifiedSpline.RenderPoints.Count;
        int p1 = _minIndex;
        int p2 = _curIndex;
        bool reversed = OrderPoints(ref p1, ref p2, n);

        GL.Begin(GL.LINES);
        // Green for forward order, red when OrderPoints swapped the ends.
        GL.Color(reversed ? Color.red : Color.green);
        // Draws segments between consecutive points, so p2 - p1 lines, one fewer than the points
        // CheckInput paints.
        for (int i = p1; i < p2; i++)
        {
                Vector3 start = _modifiedSpline.transform.TransformPoint(_modifiedSpline.RenderPoints[(i + 0) % n].Pos);
                Vector3 end = _modifiedSpline.transform.TransformPoint(_modifiedSpline.RenderPoints[(i + 1) % n].Pos);
                GL.Vertex(start);
                GL.Vertex(end);
        }
        GL.End();
    }
    #endregion

    #region UI Clicks
    /// <summary>
    /// Stores the toggle's position on each change event; the state argument is not read.
    /// </summary>
    void OnStyleToggled(int index, bool val)
    {
        _selectedStyle = index;
    }

    /// <summary>
    /// With more than one spline, the clear runs only after the user accepts a localized
    /// confirmation; with one or none it runs at once.
    /// </summary>
    public void OnClearStyleClicked()
    {
        if (Splines.Count > 1)
        {
            SFEditorMessageBox box = FindObjectOfType<SFEditorMessageBox>();
            box.ShowMessage(LocalizationEditor.LEManager.GetLocString(LocalizationEditor.LEKeys.editor_txt_applyoutlineconfirm), (ok) =>
            {
                if (ok)
                    this.ClearStyle();
            }, true);
        }
        else
            this.ClearStyle();
    }

    /// <summary>
    /// Clears the selected style on each spline, passing false, and rebuilds its mesh. With an
    /// empty list the modified flag is never set.
    /// </summary>
    void ClearStyle()
    {
        foreach (var spline in Splines)
        {
            SFGooGlobals.Modified = true;
            spline.ClearStyle(_materialIndices[_selectedStyle], false);
            spline.BuildMesh(spline.RenderPoints);
            
        }
    }
    /// <summary>
    /// Same confirmation rule as OnClearStyleClicked, but fills instead of clearing.
    /// </summary>
    public void OnFillStyleClicked()
    {
        if (Splines.Count > 1)
        {
            SFEditorMessageBox box = FindObjectOfType<SFEditorMessageBox>();
            box.ShowMessage(LocalizationEditor.LEManager.GetLocString( LocalizationEditor.LEKeys.editor_txt_applyoutlineconfirm ), (ok) =>
            {
                if (ok)
                    this.FillStyle();
            }, true);
        }
        else
            this.FillStyle();
    }

    /// <summary>
    /// Fills each spline with the selected style, passing false, then rebuilds its mesh so the
    /// change shows.
    /// </summary>
    void FillStyle()
    {
        foreach (var spline in Splines)
        {
            SFGooGlobals.Modified = true;
            spline.FillStyle(_materialIndices[_selectedStyle], false);
            spline.BuildMesh(spline.RenderPoints);
        }
    }
    #endregion
}
