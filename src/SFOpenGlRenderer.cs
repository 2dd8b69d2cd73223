using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sits on the editor camera. After the camera renders, it calls the world-space drawers (gizmo outlines)
/// and then the viewport-space drawers (handles, 0 to 1 coordinates) under an orthographic matrix.
/// </summary>
public class SFOpenGlRenderer : MonoBehaviour
{
    public UnityAction OnDrawWorldAction;
    public UnityAction OnDrawViewportAction;

    private void OnPostRender()
    {
        if (OnDrawWorldAction != null) OnDrawWorldAction();

        GL.PushMatrix();
        GL.LoadOrtho();
        if (OnDrawViewportAction != null) OnDrawViewportAction();
        GL.PopMatrix();
    }
}
