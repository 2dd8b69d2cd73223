using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A single point of a line.
/// </summary>
[System.Serializable]
public class SFLinePoint
{
    /// <summary>
    /// Position of the point.
    /// </summary>
    public Vector3 Pos;
    /// <summary>
    /// Vertex color of the point.
    /// </summary>
    public Color Color = Color.white;
    /// <summary>
    /// Width of the line at this point.
    /// </summary>
    public float Width = 0.1f;
}

/// <summary>
/// Very simple mesh generator for lines. It's capable of doing line joins and trivial
/// vertex color gradients.
/// </summary>
public class SFLineCreator : MonoBehaviour {
    public Material LineMaterial;
    /// <summary>
    /// List of points that makeup the line.
    /// </summary>
    public SFLinePoint[] Points = new SFLinePoint[0];
    public float VScale = 1f;

	// Use this for initialization
	void Start () {
	}

    // Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Recreates a line mesh after changes to its Points list.
    /// </summary>
    public void UpdateMesh()
    {
        var mf = GetComponent<MeshFilter>();
        if (mf == null)
        {
            mf = gameObject.AddComponent<MeshFilter>();
        }

        bool update = false;
        // The mesh is reused across calls; only a newly made mesh gets UVs, triangles, material
        // and bounds.
        var mesh = mf.sharedMesh;
        if (mesh == null)
        {
            mesh = new Mesh();
            mf.sharedMesh = mesh;
            update = true;
            mesh.MarkDynamic();
        }

        var verts = new List<Vector3>();
        var uv = new List<Vector2>();
        var colors = new List<Color>();
        var tris = new List<int>();
        float v = 0;
        Vector3 previous = Vector3.zero;
        for (int i = 0; i < Points.Length; ++i)
        {
            if (update)
            {
                // V grows with the distance walked along the line, times VScale, so the texture
                // repeats along the line instead of stretching.
                uv.Add(new Vector2(0, v * VScale));
                uv.Add(new Vector2(1, v * VScale));
            }
            // The vertex normal averages the incoming and outgoing segment normals to give a
            // mitred join; the last point uses only the incoming normal.
            Vector3 normal = previous;
            if (i < Points.Length - 1)
            {
                
                Vector2 dir = Points[i + 1].Pos - Points[i].Pos;
                float vdist = dir.magnitude;
                dir.Normalize();
                v += vdist;

                // Rotates the direction 90 degrees left; e.g. direction (1,0) gives (0,1).
                var newnormal = new Vector3(-dir.y, dir.x, 0);
                normal += newnormal;
                normal.Normalize();
                previous = newnormal;

                // Two triangles join point i's pair of vertices (2i, 2i+1) to the next point's
                // pair (2i+2, 2i+3).
                tris.Add(i * 2);
                tris.Add(i * 2 + 1);
                tris.Add(i * 2 + 3);

                tris.Add(i * 2);
                tris.Add(i * 2 + 3);
                tris.Add(i * 2 + 2);
            }


            // Each point gives two vertices Width/2 either side of the centre line.
            verts.Add(Points[i].Pos - normal * Points[i].Width * 0.5f);
            verts.Add(Points[i].Pos + normal * Points[i].Width * 0.5f);
            colors.Add(Points[i].Color);
            colors.Add(Points[i].Color);
        }

        // Vertices and colours are rewritten on every call, so the number of points must not
        // change after the first build, because the triangles are never rebuilt.
        mesh.vertices = verts.ToArray();
        mesh.colors = colors.ToArray();

        if (update)
        {
            mesh.uv = uv.ToArray();

            var r = GetComponent<MeshRenderer>();
            if (r == null)
            {
                r = gameObject.AddComponent<MeshRenderer>();
            }
            r.sharedMaterial = LineMaterial;

            mesh.subMeshCount = 1;
            mesh.triangles = tris.ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            
        }
    }
}
