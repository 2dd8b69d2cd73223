/*
 * Lets the user edit an axis-aligned rectangle in world space by dragging its four corner handles
 * with a single touch. Start hooks DrawGizmo into the renderer's world pass to outline the
 * rectangle and DrawHandles into its viewport pass to draw the corner squares. Each Update,
 * CheckInput picks a corner when the touch begins, records it in _drag, rebuilds RectBounds from
 * the touch's world position, and reports the new rectangle through OnRectangleChanged. Lifting
 * the touch reports the rectangle once more and clears the selection.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFRectGizmo : MonoBehaviour
{
    [HideInInspector]
    public Rect RectBounds;

    public UnityAction<Rect> OnRectangleChanged;
    public bool CanEdit = false;

    /// <summary>
    /// Selected corner: 0 none, 1 min corner, 2 (max x, min y), 3 max corner, 4 (min x, max y);
    /// DrawHandles reads it to colour the selected handle.
    /// </summary>
    int _drag = 0;

    void Start()
    {
        SFOpenGlRenderer renderer = GameObject.FindObjectOfType<SFOpenGlRenderer>();
        renderer.OnDrawWorldAction += DrawGizmo;
        renderer.OnDrawViewportAction += DrawHandles;
    }

    void Update()
    {
        CheckInput();
    }

    public void CheckInput()
    {
        // Input is ignored while CanEdit is false, so RectBounds then changes only from outside.
        if (!CanEdit) return;

        if (SFGooEditor.TouchCount == 1)
        {       
            Vector3 pos = Camera.main.ScreenToViewportPoint(SFGooEditor.TouchPos);       

            Vector3 start = RectBounds.min;
            Vector3 end = RectBounds.max;

            start = Camera.main.WorldToViewportPoint(start);
            end = Camera.main.WorldToViewportPoint(end);

            // Hit half-width in viewport units; szy scales it by aspect so the box is square in
            // pixels, e.g. 1920x1080 gives 0.015 * 1920 = 28.8 px wide and 0.0267 * 1080 = 28.8 px
            // tall.
            float szx = 0.015f;
            float szy = Screen.width * szx / Screen.height;

            if (SFGooEditor.TouchPhase == TouchPhase.Began)
            {              
                // The four tests run in order and a later match overwrites an earlier one, so
                // where handles overlap the higher number wins; a begin that misses every handle
                // leaves _drag as it was.
                if (Mathf.Abs(pos.x - start.x) < szx && Mathf.Abs(pos.y - start.y) < szy)
                    _drag = 1;

                if (Mathf.Abs(pos.x - end.x) < szx && Mathf.Abs(pos.y - start.y) < szy)
                    _drag = 2;

                if (Mathf.Abs(pos.x - end.x) < szx && Mathf.Abs(pos.y - end.y) < szy)
                    _drag = 3;

                if (Mathf.Abs(pos.x - start.x) < szx && Mathf.Abs(pos.y - end.y) < szy)
                    _drag = 4;
            }

            //screen space to near plane world space
            Vector3 worldSpace = Camera.main.ScreenToWorldPoint(new Vector3(SFGooEditor.TouchPos.x, SFGooEditor.TouchPos.y, -Camera.main.transform.position.z));
           
            // Re-read in world space, because start and end were turned into viewport coordinates
            // for the hit test.
            start = RectBounds.min;
            end = RectBounds.max;

            if (_drag == 1)
                start = worldSpace;

            // Corners 2 and 4 each move one coordinate of start and one of end, so the opposite
            // corner stays fixed.
            if (_drag == 2)
            {
                start = new Vector3(start.x, worldSpace.y, start.z);
                end = new Vector3(worldSpace.x, end.y, end.z);
            }

            if (_drag == 3)
                end = worldSpace;

            if (_drag == 4)
            {
                start = new Vector3(worldSpace.x, start.y, start.z);
                end = new Vector3(end.x, worldSpace.y, start.z);
            }

            // With no corner selected this rebuilds the same rectangle, so an idle touch leaves
            // RectBounds unchanged.
            RectBounds = new Rect(start.x, start.y, end.x - start.x, end.y - start.y);

            // Fires every frame while a corner is held.
            if (_drag != 0 && OnRectangleChanged != null)
                OnRectangleChanged.Invoke(RectBounds);
        }
        else
        {
            // Reports the final rectangle once on release, then clears the selection so the next
            // touch must hit a handle again.
            if (_drag != 0)
            {
                if (OnRectangleChanged != null)
                    OnRectangleChanged.Invoke(RectBounds);
            }

            _drag = 0;
        }
    }

    void DrawGizmo()
    {
        if (!isActiveAndEnabled) return;

        Vector3 start = RectBounds.min;
        Vector3 end = RectBounds.max;

        GL.Begin(GL.LINES);
        GL.Color(Color.cyan);

        // Rect corners convert to Vector3 with z 0, so the outline is drawn on the z = 0 plane.
        float z = (start.z + end.z) / 2;

        GL.Vertex(new Vector3(start.x, start.y, z));
        GL.Vertex(new Vector3(end.x, start.y, z));

        GL.Vertex(new Vector3(end.x, start.y, z));
        GL.Vertex(new Vector3(end.x, end.y, z));

        GL.Vertex(new Vector3(end.x, end.y, z));
        GL.Vertex(new Vector3(start.x, end.y, z));

        GL.Vertex(new Vector3(start.x, end.y, z));
        GL.Vertex(new Vector3(start.x, start.y, z));

        GL.End();
    }

    /// <summary>
    /// Four vertices in a triangle strip fill a quad centred on (x, y) with half-extents szx and
    /// szy.
    /// </summary>
    void DrawSmallRect(float x, float y, float z, float szx, float szy, Color col)
    {
        GL.Begin(GL.TRIANGLE_STRIP);
        GL.Color(col);
   
        GL.Vertex(new Vector3(x - szx, y + szy, z));
        GL.Vertex(new Vector3(x + szx, y + szy, z));
        GL.Vertex(new Vector3(x - szx, y - szy, z));
        GL.Vertex(new Vector3(x + szx, y - szy, z));

        GL.End();
    }

    void DrawHandles()
    {
        if (!isActiveAndEnabled) return;
        if (!CanEdit) return;

        Vector3 start = RectBounds.min;
        Vector3 end = RectBounds.max;

        start = Camera.main.WorldToViewportPoint(start);
        end = Camera.main.WorldToViewportPoint(end);

        //default draw in middle  
        float z = (start.z + end.z) * 0.5f;
        // Overrides the averaged depth, so handles are always drawn at 0.5 in viewport space.
        z = 0.5f;
                
        float opacity = 1f;
             
        Color col = new Color(0.4f, 0.4f, 0.8f, opacity);
        Color sel= new Color(0.8f, 0.4f, 0.4f, opacity);

        // Drawn half-size is under half the 0.015 hit half-width in CheckInput, so the touch area
        // reaches past the visible square.
        float szx = 0.007f;
        float szy = Screen.width * szx / Screen.height;

        DrawSmallRect(start.x, start.y, z, szx, szy, _drag == 1 ? sel : col);
        DrawSmallRect(end.x, start.y, z, szx, szy, _drag == 2 ? sel : col);
        DrawSmallRect(end.x, end.y, z, szx, szy, _drag == 3 ? sel : col);
        DrawSmallRect(start.x, end.y, z, szx, szy, _drag == 4 ? sel : col);
    }
}
