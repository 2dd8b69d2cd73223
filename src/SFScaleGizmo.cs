/*
 * Lets the user scale a target transform in its local x and y by dragging one of three handles
 * drawn in viewport space. Handles sit five units times the current scale along the transform's
 * up, its right, and their sum. CheckInput selects a handle when a single touch begins, then each
 * frame turns the touch position into new scale values, optionally snaps them to quarters, and
 * writes them to localScale. Every applied change sets SFGooGlobals.Modified and invokes
 * OnScaledAction; Clear detaches the target and drops the selection.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFScaleGizmo : MonoBehaviour
{
    [HideInInspector]
    public bool Snap = true;

    public UnityAction OnScaledAction;

    [HideInInspector]
    public Transform ScaledTransform;

    /// <summary>
    /// Bit flags: 1 scales y, 2 scales x, and 3 sets both, which is the diagonal handle that scales
    /// both axes by the same amount.
    /// </summary>
    int _drag = 0;

    public void Start()
    {
        SFOpenGlRenderer renderer = GameObject.FindObjectOfType<SFOpenGlRenderer>();
        renderer.OnDrawViewportAction += DrawHandles;
    }

    // Update is called once per frame
    void Update()
    {
        CheckInput();
    }

    /// <summary>
    /// Resets both target and selection, so a later touch cannot keep scaling the previous
    /// transform.
    /// </summary>
    public void Clear()
    {
        ScaledTransform = null;
        _drag = 0;
    }

    public void CheckInput()
    {
        if (ScaledTransform == null) return;

        if (SFGooEditor.TouchCount == 1)
        {
            Vector3 pos = Camera.main.ScreenToViewportPoint(SFGooEditor.TouchPos);
 
            float dist = 5;

            Vector3 orig = Camera.main.WorldToViewportPoint(ScaledTransform.position);
            // Handle positions scale with localScale, so each handle sits at the transform's
            // current extent rather than a fixed offset.
            Vector3 ptv = Camera.main.WorldToViewportPoint(ScaledTransform.position + ScaledTransform.up * dist * ScaledTransform.localScale.y);
            Vector3 ptr = Camera.main.WorldToViewportPoint(ScaledTransform.position + ScaledTransform.right * dist * ScaledTransform.localScale.x);
            Vector3 ptd = Camera.main.WorldToViewportPoint(ScaledTransform.position + ScaledTransform.up * dist * ScaledTransform.localScale.y 
                + ScaledTransform.right * dist * ScaledTransform.localScale.x);

            float szx = 0.015f;
            float szy = Screen.width * szx / Screen.height;

            if (SFGooEditor.TouchPhase == TouchPhase.Began)
            {
                // Checked in order, a later match overwrites an earlier one, so the diagonal
                // handle wins where handles overlap.
                if (Mathf.Abs(pos.x - ptv.x) < szx && Mathf.Abs(pos.y - ptv.y) < szy)
                    _drag = 1;

                if (Mathf.Abs(pos.x - ptr.x) < szx && Mathf.Abs(pos.y - ptr.y) < szy)
                    _drag = 2;

                if (Mathf.Abs(pos.x - ptd.x) < szx && Mathf.Abs(pos.y - ptd.y) < szy)
                    _drag = 3;
            }

            float scaleX = ScaledTransform.localScale.x;
            float scaleY = ScaledTransform.localScale.y;

            if ((_drag & 1) > 0)
            {
                // Projects the touch offset onto the up axis and divides by the viewport length of
                // one scale unit; e.g. scale 2 with ptv 0.2 from the origin gives 0.1 per unit, so
                // a projection of 0.31 yields 3.1.
                scaleY = Vector3.Dot(pos - orig, ScaledTransform.up) / ((ptv - orig).magnitude / Mathf.Abs(ScaledTransform.localScale.y));

                // Rounds to the nearest 0.25, so 3.1 becomes round(12.4) * 0.25 = 3.0.
                if(Snap)
                    scaleY = Mathf.Round(scaleY / 0.25f) * 0.25f;

                // A zero scale would put the handle on the origin and make the next frame's
                // divisor 0 / 0, so the current value is kept instead.
                if (scaleY == 0.0f)
                    scaleY = ScaledTransform.localScale.y;
            }

            if ((_drag & 2) > 0)
            {
                scaleX = Vector3.Dot(pos - orig, ScaledTransform.right) / ((ptr - orig).magnitude / Mathf.Abs(ScaledTransform.localScale.x));

                if (Snap)
                    scaleX = Mathf.Round(scaleX / 0.25f) * 0.25f;

                if (scaleX == 0.0f)
                    scaleX = ScaledTransform.localScale.x;

            }

            // Copies the larger of the two values to both axes, keeping the aspect uniform; the
            // larger value is taken even when both are negative.
            if (_drag == 3)
            {
                // Find which scale value is dominant so we can proportionally scale
                if (scaleX > scaleY)
                {
                    scaleY = scaleX;
                }
                else
                {
                    scaleX = scaleY;
                }
            }

            // Runs every frame while a handle is held, so listeners and the modified flag see each
            // intermediate scale; z is left untouched.
            if (_drag != 0)
            {
                ScaledTransform.localScale =
                    new Vector3(scaleX, scaleY, ScaledTransform.localScale.z);

                SFGooGlobals.Modified = true;

                if (OnScaledAction != null)
                    OnScaledAction.Invoke();
            }
        }
        else
        {
            // No event fires on release; lifting the touch only clears the selection.
            _drag = 0;
        }
    }

     public void DrawSmallRect(float x, float y, float z, float szx, float szy, Color col)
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
        if (ScaledTransform == null) return;
        if (!isActiveAndEnabled) return;

        float dist = 5;

        Vector3 orig = Camera.main.WorldToViewportPoint(ScaledTransform.position);
        Vector3 ptv = Camera.main.WorldToViewportPoint(ScaledTransform.position + ScaledTransform.up * dist * ScaledTransform.localScale.y);
        Vector3 ptr = Camera.main.WorldToViewportPoint(ScaledTransform.position + ScaledTransform.right * dist * ScaledTransform.localScale.x);
        Vector3 ptd = Camera.main.WorldToViewportPoint(ScaledTransform.position + ScaledTransform.up * dist * ScaledTransform.localScale.y
            + ScaledTransform.right * dist * ScaledTransform.localScale.x);
     
        Color col = new Color(0.4f, 0.4f, 0.8f, 1f);
        Color sel = new Color(0.8f, 0.4f, 0.4f, 1f);
              
        float z = 0.5f;
        float szx = 0.007f;
        float szy = Screen.width * szx / Screen.height;

        DrawSmallRect(ptv.x, ptv.y, z, szx, szy, _drag == 1 ? sel : col);
        DrawSmallRect(ptr.x, ptr.y, z, szx, szy, _drag == 2 ? sel : col);
        DrawSmallRect(ptd.x, ptd.y, z, szx, szy, _drag == 3 ? sel : col);

        // Red lines join the origin to the up and right handles, and a blue line joins it to the
        // diagonal handle.
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        GL.Vertex(new Vector3(orig.x, orig.y, z));
        GL.Vertex(new Vector3(ptv.x, ptv.y, z));

        GL.Vertex(new Vector3(orig.x, orig.y, z));
        GL.Vertex(new Vector3(ptr.x, ptr.y, z));

        GL.Color(Color.blue);
        GL.Vertex(new Vector3(orig.x, orig.y, z));
        GL.Vertex(new Vector3(ptd.x, ptd.y, z));
        GL.End();
    }
}
