using UnityEngine;

/// <summary>
/// The editor's path tool for a mover (the "animate" action). Dragging a point moves it in the level, the
/// buttons add or remove the last point, and Done gives the toolbars back to the editor. Points are in the
/// mover's local space, as SFMover plays them.
/// </summary>
public class SFAnimatorTool : MonoBehaviour
{
    private SFMover _mover;
    private int _dragged = -1;

    private void Start()
    {
        FindObjectOfType<SFOpenGlRenderer>().OnDrawWorldAction += DrawPath;
    }

    public void SetMover(SFMover mover)
    {
        _mover = mover;
        _dragged = -1;
        // A new mover gets a two-point path: where it stands and 3 units to its right.
        if (mover.Points == null || mover.Points.Length < 2)
        {
            mover.Points = new[] { new SFMoverPoint(), new SFMoverPoint { Pos = new Vector3(3f, 0f, 0f) } };
        }
    }

    private void Update()
    {
        if (_mover == null || SFTouchBlocker.IsTouchBlocked()) return;
        if (SFGooEditor.TouchCount != 1)
        {
            _dragged = -1;
            return;
        }

        Camera cam = Camera.main;
        Vector2 touch = SFGooEditor.TouchPos;
        if (SFGooEditor.TouchPhase == TouchPhase.Began)
        {
            // The nearest point within 3% of the screen height is grabbed.
            float best = Screen.height * 0.03f;
            for (int i = 0; i < _mover.Points.Length; i++)
            {
                float distance = ((Vector2)cam.WorldToScreenPoint(GetWorldPoint(i)) - touch).magnitude;
                if (distance < best)
                {
                    best = distance;
                    _dragged = i;
                }
            }
        }

        if (_dragged >= 0)
        {
            Vector3 world = cam.ScreenToWorldPoint(new Vector3(touch.x, touch.y, _mover.transform.position.z - cam.transform.position.z));
            Vector3 local = _mover.transform.InverseTransformPoint(world);
            local.z = 0f;
            _mover.Points[_dragged].Pos = local;
            SFGooGlobals.Modified = true;
        }

        if (SFGooEditor.TouchPhase == TouchPhase.Ended) _dragged = -1;
    }

    private Vector3 GetWorldPoint(int index)
    {
        return _mover.transform.TransformPoint(_mover.Points[index].Pos);
    }

    public void OnAddPointButtonClicked()
    {
        _mover.AddPoint();
        SFMoverPoint[] points = _mover.Points;
        points[points.Length - 1].Pos = points[points.Length - 2].Pos + new Vector3(2f, 0f, 0f);
        SFGooGlobals.Modified = true;
    }

    public void OnRemovePointButtonClicked()
    {
        SFMoverPoint[] points = _mover.Points;
        if (points.Length <= 2) return;
        System.Array.Resize(ref points, points.Length - 1);
        _mover.Points = points;
        SFGooGlobals.Modified = true;
    }

    public void OnDoneButtonClicked()
    {
        _mover = null;
        gameObject.SetActive(false);
        SFGooEditor editor = FindObjectOfType<SFGooEditor>();
        editor.TopButtons.gameObject.SetActive(true);
        editor.CreateToolbar.gameObject.SetActive(true);
    }

    private void DrawPath()
    {
        if (_mover == null || !isActiveAndEnabled) return;
        GL.Begin(GL.LINES);
        GL.Color(Color.green);
        for (int i = 0; i + 1 < _mover.Points.Length; i++)
        {
            GL.Vertex(GetWorldPoint(i));
            GL.Vertex(GetWorldPoint(i + 1));
        }
        GL.End();
    }
}
