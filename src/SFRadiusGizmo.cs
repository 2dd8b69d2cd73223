/*
 * Draws a yellow circle in the XY plane through the shared GL renderer. It is centred on TheLight
 * with the light's range as radius, or on Center with Radius when no light is set.
 */
using UnityEngine;

public class SFRadiusGizmo : MonoBehaviour {

    #region Properties
    public Light TheLight;
    public Vector3 Center = Vector3.zero;
    public float Radius = 2;
    #endregion

    #region Start/Update
    void Start ()
    {
        var renderer = FindObjectOfType<SFOpenGlRenderer>();
        renderer.OnDrawWorldAction += DrawGizmo;
    }
    #endregion

    private void DrawGizmo()
    {
        if (!this.isActiveAndEnabled)
            return;

        GL.Begin(GL.LINES);
        GL.Color(Color.yellow);
        // Steps of 10 degrees from 0 to 360 give 37 points. The inner points are emitted twice, so
        // GL.LINES pairs the vertices into 36 segments.
        for (int i=0; i<=360; i+=10)
        {
            var angle = Mathf.Deg2Rad * i;
            var off = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * (TheLight == null ? Radius : TheLight.range);
            var center = (TheLight == null ? Center : TheLight.transform.position);
            GL.Vertex(center + off);
            if (i != 0 && i != 360)
                GL.Vertex(center + off);
        }
        GL.End();
    }
}
